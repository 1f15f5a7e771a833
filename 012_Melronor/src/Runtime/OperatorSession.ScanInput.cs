using System;
using System.Collections.Generic;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PlantFeatures;

namespace Melronor.Runtime
{
    public partial class OperatorSession
    {
        /// <summary>
        /// The MILS scan input of one operator scan: the requested starts/aborts/resets, the run
        /// gate (closed by an emergency stop or a hold), and the mode permit that lets a work run
        /// only when its mode matches and a live request, a homing round, auto run or a model
        /// preview owns it.
        /// </summary>
        internal MilsScanInput scanInputWith(FSharpSet<string> starts, FSharpSet<string> aborts, FSharpSet<string> resets, bool autoRun, FSharpList<OperatorRequest> active)
        {
            OperatorSession self = this;
            FSharpSet<string> activeOwnedWorks = new FSharpSet<string>(ListModule.Collect<OperatorRequest, string>(new ApiRequestFilters.RoundWorksSelector { @this = self }, active));
            FSharpSet<string> activeHomingWorks = new FSharpSet<string>(ListModule.Collect<OperatorRequest, string>(new ApiRequestFilters.RoundWorksLister { @this = self },
                ListModule.Filter<OperatorRequest>(ApiRequestFilters.HomingRoleRequestFilter.Instance, active)));
            // Passive flows reached by a call of an owned or started work may run with it.
            var flows = new HashSet<Tuple<string, string>>();
            foreach (string wid in SetModule.Union(activeOwnedWorks, starts))
            {
                FSharpOption<FSharpList<MilsCall>> calls = MapModule.TryFind<string, FSharpList<MilsCall>>(wid, this.callsByCaller);
                if (calls == null) continue;
                foreach (MilsCall c in calls.Value)
                    ApiRequestFilters.CollectFlowPairs(self, flows, c.targetName);
            }
            this.lastPassiveFlows = flows;
            var permit = new ApiRequestFilters.WorkAutoRunPredicate
            {
                @this = self,
                starts = starts,
                activeOwnedWorks = activeOwnedWorks,
                activeCalledPassiveFlows = flows,
                activeHomingWorks = activeHomingWorks,
                effectiveAutoRun = autoRun || this.autoRunActive
            };
            bool globalGate = !this.estopLatched && !this.estopSwitch && !this.holdPermit;
            return new MilsScanInput(starts, aborts, resets, globalGate, FSharpOption<FSharpFunc<string, bool>>.Some(permit), this.inputsMap, this.variablesMap);
        }
    }
}
