/*
 * Scores each culprit work rank for alerting and provides the small function objects used around
 * that scoring. CulpritRankScorer looks up a rank's evaluated samples and its work entry by
 * WorkId. From these it derives nominal and watchdog durations, feeds per-sample cycle durations
 * to computeWorkOlsRuc against a threshold, and classifies the work as CRITICAL, WARNING or OK.
 * Its seven-item result tuple is what OmegaPairMapper and SoftOmegaSelector take as input: they
 * pull out the optional remaining-cycles figure keyed by WorkId, and the minimum soft omega. The
 * remaining classes wrap curried string-building functions, each applying one argument to its
 * Target and passing the partial result to the next wrapper until two ints produce the final
 * string.
 */
namespace Melronor.Aas
{
    public static partial class EquipmentLifecycleSubmodels
    {
        internal sealed partial class CulpritRankScorer : global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank, global::System.Tuple<Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank, double, double, double, double, global::Microsoft.FSharp.Core.FSharpOption<double>, string>>
        {
            /// <summary>
            /// Returns (rank, nominalMs, meanObservedMs, minSoftOmega, slope, remainingCycles,
            /// status) for one rank. OmegaPairMapper reads Item1 and Item6, and SoftOmegaSelector
            /// reads Item4, so reordering the items breaks both. The method reads the shared
            /// samplesByWork, workById and opts members and assigns none of them.
            /// </summary>
            public override global::System.Tuple<Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank, double, double, double, double, global::Microsoft.FSharp.Core.FSharpOption<double>, string> Invoke(Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank r)
            {
                // A WorkId absent from samplesByWork gives an F# None, which is null here, and the
                // work is then scored as having no samples rather than raising an error.
                var samplesOpt = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, global::Microsoft.FSharp.Collections.FSharpList<Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep>>(r.WorkId, samplesByWork);
                var samples = samplesOpt != null
                    ? samplesOpt.Value
                    : global::Microsoft.FSharp.Collections.FSharpList<Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep>.Empty;

                // Nominal duration comes from the first source that exists: the work entry, else a
                // fixed 100 when there are no samples, else the head sample.
                var workOpt = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, Melronor.Ir.IrWork>(r.WorkId, workById);
                double nominalMs;
                if (workOpt != null)
                {
                    // The work entry's DurationMs is floored at 1, so a known work never yields a
                    // zero or negative nominal duration.
                    nominalMs = global::System.Math.Max(1, workOpt.Value.DurationMs);
                }
                else if (samples.TailOrNull == null)
                {
                    // Used only when there is neither a work entry nor any sample for this WorkId.
                    nominalMs = 100d;
                }
                else
                {
                    // Only the head sample is consulted, and unlike the work-entry path this value
                    // is not floored. It can therefore be zero or negative, which the guard on
                    // driftRatio handles.
                    nominalMs = samples.Head.NominalDurationMs;
                }

                workOpt = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, Melronor.Ir.IrWork>(r.WorkId, workById);
                // The watchdog budget is what getWorkWatchdogMs gives for a known work, floored at
                // 1. Without a work entry it is three times nominalMs, so a nominal of 200 gives
                // 600.
                double watchdogMs;
                if (workOpt != null)
                {
                    watchdogMs = global::System.Math.Max(1, Melronor.Codegen.CodegenEngine.getWorkWatchdogMs(workOpt.Value));
                }
                else
                {
                    watchdogMs = nominalMs * 3d;
                }

                // The alert threshold is the larger of nominal stretched by opts.Lower and
                // watchdog scaled by opts.Upper. Example: nominal 200, Lower 0.2, watchdog 600 and
                // Upper 0.9 give max(240, 540) = 540.
                var threshold = global::System.Math.Max(nominalMs * (1d + opts.Lower), watchdogMs * opts.Upper);
                // Each sample becomes an (int, double) pair through StepCycleDurationSelector,
                // keeping list order. An empty sample list gives an empty pair list.
                var cycleSamples = global::Microsoft.FSharp.Collections.ListModule.Map<Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep, global::System.Tuple<int, double>>(StepCycleDurationSelector.Instance, samples);
                // The result is read as a slope and an optional remaining-cycles count. A None
                // (null) count is treated as absent, not as zero, both by the status rules below
                // and by OmegaPairMapper.
                var ols = computeWorkOlsRuc(threshold, cycleSamples);
                double slope = ols.Item1;
                global::Microsoft.FSharp.Core.FSharpOption<double> remainingCycles = ols.Item2;

                double meanObservedMs;
                // An F# list is empty exactly when its tail reference is null, so this branch
                // means no samples. The mean then equals nominalMs, which makes driftRatio 0.
                if (samples.TailOrNull == null)
                {
                    meanObservedMs = nominalMs;
                }
                else
                {
                    double sum = 0d;
                    int count = 0;
                    // Computes the arithmetic mean of ObservedDurationMs. In this branch count is
                    // at least 1, so the division never divides by zero. Example: 210, 230 and 260
                    // give 700 / 3 ≈ 233.3.
                    foreach (var step in samples)
                    {
                        sum = sum + step.ObservedDurationMs;
                        count = count + 1;
                    }
                    meanObservedMs = sum / count;
                }

                double minSoftOmega;
                if (samples.TailOrNull == null)
                {
                    // With no samples, the rank's own MeanSoftOmegaOk and MeanSoftOmegaNg are
                    // used, and the smaller of the two is taken.
                    minSoftOmega = global::System.Math.Min(r.MeanSoftOmegaOk, r.MeanSoftOmegaNg);
                }
                else
                {
                    // Otherwise the minimum of the per-sample values from StepSoftOmegaSelector is
                    // taken. The running minimum starts at the head, so no sentinel value is
                    // needed and only the tail is scanned.
                    var omegas = global::Microsoft.FSharp.Collections.ListModule.Map<Melronor.Codegen.QualityDppCorrelation.EvaluatedGenealogyStep, double>(StepSoftOmegaSelector.Instance, samples);
                    minSoftOmega = omegas.Head;
                    foreach (var omega in omegas.Tail)
                    {
                        if (omega < minSoftOmega)
                        {
                            minSoftOmega = omega;
                        }
                    }
                }

                // Relative drift of the observed mean from nominal. Example: nominal 200 and mean
                // 250 give 0.25. A nominal of zero or below yields 0 instead of a division by it.
                double driftRatio = nominalMs > 0d ? (meanObservedMs - nominalMs) / nominalMs : 0d;

                string status;
                // Rules run from most severe down, so a rank meeting any CRITICAL condition never
                // falls through to WARNING. CRITICAL needs any fault, a minimum soft omega below
                // 0.7, or a remaining-cycles figure that is present and at most 0.
                if (r.FaultCount > 0 || minSoftOmega < 0.7 || (remainingCycles != null && remainingCycles.Value <= 0d))
                {
                    status = "CRITICAL";
                }
                else if (r.MicroStopCount > 0 || driftRatio >= opts.Lower || minSoftOmega < 0.85 || (remainingCycles != null && remainingCycles.Value <= opts.Step))
                {
                    // WARNING needs any micro-stop, drift of at least opts.Lower, a minimum soft
                    // omega below 0.85, or remaining cycles at most opts.Step. Example: no faults,
                    // omega 0.8 and drift 0.1 with Lower 0.2 is WARNING through the omega test
                    // alone.
                    status = "WARNING";
                }
                else
                {
                    // OK holds only when no condition above matches. A missing remaining-cycles
                    // figure never raises the status by itself.
                    status = "OK";
                }

                // nominalMs is returned as derived, so callers see the floor of 1 or the 100
                // fallback rather than the raw work duration.
                return new global::System.Tuple<Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank, double, double, double, double, global::Microsoft.FSharp.Core.FSharpOption<double>, string>(r, nominalMs, meanObservedMs, minSoftOmega, slope, remainingCycles, status);
            }
        }

