/*
 * Closures that turn an endpoint into a text condition over W_<id>_ variables.
 * EndpointSnapFormatter captures lookup tables and an edge group, then chooses one of five
 * condition shapes by checking in turn: transfer group, known work, origin work, and product-flow
 * membership of the work's system/flow pair. ExecConsumedFormatter compares an endpoint's
 * execution snapshot with a consumed counter keyed by exec index and endpoint position.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Codegen
{
    public static partial class CodegenEngine
    {
        /// <summary>Builds the snapshot-phase condition of an endpoint inside an edge group.</summary>
        internal sealed class EndpointSnapFormatter : FSharpFunc<Melronor.Core.EndpointItem, string>
        {
            /// <summary>
            /// Looked up by endpoint Ref; a missing entry yields the ANY_TOKEN_SNAP form even when
            /// useFlowTokenSnap is true.
            /// </summary>
            public FSharpMap<string, Melronor.Ir.IrWork> worksById;
            public FSharpSet<Tuple<string, string>> productFlows;
            public FSharpMap<Tuple<string, string>, string> flowSnapVarByKey;
            /// <summary>
            /// When true, flowSnapVarByKey must contain the work's system/flow pair, or the indexer
            /// throws KeyNotFoundException.
            /// </summary>
            public bool useFlowTokenSnap;
            public Melronor.Ir.IrEdgeGroup EdgeGroup;

            internal EndpointSnapFormatter(FSharpMap<string, Melronor.Ir.IrWork> worksById, FSharpSet<Tuple<string, string>> productFlows, FSharpMap<Tuple<string, string>, string> flowSnapVarByKey, bool useFlowTokenSnap, Melronor.Ir.IrEdgeGroup edgeGroup)
            {
                this.worksById = worksById;
                this.productFlows = productFlows;
                this.flowSnapVarByKey = flowSnapVarByKey;
                this.useFlowTokenSnap = useFlowTokenSnap;
                this.EdgeGroup = edgeGroup;
            }

            public override string Invoke(Melronor.Core.EndpointItem s)
            {
                string id = CodegenEngine.safeStId(s.Ref);
                // Non-transfer groups need only the phase check, so no map lookups run.
                if (!EdgeGroup.IsTransfer)
                {
                    return $"(W_{id}_PHASE_SNAP = 2)";
                }

                FSharpOption<Melronor.Ir.IrWork> found = MapModule.TryFind(s.Ref, worksById);
                if (found == null)
                {
                    return $"(W_{id}_PHASE_SNAP = 2 AND NOT W_{id}_TRANSFER_CLAIMED AND (NOT ANY_TOKEN_SNAP OR (NOT W_{id}_INITIAL_FINISHED AND W_{id}_TOKEN_ROOT > 0)))";
                }

                Melronor.Ir.IrWork work = found.Value;
                if (work.IsOriginWork)
                {
                    return $"(W_{id}_PHASE_SNAP = 2 AND NOT W_{id}_TRANSFER_CLAIMED)";
                }

                // Product flows lose the snapshot-variable escape and qualify only through the
                // initial-finished and positive token-root test.
                if (productFlows.Contains(new Tuple<string, string>(work.SystemName, work.FlowName)))
                {
                    return $"(W_{id}_PHASE_SNAP = 2 AND NOT W_{id}_TRANSFER_CLAIMED AND NOT W_{id}_INITIAL_FINISHED AND W_{id}_TOKEN_ROOT > 0)";
                }

                string snapVar = useFlowTokenSnap
                    ? flowSnapVarByKey[new Tuple<string, string>(work.SystemName, work.FlowName)]
                    : "ANY_TOKEN_SNAP";
                return $"(W_{id}_PHASE_SNAP = 2 AND NOT W_{id}_TRANSFER_CLAIMED AND (NOT {snapVar} OR (NOT W_{id}_INITIAL_FINISHED AND W_{id}_TOKEN_ROOT > 0)))";
            }
        }

        /// <summary>Builds the condition that an endpoint's work executed after the edge last consumed it.</summary>
        internal sealed class ExecConsumedFormatter : OptimizedClosures.FSharpFunc<int, Melronor.Core.EndpointItem, string>
        {
            public int ExecIndex;

            internal ExecConsumedFormatter(int execIndex)
            {
                this.ExecIndex = execIndex;
            }

            public override string Invoke(int sidx, Melronor.Core.EndpointItem s)
            {
                // Example: ExecIndex 3, sidx 0 and safeStId(ref) giving A produce (W_A_EXEC_SNAP >
                // E_3_CONSUMED_EXEC_0).
                return $"(W_{CodegenEngine.safeStId(s.Ref)}_EXEC_SNAP > E_{ExecIndex}_CONSUMED_EXEC_{sidx})";
            }
        }

        internal sealed partial class StringFuncAdapter5 : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> InnerFunc;
        }
    }
}
