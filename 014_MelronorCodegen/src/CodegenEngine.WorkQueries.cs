using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Codegen
{
  public static partial class CodegenEngine
  {
    /// <summary>
    /// The work's sensing time as resolved by IR lowering, in milliseconds.
    /// </summary>
    public static int getWorkSensingMs(IrWork w) => w.SensingMs;

    /// <summary>
    /// The order a work was declared in; a work without one (negative) falls back to its position
    /// in the work list.
    /// </summary>
    public static int getWorkDeclOrder(int idx, IrWork w) => w.DeclarationOrder >= 0 ? w.DeclarationOrder : idx;

    /// <summary>
    /// Whether a call may start its target again: a call without a when guard always may, a
    /// guarded one when its guard's initial value holds.
    /// </summary>
    public static bool callGuardAllowed(ControlProjectIr ir, IrWork w, IrCallSpec spec) =>
      spec.WhenExpr == null || ClosedInitialGuard.requireCallGuardInitialValue(ir, w, spec);
  }
}
