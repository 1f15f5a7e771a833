namespace AddressValidation;

internal static class ProjectComparer
{
    /// <summary>
    /// Orders two projects by linked input count, then linked output count, then logical unbound
    /// count, and finally by ordinal comparison of their SHA-256 digest strings; the first non-zero
    /// step decides.
    /// </summary>
    internal static int CompareProjectsWithComparer(Melronor.Export.PlcVendors.BeckhoffTwincat.TwincatNativeProject @this, Melronor.Export.PlcVendors.BeckhoffTwincat.TwincatNativeProject obj, int n, Microsoft.FSharp.Core.Unit unitVar)
    {
        // Only a positive n short-circuits; zero or a negative n falls through to the full
        // comparison, so a negative incoming value is never returned as is.
        if (n > 0)
        {
            return n;
        }

        int num = default;
        System.Collections.IComparer genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        int first = @this.LinkedInputCount;
        int second = obj.LinkedInputCount;
        // Yields the sign without subtracting, so large counts cannot overflow: first 3, second 5
        // gives 0 - 1 = -1.
        num = ((first > second) ? 1 : 0) - ((first < second) ? 1 : 0);
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        second = @this.LinkedOutputCount;
        int third = obj.LinkedOutputCount;
        first = ((second > third) ? 1 : 0) - ((second < third) ? 1 : 0);
        if (first < 0)
        {
            return first;
        }

        if (first > 0)
        {
            return first;
        }

        genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        third = @this.LogicalUnboundCount;
        int fourth = obj.LogicalUnboundCount;
        second = ((third > fourth) ? 1 : 0) - ((third < fourth) ? 1 : 0);
        if (second < 0)
        {
            return second;
        }

        if (second > 0)
        {
            return second;
        }

        genericComparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
        // Ordinal comparison is culture-independent and may return any negative or positive
        // integer, not just -1 or 1.
        return string.CompareOrdinal(@this.Sha256Digest, obj.Sha256Digest);
    }

    /// <summary>
    /// Gives the same ordering as CompareProjectsWithComparer, with the same early return for a
    /// positive n.
    /// </summary>
    internal static int CompareProjects(Melronor.Export.PlcVendors.BeckhoffTwincat.TwincatNativeProject @this, Melronor.Export.PlcVendors.BeckhoffTwincat.TwincatNativeProject objTemp, int n, Microsoft.FSharp.Core.Unit unitVar)
    {
        if (n > 0)
        {
            return n;
        }

        int num = default;
        int first = @this.LinkedInputCount;
        int second = objTemp.LinkedInputCount;
        num = ((first > second) ? 1 : 0) - ((first < second) ? 1 : 0);
        if (num < 0)
        {
            return num;
        }

        if (num > 0)
        {
            return num;
        }

        // Variables are reused: second and first now hold the output counts and their sign, not
        // the input values.
        second = @this.LinkedOutputCount;
        int third = objTemp.LinkedOutputCount;
        first = ((second > third) ? 1 : 0) - ((second < third) ? 1 : 0);
        if (first < 0)
        {
            return first;
        }

        if (first > 0)
        {
            return first;
        }

        third = @this.LogicalUnboundCount;
        int fourth = objTemp.LogicalUnboundCount;
        second = ((third > fourth) ? 1 : 0) - ((third < fourth) ? 1 : 0);
        if (second < 0)
        {
            return second;
        }

        if (second > 0)
        {
            return second;
        }

        // Reached only when all three counts are equal, so the digest breaks ties between
        // otherwise equal projects.
        return string.CompareOrdinal(@this.Sha256Digest, objTemp.Sha256Digest);
    }
}
