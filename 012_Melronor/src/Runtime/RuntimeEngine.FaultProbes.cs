/*
 * Builds deferred checks that run generated Structured Text under an injected fault. Each probe
 * rewrites one assignment in the ST source by plain string replacement, runs the patched text
 * through runZeroAstStVerifierWithCancellation with the IR, token map and stimulus map it
 * captured, and passes when the first snapshot shows the first work's output flag off. The probes
 * take Unit and keep no shared state, so a caller can hold them and invoke them later.
 * MutexPartnerFinder lets DualSensorCheck find a work's interlocked partner, and the
 * PartialStringApplier classes peel one string argument at a time off curried functions.
 */
using System;
using System.Threading;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Ir;

namespace Melronor.Runtime;

public static partial class RuntimeEngine {
    internal sealed partial class FaultHs02Probe : FSharpFunc<Unit, bool> {
        /// <summary>
        /// Only stores the captured inputs; nothing is run until Invoke, which reads these values
        /// as they were when the probe was built.
        /// </summary>
        internal FaultHs02Probe(ControlProjectIr ir, string firstWid, string firstSid, string stCode, FSharpMap<string, int> baseTokens, FSharpMap<int, FSharpSet<string>> firstStim) {
            this.ir = ir;
            this.firstWid = firstWid;
            this.firstSid = firstSid;
            this.stCode = stCode;
            this.baseTokens = baseTokens;
            this.firstStim = firstStim;
        }

        public override bool Invoke(Unit unitVar0) {
            // An IR with no works counts as a pass and the verifier is not run at all.
            if (ir.Works.IsEmpty) return true;

            // The patch depends on this exact text, spacing included; if the source spells the
            // line differently, Replace changes nothing and the verifier runs the unpatched code.
            // For a sid of "S1", "W_S1_SENSOR_RAW := IO_IN_S1;" becomes two lines that pin the raw
            // sensor and the HS02 fault to TRUE.
            var rawAssign = $"W_{firstSid}_SENSOR_RAW := IO_IN_{firstSid};";
            var patched = stCode.Replace(rawAssign, $"W_{firstSid}_SENSOR_RAW := TRUE;\nW_{firstSid}_FAULT_HS02 := TRUE;");
            // CancellationToken.None means this run cannot be cancelled from inside the probe.
            var snapshots = runZeroAstStVerifierWithCancellation(patched, ir, 2, firstStim, baseTokens, CancellationToken.None);
            // The result only counts when the original source assigns the HS02 fault variable;
            // otherwise the probe reports false, although the verifier has already run.
            if (stCode.Contains($"W_{firstSid}_FAULT_HS02 :=")) {
                return !snapshots[0].outputFlags[firstWid];
            }
            return false;
        }
    }

    /// <summary>
    /// Innermost curried layer: forwards one string to the wrapped function and returns its string
    /// result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class PartialStringApplier1 : FSharpFunc<string, string> {
        public FSharpFunc<string, string> Inner;

        internal PartialStringApplier1(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// Applies the first of two strings and wraps the returned one-argument function in
    /// PartialStringApplier1, so the result still behaves exactly like Inner.Invoke(arg).
    /// </summary>
    [Serializable]
    internal sealed class PartialStringApplier2 : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal PartialStringApplier2(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) => new PartialStringApplier1(Inner.Invoke(arg));
    }

    [Serializable]
    internal sealed class ChatterFilterCheck : FSharpFunc<Unit, bool> {
        public ControlProjectIr ir;
        public string firstWid;
        public string firstSid;
        public string stCode;
        public FSharpMap<string, int> baseTokens;
        public FSharpMap<int, FSharpSet<string>> firstStim;

        internal ChatterFilterCheck(ControlProjectIr ir, string firstWid, string firstSid, string stCode, FSharpMap<string, int> baseTokens, FSharpMap<int, FSharpSet<string>> firstStim) {
            this.ir = ir;
            this.firstWid = firstWid;
            this.firstSid = firstSid;
            this.stCode = stCode;
            this.baseTokens = baseTokens;
            this.firstStim = firstStim;
        }

