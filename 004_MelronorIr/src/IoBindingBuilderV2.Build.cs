using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir
{
    public static partial class IoBindingBuilderV2
    {
        /// <summary>
        /// Channel key of a channel name: a direct address ("%ix0.0") is compared upper-case, any
        /// other name as written; surrounding blanks never count.
        /// </summary>
        internal static string cuw(string channelName)
        {
            string text = channelName.Trim();
            return text.StartsWith("%", StringComparison.Ordinal) ? text.ToUpperInvariant() : text;
        }

        /// <summary>
        /// The works a call drives when it observes another work than the one it starts: the
        /// started work first, then the observed one.
        /// </summary>
        internal static FSharpList<IrWork> cvc(ControlProjectIr ir, IrWork entryWork, IrWork observedWork, Unit unitVar) =>
            FSharpList<IrWork>.Cons(entryWork, FSharpList<IrWork>.Cons(observedWork, FSharpList<IrWork>.Empty));

        /// <summary>
        /// The I/O binding plan of a project: one channel per physical or logical input and output
        /// that the works of the active systems declare (their own specs, their calls' specs and
        /// the specs of the passive works those calls drive), the string table shared with the
        /// join registers, and the HMI interface symbols.
        /// </summary>
        public static IoBindingPlanV2 build(SdfDocument sdf, ControlProjectIr ir)
        {
            var usedSymbols = new HashSet<string>(StringComparer.Ordinal);
            FSharpList<string> activeSysIds = ir.ActiveSystems;
            var channelsByKey = new Dictionary<string, IoChannelBindingV2>(StringComparer.Ordinal);
            // The fixed HMI names are claimed first, so no channel symbol can take one of them.
            string[] hmiNames = hmiSymbolNames();
            foreach (string name in hmiNames)
                usedSymbols.Add(name);

            void bindSpecs(string logicalOwner, IrWork writer, FSharpOption<string> callIdOpt, FSharpList<string> ioSpecs, FSharpOption<string> contactOpt)
            {
                ParsedIoSummary parsed = StructuredIoSpec.parseSpecs(ioSpecs);
                FSharpOption<string> polarity = contactOpt ?? parsed.ContactOpt;
                foreach (AstInputSpec input in parsed.Inputs)
                    ensureInputChannel(usedSymbols, activeSysIds, channelsByKey, logicalOwner, input.ChannelOpt, input.DataType, polarity);
                foreach (AstOutputSpec output in parsed.Outputs)
                    addOutputWriter(usedSymbols, activeSysIds, channelsByKey, logicalOwner, writer, callIdOpt, output);
            }

            foreach (IrWork w in ir.Works)
            {
                if (!listContains(w.SystemName, w, activeSysIds))
                    continue;
                bindSpecs(w.QualifiedId, w, null, w.IoSpecs, null);
                foreach (IrCallSpec cb in w.CallBindings)
                {
                    FSharpOption<string> callId = FSharpOption<string>.Some(cb.CallId);
                    bindSpecs(cb.CallId, w, callId, cb.IoSpecs, cb.ContactOpt);
                    FSharpOption<IrWork> target = tryFindTargetWork(ir, cb);
                    if (target == null || listContains(target.Value.SystemName, target.Value, activeSysIds))
                        continue;
                    foreach (IrWork tw in worksForCall(ir, cb, target.Value))
                        bindSpecs(tw.QualifiedId, tw, callId, tw.IoSpecs, null);
                }
            }
            FSharpList<IoChannelBindingV2> channels = ListModule.OfSeq(channelsByKey.Values);

            StringInternTable stringTable = internStrings(ir, channels);
            HmiInterfacePlan hmiPlan = hmiInterfacePlan(usedSymbols, hmiNames, ir, channels);
            FSharpMap<string, string> prefixes = MapModule.Empty<string, string>();
            foreach (IrWork w in ir.Works)
            {
                if (!prefixes.ContainsKey(w.Id))
                    prefixes = prefixes.Add(w.Id, IecSym2.mintUniqueSymbol(usedSymbols, "W", w.Id, true));
            }

            var canonical = new StringBuilder();
            foreach (IoChannelBindingV2 ch in channels)
            {
                canonical.Append(ch.ChannelUid).Append('|').Append(ch.LogicalPath).Append('|')
                    .Append(ch.Direction.IsIoDirOutput ? "OUT" : "IN").Append('|').Append(ch.PlcSymbol).Append('|')
                    .Append(ch.PlcAddressOpt == null ? "" : ch.PlcAddressOpt.Value).Append('|')
                    .Append(ch.PlantChannel == null ? "" : ch.PlantChannel.Value).Append('|')
                    .Append(ch.DataType.Tag).Append('|').Append(ch.Polarity.Tag).Append('|')
                    .Append(string.Join(",", ch.Writers.Select(wr => wr.WriterWorkId))).Append('\n');
            }
            return new IoBindingPlanV2("melronor-io-binding/2.0", "2.0", sha256Text(canonical.ToString()), activeSysIds, channels, stringTable, hmiPlan, prefixes);
        }

        internal static string sha256Text(string text) =>
            "sha256:" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();

        /// <summary>
        /// The project's string literals with the codes the join registers use (ClosedInitialGuard
        /// joinSymbols, 1-based; 0 is the empty register), plus those the I/O specs name, which take
        /// the next free codes in the same table.
        /// </summary>
        internal static StringInternTable internStrings(ControlProjectIr ir, FSharpList<IoChannelBindingV2> channels)
        {
            Tuple<object, Dictionary<string, int>, Dictionary<long, int>> symbols = ClosedInitialGuard.joinSymbolCache.GetValue(ir, ClosedInitialGuard.joinSymbols);
            var extra = new SortedSet<string>(StringComparer.Ordinal);
            foreach (IoChannelBindingV2 ch in channels)
            {
                foreach (ScalarValue v in new[] { ch.InitialValue, ch.ReleaseValue, ch.SafeValue })
                    if (v is ScalarValue.StringValue s)
                        extra.Add(s.Item);
            }
            lock (symbols.Item1)
            {
                foreach (string s in extra)
                {
                    if (!symbols.Item2.ContainsKey(s))
                        symbols.Item2[s] = symbols.Item2.Count + 1;
                }
                FSharpMap<string, int> toId = MapModule.OfSeq(symbols.Item2.Select(kv => Tuple.Create(kv.Key, kv.Value)));
                FSharpMap<int, string> toLiteral = MapModule.OfSeq(symbols.Item2.Select(kv => Tuple.Create(kv.Value, kv.Key)));
                return new StringInternTable(toId, toLiteral);
            }
        }

        /// <summary>
        /// The fixed HMI interface symbols in HmiInterfacePlan field order (heartbeat .. cycle
        /// count), named as the PLC programs and runtimes that read them declare them.
        /// </summary>
        internal static string[] hmiSymbolNames() => new[]
        {
            "HMI_HEARTBEAT_IN", "HMI_COMM_OK", "HMI_COMM_SILENCE_MS", "HMI_PB_ESTOP", "HMI_PB_MODE_AUTO", "HMI_PB_MODE_MANUAL",
            "HMI_PB_START", "HMI_PB_STOP", "HMI_PB_HOLD", "HMI_PB_STEP", "HMI_PB_SINGLE_CYCLE", "HMI_PB_HOMING",
            "HMI_PB_ALARM_RESET", "HMI_PB_BUZZER_STOP", "HMI_ST_MODE_AUTO", "HMI_ST_MANUAL", "HMI_ST_AUTO_RUN", "HMI_ST_HOLD",
            "HMI_AT_ORIGIN", "HMI_LAMP_RED", "HMI_LAMP_AMBER", "HMI_LAMP_GREEN", "HMI_BUZZER_OUT", "HMI_FIRST_FAULT_CODE",
            "HMI_SILENT_STOP_ACTIVE", "HMI_SILENT_STOP_WORK_CODE", "HMI_CYCLE_COUNT",
        };

        /// <summary>
        /// The HMI interface: the fixed symbols, one jog binding per work that writes an output
        /// (peers from the mutexes, zone peers from the zone mutexes, its own interlocks) and one
        /// writable parameter per project variable.
        /// </summary>
        internal static HmiInterfacePlan hmiInterfacePlan(HashSet<string> usedSymbols, string[] n, ControlProjectIr ir, FSharpList<IoChannelBindingV2> channels)
        {
            const string schema = "melronor-hmi-interface/1.0";
            var jogs = new List<HmiJogTagBinding>();
            foreach (IrWork w in ir.Works)
            {
                IoChannelBindingV2 output = channels.FirstOrDefault(ch => ch.Direction.IsIoDirOutput && ch.Writers.Any(wr => string.Equals(wr.WriterWorkId, w.Id, StringComparison.Ordinal)));
                if (output == null)
                    continue;
                FSharpList<string> peers = ListModule.OfSeq(ir.Mutexes
                    .SelectMany(m => string.Equals(m.Left, w.Id, StringComparison.Ordinal) ? new[] { m.Right } : string.Equals(m.Right, w.Id, StringComparison.Ordinal) ? new[] { m.Left } : new string[0])
                    .Distinct());
                FSharpList<string> zonePeers = ListModule.OfSeq(ir.ZoneMutexes
                    .Where(z => z.Members.Contains(w.Id))
                    .SelectMany(z => z.Members)
                    .Where(id => !string.Equals(id, w.Id, StringComparison.Ordinal))
                    .Distinct());
                FSharpList<Tuple<string, FSharpOption<string>>> interlocks = ListModule.OfSeq(w.Interlocks.Select(i => Tuple.Create(i.Expr, i.ReasonOpt)));
                jogs.Add(new HmiJogTagBinding(w.Id, w.SourceName, w.SystemName, w.FlowName,
                    IecSym2.mintUniqueSymbol(usedSymbols, "HMI_JOG_REQ", w.Id, true),
                    IecSym2.mintUniqueSymbol(usedSymbols, "HMI_JOG_GRANT", w.Id, true),
                    peers, zonePeers, FSharpOption<string>.Some(output.PlcSymbol), false, interlocks));
            }
            var parameters = new List<HmiWritableParamBinding>();
            foreach (IrScopedVariable v in ir.Variables)
            {
                // A variable whose type did not resolve has no value the HMI could write.
                if (v.Field.Kind == null)
                    continue;
                parameters.Add(new HmiWritableParamBinding(v.QualifiedName, v.Field.Name, v.Field.Kind.Value,
                    IecSym2.mintUniqueSymbol(usedSymbols, "HMI_WP_REQ", v.QualifiedName, true),
                    IecSym2.mintUniqueSymbol(usedSymbols, "HMI_WP_VAL", v.QualifiedName, true),
                    IecSym2.mintUniqueSymbol(usedSymbols, "HMI_WP_APPLIED", v.QualifiedName, true),
                    null, null));
            }
            return new HmiInterfacePlan(schema, sha256Text(schema + "\n" + string.Join("\n", n)),
                n[0], n[1], n[2], n[3], n[4], n[5], n[6], n[7], n[8], n[9], n[10], n[11], n[12], n[13], n[14], n[15], n[16], n[17],
                n[18], n[19], n[20], n[21], n[22], n[23], n[24], n[25], n[26],
                ListModule.OfSeq(jogs), ListModule.OfSeq(parameters));
        }
    }
}