        /// <summary>
        /// Returns the double of a (string, double) pair and ignores the string. The pair has the
        /// same shape as the Some values OmegaPairMapper emits.
        /// </summary>
        [global::System.Serializable]
        internal sealed class DurationSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, double>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal DurationSelector()
            {
            }

            public override double Invoke(global::System.Tuple<string, double> tupledArg)
            {
                var a = tupledArg.Item2;
                return a;
            }

            /// <summary>
            /// The selector holds no state, so one shared instance serves every call.
            /// </summary>
            internal static readonly DurationSelector Instance = new DurationSelector();
        }

        /// <summary>
        /// Maps a scored tuple to Some(WorkId, remaining cycles). The value is taken from Item6,
        /// the remaining-cycles option, and the key from the rank in Item1.
        /// </summary>
        [global::System.Serializable]
        internal sealed class OmegaPairMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank, double, double, double, double, global::Microsoft.FSharp.Core.FSharpOption<double>, string>, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, double>>>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal OmegaPairMapper()
            {
            }

            public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, double>> Invoke(global::System.Tuple<Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank, double, double, double, double, global::Microsoft.FSharp.Core.FSharpOption<double>, string> tupledArg)
            {
                var rank = tupledArg.Item1;
                var remaining = tupledArg.Item6;
                // When the scorer produced no remaining-cycles figure, the result is None, which
                // F# represents as null.
                if (remaining == null)
                {
                    return null;
                }
                return global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, double>>.Some(new global::System.Tuple<string, double>(rank.WorkId, remaining.Value));
            }