        public override bool Invoke(Unit unitVar0) {
            if (ir.Works.IsEmpty) return true;

            const string permitsDef = "GLOBAL_GATE_SNAP := MODE_DRIVE_PERMITS_SNAP;";
            // The gate snapshot is forced FALSE, and a reject gate for the first sensor is defined
            // as active while that gate is closed and the work's phase is 0; the probe expects
            // this rejection to keep the output off.
            var patched = stCode.Replace(permitsDef, $"GLOBAL_GATE_SNAP := FALSE;\nW_{firstSid}_REJECT_GATE := (NOT GLOBAL_GATE_SNAP) AND (W_{firstSid}_PHASE = 0);");
            var snapshots = runZeroAstStVerifierWithCancellation(patched, ir, 2, firstStim, baseTokens, CancellationToken.None);
            // Only meaningful when the original source defines the reject gate itself; otherwise
            // the probe fails.
            if (stCode.Contains($"W_{firstSid}_REJECT_GATE :=")) {
                return !snapshots[0].outputFlags[firstWid];
            }
            return false;
        }
    }

    /// <summary>
    /// Same forwarding layer as PartialStringApplier1, produced by PartialStringApplier4.
    /// </summary>
    [Serializable]
    internal sealed class PartialStringApplier3 : FSharpFunc<string, string> {
        public FSharpFunc<string, string> Inner;

        internal PartialStringApplier3(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    [Serializable]
    internal sealed class PartialStringApplier4 : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal PartialStringApplier4(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) => new PartialStringApplier3(Inner.Invoke(arg));
    }

    [Serializable]
    internal sealed class FaultHs01Probe : FSharpFunc<Unit, bool> {
        public ControlProjectIr ir;
        public string firstWid;
        public string firstSid;
        public string stCode;
        public FSharpMap<string, int> baseTokens;
        public FSharpMap<int, FSharpSet<string>> firstStim;

        internal FaultHs01Probe(ControlProjectIr ir, string firstWid, string firstSid, string stCode, FSharpMap<string, int> baseTokens, FSharpMap<int, FSharpSet<string>> firstStim) {
            this.ir = ir;
            this.firstWid = firstWid;
            this.firstSid = firstSid;
            this.stCode = stCode;
            this.baseTokens = baseTokens;
            this.firstStim = firstStim;
        }

        /// <summary>
        /// Unlike the HS02 probe, only the raw sensor is forced TRUE; the HS01 fault is left to the
        /// generated logic, so a pass shows that logic reacting on its own.
        /// </summary>
        public override bool Invoke(Unit unitVar0) {
            if (ir.Works.IsEmpty) return true;

            var rawAssign = $"W_{firstSid}_SENSOR_RAW := IO_IN_{firstSid};";
            var patched = stCode.Replace(rawAssign, $"W_{firstSid}_SENSOR_RAW := TRUE;");
            var snapshots = runZeroAstStVerifierWithCancellation(patched, ir, 2, firstStim, baseTokens, CancellationToken.None);
            if (stCode.Contains($"W_{firstSid}_FAULT_HS01 :=")) {
                return !snapshots[0].outputFlags[firstWid];
            }
            return false;
        }
    }

    /// <summary>
    /// Maps an IrMutex to the other side of the pair when firstWid is one side. For Left "A", Right
    /// "B" and firstWid "B" it yields Some "A"; if both sides equal firstWid, the Left test wins
    /// and returns firstWid itself.
    /// </summary>
    [Serializable]
    internal sealed class MutexPartnerFinder : FSharpFunc<IrMutex, FSharpOption<string>> {
        public string firstWid;

        internal MutexPartnerFinder(string firstWid) {
            this.firstWid = firstWid;
        }

        public override FSharpOption<string> Invoke(IrMutex m) {
            if (string.Equals(m.Left, firstWid)) return FSharpOption<string>.Some(m.Right);
            if (string.Equals(m.Right, firstWid)) return FSharpOption<string>.Some(m.Left);
            return FSharpOption<string>.None;
        }
    }

    /// <summary>
    /// Innermost layer of the PartialStringApplier6 chain, forwarding the last string.
    /// </summary>
    [Serializable]
    internal sealed class PartialStringApplier5 : FSharpFunc<string, string> {
        public FSharpFunc<string, string> Inner;

        internal PartialStringApplier5(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    [Serializable]
    internal sealed class PartialStringApplier6 : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal PartialStringApplier6(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) => new PartialStringApplier5(Inner.Invoke(arg));
    }

