using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Text.Json;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Runtime;
using static Melronor.Runtime.ProductionManagement;

namespace Melronor.Host
{
    public static partial class HostProduction
    {
        /// Indented output for the persisted summary and checkpoint files (line endings are turned into "\n" by the callers).
        internal static readonly JsonSerializerOptions indentedJsonOpts = new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        /// Writes the text as BOM-less UTF-8 to a temporary file beside the target and moves it into place.
        internal static void writeFileAtomicLf(string path, string text)
        {
            var dir = Path.GetDirectoryName(Path.GetFullPath(path));
            if (!string.IsNullOrEmpty(dir))
                Directory.CreateDirectory(dir);
            var tmp = path + ".tmp";
            File.WriteAllText(tmp, text, Serialization.DownloadCache.Utf8NoBom);
            File.Move(tmp, path, true);
        }

        /// Browser origins allowed on the production API: the own domain and loopback hosts (the same hosts HostRtspRelay.IsKnownOrigin accepts).
        internal static bool isAllowedCorsOriginHost(string host)
        {
            var h = (host ?? "").ToLowerInvariant();
            return h == "vallezo.ai" || h.EndsWith(".vallezo.ai", StringComparison.Ordinal)
                || h == "localhost" || h == "127.0.0.1" || h == "::1" || h == "[::1]";
        }

        /// The execution modes ValidateExecutionMode knows, each with whether production evaluate runs it.
        internal static JsonObject buildModeCapabilitiesJson(FSharpOption<string> execModeOpt)
        {
            var modes = new JsonArray();
            foreach (var mode in new[] { "MILS_MODEL", "SILS_MODEL_PLANT", "DS_SILS", "SILS", "DS_REAL", "PLC_REAL", "REAL_CONTROL", "HILS" })
            {
                var err = ValidateExecutionMode(FSharpOption<string>.Some(mode), null);
                var m = new JsonObject { ["executionMode"] = mode, ["supported"] = err == null };
                if (err != null)
                    m["code"] = err.Value.Item2;
                modes.Add(m);
            }
            var caps = new JsonObject { ["modes"] = modes };
            if (execModeOpt != null)
            {
                var err = ValidateExecutionMode(execModeOpt, null);
                caps["executionMode"] = execModeOpt.Value;
                caps["supported"] = err == null;
                if (err != null)
                    caps["error"] = new JsonObject { ["code"] = err.Value.Item2, ["message"] = err.Value.Item3 };
            }
            return caps;
        }

        /// Ties on FromScan: ToScan, Kind, TargetWorkId, Detail, then the soft-omega option.
        internal static int CompareFaultRules(FaultInjectionRule self, FaultInjectionRule other, Unit unitVar) =>
            CompareFaultRulesWith(LanguagePrimitives.GenericComparer, self, other, null);

        internal static int CompareFaultRulesWith(IComparer comp, FaultInjectionRule self, FaultInjectionRule other, Unit unitVar)
        {
            int result = self.ToScanValue.CompareTo(other.ToScanValue);
            if (result != 0) return result;
            result = string.CompareOrdinal(self.KindText, other.KindText);
            if (result != 0) return result;
            result = string.CompareOrdinal(self.TargetWorkIdText, other.TargetWorkIdText);
            if (result != 0) return result;
            result = string.CompareOrdinal(self.DetailText, other.DetailText);
            if (result != 0) return result;
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<double>>(comp, self.SoftOmegaOptionValue, other.SoftOmegaOptionValue);
        }

        internal static int HashFaultRule(IEqualityComparer comp, FaultInjectionRule self, Unit unitVar)
        {
            int Mix(int current, int value) => -1640531527 + (value + ((current << 6) + (current >> 2)));
            int hash = 0;
            hash = Mix(hash, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<double>>(comp, self.SoftOmegaOptionValue));
            hash = Mix(hash, self.DetailText == null ? 0 : self.DetailText.GetHashCode());
            hash = Mix(hash, self.TargetWorkIdText == null ? 0 : self.TargetWorkIdText.GetHashCode());
            hash = Mix(hash, self.KindText == null ? 0 : self.KindText.GetHashCode());
            hash = Mix(hash, self.ToScanValue);
            hash = Mix(hash, self.FromScanValue);
            return hash;
        }

        /// True when the interlock's expression lets the work run (same call as SilsLifecycleControl's interlock check).
        internal sealed class InterlockGuardCheck : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, bool>
        {
            public ControlProjectIr ir;
            public Dictionary<string, ScalarExpression> compiledGuards;
            public FSharpRef<FSharpMap<string, ScalarValue>> scanEnv;

