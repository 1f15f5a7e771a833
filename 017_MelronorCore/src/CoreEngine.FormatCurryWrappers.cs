/*
 * Wraps curried string functions so that every argument passes through a separate wrapper object,
 * and supplies two predicates that match system and variable declarations against a segment by
 * name. The outer wrapper of each chain holds a function that takes two, three or four strings.
 * Its Invoke applies the first argument and wraps the partial result in the next-stage type. The
 * final stage forwards the last argument and returns the string unchanged, so a full chain returns
 * exactly what the wrapped function returns. No state is shared between wrappers, and arguments
 * must be applied one at a time from first to last.
 */
namespace Melronor.Core
{
  using Microsoft.FSharp.Core;
  using Microsoft.FSharp.Collections;
  using System;
  using System.Text.Json;
  using System.Security.Cryptography;
  
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute((global::Microsoft.FSharp.Core.SourceConstructFlags)7)]
  public static partial class CoreEngine
  {
    /// <summary>
    /// Two-argument wrapper: outer.Invoke(a).Invoke(b) reaches clo1.Invoke(a).Invoke(b). Unlike the
    /// other two-argument wrappers, the partial result goes to bmm rather than to a matching Last
    /// type.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry01 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      /// <summary>
      /// Holds the whole curried function. The DebuggerBrowsable attribute keeps this field out of
      /// debugger variable views. The field is public and writable, so assigning it after
      /// construction changes what later Invoke calls apply.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      /// <summary>
      /// Stores the function without checking it. A null clo1 shows up only on the first Invoke, as
      /// a NullReferenceException.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry01(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      /// <summary>
      /// Supplies the first argument. For example, if clo1 joins two strings with a dash,
      /// Invoke("a") returns a bmm that holds the partial function still waiting for its second
      /// string.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        // clo1 runs as soon as the first argument arrives. Any work or exception it produces for
        // that argument happens here, before the second string is known.
        FSharpFunc<string, string> res = clo1.Invoke(arg10);
        // The partial result goes to bmm. The only part of bmm shown here is its clo2 field, which
        // has the same function type as res.
        return new bmm(res);
      }
    }

    /// <summary>
    /// Final stage for Format2Curry02. It adds no behaviour of its own, so results and exceptions
    /// from clo2 reach the caller unchanged.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry02Last : FSharpFunc<string, string>
    {
      /// <summary>
      /// The one-argument function produced by Format2Curry02.Invoke. It is set once per wrapper
      /// and is not shared with other instances.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, string> clo2;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry02Last(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      /// <summary>
      /// Tracing the dash example: Invoke("b") returns "a-b", the same value as calling clo2
      /// directly.
      /// </summary>
      public override string Invoke(string arg20)
      {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same two-stage shape as Format2Curry01, except the partial result is wrapped in
    /// Format2Curry02Last.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry02 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry02(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      /// <summary>
      /// Each call builds a new Last wrapper. Calling Invoke("a") twice therefore runs clo1 twice,
      /// while reusing one returned wrapper with several second arguments runs clo1 only once.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> res = clo1.Invoke(arg10);
        return new Format2Curry02Last(res);
      }
    }

    /// <summary>
    /// Final stage paired with Format2Curry03. It only forwards its argument to clo2.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry03Last : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, string> clo2;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry03Last(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      /// <summary>
      /// The returned string is whatever clo2 produces. A null argument is passed through without
      /// any check.
      /// </summary>
      public override string Invoke(string arg20)
      {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-argument wrapper whose first Invoke yields a Format2Curry03Last around the partial
    /// result.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry03 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry03(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      /// <summary>
      /// First argument in, partial function out. The order matters: the first string must go
      /// through this Invoke before the returned wrapper can accept the second.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> res = clo1.Invoke(arg10);
        return new Format2Curry03Last(res);
      }
    }

    /// <summary>
    /// Last stage of the Format2Curry04 pair. It holds a single one-argument function.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry04Last : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, string> clo2;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry04Last(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same two-stage pattern as the other Format2Curry types, ending in Format2Curry04Last.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry04 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry04(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        // If clo1 throws here, no Format2Curry04Last is built and the caller never receives a
        // second-stage function.
        FSharpFunc<string, string> res = clo1.Invoke(arg10);
        return new Format2Curry04Last(res);
      }
    }

    /// <summary>
    /// Innermost stage of the three-argument chain. It receives the third string and returns the
    /// final result.
    /// </summary>
    [Serializable]
    internal sealed class Format3Curry05Last : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, string> clo3;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format3Curry05Last(FSharpFunc<string, string> clo3)
      {
        this.clo3 = clo3;
      }

      public override string Invoke(string arg30)
      {
        return clo3.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle stage of the three-argument chain. It holds the function that still needs the second
    /// and third strings.
    /// </summary>
    [Serializable]
    internal sealed class Format3Curry05Mid : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo2;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format3Curry05Mid(FSharpFunc<string, FSharpFunc<string, string>> clo2)
      {
        this.clo2 = clo2;
      }

      /// <summary>
      /// Applying the second string leaves a one-argument function, which is wrapped in
      /// Format3Curry05Last for the third string.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg20)
      {
        FSharpFunc<string, string> res = clo2.Invoke(arg20);
        return new Format3Curry05Last(res);
      }
    }

    /// <summary>
    /// Three-argument entry point. Worked trace: Invoke("a") gives a Mid around clo1("a");
    /// .Invoke("b") gives a Last around clo1("a")("b"); .Invoke("c") returns clo1("a")("b")("c").
    /// </summary>
    [Serializable]
    internal sealed class Format3Curry05 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format3Curry05(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
      {
        this.clo1 = clo1;
      }

      /// <summary>
      /// Only the first of three arguments is applied here. Two more wrapper objects are created
      /// before a string comes back.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> res = clo1.Invoke(arg10);
        return new Format3Curry05Mid(res);
      }
    }

    /// <summary>
    /// Closing stage for Format2Curry06. It returns clo2's result as is.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry06Last : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, string> clo2;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry06Last(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string wrapper that hands its partial result to Format2Curry06Last.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry06 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry06(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> res = clo1.Invoke(arg10);
        return new Format2Curry06Last(res);
      }
    }

    /// <summary>
    /// Final forwarding stage of the Format2Curry07 pair.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry07Last : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, string> clo2;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry07Last(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string wrapper; Invoke on the first string returns a Format2Curry07Last.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry07 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry07(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> res = clo1.Invoke(arg10);
        return new Format2Curry07Last(res);
      }
    }

    /// <summary>
    /// Final forwarding stage of the Format2Curry08 pair.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry08Last : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, string> clo2;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry08Last(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string wrapper built the same way as Format2Curry02, ending in Format2Curry08Last.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry08 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry08(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> res = clo1.Invoke(arg10);
        return new Format2Curry08Last(res);
      }
    }

    /// <summary>
    /// Fourth and last stage of the four-argument chain. Reaching it takes three Invoke calls,
    /// which allocate three wrappers.
    /// </summary>
    [Serializable]
    internal sealed class Format4Curry09Last : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, string> clo4;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format4Curry09Last(FSharpFunc<string, string> clo4)
      {
        this.clo4 = clo4;
      }

      public override string Invoke(string arg40)
      {
        return clo4.Invoke(arg40);
      }
    }

    /// <summary>
    /// Third stage of the four-argument chain. It holds the function that is waiting for the third
    /// and fourth strings.
    /// </summary>
    [Serializable]
    internal sealed class Format4Curry09Mid2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo3;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format4Curry09Mid2(FSharpFunc<string, FSharpFunc<string, string>> clo3)
      {
        this.clo3 = clo3;
      }

      /// <summary>
      /// After the third string is applied, one argument is still missing, so the result is wrapped
      /// in Format4Curry09Last.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg30)
      {
        FSharpFunc<string, string> res = clo3.Invoke(arg30);
        return new Format4Curry09Last(res);
      }
    }

    /// <summary>
    /// Second stage of the four-argument chain. Its clo2 still needs three strings.
    /// </summary>
    [Serializable]
    internal sealed class Format4Curry09Mid1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format4Curry09Mid1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2)
      {
        this.clo2 = clo2;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
      {
        FSharpFunc<string, FSharpFunc<string, string>> res = clo2.Invoke(arg20);
        return new Format4Curry09Mid2(res);
      }
    }

    /// <summary>
    /// Four-argument entry point. Invoke("a").Invoke("b").Invoke("c").Invoke("d") returns
    /// clo1("a")("b")("c")("d"), passing through Mid1, Mid2 and Last in that order.
    /// </summary>
    [Serializable]
    internal sealed class Format4Curry09 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format4Curry09(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1)
      {
        this.clo1 = clo1;
      }

      /// <summary>
      /// Applies only the first of four strings. Each later stage applies exactly one more.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> res = clo1.Invoke(arg10);
        return new Format4Curry09Mid1(res);
      }
    }

    /// <summary>
    /// Final forwarding stage of the Format2Curry10 pair.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry10Last : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, string> clo2;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry10Last(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string wrapper; its second stage is Format2Curry10Last.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry10 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry10(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> res = clo1.Invoke(arg10);
        return new Format2Curry10Last(res);
      }
    }

    /// <summary>
    /// Final forwarding stage of the Format2Curry11 pair.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry11Last : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, string> clo2;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry11Last(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string wrapper; its second stage is Format2Curry11Last.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry11 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry11(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> res = clo1.Invoke(arg10);
        return new Format2Curry11Last(res);
      }
    }

    /// <summary>
    /// Final forwarding stage of the Format2Curry12 pair.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry12Last : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, string> clo2;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry12Last(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string wrapper; its second stage is Format2Curry12Last.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry12 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry12(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> res = clo1.Invoke(arg10);
        return new Format2Curry12Last(res);
      }
    }

    /// <summary>
    /// Final forwarding stage of the Format2Curry13 pair.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry13Last : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, string> clo2;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry13Last(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string wrapper; its second stage is Format2Curry13Last.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry13 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry13(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> res = clo1.Invoke(arg10);
        return new Format2Curry13Last(res);
      }
    }

    /// <summary>
    /// Final forwarding stage of the Format2Curry14 pair.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry14Last : FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, string> clo2;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry14Last(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string wrapper; its second stage is Format2Curry14Last.
    /// </summary>
    [Serializable]
    internal sealed class Format2Curry14 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal Format2Curry14(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> res = clo1.Invoke(arg10);
        return new Format2Curry14Last(res);
      }
    }

    /// <summary>
    /// Predicate over SystemDecl. A declaration matches either by exact name against renderedSys,
    /// or by bare name when neither the segment nor the declaration carries indices or dimensions.
    /// </summary>
    [Serializable]
    internal sealed class SystemMatchesSegment : FSharpFunc<SystemDecl, bool>
    {
      /// <summary>
      /// The segment being matched. Its Name and Indices drive the fallback test.
      /// </summary>
      public GuardExpressions.Segment sysSeg;
      /// <summary>
      /// Checked first against the declaration name, before any look at indices or dimensions.
      /// </summary>
      public string renderedSys;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal SystemMatchesSegment(GuardExpressions.Segment sysSeg, string renderedSys)
      {
        this.sysSeg = sysSeg;
        this.renderedSys = renderedSys;
      }

      /// <summary>
      /// The order of the tests matters. An exact renderedSys match returns true even when the
      /// declaration has dimensions, and the bare-name test only runs when that match fails.
      /// </summary>
      public override bool Invoke(SystemDecl sys)
      {
        // string.Equals on two strings compares ordinally and is case-sensitive. Two nulls compare
        // equal, so a declaration with a null Name matches a null renderedSys.
        if (string.Equals(sys.Name, renderedSys)) return true;
        // For an F# list, TailOrNull is null only on the empty list. This branch therefore needs a
        // segment with no indices and an identical name.
        if (sysSeg.Indices.TailOrNull == null
           && string.Equals(sys.Name, sysSeg.Name))
        {
          // Example: a segment named "valve" with no indices, tested against a declaration named
          // "valve". The result is true if the declaration has no dimensions and false if it has
          // one or more, because a dimensioned declaration does not match an unindexed bare name.
          return sys.Dimensions.TailOrNull == null;
        }
        // Reached when renderedSys differs and either the segment has indices or the names differ.
        return false;
      }
    }

    /// <summary>
    /// Predicate over VariableDecl that compares names only. Indices on the segment are ignored, so
    /// a segment "x" with indices still matches a variable named "x".
    /// </summary>
    [Serializable]
    internal sealed class VariableMatchesSegment : FSharpFunc<VariableDecl, bool>
    {
      /// <summary>
      /// The segment whose Name is compared. Its Indices are never read here.
      /// </summary>
      public GuardExpressions.Segment varSeg;
      [System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal VariableMatchesSegment(GuardExpressions.Segment varSeg)
      {
        this.varSeg = varSeg;
      }

      public override bool Invoke(VariableDecl v)
      {
        // An ordinal, case-sensitive comparison: "Flow" does not match "flow".
        return string.Equals(v.Name, varSeg.Name);
      }
    }

    [Serializable]
    internal sealed partial class bmm : FSharpFunc<string, string>
    {
      /// <summary>
      /// Has the same function type as the partial result that Format2Curry01.Invoke passes when it
      /// builds a bmm.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsableAttribute((System.Diagnostics.DebuggerBrowsableState)0)]
      public FSharpFunc<string, string> clo2;
    }
  }
}