    /// <summary>
    /// Last layer of a four-argument chain: PartialStringApplier10 takes the first string and
    /// returns 9, then 8, then this class, whose call yields the final string.
    /// </summary>
    [Serializable]
    internal sealed class PartialStringApplier7 : FSharpFunc<string, string> {
        public FSharpFunc<string, string> Inner;

        internal PartialStringApplier7(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    [Serializable]
    internal sealed class PartialStringApplier8 : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        internal PartialStringApplier8(FSharpFunc<string, FSharpFunc<string, string>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg) => new PartialStringApplier7(Inner.Invoke(arg));
    }

    [Serializable]
    internal sealed class PartialStringApplier9 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        internal PartialStringApplier9(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) => new PartialStringApplier8(Inner.Invoke(arg));
    }

    [Serializable]
    internal sealed class PartialStringApplier10 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        internal PartialStringApplier10(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner) {
            Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg) => new PartialStringApplier9(Inner.Invoke(arg));
    }

    [Serializable]
    internal sealed class DualSensorCheck : FSharpFunc<Unit, bool> {
        public ControlProjectIr ir;
        /// <summary>
        /// The cut IR decides emptiness and supplies the mutex list, while the verifier itself
        /// still runs against ir.
        /// </summary>
        public ControlProjectIr CutProjectIr;
        public string firstWid;
        public string firstSid;
        public string stCode;
        public FSharpMap<string, int> baseTokens;
        public FSharpMap<int, FSharpSet<string>> firstStim;

        internal DualSensorCheck(ControlProjectIr ir, ControlProjectIr cutIr, string firstWid, string firstSid, string stCode, FSharpMap<string, int> baseTokens, FSharpMap<int, FSharpSet<string>> firstStim) {
            this.ir = ir;
            CutProjectIr = cutIr;
            this.firstWid = firstWid;
            this.firstSid = firstSid;
            this.stCode = stCode;
            this.baseTokens = baseTokens;
            this.firstStim = firstStim;
        }

        public override bool Invoke(Unit unitVar0) {
            if (CutProjectIr.Works.IsEmpty) return true;

            // TryPick returns the partner from the first mutex in list order that names the work;
            // F# represents None as null, hence the null test.
            var partner = ListModule.TryPick(new MutexPartnerFinder(firstWid), CutProjectIr.Mutexes);
            string patched;
            if (partner == null) {
                // With no partner, prefixing "TRUE OR" forces the HS02 fault expression true
                // whatever follows, since in ST AND binds tighter than OR: "X AND Y" becomes "TRUE
                // OR X AND Y".
                patched = stCode.Replace($"W_{firstSid}_FAULT_HS02 :=", $"W_{firstSid}_FAULT_HS02 := TRUE OR");
            } else {
                // The partner id goes through CodegenEngine.safeStId so that it matches the
                // variable names the generated code uses.
                var partnerSid = CodegenEngine.safeStId(partner.Value);
                var rawAssign = $"W_{firstSid}_SENSOR_RAW := IO_IN_{firstSid};";
                // Both inputs are driven TRUE ahead of the raw assignment so that it reads them,
                // simulating both interlocked sensors on at once.
                patched = stCode.Replace(rawAssign, $"IO_IN_{firstSid} := TRUE;\nIO_IN_{partnerSid} := TRUE;\nW_{firstSid}_SENSOR_RAW := IO_IN_{firstSid};");
            }
            var snapshots = runZeroAstStVerifierWithCancellation(patched, ir, 2, firstStim, baseTokens, CancellationToken.None);
            // Unlike the other probes, there is no check that a fault assignment exists; the flag
            // decides the result directly.
            return !snapshots[0].outputFlags[firstWid];
        }
    }

    /// <summary>
    /// Forwarding layer that PartialApplyThird wraps around.
    /// </summary>
    [Serializable]
    internal sealed class PartialStringApplier11 : FSharpFunc<string, string> {
        public FSharpFunc<string, string> Inner;

        internal PartialStringApplier11(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    [Serializable]
    internal sealed partial class PartialApplyThird : FSharpFunc<string, FSharpFunc<string, string>> {
        /// <summary>
        /// Curried two-string function whose next application this class handles.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    }
}
