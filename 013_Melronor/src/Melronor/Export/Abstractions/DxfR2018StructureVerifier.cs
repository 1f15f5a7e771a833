/*
 * Checks a DXF file's bytes against an R2018 layout and returns either the number of records in
 * the ENTITIES section or the list of problems found. ValidateDxfBytes checks the encoding and the
 * line structure, then passes the split lines to ValidateDxfPairs. ValidateDxfPairs walks the
 * code/value pairs once, tracking the current section, the header variables and the handles. Both
 * methods append to the same caller-supplied errors list, and ValidateDxfPairs relies on receiving
 * an even line count of at least four.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions;

/// <summary>
/// DXF R2018 structure verifier.
/// </summary>
public static class DxfR2018StructureVerifier
{
internal static FSharpResult<int, FSharpList<string>> ValidateDxfBytes(byte[] bytes, System.Collections.Generic.List<string> errors, Unit unitVar)
{
// ---- encoding ----
if (bytes.Length >= 3 && bytes[0] == 239 && bytes[1] == 187 && bytes[2] == 191)
    errors.Add("DXF contains a UTF-8 BOM; UTF-8 without BOM is required.");
// Any CR byte fails the file, so CRLF line endings are rejected as well as lone CRs.
if (Array.IndexOf(bytes, (byte)13) >= 0)
    errors.Add("DXF contains CR (\\r) bytes; LF (\\n) line endings are required.");
string text;
try
{
    // throwOnInvalidBytes makes malformed sequences raise an exception instead of being replaced,
    // so the catch below can report them.
    text = new System.Text.UTF8Encoding(encoderShouldEmitUTF8Identifier: false, throwOnInvalidBytes: true)
        .GetString(bytes);
}
catch (System.Exception ex)
{
    errors.Add("DXF is not valid UTF-8: " + ex.Message);
    text = "";
}
// Returns before parsing whenever an encoding problem was recorded, so the empty text set on
// decode failure is never split.
if (errors.Count > 0) return FSharpResult<int, FSharpList<string>>.NewError(SeqModule.ToList(errors));
// Trailing LF after final pair is allowed; drop one final newline.
if (text.EndsWith("\n", StringComparison.Ordinal))
    text = text.Substring(0, text.Length - 1);
// ---- parse lines & pairs ----
string[] lines = text.Split('\n');
// Only one trailing newline was dropped, so a file ending in two newlines leaves an empty final
// line and an odd count. An odd count fails here, for example.
if (lines.Length < 4 || lines.Length % 2 != 0)
{
    errors.Add(System.String.Format("DXF line count ({0}) is not a non-empty even sequence of code/value pairs.", lines.Length));
    return FSharpResult<int, FSharpList<string>>.NewError(SeqModule.ToList(errors));
}
return ValidateDxfPairs(errors, lines, null);
}

/// <summary>
/// HexNumber accepts no "0x" prefix. Sixteen hex digits wrap into the sign bit, so
/// "FFFFFFFFFFFFFFFF" yields -1, which the caller reports as non-positive.
/// </summary>
internal static FSharpOption<long> tryParseHexInt64(string raw)
{
    long value = 0L;
    var t = raw == null ? "" : raw.Trim();
    if (long.TryParse(t, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
        return FSharpOption<long>.Some(value);
    return null;
}

internal static FSharpResult<int, FSharpList<string>> ValidateDxfPairs(System.Collections.Generic.List<string> errors, string[] lines, Unit unitVar)
{
    var definedSections = new HashSet<string>(StringComparer.Ordinal);
    var seenHandles = new HashSet<long>();
// ---- HEADER and section/handle sweep ----
long maxHandle = 0L;
FSharpOption<long> handseed = null;
string acadver = "";
string currentSection = "";
bool eofSeen = false;
bool inSection = false;
int objectCount = 0;
int pairs = lines.Length / 2;
for (int p = 0; p < pairs; p++)
{
    string code = lines[2 * p].Trim();
    string value = lines[2 * p + 1];
    int gc = 0;
    if (!int.TryParse(code, NumberStyles.Integer, CultureInfo.InvariantCulture, out gc))
    {
        // Per-pair messages stop once the list holds 16 entries, while the summary checks after
        // the loop still add theirs.
        if (errors.Count < 16)
            errors.Add(System.String.Format("Pair {0} (line {1}): group code '{2}' is not an integer.", p, 2 * p + 1, code));
        continue;
    }
    // A section name is taken only when the following pair has code 2. Repeated names are recorded
    // once.
    if (gc == 0 && string.Equals(value, "SECTION") && p + 1 < pairs)
    {
        string next1 = lines[2 * (p + 1)].Trim();
        string next2 = lines[2 * (p + 1) + 1].Trim();
        if (string.Equals(next1, "2"))
        {
            inSection = true;
            currentSection = next2;
            bool added = definedSections.Add(next2);
        }
    }
    else if (gc == 0 && string.Equals(value, "ENDSEC"))
    {
        inSection = false;
        currentSection = "";
    }
    else if (gc == 0 && string.Equals(value, "EOF"))
    {
        eofSeen = true;
    }
    // HEADER variables
    else if (inSection && string.Equals(currentSection, "HEADER") && gc == 9)
    {
        // Takes the next pair's value without checking its group code.
        if (string.Equals(value, "$ACADVER") && p + 1 < pairs)
            acadver = lines[2 * (p + 1) + 1].Trim();
        else if (string.Equals(value, "$HANDSEED") && p + 1 < pairs)
            handseed = tryParseHexInt64(lines[2 * (p + 1) + 1]);
    }
    // Entity / object / subclass handle fields (group 5 and 105)
    else if (gc == 5 || gc == 105)
    {
        // The $HANDSEED value also uses group 5; skip it when the prior pair is 9 $HANDSEED
        if (p > 0 && string.Equals(lines[2 * (p - 1)].Trim(), "9") && string.Equals(lines[2 * (p - 1) + 1].Trim(), "$HANDSEED"))
            continue;
        FSharpOption<long> h = tryParseHexInt64(value);
        if (h == null)
        {
            if (errors.Count < 16)
                errors.Add(System.String.Format("Invalid hex handle '{0}' at line {1}.", value, 2 * p + 2));
        }
        else if (h.Value <= 0L)
        {
            // A value such as "0" lands here.
            long hv = h.Value;
            if (errors.Count < 16)
                errors.Add(System.String.Format("Non-positive handle '{0}' at line {1}.", value, 2 * p + 2));
        }
        else
        {
            long hv = h.Value;
            if (!seenHandles.Add(hv))
            {
                if (errors.Count < 16)
                    errors.Add(System.String.Format("Duplicate DXF handle '{0}' at line {1}.", value, 2 * p + 2));
            }
            // Every accepted handle counts toward maxHandle, including duplicates.
            if (hv > maxHandle) maxHandle = hv;
        }
    }
    // Entity count: "0 <TYPE>" pairs inside the ENTITIES section.
    if (inSection && string.Equals(currentSection, "ENTITIES") && gc == 0 && !string.Equals(value, "SECTION"))
        objectCount = objectCount + 1;
}
// ---- ACADVER ----
if (!string.Equals(acadver, "AC1032"))
    errors.Add(System.String.Format("Expected $ACADVER = {0}, found '{1}'.", "AC1032", acadver));
// Messages for missing sections follow this array's order.
var required = SeqModule.ToList(ListModule.OfArray(new string[]{"HEADER", "CLASSES", "TABLES", "BLOCKS", "ENTITIES", "OBJECTS"}));
while (!ListModule.IsEmpty(required))
{
    string s = required.HeadOrDefault;
    if (!definedSections.Contains(s))
        errors.Add("Missing required DXF section: " + s);
    required = required.TailOrNull;
}
// ---- EOF ----
if (!eofSeen)
    errors.Add("Missing terminal 0/EOF marker.");
if (handseed != null)
{
    long hs = handseed.Value;
    // The comparison is strict: if the highest handle is 0x2F, $HANDSEED must be at least 0x30.
    if (!(hs > maxHandle))
        errors.Add(System.String.Format("$HANDSEED (0x{0:X}) must exceed max assigned handle (0x{1:X}).", hs, maxHandle));
}
else errors.Add("Missing or non-hex $HANDSEED in HEADER.");
// ---- result ----
if (errors.Count == 0)
    return FSharpResult<int, FSharpList<string>>.NewOk(objectCount);
return FSharpResult<int, FSharpList<string>>.NewError(Microsoft.FSharp.Collections.SeqModule.ToList(errors));
}
}
