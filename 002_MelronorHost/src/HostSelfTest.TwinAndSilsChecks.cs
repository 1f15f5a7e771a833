/*
 * Self-test checks for the host. One verifies a built AASX twin package and the metadata in its
 * spatial submodel. The other runs a series of Gate 2i checks on a compiled SILS RT bundle: sealed
 * hashes, plan extraction, rejection of a tampered plan, and several closed-loop runs that must
 * report expected verdicts. Both checks read ResultValue straight from a Result the caller has
 * already matched as Ok. Failures raise exceptions, either directly or through F#'s
 * format-then-fail helper. The file also defines two single-string exception types that compare
 * equal by payload, and a function object that rebuilds an IrWork.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.Serialization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Melronor.Aas;
using Melronor.Runtime;
using Melronor.Rt;

namespace Melronor.Host
{
    public static partial class HostSelfTest
    {
        /// <summary>
        /// Precondition: matchValue is the Ok case of the twin build; unitVar is never read. The
        /// check passes silently and raises an exception on any failure.
        /// </summary>
        internal static void VerifyTwinPackage(FSharpResult<AasxBuildResult, Tuple<string, string>> matchValue, Unit unitVar)
        {
            AasxBuildResult build = matchValue.ResultValue;
            // The package bytes are inspected and verified again rather than trusting the
            // in-memory build result, so a packaging defect shows up even when the build reported
            // success.
            FSharpResult<VerifiedAasxPackage, Tuple<string, string>> verified = AasxPackageEngine.inspectAndVerify(build.AasxBytes);
            if (verified.IsError)
            {
                // The format takes two curried %s arguments, filled in order from the error tuple:
                // Item1 first, then Item2.
                FSharpFunc<string, FSharpFunc<string, Unit>> fail = PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, FSharpFunc<string, Unit>>, Unit>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, Unit>>, Unit, string, Unit, Tuple<string, string>>("AasxPackageEngine.inspectAndVerify (twin 1.1) failed: %s (%s)"));
                fail.Invoke(verified.ErrorValue.Item1).Invoke(verified.ErrorValue.Item2);
                return;
            }

            VerifiedAasxPackage package = verified.ResultValue;
            // TryFind returns the first submodel that the filter accepts. F# represents None as
            // null, so the null test below means no submodel matched.
            FSharpOption<AasSubmodelDoc> spatial = ListModule.TryFind<AasSubmodelDoc>(SpatialKinematicsFilter.Default, package.Submodels);
            if (spatial == null)
            {
                throw new Exception("Spatial3DAndKinematics missing in twin 1.1 AASX");
            }

            AasSubmodelDoc submodel = spatial.Value;
            FSharpMap<string, string> elements = submodel.Elements;

            // The lookup is exact and ordinal. A missing key gives false, and so does any
            // different text: values are stored as strings, so "02" would not match "2".
            bool HasElement(string key, string expected)
            {
                return elements.TryGetValue(key, out string value) && string.Equals(value, expected);
            }

            // All three entries must be present with exactly these values. If any one is missing
            // or differs, the whole element map is printed with %A in the failure message.
            if (!(HasElement("PartAuthorityContract", "PART-AUTHORITY-3")
                  && HasElement("PartSpecCount", "2")
                  && HasElement("CarrierOrbitCount", "1")))
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<FSharpMap<string, string>, Unit>, Unit>(
                    new PrintfFormat<FSharpFunc<FSharpMap<string, string>, Unit>, Unit, string, Unit, FSharpMap<string, string>>("Spatial3DAndKinematics fractal/part metadata mismatch: %A")).Invoke(elements);
            }
        }

        /// <summary>
        /// Precondition: matchValue is the Ok case of the bundle compile; unitVar is never read.
        /// The checks run in order and stop at the first one that raises. Runs that expect a plant
        /// receive a one-element list holding servoPlant.
        /// </summary>
        internal static void RunSilsGateChecks(string servoSrc, PlantProgram servoPlant, FSharpResult<DsRtSilsRuntime.CompiledSilsRtBundle, Tuple<string, string>> matchValue, Unit unitVar)
        {
            // The first gate needs three things. The core plan must be at least 60 bytes, since a
            // 59-byte plan fails. Its hash must carry the "sha256:" prefix. Its hash must also
            // differ from the IoBinding hash.
            DsRtSilsRuntime.CompiledSilsRtBundle bundle = matchValue.ResultValue;

            // Gate 2i: Distinct CorePlan and IoBinding
            if (bundle.CorePlanBytes.Length < 60 || !bundle.CorePlanSha256.StartsWith("sha256:") || string.Equals(bundle.CorePlanSha256, bundle.IoBindingSha256))
            {
                throw new Exception("Gate 2i violation: CorePlanV2 and IoBinding hashes were not distinctly sealed");
            }

            // The core plan extracted from the full PlanBytes must be byte-for-byte equal to the
            // CorePlanBytes stored separately. F# generic equality compares arrays element by
            // element. An Error result fails the gate as well.
            FSharpResult<byte[], string> extracted = RtHils.extractCorePlanV2Bytes(new ReadOnlySpan<byte>(bundle.PlanBytes));
            if (!(extracted.IsOk && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<byte[]>(extracted.ResultValue, bundle.CorePlanBytes)))
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<FSharpResult<byte[], string>, Unit>, Unit>(
                    new PrintfFormat<FSharpFunc<FSharpResult<byte[], string>, Unit>, Unit, string, Unit, FSharpResult<byte[], string>>("Gate 2i violation: extractCorePlanV2Bytes mismatch (%A)")).Invoke(extracted);
            }

            // Working on a copy leaves the bundle's PlanBytes unchanged for the later steps. All
            // bits of the middle byte are flipped: with 200 bytes, index 100 changes from 0x3C to
            // 0xC3.
            byte[] tamperedPlan = ArrayModule.Copy(bundle.PlanBytes);
            int midIdx = tamperedPlan.Length / 2;
            tamperedPlan[midIdx] = (byte)(tamperedPlan[midIdx] ^ 0xFF);
            FSharpResult<RtHils.RtExecPlanV2, string> decoded = RtHils.decodeExecPlanV2(new ReadOnlySpan<byte>(tamperedPlan));
            // Only this exact error code counts as a pass. A successful decode, or an error with
            // any other code, fails the gate.
            if (!(decoded.IsError && string.Equals(decoded.ErrorValue, "RT_EXEC_PLAN_CRC_MISMATCH")))
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<FSharpResult<RtHils.RtExecPlanV2, string>, Unit>, Unit>(
                    new PrintfFormat<FSharpFunc<FSharpResult<RtHils.RtExecPlanV2, string>, Unit>, Unit, string, Unit, FSharpResult<RtHils.RtExecPlanV2, string>>("Gate 2i violation: tampered ExecPlanV2 was not rejected with CRC mismatch (%A)")).Invoke(decoded);
            }

            // Unbound closed-loop DS_RT_PC run
            DsRtSilsRuntime.DsRtSilsRunSummary unbSummary = DsRtSilsRuntime.runClosedLoop("selftest-unbound", servoSrc, FSharpList<PlantProgram>.Empty, "model", "model", 10, 50);
            // With an empty plant list, the run must be UNSUPPORTED with reason UNBOUND_PLANT, and
            // it must not use the model step. ReasonCodeOpt being non-null means it is Some.
            bool unboundOk = string.Equals(unbSummary.Verdict, "UNSUPPORTED")
                             && unbSummary.ReasonCodeOpt != null
                             && string.Equals(unbSummary.ReasonCodeOpt.Value, "UNBOUND_PLANT")
                             && unbSummary.UsesModelStep == 0;
            if (!unboundOk)
            {
                FSharpFunc<string, FSharpFunc<FSharpOption<string>, Unit>> fail = PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, FSharpFunc<FSharpOption<string>, Unit>>, Unit>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<FSharpOption<string>, Unit>>, Unit, string, Unit, Tuple<string, FSharpOption<string>>>("Gate 2i violation: unbound plant did not return UNSUPPORTED/UNBOUND_PLANT (%s / %A)"));
                fail.Invoke(unbSummary.Verdict).Invoke(unbSummary.ReasonCodeOpt);
            }

            // Servo closed-loop DS_RT_PC run
            DsRtSilsRuntime.DsRtSilsRunSummary rtSummary = DsRtSilsRuntime.runClosedLoop("selftest-servo-rt", servoSrc, FSharpList<PlantProgram>.Cons(servoPlant, FSharpList<PlantProgram>.Empty), "plant-servo", "model", 10, 400);
            // The servo run must pass, complete, use zero model steps, and report the same core
            // plan hash as the bundle. That hash match ties the run to the plan sealed above. The
            // failure message prints only the verdict, the completion flag and the model-step
            // count.
            if (!string.Equals(rtSummary.Verdict, "PASS") || !rtSummary.Completed || rtSummary.UsesModelStep != 0 || !string.Equals(rtSummary.CorePlanSha256, bundle.CorePlanSha256))
            {
                FSharpFunc<string, FSharpFunc<bool, FSharpFunc<int, Unit>>> fail = PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, FSharpFunc<bool, FSharpFunc<int, Unit>>>, Unit>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<bool, FSharpFunc<int, Unit>>>, Unit, string, Unit, Tuple<string, bool, int>>("Gate 2i violation: DS_RT_PC Engine SILS failed on servo (%s / completed=%b / modelStep=%d)"));
                fail.Invoke(rtSummary.Verdict).Invoke(rtSummary.Completed).Invoke(rtSummary.UsesModelStep);
            }

            // Servo closed-loop Independent XILS comparison
            XilsEquivalenceRuntime.EquivalenceSummary eqSummary = XilsEquivalenceRuntime.runIndependentClosedLoopComparisonWithPeriod("selftest-servo-eq", servoSrc, FSharpList<PlantProgram>.Cons(servoPlant, FSharpList<PlantProgram>.Empty), "plant-servo", "model", 10, 400, new SilsExecutionOptions(FSharpOption<int>.Some(10000), FSharpList<SilsSensorSequence>.Empty), false);
            // The independent comparison must pass and must report no first divergence. The
            // failure message shows the verdict and the reason code.
            if (!string.Equals(eqSummary.Verdict, "PASS") || eqSummary.FirstDivergenceOpt != null)
            {
                FSharpFunc<string, FSharpFunc<FSharpOption<string>, Unit>> fail = PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, FSharpFunc<FSharpOption<string>, Unit>>, Unit>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<FSharpOption<string>, Unit>>, Unit, string, Unit, Tuple<string, FSharpOption<string>>>("Gate 2i violation: XilsEquivalenceRuntime failed on servo (%s / %A)"));
                fail.Invoke(eqSummary.Verdict).Invoke(eqSummary.ReasonCodeOpt);
            }

            // Servo closed-loop Artifact RT SILS
            SilsArtifactExternalIec.StudioArtifactSilsSummary artSummary = SilsArtifactExternalIec.runStudioArtifactSilsWithPrepared("selftest-servo-art", "servo.ds2", servoSrc, FSharpList<PlantProgram>.Cons(servoPlant, FSharpList<PlantProgram>.Empty), "plant-servo", "model", 10, 400, true, 8, null);
            // The artifact run must pass, must report the ST and LD runs as equivalent, and must
            // use zero model steps.
            if (!string.Equals(artSummary.Verdict, "PASS") || !artSummary.StLdEquivalent || artSummary.UsesModelStep != 0)
            {
                FSharpFunc<string, FSharpFunc<bool, Unit>> fail = PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, FSharpFunc<bool, Unit>>, Unit>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<bool, Unit>>, Unit, string, Unit, Tuple<string, bool>>("Gate 2i violation: DS_ARTIFACT_RT ST+LD lockstep failed on servo (%s / eq=%b)"));
                fail.Invoke(artSummary.Verdict).Invoke(artSummary.StLdEquivalent);
            }

            // Servo closed-loop External IEC comparison
            SilsArtifactExternalIec.StudioArtifactSilsSummary extSummary = SilsArtifactExternalIec.runExternalIecClosedLoop("selftest-servo-ext", servoSrc, FSharpList<PlantProgram>.Cons(servoPlant, FSharpList<PlantProgram>.Empty), "plant-servo", "model", 10, 400, FSharpOption<string>.None);
            // Both NOT_RUN and PASS are accepted as verdicts; any other verdict fails. The
            // model-step count must be zero even when the verdict is NOT_RUN.
            if ((!string.Equals(extSummary.Verdict, "NOT_RUN") && !string.Equals(extSummary.Verdict, "PASS")) || extSummary.UsesModelStep != 0)
            {
                PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, Unit>, Unit>(
                    new PrintfFormat<FSharpFunc<string, Unit>, Unit, string, Unit, string>("Gate 2i violation: EXTERNAL_IEC_RT returned unexpected verdict (%s)")).Invoke(extSummary.Verdict);
            }
        }

        /// <summary>
        /// An F# exception with one string field. Message renders the whole exception with %+A, and
        /// equality and hashing look only at the payload.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.Exception)]
        public class SelfTestStaticException : Exception, IStructuralEquatable
        {
            /// <summary>
            /// Only the one-argument constructor sets this field. The parameterless constructor and
            /// the serialization constructor leave it null.
            /// </summary>
            internal string payload;

            public SelfTestStaticException(string data0)
            {
                this.payload = data0;
            }

            public SelfTestStaticException()
            {
            }

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public string Data0
            {
                get
                {
                    return this.payload;
                }
            }

            /// <summary>
            /// This constructor restores only the base Exception state, so Data0 is null after it
            /// runs.
            /// </summary>
            protected SelfTestStaticException(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }

            public override string Message
            {
                get
                {
                    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SelfTestStaticException, string>>(new PrintfFormat<FSharpFunc<SelfTestStaticException, string>, Unit, string, string, SelfTestStaticException>("%+A")).Invoke(this);
                }
            }

            /// <summary>
            /// The result is a fixed offset plus the payload's string hash; a null payload gives
            /// the offset alone. The comparer argument is ignored. Equal payloads therefore hash
            /// equally, which agrees with Equals.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                string data = this.Data0;
                return (-1640531527) + ((data == null) ? 0 : data.GetHashCode());
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Only another SelfTestStaticException can be equal to this one, and only when its
            /// payload matches by ordinal comparison. Any other exception type, even one with the
            /// same text, is unequal.
            /// </summary>
            public bool Equals(Exception obj, IEqualityComparer comp)
            {
                if (obj is SelfTestStaticException other)
                {
                    return string.Equals(this.Data0, other.Data0);
                }
                return false;
            }

            /// <summary>
            /// An object that is not an Exception returns false. Otherwise the call is passed on to
            /// the Exception overload, again ignoring the comparer.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (obj is Exception other)
                {
                    return Equals(other, comp);
                }
                return false;
            }

            public bool Equals(Exception obj)
            {
                if (obj is SelfTestStaticException other)
                {
                    return string.Equals(this.Data0, other.Data0);
                }
                return false;
            }

            /// <summary>
            /// This override and GetHashCode use the same payload-only rule, so instances behave
            /// consistently as dictionary keys.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is Exception other)
                {
                    return Equals(other);
                }
                return false;
            }
        }

        /// <summary>
        /// Same shape and rules as SelfTestStaticException. Because it is a separate type,
        /// comparing instances across the two types always gives false.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.Exception)]
        public class SelfTestDivergenceException : Exception, IStructuralEquatable
        {
            internal string payload;

            /// <summary>
            /// The payload set here is all that Equals, GetHashCode and the %+A message depend on.
            /// </summary>
            public SelfTestDivergenceException(string data0)
            {
                this.payload = data0;
            }

            public SelfTestDivergenceException()
            {
            }

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            public string Data0
            {
                get
                {
                    return this.payload;
                }
            }

            /// <summary>
            /// As with the other type, deserialization leaves the payload null.
            /// </summary>
            protected SelfTestDivergenceException(SerializationInfo info, StreamingContext context) : base(info, context)
            {
            }

            public override string Message
            {
                get
                {
                    return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SelfTestDivergenceException, string>>(new PrintfFormat<FSharpFunc<SelfTestDivergenceException, string>, Unit, string, string, SelfTestDivergenceException>("%+A")).Invoke(this);
                }
            }

            /// <summary>
            /// The comparer is ignored. A null payload hashes to the constant alone, and equal
            /// payloads give equal hashes.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                string data = this.Data0;
                return (-1640531527) + ((data == null) ? 0 : data.GetHashCode());
            }

            public override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Equality requires the same exception type and ordinal-equal payloads. Two instances
            /// with null payloads compare equal.
            /// </summary>
            public bool Equals(Exception obj, IEqualityComparer comp)
            {
                if (obj is SelfTestDivergenceException other)
                {
                    return string.Equals(this.Data0, other.Data0);
                }
                return false;
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (obj is Exception other)
                {
                    return Equals(other, comp);
                }
                return false;
            }

            public bool Equals(Exception obj)
            {
                if (obj is SelfTestDivergenceException other)
                {
                    return string.Equals(this.Data0, other.Data0);
                }
                return false;
            }

            public override bool Equals(object obj)
            {
                if (obj is Exception other)
                {
                    return Equals(other);
                }
                return false;
            }
        }

        /// <summary>
        /// An F# function object that maps an IrWork to a new IrWork. It takes no captured state.
        /// </summary>
        [Serializable]
        internal sealed class IrWorkCopier : FSharpFunc<IrWork, IrWork>
        {
            /// <summary>
            /// The function holds no state, so a single shared instance is enough for every caller.
            /// </summary>
            internal static readonly IrWorkCopier Instance = new IrWorkCopier();

            [DebuggerNonUserCode]
            internal IrWorkCopier()
            {
            }

            /// <summary>
            /// Every constructor argument is passed through from the input unchanged, except the
            /// fifth, which is always 0 in the result.
            /// </summary>
            public override IrWork Invoke(IrWork w)
            {
                return new IrWork(
                    w.SourceName,
                    w.Uid,
                    w.Id,
                    w.QualifiedId,
                    0,
                    w.SystemName,
                    w.SystemInstanceId,
                    w.SystemKind,
                    w.FlowName,
                    w.IsOriginWork,
                    w.InitialPhase,
                    w.InitialFinished,
                    w.DurationMs,
                    w.SensingMs,
                    w.ResolvedWatchdogMs,
                    w.ActionPolicy,
                    w.SensingPolicy,
                    w.WhenExpr,
                    w.SkipWhenExpr,
                    w.WhileExpr,
                    w.Interlocks,
                    w.TokenOps,
                    w.Calls,
                    w.CallBindings,
                    w.IoSpecs,
                    w.MintedIds
                );
            }
        }
    }
}
