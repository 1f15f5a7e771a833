/*
 * Holds the fixed signal names for a cylinder as two immutable F# lists, one of three command
 * names and one of six status names. Each list is built by nesting Cons calls around Empty, so its
 * order matches the reading order. A mutable int, InitState, sits alongside them.
 */
namespace Melronor.Ir
{
    internal static class CylinderSignals
    {
        /// <summary>
        /// The innermost Cons wraps Empty, so iteration yields extend, retract, airSupply in that
        /// order; the debugger attribute hides this field from variable windows.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Microsoft.FSharp.Collections.FSharpList<string> CommandSignals = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("extend", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("retract", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("airSupply", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)));

        /// <summary>
        /// FSharpList is immutable, so these six names cannot be added to or removed, and readonly
        /// keeps the field bound to this list.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly global::Microsoft.FSharp.Collections.FSharpList<string> StatusSignals = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("extended", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("retracted", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("pressureOk", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("fault", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("actualPosition", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("stopped", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty))))));

        /// <summary>
        /// Not readonly and never assigned here, so it holds the int default of zero until other
        /// code sets it.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int InitState;
    }
}
