/*
 * Holds process-wide parsing settings: an invariant culture, a fixed ordered list of vendor names
 * and a shared integer counter, all set by the static constructor before the class is first used.
 */
namespace AddressParsing {

internal static class VendorRegistry {
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly global::System.Globalization.CultureInfo Culture;
  
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly global::Microsoft.FSharp.Collections.FSharpList<string> VendorNames;
  
  [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static int Counter;
  
  static VendorRegistry() {
    global::AddressParsing.VendorRegistry.Culture = global::System.Globalization.CultureInfo.InvariantCulture;
    // Cons prepends to the list, so the nested calls build seven entries in reading order, with
    // "generic" at the head and "beckhoff" last.
    global::AddressParsing.VendorRegistry.VendorNames = Microsoft.FSharp.Collections.FSharpList<string>.Cons("generic", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ls", Microsoft.FSharp.Collections.FSharpList<string>.Cons("siemens", Microsoft.FSharp.Collections.FSharpList<string>.Cons("mitsubishi", Microsoft.FSharp.Collections.FSharpList<string>.Cons("rockwell", Microsoft.FSharp.Collections.FSharpList<string>.Cons("omron", Microsoft.FSharp.Collections.FSharpList<string>.Cons("beckhoff", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))));
  }
}
}
