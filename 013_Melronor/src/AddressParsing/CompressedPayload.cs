namespace AddressParsing
{
    /// <summary>
    /// Placeholder: the blank AC1009 (R12) DWG template, stored as gzip hex, is missing from the
    /// sources. Nothing reads it yet; it stays empty until the resource is supplied.
    /// </summary>
    internal static class CompressedPayload
    {
        internal static readonly string PayloadHex = "";
    }
}
