/*
 * Holds shared static state: a string, a lazily built map from characters to arrays of four-number
 * tuples, and an integer counter, each hidden from debugger views.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace AddressParsing {
    static class GlyphTable {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly string FontData;

        /// <summary>
        /// The map is built on the first read of Value, not when the class is initialized.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static readonly Lazy<Dictionary<char, Tuple<double, double, double, double>[]>> Glyphs;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal static int Counter;
    }
}
