/*
 * Decides, for one work, whether the generated code needs latch, pulse or normal-duration
 * handling, and emits the matching statement text. Durations come from the work's effective action
 * policy, and a non-positive or missing duration counts as 0. The Needs* checks first test that
 * policy; when hasV2Calls is set, they also search the work's resolved calls with a predicate
 * built from the work and a kind code (0 latch, 1 pulse, 2 normal). The Append* methods write
 * assignment lines into a caller-owned StringBuilder. BuildPulseGuard returns an expression suffix
 * that starts with " AND ", or an empty string when no guard applies.
 */
using System;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using IrWork = Melronor.Ir.IrWork;
using IrCallSpec = Melronor.Ir.IrCallSpec;
using ControlProjectIr = Melronor.Ir.ControlProjectIr;
using ActionPolicy = Melronor.Core.ActionPolicy;
using Melronor.Core;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        /// <summary>
        /// True when the effective policy is ActionLatch. Otherwise it is true only if hasV2Calls
        /// is set and some resolved call matches kind code 0. Without hasV2Calls the calls are
        /// never resolved.
        /// </summary>
        internal static bool NeedsLatch(ControlProjectIr ir, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, bool hasV2Calls, IrWork w) => (effectiveWorkActionPolicy(ir, w) is ActionPolicy.ActionLatch ? true : hasV2Calls ? ListModule.Exists<Tuple<IrWork, int, IrCallSpec>>(new CodegenEngine.ActionKindPredicate(w, 0), ResolveWorkCalls(ir, resolvedCallsByWork, w.Id)) : false);


        /// <summary>
        /// Unlike the Needs* checks, this reads only the policy and never looks at calls.
        /// </summary>
        internal static int PulseDurationMs(ControlProjectIr ir, IrWork w)
        {
            ActionPolicy policy = effectiveWorkActionPolicy(ir, w);
            int __result;
            if (policy is ActionPolicy.ActionPulse)
            {
                ActionPolicy.ActionPulse pulse = (ActionPolicy.ActionPulse)policy;
                // Clamps the duration: a pulse of 500 gives 500, while 0 or -10 gives 0, so
                // callers can test "> 0" to mean a usable pulse.
                __result = pulse.durationMs > 0 ? pulse.durationMs : 0;
            }
            else
            {
                __result = 0;
            }

            return __result;
        }


        /// <summary>
        /// The same shape as NeedsLatch, but the policy test is a positive pulse duration rather
        /// than a policy kind. An ActionPulse with duration 0 therefore falls through to the kind-1
        /// call search.
        /// </summary>
        internal static bool NeedsPulse(ControlProjectIr ir, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, bool hasV2Calls, IrWork w) => (PulseDurationMs(ir, w) > 0 ? true : hasV2Calls ? ListModule.Exists<Tuple<IrWork, int, IrCallSpec>>(new CodegenEngine.ActionKindPredicate(w, 1), ResolveWorkCalls(ir, resolvedCallsByWork, w.Id)) : false);


        /// <summary>
        /// Mirrors PulseDurationMs for ActionNormal, whose duration is optional.
        /// </summary>
        internal static int NormalDurationMs(ControlProjectIr ir, IrWork w)
        {
            ActionPolicy policy = effectiveWorkActionPolicy(ir, w);
            int __result;
            if (policy is ActionPolicy.ActionNormal)
            {
                ActionPolicy.ActionNormal normal = (ActionPolicy.ActionNormal)policy;
                // A null option (None) is checked before Value is read, so Some 250 gives 250,
                // while None or Some 0 gives 0.
                __result =
                    normal.durationMsOpt != null && normal.durationMsOpt.Value > 0 ?
                    normal.durationMsOpt.Value :
                    0;
            }
            else
            {
                __result = 0;
            }

            return __result;
        }


        /// <summary>
        /// Kind code 2 selects normal-action calls when the policy carries no positive normal
        /// duration.
        /// </summary>
        internal static bool NeedsNormal(ControlProjectIr ir, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, bool hasV2Calls, IrWork w) => (NormalDurationMs(ir, w) > 0 ? true : hasV2Calls ? ListModule.Exists<Tuple<IrWork, int, IrCallSpec>>(new CodegenEngine.ActionKindPredicate(w, 2), ResolveWorkCalls(ir, resolvedCallsByWork, w.Id)) : false);


        /// <summary>
        /// The two emitted lines are gated independently: the DONE_NOW line by ShouldEmitWork on
        /// wid, the NORM_DONE_NOW line by wid being in canTailSet. A call can write zero, one or
        /// two lines. The wid value drives both checks, while sid names the variables.
        /// </summary>
        internal static void AppendDoneNowWithSkip(FSharpOption<StTokenPlan> tokenPlan, StringBuilder sb, FSharpSet<string> productSinkWorks, FSharpSet<string> productScrapWorks, FSharpSet<string> canTailSet, string indent, string wid, string sid)
        {
            if (ShouldEmitWork(tokenPlan, productSinkWorks, productScrapWorks, wid))
            {
                StringBuilder output = sb;
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format =
                    PrintfModule.PrintFormatToStringThen(
                    (PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>)
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%sW_%s_DONE_NOW := NOT W_%s_SKIP_WHEN;"));

                // With indent "  " and sid "S1", this writes "  W_S1_DONE_NOW := NOT
                // W_S1_SKIP_WHEN;".
                output.AppendLine(FSharpFunc<string, string>.InvokeFast(new CodegenEngine.StringCurrySix(format), indent, sid, sid));
            }

            // This runs even when the previous block did not emit, so a tail-capable work still
            // gets its NORM_DONE_NOW line.
            if (SetModule.Contains<string>(wid, canTailSet))
            {
                StringBuilder output = sb;
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format =
                    PrintfModule.PrintFormatToStringThen(
                    (PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>)
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%sW_%s_NORM_DONE_NOW := NOT W_%s_SKIP_WHEN;"));

                output.AppendLine(FSharpFunc<string, string>.InvokeFast(new CodegenEngine.StringCurryEight(format), indent, sid, sid));
            }
        }

        /// <summary>
        /// Follows the same gating as AppendDoneNowWithSkip, but assigns TRUE unconditionally
        /// instead of tying completion to the skip condition.
        /// </summary>
        internal static void AppendDoneNow(FSharpOption<StTokenPlan> tokenPlan, StringBuilder sb, FSharpSet<string> productSinkWorks, FSharpSet<string> productScrapWorks, FSharpSet<string> canTailSet, string indent, string wid, string sid)
        {
            if (ShouldEmitWork(tokenPlan, productSinkWorks, productScrapWorks, wid))
            {
                StringBuilder output = sb;
                FSharpFunc<string, FSharpFunc<string, string>> format =
                    PrintfModule.PrintFormatToStringThen(
                    (PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>)
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%sW_%s_DONE_NOW := TRUE;"));

                output.AppendLine(FSharpFunc<string, string>.InvokeFast(new CodegenEngine.CurriedStringBinder(format), indent, sid));
            }

            if (SetModule.Contains<string>(wid, canTailSet))
            {
                StringBuilder output = sb;
                FSharpFunc<string, FSharpFunc<string, string>> format =
                    PrintfModule.PrintFormatToStringThen(
                    (PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>)
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%sW_%s_NORM_DONE_NOW := TRUE;"));

                output.AppendLine(FSharpFunc<string, string>.InvokeFast(new CodegenEngine.CurriedStringBinderAux(format), indent, sid));
            }
        }


        /// <summary>
        /// Returns text to append to an existing boolean condition, so every non-empty result
        /// starts with " AND ".
        /// </summary>
        internal static string BuildPulseGuard(ControlProjectIr ir, FSharpMap<string, FSharpList<Tuple<IrCallSpec, string, FSharpList<int>>>> resolvedCallsByWork, IrWork w, string sid, bool inB2a)
        {
            FSharpList<Tuple<IrWork, int, IrCallSpec>> calls = ResolveWorkCalls(ir, resolvedCallsByWork, w.Id);
            // This compares the work's own ActionPolicy, not the effective policy, against
            // ActionNormal with no duration. The multi-call path applies only when that matches
            // and there is more than one resolved call.
            if (w.ActionPolicy.Equals(ActionPolicy.NewActionNormal(null), LanguagePrimitives.GenericEqualityComparer) && (calls.Length > 1))
            {
                FSharpList<string> conditions = ListModule.Choose<Tuple<IrWork, int, IrCallSpec>, string>(new CodegenEngine.PulseStatementSelector(w, sid, inB2a), calls);

                // An empty list has a null tail, so no call yielded a condition and no guard is
                // added.
                if (conditions.TailOrNull == null)
                {
                    return "";
                }
                // Every call produced a condition, so the pulse expiry and lock check applies
                // without exception.
                if (conditions.Length == calls.Length)
                {
                    FSharpFunc<string, FSharpFunc<string, string>> format =
                        PrintfModule.PrintFormatToStringThen(
                        (PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>)
                        new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>(" AND W_%s_PULSE_EXP AND NOT W_%s_PULSE_LOCKED"));

                    return FSharpFunc<string, string>.InvokeFast(new CodegenEngine.CurriedStringBinderWrap(format), sid, sid);
                }
                // When only some calls produced conditions, the guard applies only when one of
                // those conditions holds.
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> partialFormat =
                    PrintfModule.PrintFormatToStringThen(
                    (PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>)
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>(" AND ((NOT (%s)) OR (W_%s_PULSE_EXP AND NOT W_%s_PULSE_LOCKED))"));

                // With sid "X" and conditions ["a", "b"] this gives " AND ((NOT (a OR b)) OR
                // (W_X_PULSE_EXP AND NOT W_X_PULSE_LOCKED))".
                return FSharpFunc<string, string>.InvokeFast(new CodegenEngine.ChainedStringFuncOuter(partialFormat), string.Join(" OR ", ListModule.ToArray(conditions)), sid, sid);
            }
            // This is reached for a single call or a non-matching policy. A positive pulse
            // duration gives the unconditional guard.
            if (PulseDurationMs(ir, w) > 0)
            {
                FSharpFunc<string, FSharpFunc<string, string>> format =
                    PrintfModule.PrintFormatToStringThen(
                    (PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>)
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>(" AND W_%s_PULSE_EXP AND NOT W_%s_PULSE_LOCKED"));

                return FSharpFunc<string, string>.InvokeFast(new CodegenEngine.CurriedStringBinderBase(format), sid, sid);
            }
            // With no multi-call match and no positive pulse duration, the caller's condition is
            // left unchanged.
            return "";
        }
    }
}
