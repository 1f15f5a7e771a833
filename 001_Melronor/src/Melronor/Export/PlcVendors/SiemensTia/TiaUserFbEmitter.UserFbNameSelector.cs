/*
 * Holds two small F# function objects nested in TiaUserFbEmitter. One wraps a curried three-string
 * function and wraps each partial application again; the other maps a VendorUserFbSpec to its
 * Name.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Melronor.Codegen;
using Microsoft.FSharp.Core;
namespace Melronor.Export.PlcVendors.SiemensTia;
public static partial class TiaUserFbEmitter
{
    [Serializable]
    internal sealed class CurriedStringFunc : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal CurriedStringFunc(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string text)
        {
            FSharpFunc<string, FSharpFunc<string, string>> applied = Inner.Invoke(text);
            // Each call allocates a fresh OuterStringCurry, so partial applications never share state between
            // calls.
            return new OuterStringCurry(applied);
        }
    }

    [Serializable]
    internal sealed class UserFbNameSelector : FSharpFunc<VendorUserFbSpec, string>
    {
        internal static readonly UserFbNameSelector Instance = new UserFbNameSelector();

        [DebuggerNonUserCode]
        internal UserFbNameSelector()
        {
        }

        public override string Invoke(VendorUserFbSpec fb)
        {
            return fb.Name;
        }
    }
}
