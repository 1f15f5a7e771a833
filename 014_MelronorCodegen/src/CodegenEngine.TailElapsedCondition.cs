using System;
using System.Globalization;
using Melronor.Ir;

namespace Melronor.Codegen
{
    /// <summary>Builds condition text for the calls of a work item.</summary>
    public static partial class CodegenEngine
    {
        /// <summary>Returns a builder that yields the activation condition of a call.</summary>
        /// <param name="workId">The identifier of the work whose call is rendered.</param>
        internal static Func<Tuple<IrWork, int, IrCallSpec, int>, string> WorkCallFormatter(string workId)
        {
            // Item4 is ignored here; only the first three tuple items shape the condition.
            return args => BuildCallActiveCondition(workId, args.Item1, args.Item2, args.Item3);
        }

        /// <summary>Returns a builder that yields the activation condition of a call combined with a tail elapsed time check.</summary>
        /// <param name="workId">The identifier of the work whose call is rendered.</param>
        internal static Func<Tuple<IrWork, int, IrCallSpec, int>, string> TailElapsedConditionBuilder(string workId)
        {
            // Item4 is the millisecond threshold; InvariantCulture keeps it free of group
            // separators. Adding one scan period makes the check pass on the scan where the time
            // will be reached. For example, elapsed 90 plus scan 10 meets 100.
            return args => string.Format(
                CultureInfo.InvariantCulture,
                "({0} AND ((W_{1}_TAIL_ELAPSED_MS + SCAN_DT_MS) >= {2}))",
                BuildCallActiveCondition(workId, args.Item1, args.Item2, args.Item3),
                workId,
                args.Item4);
        }
    }
}
