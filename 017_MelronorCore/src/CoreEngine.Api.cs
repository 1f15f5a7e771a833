using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        /// <summary>
        /// Resolves a call/observe reference written in callerSystem (and callerFlow) to its target
        /// system, flow and work, without a caller work expansion (plain coordinates).
        /// </summary>
        public static FSharpResult<Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>, Tuple<string, string, bool>> resolveCallReference(SdfDocument sdf, string callerSystem, FSharpOption<string> callerFlow, bool apiCommand, string reference)
        {
            return resolveCallReferenceInternal(sdf, callerSystem, callerFlow, apiCommand, reference, null, null);
        }

        /// <summary>
        /// Resolves the target of call binding callIndex of the work ownerUid, through that work's
        /// expansion provenance (coordinates and named arguments of the caller instance).
        /// </summary>
        public static FSharpResult<Tuple<SystemDecl, FSharpOption<FlowDecl>, WorkDecl, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>, Tuple<string, string, bool>> resolveWorkCallReference(SdfDocument sdf, string callerSystem, FSharpOption<string> callerFlow, string ownerUid, int callIndex, string reference)
        {
            return resolveCallReferenceInternal(sdf, callerSystem, callerFlow, true, reference, FSharpOption<string>.Some(ownerUid), FSharpOption<int>.Some(callIndex));
        }

        /// <summary>
        /// Initial literal and writability of a variable initializer such as "5 { writable true; }";
        /// None when the text is no valid initializer.
        /// </summary>
        public static FSharpOption<Tuple<string, bool>> tryVariableAttributeMetadata(string text)
        {
            FSharpOption<Tuple<string, string, FSharpList<Tuple<string, string>>, bool, bool>> decoded = decodeVariableInitializer(text);
            if (decoded == null)
            {
                return null;
            }
            return FSharpOption<Tuple<string, bool>>.Some(new Tuple<string, bool>(decoded.Value.Item2, decoded.Value.Item5));
        }
    }
}
