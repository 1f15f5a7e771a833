/*
 * Two F# function objects map an endpoint item to one key string, W_, then safeStId of its Ref,
 * then _STARTED_ACCEPTED, each through a shared static Instance that callers can pass wherever an
 * FSharpFunc is expected.
 */
using System;
using Melronor.Core;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        [Serializable]
        internal sealed partial class EndpointStartedFormatter : FSharpFunc<EndpointItem, string>
        {
            internal static readonly EndpointStartedFormatter Instance = new EndpointStartedFormatter();

            // Same started/accepted name as StartedAcceptedKeyBuilder below.
            public override string Invoke(EndpointItem source)
            {
                // Example: if safeStId returns ORDER, the result is W_ORDER_STARTED_ACCEPTED.
                return string.Format("W_{0}_STARTED_ACCEPTED", safeStId(source.Ref));
            }
        }

        [Serializable]
        internal sealed class StartedAcceptedKeyBuilder : FSharpFunc<EndpointItem, string>
        {
            internal static readonly StartedAcceptedKeyBuilder Instance = new StartedAcceptedKeyBuilder();

            internal StartedAcceptedKeyBuilder()
            {
            }

            public override string Invoke(EndpointItem source)
            {
                // Keep this format identical to the formatter's so both build matching keys.
                return string.Format("W_{0}_STARTED_ACCEPTED", safeStId(source.Ref));
            }
        }
    }
}
