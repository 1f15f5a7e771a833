using System.Text.Json.Nodes;

namespace Melronor.Host;

public static partial class HostStateModule
{
    internal partial class PublicExecutionRejected
    {
        /// <summary>The rejection answer a public execution slot returns instead of a result.</summary>
        internal JsonObject ExecutionPayload;

        internal PublicExecutionRejected(JsonObject data0)
        {
            ExecutionPayload = data0;
        }
    }
}
