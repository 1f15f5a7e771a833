/*
 * Builds per-work watch slot records from the compiled IR and the PLC variable bundle, and
 * supplies small F# function objects (predicates, projections and curried printf wrappers) for
 * list and map operations. It also implements an in-process XGT fieldbus client for a virtual
 * plant. The client reports fixed transport figures, answers continuous byte reads with
 * zero-filled buffers, and maps resolved bit addresses onto indices of its DI and DO bit arrays.
 * Frame counters are read through Interlocked, so callers on other threads see whole 64-bit
 * values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Codegen.TypedPlcIr;
using Melronor.Core;
using Melronor.Ir;
using IXgtFieldbusClient = Melronor.Runtime.XgtFieldbus.IXgtFieldbusClient;
using XgtScalarValue = Melronor.Runtime.XgtFieldbus.XgtScalarValue;
using XgtHeaderDiag = Melronor.Runtime.XgtFieldbus.XgtHeaderDiag;
using XgtResolvedAddress = Melronor.Runtime.XgtFieldbus.XgtResolvedAddress;
using XgtDataSize = Melronor.Runtime.XgtFieldbus.XgtDataSize;

namespace Melronor.Runtime;

public static partial class DsRealControlRuntime
{
    internal sealed partial class WorkWatchSlotsFactory : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrWork, global::Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots>
    {
        /// <summary>
        /// Collects everything a monitor needs for work w into one WorkWatchSlots record: its
        /// effective interlocks, the variables tied to them, an optional interlock-OK bool slot,
        /// the fault tags that resolve, and role slots taken from bundle and baseRt.
        /// </summary>
        public override global::Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots Invoke(Melronor.Ir.IrWork w)
        {
            // Effective interlocks come from CutIr for this work; their list order sets the
            // indices given to them below.
            FSharpList<Tuple<IrWork, IrInterlockSpec>> fSharpList = Melronor.Ir.IrSafetyInterlock.effectiveWorkInterlocks(CutIr, w);
            // Only variables that InterlockOkMatcher accepts for w are kept; both the OK-slot
            // lookup and the interlock resolver search this reduced list.
            FSharpList<PlcVarSpec> fSharpList2 = ListModule.Filter((FSharpFunc<PlcVarSpec, bool>)new global::Melronor.Runtime.DsRealControlRuntime.InterlockOkMatcher(w), bundle.Variables);
            // The first filtered variable accepted by IlkOkSuffixMatcher is looked up by name in
            // baseRt.boolSlots. The result is None if no variable matches, or if its name has no
            // bool slot.
            FSharpOption<int> fSharpOption = ((((object)ListModule.TryFind((FSharpFunc<PlcVarSpec, bool>)global::Melronor.Runtime.DsRealControlRuntime.IlkOkSuffixMatcher.Instance, fSharpList2)) != null) ? MapModule.TryFind<string, int>(ListModule.TryFind((FSharpFunc<PlcVarSpec, bool>)global::Melronor.Runtime.DsRealControlRuntime.IlkOkSuffixMatcher.Instance, fSharpList2).Value.Name, baseRt.boolSlots) : null);
            // Each interlock is paired with its zero-based position in the list before
            // InterlockIndexResolver sees it, so the array keeps the list order.
            Tuple<int, string, FSharpOption<string>>[] interlocks = ListModule.ToArray(ListModule.MapIndexed((FSharpFunc<int, FSharpFunc<Tuple<IrWork, IrInterlockSpec>, Tuple<int, string, FSharpOption<string>>>>)new global::Melronor.Runtime.DsRealControlRuntime.InterlockIndexResolver(baseRt, fSharpList2), fSharpList));
            // Five tag names HS01 to HS05 are tried in that order. Choose drops every tag for
            // which FaultTagResolver returns None, so the array holds zero to five entries.
            Tuple<string, int>[] faultTags = ArrayModule.Choose((FSharpFunc<string, FSharpOption<Tuple<string, int>>>)new global::Melronor.Runtime.DsRealControlRuntime.FaultTagResolver(bundle, baseRt, w), new string[5] { "HS01", "HS02", "HS03", "HS04", "HS05" });
            // The label argument is "%s.%s" of SystemName and FlowName, so "Cell" and "Main" give
            // "Cell.Main". Call targets are deduplicated, with the first occurrence kept in order.
            // Integer role slots fall back to -1 when the lookup gives None. The command, jog and
            // latch slots stay as options, so their absence stays visible to the consumer.
            return new global::Melronor.Runtime.DsRealControlRuntime.WorkWatchSlots(w.Id, w.QualifiedId, w.SourceName, w.SystemName, w.FlowName, FSharpFunc<string, string>.InvokeFast(new global::Melronor.Runtime.DsRealControlRuntime.PartialStringTransform(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"))), w.SystemName, w.FlowName), w.DurationMs, w.ResolvedWatchdogMs, w.WhileExpr != null, w.IsOriginWork, Operators.Equals(w.SystemKind, SystemKind.PassiveSystem), ListModule.Distinct(ListModule.Map((FSharpFunc<IrCallSpec, string>)global::Melronor.Runtime.DsRealControlRuntime.CallTargetNameSelector.Instance, w.CallBindings)),
                ResolveRoleSlotPrimary(bundle, baseRt, w.Id, "GOING")?.Value ?? (-1),
                ResolveRoleSlotPrimary(bundle, baseRt, w.Id, "FINISH")?.Value ?? (-1),
                ResolveRoleSlotPrimary(bundle, baseRt, w.Id, "FAULT_HS03")?.Value ?? (-1),
                faultTags,
                ResolveRoleSlotSecondary(bundle, baseRt, w.Id, "PHASE")?.Value ?? (-1),
                ResolveRoleSlotSecondary(bundle, baseRt, w.Id, "ELAPSED_MS")?.Value ?? (-1),
                ResolveRoleSlotSecondary(bundle, baseRt, w.Id, "EXEC_ID")?.Value ?? (-1),
                ResolveRoleSlotSecondary(bundle, baseRt, w.Id, "TOKEN_ROOT")?.Value ?? (-1),
                ResolveRoleSlotPrimary(bundle, baseRt, w.Id, "OUTPUT_INTENT")?.Value ?? (-1),
                ResolveRoleSlotPrimary(bundle, baseRt, w.Id, "COMMAND_INPUT"),
                ResolveRoleSlotPrimary(bundle, baseRt, w.Id, "HMI_JOG_REQ"),
                ResolveRoleSlotPrimary(bundle, baseRt, w.Id, "HMI_JOG_GRANT"),
                ResolveRoleSlotPrimary(bundle, baseRt, w.Id, "LATCH_RESUME_REQ"),
                ResolveRoleSlotSecondary(bundle, baseRt, w.Id, "LATCH_BLOCK_GEN"),
                ResolveRoleSlotSecondary(bundle, baseRt, w.Id, "LATCH_RESUME_TOK"),
                fSharpOption, interlocks);
        }
    }

    /// <summary>
    /// Predicate that selects error diagnostics. The comparison is ordinal and case-sensitive, so
    /// only a severity of exactly "error" matches and "Error" does not.
    /// </summary>
    [Serializable]
    internal sealed class ErrorDiagnosticPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.Diagnostic, bool>
    {
        [DebuggerNonUserCode]
        internal ErrorDiagnosticPredicate()
        {
        }

        public override bool Invoke(Melronor.Core.Diagnostic d)
        {
            return string.Equals(d.Severity, "error");
        }

        /// <summary>
        /// Stateless, so one shared instance serves every caller.
        /// </summary>
        internal static readonly global::Melronor.Runtime.DsRealControlRuntime.ErrorDiagnosticPredicate Instance = new global::Melronor.Runtime.DsRealControlRuntime.ErrorDiagnosticPredicate();
    }

    /// <summary>
    /// Last stage of a curried three-argument formatter chain. It forwards the final string
    /// argument to the wrapped function and returns its result.
    /// </summary>
    [Serializable]
    internal sealed class StringClosureWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;

        [DebuggerNonUserCode]
        internal StringClosureWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(string arg30)
        {
            return InnerFunc.Invoke(arg30);
        }
    }

    /// <summary>
    /// Middle stage of the same chain. Applying the int returns the next stage wrapped in a
    /// StringClosureWrapper.
    /// </summary>
    [Serializable]
    internal sealed class IntStringClosureWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunc;

        [DebuggerNonUserCode]
        internal IntStringClosureWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int arg20)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo = InnerFunc.Invoke(arg20);
            // Wrapping the partially applied closure keeps every stage of the chain a concrete
            // FSharpFunc subclass.
            return new global::Melronor.Runtime.DsRealControlRuntime.StringClosureWrapper(clo);
        }
    }

    /// <summary>
    /// First stage of the chain built from the "%s (line %d): %s" format. It takes the leading
    /// string and hands back an IntStringClosureWrapper.
    /// </summary>
    [Serializable]
    internal sealed class StringIntStringClosureWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> InnerFunc;

        [DebuggerNonUserCode]
        internal StringIntStringClosureWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg10)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo = InnerFunc.Invoke(arg10);
            return new global::Melronor.Runtime.DsRealControlRuntime.IntStringClosureWrapper(clo);
        }
    }

    [Serializable]
    internal sealed class DiagnosticFormatter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.Diagnostic, string>
    {
        [DebuggerNonUserCode]
        internal DiagnosticFormatter()
        {
        }

        public override string Invoke(Melronor.Core.Diagnostic d)
        {
            // InvokeFast applies all three arguments in one call through the wrapped printf
            // stages.
            return global::Microsoft.FSharp.Core.FSharpFunc<string, int>.InvokeFast(new global::Melronor.Runtime.DsRealControlRuntime.StringIntStringClosureWrapper(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, int, string>>("%s (line %d): %s"))), d.Code, d.Line, d.Message);
        }

        internal static readonly global::Melronor.Runtime.DsRealControlRuntime.DiagnosticFormatter Instance = new global::Melronor.Runtime.DsRealControlRuntime.DiagnosticFormatter();
    }

    /// <summary>
    /// Looks up an address override by key and returns it trimmed. A missing key, an empty value
    /// and a whitespace-only value all give None, so "  D100 " yields "D100" while "   " counts as
    /// no override.
    /// </summary>
    [Serializable]
    internal sealed class AddressOverrideLookup2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpOption<string>>
    {
        public global::Microsoft.FSharp.Collections.FSharpMap<string, string> addressOverrides;

        [DebuggerNonUserCode]
        internal AddressOverrideLookup2(global::Microsoft.FSharp.Collections.FSharpMap<string, string> addressOverrides)
        {
            this.addressOverrides = addressOverrides;
        }

        public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(string key)
        {
            FSharpOption<string> fSharpOption = MapModule.TryFind<string, string>(key, addressOverrides);
            if ((object)fSharpOption != null)
            {
                FSharpOption<string> fSharpOption2 = fSharpOption;
                string value = fSharpOption2.Value;
                // A blank value counts the same as having no entry at all.
                if (!string.IsNullOrWhiteSpace(value))
                {
                    value = fSharpOption2.Value;
                    return FSharpOption<string>.Some(value.Trim());
                }
            }
            return null;
        }
    }

    /// <summary>
    /// Identity over an optional string: Some values come back unchanged and None stays None.
    /// </summary>
    [Serializable]
    internal sealed class AddressCandidates : global::Microsoft.FSharp.Core.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>>
    {
        [DebuggerNonUserCode]
        internal AddressCandidates()
        {
        }

        public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::Microsoft.FSharp.Core.FSharpOption<string> x)
        {
            return x;
        }

        internal static readonly global::Melronor.Runtime.DsRealControlRuntime.AddressCandidates Instance = new global::Melronor.Runtime.DsRealControlRuntime.AddressCandidates();
    }

    /// <summary>
    /// Keeps the first two strings of the four-part tuple and discards both optional members.
    /// </summary>
    [Serializable]
    internal sealed class TupleToStringPairProjection : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>>, global::System.Tuple<string, string>>
    {
        [DebuggerNonUserCode]
        internal TupleToStringPairProjection()
        {
        }

        public override global::System.Tuple<string, string> Invoke(global::System.Tuple<string, string, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>> tupledArg)
        {
            return new global::System.Tuple<string, string>(tupledArg.Item1, tupledArg.Item2);
        }

        internal static readonly global::Melronor.Runtime.DsRealControlRuntime.TupleToStringPairProjection Instance = new global::Melronor.Runtime.DsRealControlRuntime.TupleToStringPairProjection();
    }

    /// <summary>
    /// Projects a channel binding to its logical path and PLC symbol, in that order.
    /// </summary>
    [Serializable]
    internal sealed class ChannelBindingToPair : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IoChannelBindingV2, global::System.Tuple<string, string>>
    {
        [DebuggerNonUserCode]
        internal ChannelBindingToPair()
        {
        }

        public override global::System.Tuple<string, string> Invoke(Melronor.Ir.IoChannelBindingV2 ch)
        {
            return new global::System.Tuple<string, string>(ch.LogicalPath, ch.PlcSymbol);
        }

        internal static readonly global::Melronor.Runtime.DsRealControlRuntime.ChannelBindingToPair Instance = new global::Melronor.Runtime.DsRealControlRuntime.ChannelBindingToPair();
    }

    /// <summary>
    /// True only for output channels. Direction is compared with structural equality, so input
    /// channels and any other direction are rejected.
    /// </summary>
    [Serializable]
    internal sealed class OutputDirectionPredicate : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IoChannelBindingV2, bool>
    {
        [DebuggerNonUserCode]
        internal OutputDirectionPredicate()
        {
        }

        public override bool Invoke(Melronor.Ir.IoChannelBindingV2 ch)
        {
            return Operators.Equals(ch.Direction, Melronor.Ir.IoDirectionV2.IoDirOutput);
        }

        internal static readonly global::Melronor.Runtime.DsRealControlRuntime.OutputDirectionPredicate Instance = new global::Melronor.Runtime.DsRealControlRuntime.OutputDirectionPredicate();
    }

    /// <summary>
    /// Matches the captured work's variable whose role is HMI_JOG_REQ. Both the owner id and the
    /// role must match exactly, ordinal and case-sensitive.
    /// </summary>
    [Serializable]
    internal sealed class JogRequestRolePredicate : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Codegen.TypedPlcIr.PlcVarSpec, bool>
    {
        public Melronor.Ir.IrWork Work;

        [DebuggerNonUserCode]
        internal JogRequestRolePredicate(Melronor.Ir.IrWork w)
        {
            this.Work = w;
        }

        public override bool Invoke(Melronor.Codegen.TypedPlcIr.PlcVarSpec v)
        {
            if (v.OwnerWorkId == Work.Id)
            {
                return v.Role == "HMI_JOG_REQ";
            }
            return false;
        }
    }

    /// <summary>
    /// Same shape as the jog request predicate, but for the COMMAND_INPUT role of the captured
    /// work.
    /// </summary>
    [Serializable]
    internal sealed class CommandInputRolePredicate : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Codegen.TypedPlcIr.PlcVarSpec, bool>
    {
        public Melronor.Ir.IrWork Work;

        [DebuggerNonUserCode]
        internal CommandInputRolePredicate(Melronor.Ir.IrWork w)
        {
            this.Work = w;
        }

        public override bool Invoke(Melronor.Codegen.TypedPlcIr.PlcVarSpec v)
        {
            if (string.Equals(v.OwnerWorkId, Work.Id))
            {
                return string.Equals(v.Role, "COMMAND_INPUT");
            }
            return false;
        }
    }

    /// <summary>
    /// Selects jog tag bindings whose WorkId equals the captured work's Id exactly.
    /// </summary>
    [Serializable]
    internal sealed class JogTagWorkPredicate : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.HmiJogTagBinding, bool>
    {
        public Melronor.Ir.IrWork Work;

        [DebuggerNonUserCode]
        internal JogTagWorkPredicate(Melronor.Ir.IrWork w)
        {
            this.Work = w;
        }

        public override bool Invoke(Melronor.Ir.HmiJogTagBinding jb)
        {
            return string.Equals(jb.WorkId, Work.Id);
        }
    }

    /// <summary>
    /// Final stage of a curried string, string, int formatter. It applies the int and returns the
    /// formatted string.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringClosureWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunc;

        [DebuggerNonUserCode]
        internal IntToStringClosureWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override string Invoke(int arg30)
        {
            return InnerFunc.Invoke(arg30);
        }
    }

    /// <summary>
    /// Middle stage: it applies the second string and wraps the resulting int stage.
    /// </summary>
    [Serializable]
    internal sealed class StringIntToStringClosureWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerFunc;

        [DebuggerNonUserCode]
        internal StringIntToStringClosureWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg20)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo = InnerFunc.Invoke(arg20);
            return new global::Melronor.Runtime.DsRealControlRuntime.IntToStringClosureWrapper(clo);
        }
    }

    /// <summary>
    /// Outer stage of the string, string, int chain. It applies the first string and wraps what
    /// follows.
    /// </summary>
    [Serializable]
    internal sealed class StringStringIntToStringClosureWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> InnerFunc;

        [DebuggerNonUserCode]
        internal StringStringIntToStringClosureWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> innerFunc)
        {
            this.InnerFunc = innerFunc;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string arg10)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> clo = InnerFunc.Invoke(arg10);
            return new global::Melronor.Runtime.DsRealControlRuntime.StringIntToStringClosureWrapper(clo);
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.ObjectType)]
    public partial class Xg5000VirtualPlantClient : IXgtFieldbusClient
    {
        internal CompiledRealBundle compiled;

        internal object syncRoot;

        internal int effPeriodMs;

        internal double dtSec;

        internal Dictionary<string, XgtScalarValue> scalarState;

        /// <summary>
        /// Output bit image. Its length bounds every index that tryExtractDoIndex can return.
        /// </summary>
        internal bool[] doBits;

        /// <summary>
        /// Input bit image. Its length bounds every index that tryExtractDiIndex can return.
        /// </summary>
        internal bool[] diBits;

        internal double[] cylPos;

        internal double[] cylHoldMs;

        internal bool isThreePallet;

        internal double[] palletU;

        internal bool isStandardXgtKit;

        internal global::System.Collections.Generic.List<global::System.Tuple<string, bool, string, bool, double>> genericRules;

        internal Dictionary<int, double> genericTimers;

        /// <summary>
        /// Frame counters are 64-bit and read through Interlocked.Read, so a reader never sees a
        /// torn value, even on a 32-bit process.
        /// </summary>
        internal long readFramesSent;

        internal long writeFramesSent;

        /// <summary>
        /// One header value is returned both as LastHeader and inside every ReadContinuousBytes
        /// result.
        /// </summary>
        internal XgtHeaderDiag headerDiag;

        /// <summary>
        /// Endpoint and transport labels are constant, since this client never switches
        /// connections.
        /// </summary>
        string IXgtFieldbusClient.ActiveEndpointLabel => "virtual-plant://xg5000-kit";

        string IXgtFieldbusClient.ActiveTransportLabel => "VIRTUAL";

        /// <summary>
        /// No fallback, failover or communication error can occur here, so these members always
        /// report false or zero.
        /// </summary>
        bool IXgtFieldbusClient.TcpToUdpFallbackActivated => false;

        long IXgtFieldbusClient.FailoverCount => 0L;

        long IXgtFieldbusClient.ReadFramesSent => Interlocked.Read(ref readFramesSent);

        long IXgtFieldbusClient.WriteFramesSent => Interlocked.Read(ref writeFramesSent);

        long IXgtFieldbusClient.CommErrorCount => 0L;

        /// <summary>
        /// Round-trip time is a fixed 50000 ns (50 µs) and is not measured.
        /// </summary>
        long IXgtFieldbusClient.LastRttNs => 50000L;

        /// <summary>
        /// Always Some, because headerDiag is returned even before any read.
        /// </summary>
        FSharpOption<XgtHeaderDiag> IXgtFieldbusClient.LastHeader => FSharpOption<XgtHeaderDiag>.Some(headerDiag);

        /// <summary>
        /// Ignores the start variable and always succeeds with a zero-filled buffer of at least one
        /// byte. A byteCount of 16 gives 16 bytes, while 0 or a negative count gives 1. The read
        /// frame counter is not incremented here.
        /// </summary>
        FSharpResult<Tuple<XgtHeaderDiag, byte[]>, string> IXgtFieldbusClient.ReadContinuousBytes(string _startByteVar, int byteCount)
        {
            return FSharpResult<Tuple<XgtHeaderDiag, byte[]>, string>.NewOk(new Tuple<XgtHeaderDiag, byte[]>(headerDiag, ArrayModule.ZeroCreate<byte>((1 < byteCount) ? byteCount : 1)));
        }

        /// <summary>
        /// Dispose does nothing; the client's arrays and state are left as they are.
        /// </summary>
        void IDisposable.Dispose()
        {
        }

        /// <summary>
        /// Maps a resolved input address to a diBits index. Only bit-sized addresses in device area
        /// "I" qualify. A flat address uses bitOffset directly, and an address with a
        /// base/slot/index triple must be base 0, slot 0. With 16 inputs, offset 5 gives 5, (0,0,3)
        /// gives 3, and (0,1,3) or offset 16 gives None.
        /// </summary>
        internal FSharpOption<int> tryExtractDiIndex(XgtResolvedAddress addr)
        {
            // The area check is ordinal and case-sensitive, so lowercase "i" is rejected.
            if (!Operators.Equals(addr.dataSize, XgtDataSize.XgtBit) || !string.Equals(addr.deviceArea, "I"))
            {
                return null;
            }
            FSharpOption<Tuple<int, int, int>> baseSlotIndexOpt = addr.baseSlotIndexOpt;
            if (baseSlotIndexOpt == null)
            {
                // Flat offsets outside 0 to diBits.Length-1 give None, never an out-of-range
                // index.
                if (addr.bitOffset >= 0 && addr.bitOffset < diBits.Length)
                {
                    return FSharpOption<int>.Some(addr.bitOffset);
                }
                return null;
            }
            // For a triple address, only base 0, slot 0 is mapped; any other base or slot gives
            // None even if the index would fit.
            if (baseSlotIndexOpt.Value.Item1 == 0 && baseSlotIndexOpt.Value.Item2 == 0)
            {
                int item = baseSlotIndexOpt.Value.Item3;
                if (item >= 0 && item < diBits.Length)
                {
                    return FSharpOption<int>.Some(item);
                }
            }
            return null;
        }

        /// <summary>
        /// Maps a resolved output address in area "Q" to a doBits index. Flat bit offsets are
        /// shifted down by 64, and triple addresses must be base 0, slot 1. With 16 outputs, offset
        /// 66 gives 2, offset 63 or 80 gives None, and (0,1,7) gives 7.
        /// </summary>
        internal FSharpOption<int> tryExtractDoIndex(XgtResolvedAddress addr)
        {
            if (!Operators.Equals(addr.dataSize, XgtDataSize.XgtBit) || !string.Equals(addr.deviceArea, "Q"))
            {
                return null;
            }
            FSharpOption<Tuple<int, int, int>> baseSlotIndexOpt = addr.baseSlotIndexOpt;
            if (baseSlotIndexOpt == null)
            {
                // DO index 0 corresponds to flat offset 64, so the accepted range is 64 to 64 +
                // doBits.Length - 1.
                if (addr.bitOffset >= 64 && addr.bitOffset < 64 + doBits.Length)
                {
                    return FSharpOption<int>.Some(addr.bitOffset - 64);
                }
                return null;
            }
            // Only base 0, slot 1 is treated as the output slot; the index is still checked
            // against doBits.Length.
            if (baseSlotIndexOpt.Value.Item1 == 0 && baseSlotIndexOpt.Value.Item2 == 1)
            {
                int item = baseSlotIndexOpt.Value.Item3;
                if (item >= 0 && item < doBits.Length)
                {
                    return FSharpOption<int>.Some(item);
                }
            }
            return null;
        }
    }
}
