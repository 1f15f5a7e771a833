using Melronor.Ir;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime;

public static partial class RuntimeEngine
{
    /// <summary>
    /// A work reads its own sensor input and that input has no measured value (its raw sensor
    /// snapshot cannot be evaluated).
    /// </summary>
    internal static bool workHasUnmeasuredOwnSensorInput(ControlProjectIr ir, IrWork w) =>
        ClosedInitialGuard.workHasOwnSensorInput(w) && ClosedInitialGuard.evaluateWorkRawSensorInput(ir, w) == null;

    /// <summary>
    /// A work waiting on its own sensor input whose measured value already holds.
    /// </summary>
    internal static bool workWaitSensorInputHold(ControlProjectIr ir, IrWork w)
    {
        if (!ClosedInitialGuard.workHasOwnSensorInput(w)) return false;
        FSharpOption<bool> held = ClosedInitialGuard.evaluateWorkRawSensorInput(ir, w);
        return held != null && held.Value;
    }
}

public static partial class RuntimeEngine
{
    /// <summary>
    /// A stall finding that stands for a not-ready origin: its work (or a work it calls or
    /// observes) reads a sensor input that has no measured value.
    /// </summary>
    [System.Serializable]
    internal sealed class StallFindingVerdictFilter : FSharpFunc<StallFinding, bool>
    {
        public ControlProjectIr ir;
        public Microsoft.FSharp.Collections.FSharpMap<string, IrWork> worksById;
        internal StallFindingVerdictFilter(ControlProjectIr ir, Microsoft.FSharp.Collections.FSharpMap<string, IrWork> worksById) { this.ir = ir; this.worksById = worksById; }
        public override bool Invoke(StallFinding f)
        {
            FSharpOption<IrWork> work = Microsoft.FSharp.Collections.MapModule.TryFind(f.workKey, worksById);
            return work != null && HasUnmeasuredSensorPath(ir, worksById, work.Value);
        }
    }
}
