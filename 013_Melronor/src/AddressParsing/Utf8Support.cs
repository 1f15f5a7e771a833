// ReSharper disable All

namespace AddressParsing
{
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;

    internal static class Utf8Support
    {
        /// <summary>
        /// Passing false means GetPreamble yields no byte order mark.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly System.Text.UTF8Encoding Utf8NoBom = new(false);
        /// <summary>
        /// One writable value, starting at zero, shared across the assembly.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int Counter = 0;
    }
}
