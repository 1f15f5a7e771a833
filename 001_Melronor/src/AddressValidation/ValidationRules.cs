/*
 * Gathers severity and format strings and a set of handles to the F# AddressCollisionValidator
 * functions in one internal static class. Each function field is an FSharpFunc bound once, when
 * the type initializes, to a shared Instance. Functions that take more than one argument are
 * curried, so callers pass arguments one at a time with Invoke or all together with
 * FSharpFunc.InvokeFast. The signatures chain: the report builders turn a program into a report,
 * which goes either to ReportToJson or to ValidateReportWithDiagnostics, which returns the report
 * or a list of export diagnostics. RuleRevision is the only member that is not readonly.
 */
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using Melronor.Codegen;
using Melronor.Export.Abstractions;

namespace AddressValidation
{
  // ── File-scoped diagnostic codes ──────────────────────────────────────
  internal static class ValidationRules
  {
    /// <summary>
    /// The attribute only hides these members from debugger variable windows and has no effect at
    /// run time. The fields are static readonly rather than const, so their values are read at run
    /// time instead of being copied into calling code when it is compiled.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly string SeverityError = "ERROR";
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly string SeverityWarning = "WARNING";
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly string SeverityInfo = "INFO";
    /// <summary>
    /// The only diagnostic code declared in this class; it is kept as one opaque string and nothing
    /// here splits it into parts.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly string CollisionDiagnosticCode = "EXPORT-E422_ADDRESS_COLLISION";
    /// <summary>Indexed addressing kind discriminator.</summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly string IecIndexedFormat = "IEC_INDEXED";
    /// <summary>S7 byte offset kind discriminator.</summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly string S7ByteOffsetFormat = "S7_BYTE_OFFSET";
    /// <summary>Mitsubishi MELSEC device kind discriminator.</summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly string MelsecDeviceFormat = "MELSEC_DEVICE";
    /// <summary>
    /// Every read of this field returns the same function object, because it is bound to the
    /// module's single Instance; it maps a string to a string.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<string, string> NormalizeAddress = Melronor.Export.PlcVendors.AddressCollisionValidator.NormalizeAddressFunction.Instance;
    /// <summary>
    /// Maps a data type string to an int; this class sets no range on the result, so any limits
    /// come from the bound function.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<string, int> DataTypeBits = Melronor.Export.PlcVendors.AddressCollisionValidator.DataTypeBitsFunction.Instance;
    /// <summary>
    /// A string predicate, called with Invoke(name) and returning a plain bool.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<string, bool> Is32BitOrWider = Melronor.Export.PlcVendors.AddressCollisionValidator.Is32BitOrWiderFunction.Instance;
    /// <summary>
    /// Returns an immutable F# list, which implements IEnumerable, so C# can iterate it with
    /// foreach or test it with IsEmpty.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<VendorUserFbProgram, FSharpList<VendorAddressFinding>> FindCollisionsInProgram = Melronor.Export.PlcVendors.AddressCollisionValidator.DuplicateFindingsFunction.Instance;
    /// <summary>
    /// Curried: the string comes first, then the program. WordBoundaryFindings.Invoke(s) returns a
    /// function that can be reused across many programs with the same s, and
    /// InvokeFast(WordBoundaryFindings, s, p) applies both arguments in one call.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<string, FSharpFunc<VendorUserFbProgram, FSharpList<VendorAddressFinding>>> WordBoundaryFindings = Melronor.Export.PlcVendors.AddressCollisionValidator.WordBoundaryFindingsFunction.Instance;
    /// <summary>
    /// Type compatibility findings for a program. The signature (program to list of findings) is
    /// the same as the neighbouring checks, so the bound target is what tells them apart.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<VendorUserFbProgram, FSharpList<VendorAddressFinding>> TypeCompatibilityFindings = Melronor.Export.PlcVendors.AddressCollisionValidator.TypeCompatibilityFindingsFunction.Instance;
    /// <summary>
    /// MELSEC zone findings for a program, with the same program-to-findings signature as above.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<VendorUserFbProgram, FSharpList<VendorAddressFinding>> MelsecZoneFindings = Melronor.Export.PlcVendors.AddressCollisionValidator.MelsecZoneFindingsFunction.Instance;
    /// <summary>
    /// Takes a string and then a program, like WordBoundaryFindings, but returns a single report
    /// instead of a list of findings.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<string, FSharpFunc<VendorUserFbProgram, VendorAddressValidationReport>> BuildValidationReport = Melronor.Export.PlcVendors.AddressCollisionValidator.ValidateProgramFunction.Instance;
    /// <summary>
    /// Returns the base JsonNode type, while ReportToJson below returns a JsonObject, so
    /// serializing a single finding may need a cast where an object is required.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<VendorAddressFinding, JsonNode> FindingToJson = Melronor.Export.PlcVendors.AddressCollisionValidator.FindingToJsonFunction.Instance;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<VendorAddressValidationReport, JsonObject> ReportToJson = Melronor.Export.PlcVendors.AddressCollisionValidator.ReportToJsonFunction.Instance;
    /// <summary>
    /// Three curried steps: two strings, then the report. The result is an FSharpResult, so check
    /// IsOk and read ResultValue for the report, or ErrorValue for the diagnostics list.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<string, FSharpFunc<string, FSharpFunc<VendorAddressValidationReport, FSharpResult<VendorAddressValidationReport, FSharpList<ExportDiagnostic>>>>> ValidateReportWithDiagnostics = Melronor.Export.PlcVendors.AddressCollisionValidator.RejectIfErrorsFunction.Instance;
    /// <summary>
    /// A string-to-string mapping, applied with Invoke(name).
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<string, string> LsXgiIdentifier = Melronor.Export.PlcVendors.AddressCollisionValidator.LsXgiIdentifierFunction.Instance;
    /// <summary>
    /// Limit on Logix tag name length, in characters. Nothing shown here enforces it.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly int LogixMaxLength = 40;
    /// <summary>
    /// A string-to-string mapping; the length limit declared above is not passed to it.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<string, string> LogixTagName = Melronor.Export.PlcVendors.AddressCollisionValidator.LogixTagNameFunction.Instance;
    /// <summary>
    /// Returns a System.Tuple; read Item1 for the string and Item2 for the flag, whose meaning is
    /// set by the bound function.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<string, Tuple<string, bool>> LogixTagRename = Melronor.Export.PlcVendors.AddressCollisionValidator.LogixTagRenameFunction.Instance;
    /// <summary>
    /// Takes an F# list of names, so a C# collection has to be converted first, for example with
    /// ListModule.OfSeq.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<FSharpList<string>, FSharpList<VendorAddressFinding>> LogixNameFindings = Melronor.Export.PlcVendors.AddressCollisionValidator.LogixNameFindingsFunction.Instance;
    /// <summary>
    /// Both TIA symbol fields map a string to a string and differ only in the function they are
    /// bound to.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<string, string> TiaQuotedSymbol = Melronor.Export.PlcVendors.AddressCollisionValidator.TiaQuotedSymbolFunction.Instance;
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<string, string> TiaAsciiSymbol = Melronor.Export.PlcVendors.AddressCollisionValidator.TiaAsciiSymbolFunction.Instance;
    /// <summary>
    /// Characters per LS text cell. Nothing shown here enforces it.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly int LsTextCellPayload = 30;
    /// <summary>
    /// Maps an int to an int; the per-cell constant above is not passed in, so the function works
    /// without it.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<int, int> LsTextCellCount = Melronor.Export.PlcVendors.AddressCollisionValidator.LsTextCellCountFunction.Instance;
    /// <summary>
    /// Curried string, then int, returning an F# list of names.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<string, FSharpFunc<int, FSharpList<string>>> LsTextCellNames = Melronor.Export.PlcVendors.AddressCollisionValidator.LsTextCellNamesFunction.Instance;
    /// <summary>
    /// Takes one string and returns an F# list of strings.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<string, FSharpList<string>> LsTextCells = Melronor.Export.PlcVendors.AddressCollisionValidator.LsTextCellsFunction.Instance;
    /// <summary>
    /// A string predicate returning bool.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<string, bool> LsTextHasNonAscii = Melronor.Export.PlcVendors.AddressCollisionValidator.LsTextHasNonAsciiFunction.Instance;
    /// <summary>
    /// Same shape as WordBoundaryFindings; the two fields point at different functions.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<string, FSharpFunc<VendorUserFbProgram, FSharpList<VendorAddressFinding>>> IdentifierFindings = Melronor.Export.PlcVendors.AddressCollisionValidator.IdentifierFindingsFunction.Instance;
    /// <summary>
    /// Curried: the binding first, then a string, giving the formatted string.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<VendorAddressBinding, FSharpFunc<string, string>> FormatChannelComment = Melronor.Export.PlcVendors.AddressCollisionValidator.FormatChannelCommentFunction.Instance;
    /// <summary>
    /// Five curried arguments: a Dictionary, an F# map of string to int pairs, a string and two
    /// ints, giving an int. The Dictionary is a mutable reference type, so the function works on
    /// the same instance the caller holds. InvokeFast with all five arguments avoids four separate
    /// Invoke calls.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<Dictionary<int, string>, FSharpFunc<FSharpMap<string, Tuple<int, int>>, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, int>>>>> AllocateEtherCatModuleSlot = Melronor.Export.PlcVendors.AddressCollisionValidator.AllocateEtherCatModuleSlotFunction.Instance;
    /// <summary>
    /// Like BuildValidationReport, but it takes two strings before the program instead of one.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static readonly FSharpFunc<string, FSharpFunc<string, FSharpFunc<VendorUserFbProgram, VendorAddressValidationReport>>> ValidateForVendor = Melronor.Export.PlcVendors.AddressCollisionValidator.ValidateForVendorFunction.Instance;
    /// <summary>
    /// The only writable field: it starts at 0, and any code in the assembly can change it after
    /// the class is initialized.
    /// </summary>
    [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
    internal static int RuleRevision;
  }
}
