/*
 * Shares static defaults: a UTF-8 encoding that writes no byte-order mark, a fixed UTC epoch, and
 * a counter.
 */
namespace Patterns {
    internal static class ZipDefaults {
        internal static readonly System.Text.UTF8Encoding Utf8NoBom = new System.Text.UTF8Encoding(encoderShouldEmitUTF8Identifier: false);

        internal static readonly System.DateTimeOffset DosEpoch = new System.DateTimeOffset(1980, 1, 1, 0, 0, 0, System.TimeSpan.Zero);

        /// <summary>
        /// Not readonly, so any code in the assembly can change it.
        /// </summary>
        internal static int Counter;
    }
}
