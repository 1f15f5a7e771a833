/*
 * Holds process-wide lookup tables and caches shared by the serialization code. The F# lists and
 * maps are immutable once built. The concurrent dictionaries use ordinal string keys and can be
 * read and filled from several threads at once.
 */
namespace Serialization;
internal static class CatalogData {
/// <summary>
/// The first argument means no byte-order mark is emitted. The second means invalid byte sequences
/// throw instead of being silently replaced with U+FFFD.
/// </summary>
internal static readonly global::System.Text.UTF8Encoding StrictUtf8 = new global::System.Text.UTF8Encoding(false, true);
/// <summary>
/// Maps nine upper-case keys to camel-case count names, for example "CRANK_UNBOUND_LOGICAL" to
/// "crankLogicalCount". Looking up an absent key with the map's indexer throws, while TryFind
/// returns None.
/// </summary>
internal static readonly global::Microsoft.FSharp.Collections.FSharpMap<string, string> LogicalCountNames = global::Microsoft.FSharp.Collections.MapModule.OfList<string, string>(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>.Cons(new global::System.Tuple<string, string>("GUARDED_UNBOUND_LOGICAL", "guardedLogicalCount"), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>.Cons(new global::System.Tuple<string, string>("ELECTRONIC_UNBOUND_LOGICAL", "electronicLogicalCount"), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>.Cons(new global::System.Tuple<string, string>("NETWORK_UPS_UNBOUND_LOGICAL", "networkUpsLogicalCount"), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>.Cons(new global::System.Tuple<string, string>("CRANK_UNBOUND_LOGICAL", "crankLogicalCount"), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>.Cons(new global::System.Tuple<string, string>("CYCLIC_BELT_UNBOUND_LOGICAL", "cyclicBeltLogicalCount"), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>.Cons(new global::System.Tuple<string, string>("VIBRATING_BIN_UNBOUND_LOGICAL", "vibratingBinLogicalCount"), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>.Cons(new global::System.Tuple<string, string>("FOUR_PREVIEW_UNBOUND_LOGICAL", "fourPreviewLogicalCount"), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>.Cons(new global::System.Tuple<string, string>("E59_DISPLAY_UNBOUND_LOGICAL", "e59LogicalCount"), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>.Cons(new global::System.Tuple<string, string>("TWO_PREVIEW_UNBOUND_LOGICAL", "twoPreviewLogicalCount"), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>.Empty))))))))));
/// <summary>
/// Pairs of a short name and a ".ds2" file name, such as ("chuck", "chuck-preview.ds2"). It is kept
/// as a list, so iteration follows the written order.
/// </summary>
internal static readonly global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>> PreviewFiles = global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>.Cons(new global::System.Tuple<string, string>("chuck", "chuck-preview.ds2"), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>.Cons(new global::System.Tuple<string, string>("quickExhaust", "quick-exhaust-preview.ds2"), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>.Cons(new global::System.Tuple<string, string>("telescopicCover", "telescopic-cover-preview.ds2"), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>.Cons(new global::System.Tuple<string, string>("universalJoint", "universal-joint-preview.ds2"), global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, string>>.Empty))));
/// <summary>
/// Five relative paths in a fixed order. Two of them sit under "dsl/", written with forward
/// slashes.
/// </summary>
internal static readonly global::Microsoft.FSharp.Collections.FSharpList<string> ManifestFiles = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("catalog.json", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("open-assets/index.json", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("thumbnail-manifest.json", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("dsl/library-ds2-manifest.json", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("dsl/library-ds2-validation.json", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)))));
/// <summary>
/// Builds a set from HostLibrary.OrderedPaths for fast membership checks. Duplicate paths collapse
/// into one, and the set iterates in sorted order rather than the source order.
/// </summary>
internal static readonly global::Microsoft.FSharp.Collections.FSharpSet<string> KeySet = new global::Microsoft.FSharp.Collections.FSharpSet<string>((global::System.Collections.Generic.IEnumerable<string>)global::Melronor.Host.HostLibrary.OrderedPaths);
/// <summary>
/// Each value is wrapped in Lazy because GetOrAdd may run its factory more than once under
/// contention. Only one Lazy instance is stored, and its default thread-safety mode evaluates the
/// body once. An Error result stays cached like a success until its key is removed.
/// </summary>
internal static readonly global::System.Collections.Concurrent.ConcurrentDictionary<string, global::System.Lazy<global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.Bundle, string>>> BundleCache = new global::System.Collections.Concurrent.ConcurrentDictionary<string, global::System.Lazy<global::Microsoft.FSharp.Core.FSharpResult<global::Melronor.Host.HostLibrary.Bundle, string>>>((global::System.Collections.Generic.IEqualityComparer<string>)global::System.StringComparer.Ordinal);
/// <summary>
/// Captures a code of one lower-case letter, two digits, a hyphen and two digits, which must then
/// be followed by a hyphen or the end. For example, "a12-34-x" captures "a12-34", but "a12-345"
/// fails. Multiline lets ^ and $ match at each line break.
/// </summary>
internal static readonly global::System.Text.RegularExpressions.Regex BundleCodePattern = new global::System.Text.RegularExpressions.Regex("^([a-z]\\d{2}-\\d{2})(?:-|$)", global::System.Text.RegularExpressions.RegexOptions.Multiline);
/// <summary>
/// System.Tuple holds at most seven direct items, so the eighth string is nested in the
/// Tuple&lt;string&gt; that fills the Rest slot.
/// </summary>
internal static readonly global::System.Collections.Concurrent.ConcurrentDictionary<string, global::System.Tuple<int, global::System.Text.Json.Nodes.JsonObject, string, string, string, string, string, global::System.Tuple<string>>[]> EntryCache = new global::System.Collections.Concurrent.ConcurrentDictionary<string, global::System.Tuple<int, global::System.Text.Json.Nodes.JsonObject, string, string, string, string, string, global::System.Tuple<string>>[]>((global::System.Collections.Generic.IEqualityComparer<string>)global::System.StringComparer.Ordinal);
internal static readonly global::System.Collections.Concurrent.ConcurrentDictionary<string, string> StringCache = new global::System.Collections.Concurrent.ConcurrentDictionary<string, string>((global::System.Collections.Generic.IEqualityComparer<string>)global::System.StringComparer.Ordinal);
/// <summary>
/// A mutable static that starts at zero and is shared by all callers. Unlike the dictionaries it
/// has no built-in synchronization, so concurrent increments need Interlocked to avoid losing
/// updates.
/// </summary>
internal static int Counter = 0;
}
