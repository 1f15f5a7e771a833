using System;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir;

/// <summary>
/// DS2/v2 cut role rules deciding whether calls between systems may be lifted.
/// </summary>
public static class IrCutRoles
{
    /// <summary>True for roles that place a system inside the execution cut.</summary>
    public static bool isInExecutionCutRole(RelativeSystemRole role)
    {
        // Only UpperCaller and DisconnectedExternal fall outside the cut. Any other tag, including
        // ActiveTarget, counts as inside.
        switch (role.Tag)
        {
            case RelativeSystemRole.Tags.UpperCaller:
            case RelativeSystemRole.Tags.DisconnectedExternal:
                return false;
            default:
                return true;
        }
    }

    /// <summary>True for roles of a system subordinate to the caller.</summary>
    public static bool isSubordinatePlantRole(RelativeSystemRole role)
    {
        // Same as the cut rule, except that ActiveTarget is also excluded. A system is never
        // subordinate to itself.
        switch (role.Tag)
        {
            case RelativeSystemRole.Tags.ActiveTarget:
            case RelativeSystemRole.Tags.UpperCaller:
            case RelativeSystemRole.Tags.DisconnectedExternal:
                return false;
            default:
                return true;
        }
    }

    internal static bool containsTargetSystem<T>(string targetSysName, T e, FSharpList<string> systems)
    {
        // Stops on the empty list, whose TailOrNull is null. An empty list therefore never
        // matches. The unused parameter e does not affect the result.
        while (systems.TailOrNull is not null)
        {
            if (string.Equals(targetSysName, systems.HeadOrDefault))
            {
                return true;
            }
            systems = systems.TailOrNull;
        }
        return false;
    }

    /// <summary>Whether a call from the caller system may be lifted onto the target system, by relative roles or,
    /// without roles, by the active systems.</summary>
    public static bool canLiftCallToTargetByRoles(FSharpMap<string, RelativeSystemRole> systemRoles, FSharpList<string> activeSystems, string callerSysName, string targetSysName)
    {
        // Without roles, a call may lift only to another system that is not active. Calling the
        // caller's own system never lifts.
        if (systemRoles.IsEmpty)
        {
            if (!string.Equals(callerSysName, targetSysName))
            {
                return !containsTargetSystem<string>(targetSysName, targetSysName, activeSystems);
            }
            return false;
        }
        else
        {
            FSharpOption<RelativeSystemRole> callerRole = MapModule.TryFind(callerSysName, systemRoles);
            // A system with no entry in the role map is treated as DisconnectedExternal. An
            // unknown caller therefore never lifts, and an unknown target is never subordinate.
            RelativeSystemRole relCaller = callerRole is null ? RelativeSystemRole.DisconnectedExternal : callerRole.Value;
            FSharpOption<RelativeSystemRole> targetRole = MapModule.TryFind(targetSysName, systemRoles);
            RelativeSystemRole relTgt = targetRole is null ? RelativeSystemRole.DisconnectedExternal : targetRole.Value;
            if (isInExecutionCutRole(relCaller))
            {
                return isSubordinatePlantRole(relTgt);
            }
            return false;
        }
    }

    internal static bool containsCallerSystem<T>(string callerSysName, T e, FSharpList<string> systems)
    {
        while (systems.TailOrNull is not null)
        {
            if (string.Equals(callerSysName, systems.HeadOrDefault))
            {
                return true;
            }
            systems = systems.TailOrNull;
        }
        return false;
    }

    /// <summary>True when the caller system lies inside the execution cut; always true outside DS2/v2.</summary>
    public static bool isCallerInExecutionCut(ControlProjectIr ir, string callerSysName)
    {
        // Any spec other than ds2/v2 puts every caller inside the cut.
        if (!string.Equals(ir.languageVersion, "ds2/v2"))
        {
            return true;
        }
        if (ir.systemRoles.IsEmpty)
        {
            // An empty active list means no restriction, so every caller is inside. A non-empty
            // list admits only the systems it names.
            if (ir.activeSystems.TailOrNull is not null)
            {
                return containsCallerSystem<string>(callerSysName, callerSysName, ir.activeSystems);
            }
            return true;
        }
        FSharpOption<RelativeSystemRole> callerRole = MapModule.TryFind(callerSysName, ir.systemRoles);
        // When roles exist, a caller missing from them is outside the cut. This matches the
        // DisconnectedExternal default used for lifting.
        if (callerRole is null)
        {
            return false;
        }
        return isInExecutionCutRole(callerRole.Value);
    }

    /// <summary>True when, under DS2/v2, a call from the caller system may be lifted onto the target system.</summary>
    public static bool canCallLiftToTargetWork(ControlProjectIr ir, string callerSysName, string targetSysName)
    {
        // Lifting is only ever allowed under ds2/v2. Every other spec returns false here, even
        // though isCallerInExecutionCut returns true for those specs.
        if (string.Equals(ir.languageVersion, "ds2/v2"))
        {
            return canLiftCallToTargetByRoles(ir.systemRoles, ir.activeSystems, callerSysName, targetSysName);
        }
        return false;
    }
}
