namespace Melronor.Export.Abstractions;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core.CompilerServices;

public static partial class VendorAddressValidation {
    /// <summary>
    /// Splits a text value into the LS STRING cells that lsTextCellCount counts: 30 characters per
    /// cell, the last one shorter; a null or empty value gives no cell.
    /// </summary>
    public static FSharpList<string> lsTextCells(string value) {
        ListCollector<string> collector = default;
        string text = value ?? "";
        for (int i = 0; i < text.Length; i += 30) {
            collector.Add(text.Substring(i, System.Math.Min(30, text.Length - i)));
        }
        return collector.Close();
    }
}
