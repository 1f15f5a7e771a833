/*
 * Curried string-function wrappers plus a name selector for AOI export. CsvRowFormatter holds a
 * six-string curried function; on each single-string application it applies that function and
 * wraps what remains in the next wrapper class, so the final string appears only after six
 * arguments. UserFbNameSelector maps a user function block spec to its AOI name through toAoiName.
 */
using Melronor.Codegen;
using Melronor.Export.PlcVendors;
using System;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text.Json;
using System.Numerics;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcVendors.RockwellL5x;

public static partial class RockwellL5xAoiEmitter
{

  internal sealed partial class CurryFiveHolder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
  {
    /// <summary>
    /// Applies the held Inner function to one string and wraps the four-string remainder in
    /// CurryFourBindB, continuing the one-argument-at-a-time chain.
    /// </summary>
    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg20)
    {
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo = Inner.Invoke(arg20);

      return new RockwellL5xAoiEmitter.CurryFourBindB(clo);
    }
  }

  [Serializable]
  internal sealed class CsvRowFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
  {
    /// <summary>
    /// Each Invoke applies this function to one string and never writes the result back, so one
    /// instance can be applied repeatedly.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> OuterClosure;

    [DebuggerNonUserCode]
    internal CsvRowFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> clo1)
    {
      this.OuterClosure = clo1;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg10)
    {
      // On the first application, the remaining five-string function is wrapped in
      // CurryFiveHolder, whose Invoke then hands off to CurryFourBindB.
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo = OuterClosure.Invoke(arg10);

      return new RockwellL5xAoiEmitter.CurryFiveHolder(clo);
    }
  }

  [Serializable]
  internal sealed class UserFbNameSelector : FSharpFunc<VendorUserFbSpec, string>
  {
    [DebuggerNonUserCode]
    internal UserFbNameSelector()
    {
    }

    public override string Invoke(VendorUserFbSpec fb)
    {
      // Only fb.Name is read, so the rest of the spec has no effect on the name.
      return RockwellL5xAoiEmitter.toAoiName(fb.Name);
    }

    /// <summary>
    /// The selector has no fields, so this single shared instance serves every caller.
    /// </summary>
    internal static readonly RockwellL5xAoiEmitter.UserFbNameSelector Instance = new RockwellL5xAoiEmitter.UserFbNameSelector();
  }
}