            internal static readonly OmegaPairMapper Instance = new OmegaPairMapper();
        }

        /// <summary>
        /// Returns Item4 of a scored tuple. This is the minimum soft omega the scorer took from
        /// samples or, without samples, from the rank's OK and NG means.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SoftOmegaSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank, double, double, double, double, global::Microsoft.FSharp.Core.FSharpOption<double>, string>, double>
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal SoftOmegaSelector()
            {
            }

            public override double Invoke(global::System.Tuple<Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank, double, double, double, double, global::Microsoft.FSharp.Core.FSharpOption<double>, string> tupledArg)
            {
                return tupledArg.Item4;
            }

            internal static readonly SoftOmegaSelector Instance = new SoftOmegaSelector();
        }

        /// <summary>
        /// Last link of the first wrapper chain: forwards its int to Target and returns Target's
        /// string unchanged.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntToStringFunc : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
        {
            /// <summary>
            /// The function every call is forwarded to, set once by the constructor.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Target;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntToStringFunc(global::Microsoft.FSharp.Core.FSharpFunc<int, string> target)
            {
                this.Target = target;
            }

            public override string Invoke(int arg70)
            {
                return Target.Invoke(arg70);
            }
        }

        /// <summary>
        /// Applies the first of the two trailing ints to Target and wraps the returned function in
        /// IntToStringFunc, which takes the second int.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CurriedIntFunc : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Target;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CurriedIntFunc(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> target)
            {
                this.Target = target;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg60)
            {
                var a = Target.Invoke(arg60);
                return new IntToStringFunc(a);
            }
        }

        /// <summary>
        /// Takes the last string of the first chain. The function Target returns still needs two
        /// ints and is wrapped in CurriedIntFunc.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CurriedStringIntFunc : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Target;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CurriedStringIntFunc(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> target)
            {
                this.Target = target;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string arg50)
            {
                var a = Target.Invoke(arg50);
                return new CurriedIntFunc(a);
            }
        }

        /// <summary>
        /// Takes a string and wraps Target's result in CurriedStringIntFunc, leaving one string and
        /// two ints to supply.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CurriedStringStringIntFunc : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Target;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CurriedStringStringIntFunc(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> target)
            {
                this.Target = target;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Invoke(string arg40)
            {
                var a = Target.Invoke(arg40);
                return new CurriedStringIntFunc(a);
            }
        }

        /// <summary>
        /// Takes a string and passes on a function that still needs two strings and two ints,
        /// wrapped in CurriedStringStringIntFunc.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CurriedThreeStringFunc : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> Target;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CurriedThreeStringFunc(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> target)
            {
                this.Target = target;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Invoke(string arg30)
            {
                var a = Target.Invoke(arg30);
                return new CurriedStringStringIntFunc(a);
            }
        }

        /// <summary>
        /// Takes a string and hands Target's result to CurriedThreeStringFunc, leaving three
        /// strings and two ints.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CurriedFourStringFunc : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>> Target;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CurriedFourStringFunc(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>> target)
            {
                this.Target = target;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> Invoke(string arg20)
            {
                var a = Target.Invoke(arg20);
                return new CurriedThreeStringFunc(a);
            }
        }

        /// <summary>
        /// Entry of the first chain: a function of five strings, then two ints. Each Invoke
        /// supplies one argument and returns the next wrapper. Supplying all seven arguments in
        /// order yields exactly Target's string, because every link only forwards and adds no
        /// formatting of its own.
        /// </summary>
        [global::System.Serializable]
        internal sealed class AlertMessageFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>> Target;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal AlertMessageFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>> target)
            {
                this.Target = target;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>> Invoke(string arg10)
            {
                var a = Target.Invoke(arg10);
                return new CurriedFourStringFunc(a);
            }
        }

        /// <summary>
        /// Last link of the second chain: passes its int to Target and returns Target's string,
        /// just as IntToStringFunc does in the first chain.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntToStringThunk : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Target;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal IntToStringThunk(global::Microsoft.FSharp.Core.FSharpFunc<int, string> target)
            {
                this.Target = target;
            }

            public override string Invoke(int arg70)
            {
                return Target.Invoke(arg70);
            }
        }

        /// <summary>
        /// Takes the first of the two ints and wraps Target's result in IntToStringThunk for the
        /// second.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CurriedIntThunk : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Target;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CurriedIntThunk(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> target)
            {
                this.Target = target;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg60)
            {
                var a = Target.Invoke(arg60);
                return new IntToStringThunk(a);
            }
        }

        /// <summary>
        /// Takes the final string of the second chain and wraps the remaining two-int function in
        /// CurriedIntThunk.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CurriedStringIntThunk : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Target;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CurriedStringIntThunk(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> target)
            {
                this.Target = target;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string arg50)
            {
                var a = Target.Invoke(arg50);
                return new CurriedIntThunk(a);
            }
        }

        /// <summary>
        /// Takes a string and wraps Target's result in CurriedStringIntThunk, leaving one string
        /// and two ints.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CurriedStringStringIntThunk : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Target;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CurriedStringStringIntThunk(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> target)
            {
                this.Target = target;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Invoke(string arg40)
            {
                var a = Target.Invoke(arg40);
                return new CurriedStringIntThunk(a);
            }
        }

        /// <summary>
        /// Entry of the second chain: a function of three strings, then two ints. Its Invoke
        /// returns CurriedStringStringIntThunk, which leads on to CurriedStringIntThunk,
        /// CurriedIntThunk and IntToStringThunk, one argument each. The links forward values
        /// unchanged, so the result matches calling Target directly with the same arguments.
        /// </summary>
        [global::System.Serializable]
        internal sealed class AlertMessageFormatterCurried : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> Target;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal AlertMessageFormatterCurried(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> target)
            {
                this.Target = target;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Invoke(string arg30)
            {
                var a = Target.Invoke(arg30);
                return new CurriedStringStringIntThunk(a);
            }
        }

        [global::System.Serializable]
        internal sealed partial class CurriedAlertFormatterFourArgs : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>
        {
            /// <summary>
            /// Holds a function of four strings, then two ints, the shape CurriedFourStringFunc
            /// accepts. It is stored exactly as passed to the constructor.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal CurriedAlertFormatterFourArgs(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>> inner)
            {
                this.Inner = inner;
            }
        }
    }
}
