/*
 * Rebuilds a SystemDecl so that its work lists, and the work lists of every flow it contains, pass
 * through updater functions that all share one string-to-int map. ApplyDurationMap handles the
 * system and uses FlowUpdateMapper for each flow; every other field is copied across unchanged.
 */
using Melronor.Core;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Host {
public static partial class HostProposeEngine
{
    internal sealed class FlowUpdateMapper : FSharpFunc<FlowDecl, FlowDecl>
    {
        public FSharpMap<string, int> updateMap;
        public SystemDecl SourceSystem;

        internal FlowUpdateMapper(FSharpMap<string, int> updateMap, SystemDecl sourceSystem)
        {
            this.updateMap = updateMap;
            this.SourceSystem = sourceSystem;
        }

        /// <summary>
        /// Only Works and UnrolledWorks change; each updater also gets the owning system and this
        /// flow, and ListModule.Map keeps order and length.
        /// </summary>
        public override FlowDecl Invoke(FlowDecl f)
        {
            return new FlowDecl(
                f.Uid,
                f.Name,
                f.IsOrigin,
                ListModule.Map<WorkDecl, WorkDecl>(new WorkDeclFlowPathUpdater(updateMap, SourceSystem, f), f.Works),
                ListModule.Map<WorkDecl, WorkDecl>(new WorkDeclFlowPathUpdaterAlt(updateMap, SourceSystem, f), f.UnrolledWorks),
                f.Links,
                f.Mutexes,
                f.ZoneMutexes);
        }
    }

    internal sealed class ApplyDurationMap : FSharpFunc<SystemDecl, SystemDecl>
    {
        public FSharpMap<string, int> updateMap;

        internal ApplyDurationMap(FSharpMap<string, int> updateMap)
        {
            this.updateMap = updateMap;
        }

        /// <summary>
        /// Flows receive the original s, not the rebuilt system, so flow works are updated against
        /// the system's lists as they were before.
        /// </summary>
        public override SystemDecl Invoke(SystemDecl s)
        {
            return new SystemDecl(
                s.Uid,
                s.Name,
                s.Kind,
                s.Dimensions,
                s.Variables,
                s.Observes,
                s.Apis,
                ListModule.Map<WorkDecl, WorkDecl>(new WorkDeclPathUpdater(updateMap, s), s.Works),
                ListModule.Map<WorkDecl, WorkDecl>(new WorkDeclPathUpdaterAlt(updateMap, s), s.UnrolledWorks),
                ListModule.Map<FlowDecl, FlowDecl>(new FlowUpdateMapper(updateMap, s), s.Flows),
                s.Links,
                s.Mutexes,
                s.ZoneMutexes);
        }
    }
}
}
