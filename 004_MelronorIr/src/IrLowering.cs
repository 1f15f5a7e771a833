/*
 * Lowering helpers that build qualified Work names, decide which systems count as active, and
 * gather call timing for Works. The active-set membership test replaces declared kinds when the
 * language version is "ds2/v2". collectSubordinateCallTimings walks every call binding and fills
 * four caller-owned dictionaries: pulse and sense maxima per target Uid, virtual-sensing groups
 * per effective target, and conflict messages. It resolves each call, swaps in a redirect target
 * when one resolves in the same system and flow, and keys each record by the caller and target
 * roles. callSensingDurations repeats that redirect rule for a single binding that has already
 * been resolved.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir
{
    public static partial class IrLowering
    {
        /// <summary>
        /// For "ds2/v2" documents the declared s.Kind is ignored and the kind comes only from
        /// whether s.Name is in activeSet; other versions keep the declared kind unchanged.
        /// </summary>
        internal static Melronor.Core.SystemKind resolveSystemKind(Melronor.Core.SdfDocument sdf, FSharpSet<string> activeSet, Melronor.Core.SystemDecl s)
        {
            string languageVersion = sdf.LanguageVersion;
            if (string.Equals(languageVersion, "ds2/v2"))
            {
                if (SetModule.Contains<string>(s.Name, activeSet))
                {
                    return Melronor.Core.SystemKind.ActiveSystem;
                }
                return Melronor.Core.SystemKind.PassiveSystem;
            }
            return s.Kind;
        }

        /// <summary>
        /// Mirrors resolveSystemKind, but works from a name. In "ds2/v2" only activeSet matters;
        /// otherwise the answer is whether any declaration in proj.Systems satisfies the
        /// IsNamedActiveSystem predicate built from sysName.
        /// </summary>
        internal static bool isActiveSystem(Melronor.Core.SdfDocument sdf, Melronor.Core.ProjectDecl proj, FSharpSet<string> activeSet, string sysName)
        {
            string languageVersion = sdf.LanguageVersion;
            if (string.Equals(languageVersion, "ds2/v2"))
            {
                return SetModule.Contains<string>(sysName, activeSet);
            }
            IrLowering.IsNamedActiveSystem matchesName = new IrLowering.IsNamedActiveSystem(sysName);
            return ListModule.Exists<Melronor.Core.SystemDecl>((FSharpFunc<Melronor.Core.SystemDecl, bool>)matchesName, proj.Systems);
        }

        /// <summary>
        /// A name already prefixed with the system is re-rooted under the flow at its first dot,
        /// e.g. sName "A", flow "F", "A.W" becomes "A.F.W" and "A[2].W" becomes "A[2].F.W". Other
        /// names get the flow segment only when (sName, wName) occurs more than once; a missing
        /// count is treated as 1.
        /// </summary>
        internal static string qualifyWorkNameInSystem(FSharpMap<Tuple<string, string>, int> sysNameCount, string sName, string flowName, string wName, Unit unitVar)
        {
            int count;
            if (wName.StartsWith(string.Concat(sName, "["), StringComparison.Ordinal) || wName.StartsWith(string.Concat(sName, "."), StringComparison.Ordinal))
            {
                if (string.Equals(flowName, "root"))
                {
                    return wName;
                }
                // With no dot after the prefix (e.g. "A[2]"), IndexOf returns -1 and the name is
                // nested whole as "A.F.A[2]".
                int dotIndex = wName.IndexOf('.');
                if (dotIndex > 0)
                {
                    return string.Concat(wName.Substring(0, dotIndex), ".", flowName, wName.Substring(dotIndex));
                }
                return $"{sName}.{flowName}.{wName}";
            }
            FSharpOption<int> found = MapModule.TryFind<Tuple<string, string>, int>(new Tuple<string, string>(sName, wName), sysNameCount);
            count = (found == null) ? 1 : found.Value;
            if (count <= 1 || string.Equals(flowName, "root"))
            {
                return $"{sName}.{wName}";
            }
            return $"{sName}.{flowName}.{wName}";
        }

        /// <summary>
        /// With qualifyMultiSystemV2 set, every name gets a system prefix, plus the flow outside
        /// "root", and the counts are ignored. Otherwise a name seen at most once in nameCount
        /// stays bare. Duplicates go to qualifyWorkNameInSystem, e.g. nameCount W→2 and (A,W)→1
        /// gives "A.W".
        /// </summary>
        internal static string qualifyWorkName(FSharpMap<string, int> nameCount, FSharpMap<Tuple<string, string>, int> sysNameCount, bool qualifyMultiSystemV2, string sName, string flowName, string wName)
        {
            if (qualifyMultiSystemV2)
            {
                if (wName.StartsWith(string.Concat(sName, "["), StringComparison.Ordinal) || wName.StartsWith(string.Concat(sName, "."), StringComparison.Ordinal))
                {
                    if (string.Equals(flowName, "root"))
                    {
                        return wName;
                    }
                    int dotIndex = wName.IndexOf('.');
                    if (dotIndex > 0)
                    {
                        return string.Concat(wName.Substring(0, dotIndex), ".", flowName, wName.Substring(dotIndex));
                    }
                    return $"{sName}.{flowName}.{wName}";
                }
                if (string.Equals(flowName, "root"))
                {
                    return $"{sName}.{wName}";
                }
                return $"{sName}.{flowName}.{wName}";
            }
            FSharpOption<int> found = MapModule.TryFind<string, int>(wName, nameCount);
            int count = (found == null) ? 1 : found.Value;
            if (count <= 1)
            {
                return wName;
            }
            return IrLowering.qualifyWorkNameInSystem(sysNameCount, sName, flowName, wName, null);
        }

        /// <summary>
        /// Only ActionNormal with a positive explicit duration yields a value; every other policy,
        /// including pulses, gives 0.
        /// </summary>
        internal static int actionDurationMs(Melronor.Core.ActionPolicy pol)
        {
            if (pol is Melronor.Core.ActionPolicy.ActionNormal normal)
            {
                FSharpOption<int> duration = normal.durationMsOpt;
                if (duration != null && duration.Value > 0)
                {
                    return duration.Value;
                }
            }
            return 0;
        }

        /// <summary>
        /// Keeps the largest duration seen per Uid. The first value for a key is stored as-is, even
        /// 0, so later smaller values never lower it.
        /// </summary>
        internal static void recordMaxDuration(Dictionary<string, int> dict, string targetUid, int d)
        {
            if (dict.TryGetValue(targetUid, out int existing))
            {
                if (d > existing)
                {
                    dict[targetUid] = d;
                }
                return;
            }
            dict[targetUid] = d;
        }

        internal static void collectSubordinateCallTimings(Melronor.Core.SdfDocument sdf, FSharpMap<string, RelativeSystemRole> preSystemRoles, Dictionary<string, int> pulseMap, Dictionary<string, int> senseMap, Dictionary<string, Tuple<string, int, Melronor.Core.SensingPolicy, List<Tuple<string, int, bool, FSharpOption<Melronor.Core.SensingPolicy>>>>> virtualGroups, Dictionary<Tuple<string, int>, string> conflictMap, Melronor.Core.SystemDecl s, string flowName, FSharpList<Melronor.Core.WorkDecl> works)
        {
            // A "root" flow is passed as no flow, which is how the resolver distinguishes
            // root-level Works.
            FSharpOption<string> callerFlow = string.Equals(flowName, "root")
                ? null
                : FSharpOption<string>.Some(flowName);
            foreach (Melronor.Core.WorkDecl work in works)
            {
                foreach (Melronor.Core.CallBindingDecl binding in work.CallBindings)
                {
                    var resolved = Melronor.Core.CoreEngine.resolveWorkCallReference(sdf, s.Name, callerFlow, work.Uid, binding.CallIndex, binding.TargetRef);
                    // Tag 1 is the error case of the rvelteria result; unresolved calls
                    // contribute no timings.
                    if (resolved.Tag == 1)
                    {
                        continue;
                    }

                    // Item1..Item3 are the target system, optional flow and Work; Item5 is an
                    // optional redirect reference resolved below within the target system.
                    Melronor.Core.WorkDecl target = resolved.ResultValue.Item3;
                    Melronor.Core.SystemDecl targetSystem = resolved.ResultValue.Item1;
                    FSharpOption<Melronor.Core.FlowDecl> targetFlow = resolved.ResultValue.Item2;
                    FSharpOption<string> redirectRef = resolved.ResultValue.Item5;
                    string targetFlowName = (targetFlow == null) ? "root" : targetFlow.Value.Name;

                    // A redirect is honoured only if it resolves successfully and lands in the
                    // same system and flow as the original target. Otherwise the original target
                    // stays in effect.
                    FSharpOption<Melronor.Core.WorkDecl> redirected = null;
                    if (redirectRef != null)
                    {
                        var redirect = Melronor.Core.CoreEngine.resolveCallReference(sdf, targetSystem.Name, (FSharpOption<string>)null, true, redirectRef.Value);
                        if (redirect.Tag == 0)
                        {
                            FSharpOption<Melronor.Core.FlowDecl> redirectFlow = redirect.ResultValue.Item2;
                            if (string.Equals(redirect.ResultValue.Item1.Name, targetSystem.Name)
                                && string.Equals((redirectFlow == null) ? "root" : redirectFlow.Value.Name, targetFlowName))
                            {
                                redirected = FSharpOption<Melronor.Core.WorkDecl>.Some(redirect.ResultValue.Item3);
                            }
                        }
                    }

                    Melronor.Core.WorkDecl effective = Microsoft.FSharp.Core.Operators.DefaultArg<Melronor.Core.WorkDecl>(redirected, target);
                    // Compares Uids rather than references, so a redirect that resolves back to
                    // the target itself does not count as redirected.
                    bool isRedirected = !string.Equals(effective.Uid, target.Uid);

                    // Systems missing from preSystemRoles are treated as DisconnectedExternal for
                    // both caller and target.
                    FSharpOption<RelativeSystemRole> callerRoleOpt = MapModule.TryFind<string, RelativeSystemRole>(s.Name, preSystemRoles);
                    RelativeSystemRole callerRole = (callerRoleOpt == null) ? RelativeSystemRole.DisconnectedExternal : callerRoleOpt.Value;
                    FSharpOption<RelativeSystemRole> targetRoleOpt = MapModule.TryFind<string, RelativeSystemRole>(targetSystem.Name, preSystemRoles);
                    RelativeSystemRole targetRole = (targetRoleOpt == null) ? RelativeSystemRole.DisconnectedExternal : targetRoleOpt.Value;

                    // Timings are only collected when an execution-cut caller calls into a
                    // subordinate plant; the else branch below only reports virtual sensing toward
                    // other targets.
                    if (IrCutRoles.isInExecutionCutRole(callerRole) && IrCutRoles.isSubordinatePlantRole(targetRole))
                    {
                        FSharpOption<Melronor.Core.ActionPolicy> action = binding.ActionOpt;
                        if (action != null && action.Value is Melronor.Core.ActionPolicy.ActionPulse pulse && pulse.durationMs > 0)
                        {
                            int pulseMs = pulse.durationMs;
                            // Pulse maxima are recorded on the original target and, when a
                            // redirect was taken, on the redirected Work too, so both Uids see the
                            // pulse.
                            IrLowering.recordMaxDuration(pulseMap, target.Uid, pulseMs);
                            if (redirected != null)
                            {
                                IrLowering.recordMaxDuration(pulseMap, redirected.Value.Uid, pulseMs);
                            }
                        }

                        FSharpOption<Melronor.Core.SensingPolicy> sensing = binding.SensingOpt;
                        if (sensing != null)
                        {
                            Melronor.Core.SensingPolicy policy = sensing.Value;
                            int senseMs;
                            // Virtual sensing without its own duration inherits the effective
                            // Work's DurationMs; any other policy uses its own DurationMs.
                            // Negative values clamp to 0, and 0 is still recorded.
                            if (policy is Melronor.Core.SensingPolicy.SensingVirtual virt && virt.durationMsOpt == null)
                            {
                                senseMs = effective.DurationMs > 0 ? effective.DurationMs : 0;
                            }
                            else
                            {
                                senseMs = policy.DurationMs > 0 ? policy.DurationMs : 0;
                            }
                            IrLowering.recordMaxDuration(senseMap, effective.Uid, senseMs);
                        }

                        List<Tuple<string, int, bool, FSharpOption<Melronor.Core.SensingPolicy>>> callers;
                        // Groups are keyed by the effective Uid. The header tuple (name, duration,
                        // sensing) is taken from the first caller's effective Work and is not
                        // updated by later callers.
                        if (virtualGroups.TryGetValue(effective.Uid, out var group))
                        {
                            callers = group.Item4;
                        }
                        else
                        {
                            callers = new List<Tuple<string, int, bool, FSharpOption<Melronor.Core.SensingPolicy>>>();
                            virtualGroups[effective.Uid] = new Tuple<string, int, Melronor.Core.SensingPolicy, List<Tuple<string, int, bool, FSharpOption<Melronor.Core.SensingPolicy>>>>(effective.Name, effective.DurationMs, effective.Sensing, callers);
                        }
                        // Each caller entry records work Uid, call index, whether redirected, and
                        // the binding's own sensing; callers with no sensing are still added.
                        callers.Add(new Tuple<string, int, bool, FSharpOption<Melronor.Core.SensingPolicy>>(work.Uid, binding.CallIndex, isRedirected, binding.SensingOpt));
                    }
                    else if (IrCutRoles.isInExecutionCutRole(callerRole))
                    {
                        FSharpOption<Melronor.Core.SensingPolicy> sensing = binding.SensingOpt;
                        Tuple<string, int> key = new Tuple<string, int>(work.Uid, binding.CallIndex);
                        // Only the first message per (work Uid, call index) is kept, so repeated
                        // walks do not overwrite it.
                        if (sensing != null && sensing.Value is Melronor.Core.SensingPolicy.SensingVirtual && !conflictMap.ContainsKey(key))
                        {
                            conflictMap[key] = $"Call-block 'sensing virtual' targeting active system '{targetSystem.Name}' is not supported; declare duration on the caller Work or target a passive subordinate system";
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Decides whether a sensed Work's own policy tolerates a virtual duration vMs. Normal
        /// sensing accepts only when it declares no duration. Virtual without a duration accepts
        /// vMs at least sensedDurMs (500 vs 300 fails). Virtual with a duration requires an exact
        /// match. Every other policy rejects.
        /// </summary>
        internal static bool sensingAcceptsVirtualDuration(Melronor.Core.SensingPolicy sensedOwnPolicy, int sensedDurMs, int vMs)
        {
            switch (sensedOwnPolicy)
            {
                case Melronor.Core.SensingPolicy.SensingNormal normal:
                    return normal.durationMsOpt == null;
                case Melronor.Core.SensingPolicy.SensingVirtual virt:
                    if (virt.durationMsOpt == null)
                    {
                        return vMs >= sensedDurMs;
                    }
                    return virt.durationMsOpt.Value == vMs;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Expects matchValue to be a successful resolution, since ResultValue is read without a
        /// tag check. Returns (virtualMs, ownMs): for example, virtual sensing without a duration
        /// on an effective Work of 750 ms gives (750, 0), and a latch of 200 ms gives (0, 200).
        /// </summary>
        internal static Tuple<int, int> callSensingDurations(Melronor.Core.SdfDocument sdf, Melronor.Core.CallBindingDecl cb, FSharpResult<Tuple<Melronor.Core.SystemDecl, FSharpOption<Melronor.Core.FlowDecl>, Melronor.Core.WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>, Tuple<string, string, bool>> matchValue, Unit unitVar)
        {
            Melronor.Core.WorkDecl target = matchValue.ResultValue.Item3;
            Melronor.Core.SystemDecl targetSystem = matchValue.ResultValue.Item1;
            FSharpOption<Melronor.Core.FlowDecl> targetFlow = matchValue.ResultValue.Item2;
            FSharpOption<string> redirectRef = matchValue.ResultValue.Item5;
            string targetFlowName = (targetFlow == null) ? "root" : targetFlow.Value.Name;

            // Same redirect rule as collectSubordinateCallTimings: swap only when the redirect
            // resolves in the target's own system and flow.
            Melronor.Core.WorkDecl effective = target;
            if (redirectRef != null)
            {
                var redirect = Melronor.Core.CoreEngine.resolveCallReference(sdf, targetSystem.Name, (FSharpOption<string>)null, true, redirectRef.Value);
                if (redirect.Tag == 0)
                {
                    FSharpOption<Melronor.Core.FlowDecl> redirectFlow = redirect.ResultValue.Item2;
                    if (string.Equals(redirect.ResultValue.Item1.Name, targetSystem.Name)
                        && string.Equals((redirectFlow == null) ? "root" : redirectFlow.Value.Name, targetFlowName))
                    {
                        effective = redirect.ResultValue.Item3;
                    }
                }
            }

            Melronor.Core.ParsedIoSummary ioSummary = Melronor.Core.StructuredIoSpec.parseSpecs(cb.IoSpecs);
            // A sensing policy on the binding overrides the one parsed from its IoSpecs.
            FSharpOption<Melronor.Core.SensingPolicy> sensing = (cb.SensingOpt == null)
                ? ioSummary.SensingOpt
                : cb.SensingOpt;

            int virtualMs = 0;
            if (sensing != null && sensing.Value is Melronor.Core.SensingPolicy.SensingVirtual virt)
            {
                // An explicit virtual duration wins; otherwise the effective Work's duration is
                // used, clamped at 0.
                int ms = (virt.durationMsOpt == null) ? effective.DurationMs : virt.durationMsOpt.Value;
                virtualMs = ms > 0 ? ms : 0;
            }

            int ownMs = 0;
            if (sensing != null)
            {
                // Virtual sensing matches no case here, so it contributes only virtualMs; normal
                // sensing without an explicit duration also leaves ownMs at 0.
                switch (sensing.Value)
                {
                    case Melronor.Core.SensingPolicy.SensingNormal normal when normal.durationMsOpt != null && normal.durationMsOpt.Value > 0:
                        ownMs = normal.durationMsOpt.Value;
                        break;
                    case Melronor.Core.SensingPolicy.SensingLatch latch when latch.durationMs > 0:
                        ownMs = latch.durationMs;
                        break;
                    case Melronor.Core.SensingPolicy.SensingPulse pulse when pulse.durationMs > 0:
                        ownMs = pulse.durationMs;
                        break;
                }
            }
            return new Tuple<int, int>(virtualMs, ownMs);
        }
    }
}
