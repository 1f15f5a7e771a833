namespace Melronor.Export.Abstractions;

using System;
using System.Globalization;
using System.Text;
using Microsoft.FSharp.Core;

public static partial class Iso7200PdfWriter {
    /// Checks the xref table that startxref names: the offset itself, every advertised byte
    /// offset against the object it names, and the trailer's /Size against the xref's entry
    /// count. A PDF with an inconsistent xref is rejected by most viewers as a whole, so this
    /// refuses on a mismatch rather than carrying one forward.
    internal static FSharpResult<int, string> ValidateXrefOffset(byte[] bytes, string text, int startIndex, Unit unitVar) {
        // The offset sits on the line after the startxref keyword, e.g. "startxref\n1234" gives
        // 1234.
        string[] afterStart = text.Substring(startIndex).Split('\n');
        if (!int.TryParse(afterStart[1].Trim(), out int xrefOffset)) {
            return FSharpResult<int, string>.NewError("startxref offset is not an integer");
        }

        // Range check comes before Substring so a bad offset returns an error instead of throwing.
        // Byte offsets index text directly, so text must hold one char per byte.
        if (xrefOffset < 0 || xrefOffset >= bytes.Length || !text.Substring(xrefOffset).StartsWith("xref\n0 ", StringComparison.Ordinal)) {
            return FSharpResult<int, string>.NewError("startxref does not point at the xref table");
        }

        string[] afterRef = text.Substring(xrefOffset).Split('\n');
        // The subsection line reads "0 N"; dropping "0 " leaves the count N.
        int entryCount = int.Parse(afterRef[1].Substring(2), CultureInfo.InvariantCulture);
        // Adds one for each newline the split removed: xref at 100 with "0 5" gives
        // 100+4+1+3+1=109.
        int entriesAt = xrefOffset + afterRef[0].Length + 1 + afterRef[1].Length + 1;
        // Entry 0 is the free-head and carries no object. Each real entry is exactly 20
        // bytes: ten-digit offset, a space, a five-digit generation, a space, n or f, CRLF.
        string badEntry = null;
        for (int index = 1; index <= entryCount - 1; index++) {
            // Only the first failing entry is reported; later ones are skipped.
            if (badEntry == null) {
                string entry = text.Substring(entriesAt + (20 * index), 20);
                int claimed = int.Parse(entry.Substring(0, 10), CultureInfo.InvariantCulture);
                string head = string.Format(CultureInfo.InvariantCulture, "{0} 0 obj\n", index);
                // The bounds test precedes Substring, and the object header must use generation 0.
                if (entry[17] != 'n' || claimed + head.Length > bytes.Length || !string.Equals(text.Substring(claimed, head.Length), head)) {
                    badEntry = string.Format(CultureInfo.InvariantCulture, "xref entry {0} does not point at its object", index);
                }
            }
        }

        if (badEntry != null) {
            return FSharpResult<int, string>.NewError(badEntry);
        }

        // The trailing space keeps "/Size 5" from matching "/Size 50".
        if (text.IndexOf(string.Format(CultureInfo.InvariantCulture, "/Size {0} ", entryCount), StringComparison.Ordinal) < 0) {
            return FSharpResult<int, string>.NewError("trailer /Size differs from the xref count");
        }

        return FSharpResult<int, string>.NewOk(entryCount);
    }

    /// Checks that the bytes form one PDF file: the %PDF- header, a startxref whose xref table
    /// is consistent with the objects it names, and the closing %%EOF. Returns the xref entry
    /// count.
    public static FSharpResult<int, string> verifyStructure(byte[] bytes) {
        if (bytes == null || bytes.Length < 8 || !Encoding.Latin1.GetString(bytes, 0, 5).Equals("%PDF-", StringComparison.Ordinal)) {
            return FSharpResult<int, string>.NewError("missing %PDF- header");
        }

        // Latin-1 maps each byte to one char, so byte offsets index the text directly.
        string text = Encoding.Latin1.GetString(bytes);
        if (!text.TrimEnd().EndsWith("%%EOF", StringComparison.Ordinal)) {
            return FSharpResult<int, string>.NewError("missing %%EOF marker");
        }

        int startIndex = text.LastIndexOf("startxref", StringComparison.Ordinal);
        if (startIndex < 0) {
            return FSharpResult<int, string>.NewError("missing startxref");
        }

        return ValidateXrefOffset(bytes, text, startIndex, null);
    }

    public static GeneratedFile generatedFile(string relativePath, PdfDocument document) {
        byte[] bytes = document.toBytes();
        FSharpResult<int, string> result = verifyStructure(bytes);
        if (result.IsError) {
            string message = "EXPORT-E500_PDF_STRUCTURE: " + result.ErrorValue;
            throw new InvalidOperationException(message);
        }

        return GeneratedFiles.ofBytes(relativePath, "application/pdf", ExportProvenance.structural("ISO7200-PDF-XREF-1"), bytes);
    }
}
