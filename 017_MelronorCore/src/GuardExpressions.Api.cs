using System;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    public static partial class GuardExpressions
    {
        /// <summary>
        /// Type-checks an expression from the root, with references typed by resolve; gives its
        /// scalar type and the folded constant when there is one, or the first Problem.
        /// </summary>
        public static FSharpResult<Tuple<ScalarType, FSharpOption<Value>>, Problem> typeCheck(FSharpFunc<Reference, FSharpResult<ScalarType, Problem>> resolve, Expr expression)
        {
            return esn(MaxExpressionDepth, resolve, 0, expression);
        }
    }
}
