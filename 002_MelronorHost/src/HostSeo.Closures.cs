// Missing pieces of the curried string closures of HostSeo.TechArticleJson.cs (002-state).
namespace Melronor.Host
{
    using System;
    using Microsoft.FSharp.Core;

    public static partial class HostSeo
    {
        internal sealed partial class ComposedStringFunc11
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>> InnerFunc;
        }

        // Fourth link of the ten-string chain: seven strings remain; the rest is the wrapped function's.
        [Serializable]
        internal sealed class ComposedStringFunc10 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> InnerFunc;

            internal ComposedStringFunc10(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> InnerFunc)
            {
                this.InnerFunc = InnerFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string arg40)
            {
                return InnerFunc.Invoke(arg40);
            }
        }

        internal sealed partial class CurriedString1
        {
            public override string Invoke(string arg) => Inner.Invoke(arg);
        }
    }
}
