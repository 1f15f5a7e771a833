/*
 * Formats model items as text using F# printf-style format functions. Each "Arg1" wrapper takes
 * the first string argument by calling its inner curried function, then wraps the partly applied
 * result in the next stage. Each stage does the same until a final stage returns the finished
 * string. EndpointRefResolver turns an endpoint reference into a resolved name, or keeps the
 * reference as written when it cannot be resolved. EndpointItemFormatter formats with that
 * resolver and adds a "drop " or "clone " prefix according to the item's role. DimensionFormatter
 * renders a dimension as "name: size". The wrappers keep no state besides the functions and lookup
 * data passed to their constructors.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
  public static partial class CoreEngine
  {
    /// <summary>
    /// Last stage of the four-argument string chain: it takes the fourth argument and returns the
    /// finished text. In the code here it is built by Format4Arg3.Invoke.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format4Arg4 : FSharpFunc<string, string>
    {
      /// <summary>
      /// The function left after three arguments have been applied. It is hidden from debugger
      /// variable views, like the other inner fields in this file.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format4Arg4(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Passes the final argument straight through, so the result is whatever the wrapped
      /// formatter produces.
      /// </summary>
      public override string Invoke(string value)
      {
        return inner.Invoke(value);
      }
    }

    /// <summary>
    /// Third stage of the four-argument chain: it takes the third string and returns a function
    /// that still needs one more.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format4Arg3 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format4Arg3(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Applies one argument, then re-wraps the partial result so that the next call lands in
      /// Format4Arg4.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> applied = inner.Invoke(value);
        // Each wrapper consumes exactly one argument, so the chain must be called with arguments
        // in order. Skipping a stage would hand back a function where a string is expected.
        return new CoreEngine.Format4Arg4(applied);
      }
    }

    /// <summary>
    /// Second stage of the four-argument chain: it holds a function still waiting for three
    /// strings.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format4Arg2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format4Arg2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Consumes the second argument and hands the two-argument remainder to Format4Arg3.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<string, string>> applied = inner.Invoke(value);
        return new CoreEngine.Format4Arg3(applied);
      }
    }

    /// <summary>
    /// Entry stage of the four-argument chain. Trace with "a", "b", "c", "d": Invoke("a") gives a
    /// Format4Arg2, Invoke("b") a Format4Arg3, Invoke("c") a Format4Arg4, and Invoke("d") the
    /// formatted string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format4Arg1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format4Arg1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Applies the first argument to the full curried formatter. No text is produced until the
      /// fourth argument arrives.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> applied = inner.Invoke(value);
        return new CoreEngine.Format4Arg2(applied);
      }
    }

    /// <summary>
    /// Last stage of the first three-argument chain: it turns the third string into the final
    /// result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format3Arg3A : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format3Arg3A(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Plain pass-through; formatting happens inside the wrapped function, not here.
      /// </summary>
      public override string Invoke(string value)
      {
        return inner.Invoke(value);
      }
    }

    /// <summary>
    /// Middle stage of the first three-argument chain, reached from Format3Arg1A.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format3Arg2A : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format3Arg2A(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Applies the second argument and wraps what remains in Format3Arg3A.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> applied = inner.Invoke(value);
        return new CoreEngine.Format3Arg3A(applied);
      }
    }

    /// <summary>
    /// Entry stage of the first three-argument chain. Three successive Invoke calls with strings
    /// yield Format3Arg2A, then Format3Arg3A, then the text.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format3Arg1A : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format3Arg1A(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Consumes the first string and moves the chain on to the two-argument stage.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<string, string>> applied = inner.Invoke(value);
        return new CoreEngine.Format3Arg2A(applied);
      }
    }

    [global::System.Serializable]
    internal sealed partial class EndpointRefResolver : FSharpFunc<string, string>
    {
      /// <summary>
      /// Document that references are resolved against; it is passed unchanged to
      /// tryResolveReference on every call.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public SdfDocument sdf;

      /// <summary>
      /// System declaration that gives the resolution context for each reference.
      /// </summary>
      public SystemDecl sys;

      /// <summary>
      /// Set of names treated as local during resolution. Being an F# set, it holds each name at
      /// most once.
      /// </summary>
      public FSharpSet<string> localNames;

      /// <summary>
      /// Captures the lookup context once, so the same resolver can be applied to many references.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EndpointRefResolver(SdfDocument sdf, SystemDecl sys, FSharpSet<string> localNames)
      {
        this.sdf = sdf;
        this.sys = sys;
        this.localNames = localNames;
      }

      /// <summary>
      /// Maps one reference string to its display form.
      /// </summary>
      public override string Invoke(string reference)
      {
        // tryResolveReference returns an F# option. DefaultArg returns the resolved value when it
        // is Some and the input otherwise. So if "x" cannot be resolved, the result is "x" itself
        // and unresolved references never fail here.
        return Operators.DefaultArg(tryResolveReference(sdf, sys, localNames, reference), reference);
      }
    }

    /// <summary>
    /// Formats one endpoint item as text: the resolved reference, plus a prefix chosen by the
    /// item's role.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EndpointItemFormatter : FSharpFunc<EndpointItem, string>
    {
      /// <summary>
      /// Reference-to-text function, such as an EndpointRefResolver instance, applied to each
      /// item's Ref.
      /// </summary>
      public FSharpFunc<string, string> endpointRef;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal EndpointItemFormatter(FSharpFunc<string, string> endpointRef)
      {
        this.endpointRef = endpointRef;
      }

      /// <summary>
      /// Resolves the reference first, for every role, so each branch below formats the same text.
      /// </summary>
      public override string Invoke(EndpointItem it)
      {
        string text = endpointRef.Invoke(it.Ref);
        // Branches on the role's union case tag, which selects the prefix.
        switch (it.Role.Tag)
        {
          // Any tag outside 0 to 3 falls through to the bare resolved text with no prefix.
          default:
            return text;
          // Tag 1 prefixes "drop ": a resolved reference "node" becomes "drop node".
          case 1:
            // Builds a one-argument printf formatter from the "%s" pattern and applies it to the
            // resolved text.
            return PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>)(object)new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("drop %s")).Invoke(text);
          // Tag 2 prefixes "clone ": "node" becomes "clone node".
          case 2:
            return PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>((PrintfFormat<FSharpFunc<string, string>, Unit, string, string>)(object)new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("clone %s")).Invoke(text);
          // Tags 0 and 3 give the resolved text unchanged, the same output as the default branch.
          case 0:
          case 3:
            return text;
        }
      }
    }

    /// <summary>
    /// Second stage of the name/value chain: it takes the integer and returns the final string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FormatNameValueArg2 : FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FormatNameValueArg2(FSharpFunc<int, string> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Passes the integer straight to the wrapped formatter, which renders it.
      /// </summary>
      public override string Invoke(int value)
      {
        return inner.Invoke(value);
      }
    }

    /// <summary>
    /// First stage of the name/value chain: it takes a string name and returns a function that
    /// waits for an int.
    /// </summary>
    [global::System.Serializable]
    internal sealed class FormatNameValueArg1 : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal FormatNameValueArg1(FSharpFunc<string, FSharpFunc<int, string>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Applies the name, then wraps the partial result so that the integer goes to
      /// FormatNameValueArg2.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> applied = inner.Invoke(value);
        return new CoreEngine.FormatNameValueArg2(applied);
      }
    }

    /// <summary>
    /// Renders a dimension declaration as its variable name and size separated by a colon.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DimensionFormatter : FSharpFunc<DimensionDecl, string>
    {
      /// <summary>
      /// Shared instance set by the static constructor. The class has no fields, so one instance
      /// serves every caller.
      /// </summary>
      internal static readonly DimensionFormatter Instance;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal DimensionFormatter()
      {
      }

      /// <summary>
      /// Produces "VarName: Size" for one declaration.
      /// </summary>
      public override string Invoke(DimensionDecl d)
      {
        // Builds a curried formatter for the "%s: %d" pattern, which needs a string and then an
        // int. It is built anew on each call.
        FSharpFunc<string, FSharpFunc<int, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>((PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string>)(object)new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, global::System.Tuple<string, int>>("%s: %d"));
        // Applies both arguments in one call through the name/value wrappers. VarName "n" with
        // Size 4 gives "n: 4".
        return FSharpFunc<string, int>.InvokeFast<string>(new CoreEngine.FormatNameValueArg1(format), d.VarName, d.Size);
      }

      /// <summary>
      /// Runs once, before Instance is first read, so Instance is never null when used.
      /// </summary>
      static DimensionFormatter()
      {
        Instance = new CoreEngine.DimensionFormatter();
      }
    }

    /// <summary>
    /// Final stage of a two-argument string chain; its second argument yields the formatted text.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format2Arg2A : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format2Arg2A(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Pass-through to the partly applied formatter.
      /// </summary>
      public override string Invoke(string value)
      {
        return inner.Invoke(value);
      }
    }

    /// <summary>
    /// Entry stage of a two-argument chain. Invoke("a") returns a Format2Arg2A, whose Invoke("b")
    /// returns the text.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format2Arg1A : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format2Arg1A(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Consumes the first string and moves to Format2Arg2A.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> applied = inner.Invoke(value);
        return new CoreEngine.Format2Arg2A(applied);
      }
    }

    /// <summary>
    /// Final stage of a second two-argument chain, paired with Format2Arg1B.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format2Arg2B : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format2Arg2B(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Returns the wrapped formatter's output for the last argument.
      /// </summary>
      public override string Invoke(string value)
      {
        return inner.Invoke(value);
      }
    }

    /// <summary>
    /// Entry stage of a second two-argument chain, leading to Format2Arg2B.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format2Arg1B : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format2Arg1B(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Applies the first string and wraps the remainder in Format2Arg2B.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> applied = inner.Invoke(value);
        return new CoreEngine.Format2Arg2B(applied);
      }
    }

    /// <summary>
    /// Final stage paired with Format2Arg1C.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format2Arg2C : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format2Arg2C(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Pass-through; this stage adds no text of its own.
      /// </summary>
      public override string Invoke(string value)
      {
        return inner.Invoke(value);
      }
    }

    /// <summary>
    /// Entry stage of a two-argument chain ending in Format2Arg2C.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format2Arg1C : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format2Arg1C(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Consumes the first argument and moves the chain on to Format2Arg2C.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> applied = inner.Invoke(value);
        return new CoreEngine.Format2Arg2C(applied);
      }
    }

    /// <summary>
    /// Last stage of the second three-argument chain, reached through Format3Arg2B.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format3Arg3B : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format3Arg3B(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Returns the formatted text once the third argument is given.
      /// </summary>
      public override string Invoke(string value)
      {
        return inner.Invoke(value);
      }
    }

    /// <summary>
    /// Middle stage of the second three-argument chain.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format3Arg2B : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format3Arg2B(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Applies the second string and wraps the remainder in Format3Arg3B.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> applied = inner.Invoke(value);
        return new CoreEngine.Format3Arg3B(applied);
      }
    }

    /// <summary>
    /// Entry stage of the second three-argument chain. It mirrors Format3Arg1A but moves into the B
    /// stages.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format3Arg1B : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format3Arg1B(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Consumes the first string and moves to Format3Arg2B.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<string, string>> applied = inner.Invoke(value);
        return new CoreEngine.Format3Arg2B(applied);
      }
    }

    /// <summary>
    /// Final stage paired with Format2Arg1D.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format2Arg2D : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format2Arg2D(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Pass-through to the wrapped formatter for the last argument.
      /// </summary>
      public override string Invoke(string value)
      {
        return inner.Invoke(value);
      }
    }

    /// <summary>
    /// Entry stage of a two-argument chain ending in Format2Arg2D.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format2Arg1D : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format2Arg1D(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Applies the first argument and wraps the remainder in Format2Arg2D.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> applied = inner.Invoke(value);
        return new CoreEngine.Format2Arg2D(applied);
      }
    }

    /// <summary>
    /// Final stage paired with Format2Arg1E.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format2Arg2E : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format2Arg2E(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Returns the text produced by the fully applied formatter.
      /// </summary>
      public override string Invoke(string value)
      {
        return inner.Invoke(value);
      }
    }

    /// <summary>
    /// Entry stage of a two-argument chain ending in Format2Arg2E.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format2Arg1E : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format2Arg1E(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Consumes the first string and moves the chain on to Format2Arg2E.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> applied = inner.Invoke(value);
        return new CoreEngine.Format2Arg2E(applied);
      }
    }

    /// <summary>
    /// Final stage paired with Format2Arg1F.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format2Arg2F : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format2Arg2F(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Pass-through for the second argument.
      /// </summary>
      public override string Invoke(string value)
      {
        return inner.Invoke(value);
      }
    }

    /// <summary>
    /// Entry stage of a two-argument chain ending in Format2Arg2F.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format2Arg1F : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format2Arg1F(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Applies the first argument and wraps the remainder in Format2Arg2F.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> applied = inner.Invoke(value);
        return new CoreEngine.Format2Arg2F(applied);
      }
    }

    /// <summary>
    /// Final stage paired with Format2Arg1G.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format2Arg2G : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format2Arg2G(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Returns the wrapped formatter's result for the last string.
      /// </summary>
      public override string Invoke(string value)
      {
        return inner.Invoke(value);
      }
    }

    /// <summary>
    /// Entry stage of a two-argument chain ending in Format2Arg2G.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format2Arg1G : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format2Arg1G(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Consumes the first string and moves the chain on to Format2Arg2G.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> applied = inner.Invoke(value);
        return new CoreEngine.Format2Arg2G(applied);
      }
    }

    /// <summary>
    /// Single-string stage: given a partly applied formatter, it supplies the last argument and
    /// returns the text.
    /// </summary>
    [global::System.Serializable]
    internal sealed class Format2Arg2H : FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [global::System.Diagnostics.DebuggerNonUserCode]
      internal Format2Arg2H(FSharpFunc<string, string> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Pass-through, like the other final stages: the output is whatever the wrapped function
      /// returns.
      /// </summary>
      public override string Invoke(string value)
      {
        return inner.Invoke(value);
      }
    }
  }
}
