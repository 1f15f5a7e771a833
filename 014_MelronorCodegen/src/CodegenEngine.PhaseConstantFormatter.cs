/*
 * Builds phase-check condition text as a curried two-argument F# closure: the signal name is
 * captured once, then each call turns a call slot index into a comparison against that slot's
 * phase constant, ignoring the call tuple.
 */
#pragma warning disable 1591

using System;
using System.Globalization;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        /// <summary>
        /// Renders the condition that checks whether call slot <c>idxC</c> of a
        /// signal is in phase 2.
        /// </summary>
        [Serializable]
        internal sealed class PhaseConstantFormatter
            : OptimizedClosures.FSharpFunc<int, Tuple<IrCallSpec, string, FSharpList<int>>, string>
        {
            public string SignalName;

            internal PhaseConstantFormatter(string signalName)
            {
                SignalName = signalName;
            }

            /// <summary>
            /// The call tuple is accepted but unused; only the index reaches the output.
            /// </summary>
            public override string Invoke(int idxC, Tuple<IrCallSpec, string, FSharpList<int>> call)
            {
                // For SignalName "Sig" and idxC 3 this yields "(C_Sig_3_PHASE = 2)"; invariant
                // culture keeps the index free of locale-specific digits.
                return "(C_" + SignalName + "_" + idxC.ToString(CultureInfo.InvariantCulture) + "_PHASE = 2)";
            }
        }
    }
}
