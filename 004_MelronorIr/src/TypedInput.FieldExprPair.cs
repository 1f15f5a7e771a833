/*
 * Wraps, as a stateless F# function value, a mapping from a token assignment to a tuple of its
 * field name and expression text.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Core;

namespace Melronor.Ir;

public static partial class TypedInput
{
    [Serializable]
    internal sealed class FieldExprPair : FSharpFunc<Melronor.Core.TokenAssignOp, Tuple<string, string>>
    {
        [DebuggerNonUserCode]
        internal FieldExprPair()
        {
        }

        public override Tuple<string, string> Invoke(Melronor.Core.TokenAssignOp op)
        {
            return new Tuple<string, string>(op.Field, op.ExprText);
        }

        /// <summary>
        /// One shared instance suffices because the class holds no fields.
        /// </summary>
        internal static readonly FieldExprPair Instance = new FieldExprPair();
    }
}