            internal InterlockGuardCheck(ControlProjectIr ir, Dictionary<string, ScalarExpression> compiledGuards, FSharpRef<FSharpMap<string, ScalarValue>> scanEnv)
            {
                this.ir = ir;
                this.compiledGuards = compiledGuards;
                this.scanEnv = scanEnv;
            }

            public override bool Invoke(Tuple<IrWork, IrInterlockSpec> interlock) =>
                EvaluateWorkGuard(ir, compiledGuards, scanEnv, interlock.Item1, true, FSharpOption<string>.Some(interlock.Item2.Expr));
        }

        internal sealed partial class IntQuintFormatterFactory
        {
            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>> Invoke(int argument) =>
                new IntQuadFormatterFactory(Closure.Invoke(argument));
        }

        /// Last long stage of the LongArgBinderStep chain: applies one long and hands the rest back.
        [Serializable]
        internal sealed class OptionalDoubleBinder : FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>>>>>>>>
        {
            public FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>>>>>>>> nextStage;

            internal OptionalDoubleBinder(FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>>>>>>>> nextStage)
            {
                this.nextStage = nextStage;
            }

            public override FSharpFunc<long, FSharpFunc<long, FSharpFunc<long, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<long, FSharpFunc<long, FSharpFunc<FSharpOption<double>, FSharpFunc<FSharpOption<double>, string>>>>>>>>>>>>>> Invoke(long arg) =>
                nextStage.Invoke(arg);
        }

        internal sealed partial class UnhandledExceptionSeq
        {
            /// The exception is not handled here: it is rethrown with its original stack.
            public override IEnumerable<int> Invoke(Exception e)
            {
                ExceptionDispatchInfo.Capture(e).Throw();
                return null;
            }
        }

        internal sealed partial class ScriptInvocationClosure
        {
            /// Runs `exeName scriptPath args...` with stdinText on stdin and reads stdout as one JSON object;
            /// a start failure, a non-zero exit or output that is no JSON object gives Error.
            public override FSharpResult<JsonObject, string> Invoke(IEnumerable<string> args)
            {
                try
                {
                    var psi = new System.Diagnostics.ProcessStartInfo(exeName)
                    {
                        UseShellExecute = false,
                        CreateNoWindow = true,
                        RedirectStandardInput = true,
                        RedirectStandardOutput = true,
                        RedirectStandardError = true,
                        StandardInputEncoding = Serialization.DownloadCache.Utf8NoBom,
                        StandardOutputEncoding = Serialization.DownloadCache.Utf8NoBom,
                        StandardErrorEncoding = Serialization.DownloadCache.Utf8NoBom
                    };
                    psi.ArgumentList.Add(scriptPath);
                    foreach (var a in args)
                        psi.ArgumentList.Add(a);
                    using var p = System.Diagnostics.Process.Start(psi);
                    if (p == null)
                        return FSharpResult<JsonObject, string>.NewError(exeName + " did not start");
                    var errTask = p.StandardError.ReadToEndAsync();
                    p.StandardInput.Write(stdinText);
                    p.StandardInput.Close();
                    var stdout = p.StandardOutput.ReadToEnd();
                    p.WaitForExit();
                    var stderr = errTask.Result;
                    if (p.ExitCode != 0)
                        return FSharpResult<JsonObject, string>.NewError($"{exeName} exited with {p.ExitCode}: {stderr.Trim()}");
                    if (JsonNode.Parse(stdout) is JsonObject o)
                        return FSharpResult<JsonObject, string>.NewOk(o);
                    return FSharpResult<JsonObject, string>.NewError(exeName + " output is not a JSON object");
                }
                catch (Exception ex)
                {
                    return FSharpResult<JsonObject, string>.NewError(ex.Message);
                }
            }
        }
    }

    public static partial class HostProductionSils
    {
        internal sealed partial class AfterStateFilter
        {
            public ScanState afterState;

            internal AfterStateFilter(ScanState afterState) { this.afterState = afterState; }
        }

        /// True for a call made by the work whose ledger entry has not reached a terminal phase
        /// (Succeeded, Cancelled, Bypassed); a call not yet in the ledger is still pending.
        internal sealed class IsPendingCallFor : FSharpFunc<MilsCall, bool>
        {
            public FSharpMap<string, MilsCallState> ledger;
            public IrWork w;

            internal IsPendingCallFor(FSharpMap<string, MilsCallState> ledger, IrWork w) { this.ledger = ledger; this.w = w; }

            public override bool Invoke(MilsCall c)
            {
                if (!string.Equals(c.Caller, w.Id))
                    return false;
                var st = MapModule.TryFind(c.Id, ledger);
                if (st == null)
                    return true;
                var ph = st.Value.Phase;
                return !(ph == "Succeeded" || ph == "Cancelled" || ph == "Bypassed");
            }
        }
    }
}
