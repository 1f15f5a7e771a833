/*
 * Keeps process-wide shared state: a fixed table of expected digests keyed by model id, a gate
 * capping concurrent holders at two, and a request counter.
 */
namespace Serialization
{
    using System;
    using System.Threading;
    using Microsoft.FSharp.Collections;
    internal static class ModelDigestRegistry
    {
        /// <summary>
        /// Initial and maximum count are both 2, so a third Wait blocks until someone releases, and
        /// releasing past two throws SemaphoreFullException.
        /// </summary>
        internal static readonly SemaphoreSlim LoadGate = new SemaphoreSlim(2, 2);
        /// <summary>
        /// An immutable, key-sorted map of five entries; each value is a "sha256:"-prefixed hex
        /// digest, and looking up an unknown id finds nothing.
        /// </summary>
        internal static readonly FSharpMap<string, string> DigestsById = MapModule.OfList<string, string>(FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("org.vallezo.synthetic.crank-slider.v1", "sha256:d77b8575ac5c705e85cf531ef9f7539165ce7ed84256cf36ee115081b0d31fe8"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("org.vallezo.synthetic.cantilever-belt.v1", "sha256:52c0e8df864dad54961ea160af015d9b09df2ecc70a20fafb49d58d322fb02c0"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("org.vallezo.synthetic.soft-finger.v1", "sha256:35b67f6a921f5841903917d7a464040facda6c9f13c3778da17a133768e4a501"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("org.vallezo.synthetic.ethernet-switch.v1", "sha256:27591495f3a2ab0cd7a10328914894cf55e66b60724e88f7482bd983e4f2859f"), FSharpList<Tuple<string, string>>.Cons(new Tuple<string, string>("org.vallezo.synthetic.pinch-valve.v1", "sha256:39859ae230c16ae068eeae9e53007dfe77eab99c95e82fdd6079a540561a03e9"), FSharpList<Tuple<string, string>>.Empty))))));
        /// <summary>
        /// A plain static field with no locking here, so concurrent updates need Interlocked.
        /// </summary>
        internal static int RequestCount;
    }
}
