/*
 * Defines function objects on the F# FSharpFunc base type, nested in HostStateModule: a predicate
 * for lowercase hex digits, a stripper that returns the part of a path after a matching SystemDecl
 * name, and several chains of curried forwarders. In each chain an outer class takes the first
 * argument and passes it to the function it wraps. It then returns a new wrapper around the
 * partial result, and the last wrapper returns the string from the fully applied function. The
 * wrappers share no state: each holds only the function in its InnerFunction field, which must be
 * set before Invoke.
 */
using System;
using Melronor.Core;
namespace Melronor.Host
{
  public static partial class HostStateModule
  {
    /// <summary>
    /// Character predicate with no fields, so the single shared Instance can serve every caller.
    /// </summary>
    [System.Serializable]
    internal sealed class HexDigitTest : Microsoft.FSharp.Core.FSharpFunc<char, bool>
    {
      /// <summary>
      /// DebuggerNonUserCode lets the debugger step over this empty constructor; it is internal, so
      /// code outside the assembly reaches the predicate through Instance.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCode]
      internal HexDigitTest() { }
      /// <summary>
      /// Built during the type's static initialization; handing out this one object avoids
      /// allocating a new predicate for each use.
      /// </summary>
      internal static readonly HostStateModule.HexDigitTest Instance = new HostStateModule.HexDigitTest();
      public override bool Invoke(char c)
      {
        // && binds tighter than ||, so this tests two ranges: '0'-'9' or lowercase 'a'-'f'. For
        // example '7' and 'c' give true, while 'C', 'g' and a space give false, so uppercase hex
        // letters are rejected.
        return c >= '0' && c <= '9' || c >= 'a' && c <= 'f';
      }
    }
    /// <summary>
    /// Final step of the int-then-long chain built by IntToLongFormatter: it receives a function
    /// already applied to the int and supplies the long.
    /// </summary>
    [System.Serializable]
    internal sealed class LongToStringWrapper : Microsoft.FSharp.Core.FSharpFunc<long, string>
    {
      /// <summary>
      /// DebuggerBrowsable(Never) hides this field from debugger variable windows. It is public and
      /// has no null check, so it must hold a function before Invoke runs, or a
      /// NullReferenceException follows.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<long, string> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal LongToStringWrapper(Microsoft.FSharp.Core.FSharpFunc<long, string> innerFunction) { this.InnerFunction = innerFunction; }
      public override string Invoke(long value)
      {
        // Returns the inner result unchanged; the wrapper adds no formatting of its own.
        return InnerFunction.Invoke(value);
      }
    }
    /// <summary>
    /// Two-step curried function int -&gt; long -&gt; string. Invoke consumes the int at once and
    /// returns a LongToStringWrapper, so a full call reads f.Invoke(3).Invoke(42L).
    /// </summary>
    [System.Serializable]
    internal sealed class IntToLongFormatter : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<long, string>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<long, string>> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal IntToLongFormatter(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<long, string>> innerFunction) { this.InnerFunction = innerFunction; }
      public override Microsoft.FSharp.Core.FSharpFunc<long, string> Invoke(int value)
      {
        // The inner function runs now, on the int alone, rather than waiting for the long; any
        // side effect or exception in it therefore appears at this step.
        var next = InnerFunction.Invoke(value);
        // Each call allocates a new wrapper and leaves this object unchanged, so the same
        // IntToLongFormatter can be applied to several ints and each result used on its own.
        return new HostStateModule.LongToStringWrapper(next);
      }
    }
    /// <summary>
    /// Final step for NoScanFitMessageFormatter: takes the int and returns the finished string.
    /// </summary>
    [System.Serializable]
    internal sealed class IntToStringWrapper3 : Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal IntToStringWrapper3(Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunction) { this.InnerFunction = innerFunction; }
      public override string Invoke(int value)
      {
        // Plain pass-through; the int is the last argument the underlying function needs.
        return InnerFunction.Invoke(value);
      }
    }
    /// <summary>
    /// Curried string -&gt; int -&gt; string; applying the string returns an IntToStringWrapper3
    /// that waits for the int.
    /// </summary>
    [System.Serializable]
    internal sealed class NoScanFitMessageFormatter : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal NoScanFitMessageFormatter(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunction) { this.InnerFunction = innerFunction; }
      public override Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string value)
      {
        // Partial application: the inner function gets only the string here and returns a function
        // that still needs the int.
        var next = InnerFunction.Invoke(value);
        return new HostStateModule.IntToStringWrapper3(next);
      }
    }
    /// <summary>
    /// Terminal wrapper of the six-argument chain begun by RequestedScanLimitMessageFormatter; its
    /// Invoke takes the sixth argument, an int.
    /// </summary>
    [System.Serializable]
    internal sealed class IntToStringForwarder4 : Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal IntToStringForwarder4(Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunction) { this.InnerFunction = innerFunction; }
      public override string Invoke(int value)
      {
        // Produces the finished string once all six arguments have reached the underlying
        // function.
        return InnerFunction.Invoke(value);
      }
    }
    /// <summary>
    /// Fifth step of that chain: accepts the second string argument and wraps the result to wait
    /// for the final int.
    /// </summary>
    [System.Serializable]
    internal sealed class StringIntFormatter : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringIntFormatter(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunction) { this.InnerFunction = innerFunction; }
      public override Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string value)
      {
        // After this call the underlying function has received five of its six arguments.
        var next = InnerFunction.Invoke(value);
        return new HostStateModule.IntToStringForwarder4(next);
      }
    }
    /// <summary>
    /// Fourth step: takes the third int and returns a StringIntFormatter.
    /// </summary>
    [System.Serializable]
    internal sealed class IntStringIntFormatter : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal IntStringIntFormatter(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>> innerFunction) { this.InnerFunction = innerFunction; }
      public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(int value)
      {
        // The third int is applied now; what comes back still needs a string and then an int.
        var next = InnerFunction.Invoke(value);
        return new HostStateModule.StringIntFormatter(next);
      }
    }
    /// <summary>
    /// Third step: takes the second int and returns an IntStringIntFormatter.
    /// </summary>
    [System.Serializable]
    internal sealed class IntIntStringIntFormatter : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>
    {
      /// <summary>
      /// The field type spells out the remaining arguments in order: int, int, string, int, then
      /// the string result.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>>> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal IntIntStringIntFormatter(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>>> innerFunction) { this.InnerFunction = innerFunction; }
      public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>> Invoke(int value)
      {
        var next = InnerFunction.Invoke(value);
        return new HostStateModule.IntStringIntFormatter(next);
      }
    }
    /// <summary>
    /// Second step: takes the first int after the leading string and returns an
    /// IntIntStringIntFormatter.
    /// </summary>
    [System.Serializable]
    internal sealed class IntIntIntStringIntFormatter : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal IntIntIntStringIntFormatter(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> innerFunction) { this.InnerFunction = innerFunction; }
      public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Invoke(int value)
      {
        var next = InnerFunction.Invoke(value);
        return new HostStateModule.IntIntStringIntFormatter(next);
      }
    }
    /// <summary>
    /// Entry point of the chain string, int, int, int, string, int -&gt; string. Each Invoke
    /// removes one argument, so a full call reads
    /// f.Invoke(s1).Invoke(a).Invoke(b).Invoke(c).Invoke(s2).Invoke(d); the first five calls each
    /// allocate one wrapper, five in all.
    /// </summary>
    [System.Serializable]
    internal sealed class RequestedScanLimitMessageFormatter : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal RequestedScanLimitMessageFormatter(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>> innerFunction) { this.InnerFunction = innerFunction; }
      public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> Invoke(string value)
      {
        // The string goes to the inner function first; the partial function returned still expects
        // int, int, int, string, int.
        var next = InnerFunction.Invoke(value);
        return new HostStateModule.IntIntIntStringIntFormatter(next);
      }
    }
    /// <summary>
    /// Last step of the ScanLimitMessageFormatter chain; supplies the second int.
    /// </summary>
    [System.Serializable]
    internal sealed class IntToStringForwarderB : Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal IntToStringForwarderB(Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunction) { this.InnerFunction = innerFunction; }
      public override string Invoke(int value)
      {
        // Returns whatever the fully applied inner function yields.
        return InnerFunction.Invoke(value);
      }
    }
    /// <summary>
    /// Middle step: consumes the first int and wraps the partial result in an
    /// IntToStringForwarderB.
    /// </summary>
    [System.Serializable]
    internal sealed class IntIntToStringForwarder : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal IntIntToStringForwarder(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunction) { this.InnerFunction = innerFunction; }
      public override Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int value)
      {
        var next = InnerFunction.Invoke(value);
        return new HostStateModule.IntToStringForwarderB(next);
      }
    }
    /// <summary>
    /// Curried string -&gt; int -&gt; int -&gt; string: the first call takes the string, and the
    /// two ints then pass through IntIntToStringForwarder and IntToStringForwarderB.
    /// </summary>
    [System.Serializable]
    internal sealed class ScanLimitMessageFormatter : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal ScanLimitMessageFormatter(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>> innerFunction) { this.InnerFunction = innerFunction; }
      public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string value)
      {
        // The string is applied immediately; two int arguments remain.
        var next = InnerFunction.Invoke(value);
        return new HostStateModule.IntIntToStringForwarder(next);
      }
    }
    /// <summary>
    /// Maps a SystemDecl to what follows its name and a dot at the start of BasePath, or to None
    /// when BasePath does not start that way.
    /// </summary>
    [System.Serializable]
    internal sealed class DeclarationPathStripper : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.SystemDecl, Microsoft.FSharp.Core.FSharpOption<string>>
    {
      /// <summary>
      /// Fixed at construction and tested against every declaration passed to Invoke; the
      /// comparison ignores case and does no trimming.
      /// </summary>
      public string BasePath;
      [System.Diagnostics.DebuggerNonUserCode]
      internal DeclarationPathStripper(string basePath) { this.BasePath = basePath; }
      /// <summary>
      /// Returns null for no match, which is how FSharpOption&lt;string&gt; represents None. A
      /// BasePath equal to the name with no trailing dot also gives None, while a BasePath of
      /// "Pump." with name "Pump" gives Some of the empty string.
      /// </summary>
      public override Microsoft.FSharp.Core.FSharpOption<string> Invoke(Melronor.Core.SystemDecl s)
      {
        // Drops one trailing bracket group of digits, commas and whitespace, so "Pump[2]" and
        // "Grid[1, 3]" become "Pump" and "Grid". Only a group at the very end goes: "A[1][2]"
        // becomes "A[1]", and "[]" stays because the class needs at least one character. A name
        // without brackets is unchanged, and Regex.Replace throws ArgumentNullException if Name is
        // null.
        var bare = System.Text.RegularExpressions.Regex.Replace(s.Name, "\\[[0-9,\\s]+\\]$", "");
        // The exact name is tried before the stripped one, so an indexed prefix wins when both
        // apply. The required "." stops partial-word matches: "Pumping.Rate" does not match
        // "Pump". OrdinalIgnoreCase compares one char with one char, so the matched prefix is
        // exactly Name.Length + 1 long and Substring cuts just after the dot. Example: BasePath
        // "Pump[2].Valve.Open" with Name "Pump[2]" gives Some("Valve.Open"); BasePath "pump.Valve"
        // with the same Name fails the first test, then matches "Pump." and gives Some("Valve").
        return BasePath.StartsWith(s.Name + ".", StringComparison.OrdinalIgnoreCase)
        ? Microsoft.FSharp.Core.FSharpOption<string>.Some(BasePath.Substring(s.Name.Length + 1))
        : (BasePath.StartsWith(bare + ".", StringComparison.OrdinalIgnoreCase)
          ? Microsoft.FSharp.Core.FSharpOption<string>.Some(BasePath.Substring(bare.Length + 1))
          : null);
      }
    }
    /// <summary>
    /// Last step of the string -&gt; string -&gt; string pair built by StringCurried; the first
    /// string has already been applied.
    /// </summary>
    [System.Serializable]
    internal sealed class StringForwarder6 : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringForwarder6(Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.InnerFunction = innerFunction; }
      public override string Invoke(string value)
      {
        // Supplies the second string and returns the inner result as is.
        return InnerFunction.Invoke(value);
      }
    }
    /// <summary>
    /// Curried two-string function: Invoke takes the first string and returns a StringForwarder6
    /// for the second.
    /// </summary>
    [System.Serializable]
    internal sealed class StringCurried : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringCurried(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.InnerFunction = innerFunction; }
      public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
      {
        // The first argument reaches the inner function at once, and the partial result is
        // wrapped.
        var next = InnerFunction.Invoke(value);
        return new HostStateModule.StringForwarder6(next);
      }
    }
    /// <summary>
    /// Same shape as StringForwarder6, paired with StringCurriedB.
    /// </summary>
    [System.Serializable]
    internal sealed class StringForwarderB2 : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringForwarderB2(Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.InnerFunction = innerFunction; }
      public override string Invoke(string value)
      {
        // Forwards the second string unchanged to the partially applied function.
        return InnerFunction.Invoke(value);
      }
    }
    /// <summary>
    /// Another string -&gt; string -&gt; string entry. The classes from StringCurriedB to
    /// StringCurriedG repeat the shape of StringCurried, each returning its own forwarder type.
    /// </summary>
    [System.Serializable]
    internal sealed class StringCurriedB : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringCurriedB(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.InnerFunction = innerFunction; }
      public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
      {
        var next = InnerFunction.Invoke(value);
        return new HostStateModule.StringForwarderB2(next);
      }
    }
    /// <summary>
    /// Second-argument forwarder returned by StringCurriedC.
    /// </summary>
    [System.Serializable]
    internal sealed class StringForwarderC2 : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringForwarderC2(Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.InnerFunction = innerFunction; }
      public override string Invoke(string value)
      {
        return InnerFunction.Invoke(value);
      }
    }
    /// <summary>
    /// Two-string curried entry whose Invoke returns a StringForwarderC2.
    /// </summary>
    [System.Serializable]
    internal sealed class StringCurriedC : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringCurriedC(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.InnerFunction = innerFunction; }
      public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
      {
        var next = InnerFunction.Invoke(value);
        return new HostStateModule.StringForwarderC2(next);
      }
    }
    /// <summary>
    /// Second-argument forwarder returned by StringCurriedD.
    /// </summary>
    [System.Serializable]
    internal sealed class StringForwarderD : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringForwarderD(Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.InnerFunction = innerFunction; }
      public override string Invoke(string value)
      {
        return InnerFunction.Invoke(value);
      }
    }
    /// <summary>
    /// Two-string curried entry whose Invoke returns a StringForwarderD.
    /// </summary>
    [System.Serializable]
    internal sealed class StringCurriedD : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringCurriedD(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.InnerFunction = innerFunction; }
      public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
      {
        var next = InnerFunction.Invoke(value);
        return new HostStateModule.StringForwarderD(next);
      }
    }
    /// <summary>
    /// Second-argument forwarder returned by StringCurriedE.
    /// </summary>
    [System.Serializable]
    internal sealed class StringForwarderE : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringForwarderE(Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.InnerFunction = innerFunction; }
      public override string Invoke(string value)
      {
        return InnerFunction.Invoke(value);
      }
    }
    /// <summary>
    /// Two-string curried entry whose Invoke returns a StringForwarderE.
    /// </summary>
    [System.Serializable]
    internal sealed class StringCurriedE : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringCurriedE(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.InnerFunction = innerFunction; }
      public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
      {
        var next = InnerFunction.Invoke(value);
        return new HostStateModule.StringForwarderE(next);
      }
    }
    /// <summary>
    /// Second-argument forwarder returned by StringCurriedF.
    /// </summary>
    [System.Serializable]
    internal sealed class StringForwarderF : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringForwarderF(Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.InnerFunction = innerFunction; }
      public override string Invoke(string value)
      {
        return InnerFunction.Invoke(value);
      }
    }
    /// <summary>
    /// Two-string curried entry whose Invoke returns a StringForwarderF.
    /// </summary>
    [System.Serializable]
    internal sealed class StringCurriedF : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringCurriedF(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.InnerFunction = innerFunction; }
      public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
      {
        var next = InnerFunction.Invoke(value);
        return new HostStateModule.StringForwarderF(next);
      }
    }
    /// <summary>
    /// Second-argument forwarder returned by StringCurriedG.
    /// </summary>
    [System.Serializable]
    internal sealed class StringForwarderG : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringForwarderG(Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.InnerFunction = innerFunction; }
      public override string Invoke(string value)
      {
        return InnerFunction.Invoke(value);
      }
    }
    /// <summary>
    /// Two-string curried entry whose Invoke returns a StringForwarderG.
    /// </summary>
    [System.Serializable]
    internal sealed class StringCurriedG : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringCurriedG(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) { this.InnerFunction = innerFunction; }
      public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
      {
        // The first string is applied here; the returned StringForwarderG passes the second string
        // to this partial result.
        var next = InnerFunction.Invoke(value);
        return new HostStateModule.StringForwarderG(next);
      }
    }
    [System.Serializable]
    internal sealed partial class StringForwarderH : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      /// <summary>
      /// Holds the partially applied function this forwarder calls on; it is set by the constructor
      /// below and hidden from the debugger's variable views.
      /// </summary>
      [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
      public Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;
      /// <summary>
      /// Stores the given function without a null check; DebuggerNonUserCode makes the debugger
      /// step over this constructor.
      /// </summary>
      [System.Diagnostics.DebuggerNonUserCode]
      internal StringForwarderH(Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) { this.InnerFunction = innerFunction; }
    }
  }
}
