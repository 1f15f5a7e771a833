/*
 * Supplies shared projection closures that take single values out of work product records, token
 * assignments and dropped input summaries. None captures state, so each is used through its static
 * Instance, typically with F# list functions such as map or collect.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System.Runtime.CompilerServices;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        /// <summary>
        /// Projects a work product's ReachingProducts list.
        /// </summary>
        [Serializable]
        internal sealed class FirstFieldListSelector : FSharpFunc<WorkProductInfo, FSharpList<string>>
        {
            internal FirstFieldListSelector()
            {
            }

            public override FSharpList<string> Invoke(WorkProductInfo x)
            {
                return x.ReachingProducts;
            }

            internal static readonly FirstFieldListSelector Instance = new FirstFieldListSelector();
        }

        /// <summary>
        /// Projects a work product's TokenReads list as stored; an empty list stays empty.
        /// </summary>
        [Serializable]
        internal sealed class SecondFieldListSelector : FSharpFunc<WorkProductInfo, FSharpList<string>>
        {
            internal SecondFieldListSelector()
            {
            }

            public override FSharpList<string> Invoke(WorkProductInfo x)
            {
                return x.TokenReads;
            }

            internal static readonly SecondFieldListSelector Instance = new SecondFieldListSelector();
        }

        /// <summary>
        /// Reduces a token assignment to a (Field, ExprText) pair, so the field and its expression
        /// text travel together.
        /// </summary>
        [Serializable]
        internal sealed class TokenAssignPairSelector : FSharpFunc<TokenAssignOp, Tuple<string, string>>
        {
            internal TokenAssignPairSelector()
            {
            }

            public override Tuple<string, string> Invoke(TokenAssignOp op)
            {
                return new Tuple<string, string>(op.Field, op.ExprText);
            }

            internal static readonly TokenAssignPairSelector Instance = new TokenAssignPairSelector();
        }

        /// <summary>
        /// Projects a work product's TokenWrites; TokenAssignPairSelector can then turn each item
        /// into a pair.
        /// </summary>
        [Serializable]
        internal sealed class TokenAssignOpsSelector : FSharpFunc<WorkProductInfo, FSharpList<TokenAssignOp>>
        {
            internal TokenAssignOpsSelector()
            {
            }

            public override FSharpList<TokenAssignOp> Invoke(WorkProductInfo x)
            {
                return x.TokenWrites;
            }

            internal static readonly TokenAssignOpsSelector Instance = new TokenAssignOpsSelector();
        }

        /// <summary>
        /// Projects the Products list of a dropped input summary.
        /// </summary>
        [Serializable]
        internal sealed class DroppedFieldsSelector : FSharpFunc<DroppedInputSummary, FSharpList<string>>
        {
            internal DroppedFieldsSelector()
            {
            }

            public override FSharpList<string> Invoke(DroppedInputSummary d)
            {
                return d.Products;
            }

            internal static readonly DroppedFieldsSelector Instance = new DroppedFieldsSelector();
        }
    }
}
