using System.Text;
using System.Threading;

namespace Serialization;

/// <summary>Encoders and the request gate the RTSP relay shares across requests.</summary>
internal static class SharedEncoders
{
    /// <summary>UTF-8 without BOM that throws on invalid bytes.</summary>
    internal static readonly UTF8Encoding Utf8Strict = new UTF8Encoding(false, true);

    internal static readonly Encoding Ascii = Encoding.ASCII;

    /// <summary>At most four camera relays run at once; further requests wait for a free slot.</summary>
    internal static readonly SemaphoreSlim RequestGate = new SemaphoreSlim(4, 4);
}
