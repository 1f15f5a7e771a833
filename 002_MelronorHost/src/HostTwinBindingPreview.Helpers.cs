using System;
using System.Collections;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Host;

public static partial class HostTwinBindingPreview
{
    /// <summary>The identifier under the first of its alias names; absent is TWIN_BINDING_INVALID at path.name.</summary>
    internal static string requiredString(string path, JsonObject o, FSharpList<string> names)
    {
        FSharpOption<string> value = optionalString(path, o, names);
        if (value == null)
            throw new InvalidBinding("TWIN_BINDING_INVALID", path + "." + names.Head, "Expected a nonempty string.");
        return value.Value;
    }

    /// <summary>Rejects any member outside the allowed set, so a misspelt field is never silently ignored.</summary>
    internal static void checkFields(string path, JsonObject o, FSharpSet<string> allowed)
    {
        foreach (var member in o)
            if (!allowed.Contains(member.Key))
                throw new InvalidBinding("TWIN_BINDING_UNKNOWN_FIELD", path + "." + member.Key, "Unknown member.");
    }

    internal static int CompareJointLimits(JointLimit @this, JointLimit obj, Unit unitVar)
        => CompareJointLimitsWithComparer(LanguagePrimitives.GenericComparer, @this, obj, null);

    /// <summary>Orders by minimum, then maximum, then initial value.</summary>
    internal static int CompareJointLimitsWithComparer(IComparer comp, JointLimit @this, JointLimit obj, Unit unitVar)
    {
        int c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.minimumValue, obj.minimumValue);
        if (c != 0) return c;
        c = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.maximumValue, obj.maximumValue);
        if (c != 0) return c;
        return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, @this.initialValue, obj.initialValue);
    }
}
