using System;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class EquipmentLifecycleSubmodels
    {
        /// <summary>
        /// First stage of a curried (int, int, int) to string format; it forwards each argument to
        /// the wrapped format unchanged.
        /// </summary>
        [Serializable]
        internal sealed class IndexedTripleToStringFunc : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;

            internal IndexedTripleToStringFunc(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg)
            {
                return this.Inner.Invoke(arg);
            }
        }
    }
}
