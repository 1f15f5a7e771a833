using System;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Melronor.Core;

/// <summary>
/// Provides security hardening utilities for input validation and error sanitization.
/// </summary>
public sealed class SecurityUtils
{
    /// <summary>Validates string input against ReDoS vulnerabilities with timeout and length checks.</summary>
    public static bool validateRegexInput(string input, int maxLength = 1000)
    {
        // Null and empty input are rejected here, unlike sanitizeUserInput, which accepts them.
        if (string.IsNullOrEmpty(input))
            return false;

        if (input.Length > maxLength)
            return false;

        // The pattern is built with a match timeout and matched once against a run of letters ending
        // in a mark, the text on which nested repeats backtrack catastrophically; a slow match ends
        // with RegexMatchTimeoutException instead of running on after the wait gives up.
        Func<bool> action = () =>
        {
            _ = new Regex(input, RegexOptions.None, TimeSpan.FromSeconds(2.0)).IsMatch(new string('a', 40) + "!");
            return true;
        };

        // A pattern that fails to compile, or a match that times out, faults the task, and Task.Wait
        // rethrows that as AggregateException; either way the input is not valid.
        try
        {
            return RegexTimeout.executeWithTimeout(2.0, action);
        }
        catch (AggregateException)
        {
            return false;
        }
    }

    /// <summary>Validates that input contains only safe characters to prevent injection attacks.</summary>
    public static bool sanitizeUserInput(string input)
    {
        // Null or empty input counts as acceptable, so callers that need a value must check for it
        // separately.
        if (string.IsNullOrEmpty(input))
            return true;

        // Allow alphanumeric, spaces, dots, underscores, hyphens, plus signs, and at symbols.
        var safePattern = new Regex(@"^[a-zA-Z0-9\s\.\-_\+@]+$");
        return safePattern.IsMatch(input);
    }

    /// <summary>Sanitizes error messages to prevent information disclosure — replaces absolute paths.</summary>
    public static string sanitizeErrorMessage(string errorMsg)
    {
        if (string.IsNullOrEmpty(errorMsg))
            return "An error occurred";

        // Drive-letter paths need at least three separators, so "C:\a\b" is left alone while
        // "C:\a\b\c.txt" is redacted.
        var pathPattern = new Regex(@"[A-Z]:\\[^\s]+\\[^\s]+\\[^\s]+");
        string sanitized = pathPattern.Replace(errorMsg, "[REDACTED_PATH]");

        // This runs on the output of the drive-letter pass, and any run of three slash-separated
        // segments matches, including URL-like text such as "/api/v1/items".
        var unixPathPattern = new Regex(@"/[^\s]+/[^\s]+/[^\s]+");
        sanitized = unixPathPattern.Replace(sanitized, "[REDACTED_PATH]");

        return sanitized;
    }

    /// <summary>Validates numeric input to prevent integer overflow attacks.</summary>
    public static bool validateNumericInput(string input, int minValue = int.MinValue, int maxValue = int.MaxValue)
    {
        if (string.IsNullOrEmpty(input))
            return false;

        // Invariant culture keeps parsing independent of the current locale; text that overflows
        // Int32 fails TryParse rather than wrapping.
        return int.TryParse(input, NumberStyles.Integer, CultureInfo.InvariantCulture, out int value)
            && value >= minValue
            && value <= maxValue;
    }
}
