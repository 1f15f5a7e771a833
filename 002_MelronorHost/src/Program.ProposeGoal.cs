namespace Melronor.Host;

// The goal phrase test ResolveGoalDurations (Program.18) calls and no file held (002-start).
public static partial class HostProposeEngine
{
    /// <summary>
    /// Whether a goal phrase tells a named Work to stay as it is ("유지", "그대로", "변경 없이",
    /// "keep", "unchanged", "preserve", "as is"), so no duration is meant for it.
    /// </summary>
    internal static bool HasPreservationDirective(string phrase)
    {
        if (string.IsNullOrWhiteSpace(phrase)) return false;
        return System.Text.RegularExpressions.Regex.IsMatch(
            phrase.ToLowerInvariant(),
            "유지|그대로|변경\\s*없|keep|unchanged|preserv|as[\\s-]is");
    }
}
