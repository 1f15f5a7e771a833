using System;

namespace Melronor.Codegen;

/// <summary>
/// Raised by the vendor user-FB lowering for a construct it cannot express in a vendor user FB;
/// the message names the construct (for example "VENDOR_USERFB_INVALID_BOOL_EXPR"). Thrown in
/// VendorUserFbIr, caught by the registry's vendor SILS preparation.
/// </summary>
[Serializable]
public class VendorUserFbUnsupportedException : Exception
{
    public VendorUserFbUnsupportedException(string message) : base(message)
    {
    }
}
