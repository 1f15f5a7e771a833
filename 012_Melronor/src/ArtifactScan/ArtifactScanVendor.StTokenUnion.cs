/*
 * Wraps curried FSharpFunc values in small forwarding classes and defines StToken2, a token type
 * whose case is an int tag from 0 to 11. Each wrapper stores an inner function in InnerFunc and
 * forwards Invoke to it. The curried wrappers also wrap each partial result in a one-stage
 * wrapper, so a call such as f.Invoke(a).Invoke(b) goes through one wrapper per stage before the
 * inner function gives its final string. StringCurriedClosure chains into ScalarCurriedForwarder
 * and then ScalarStringForwarder, giving three stages. In StToken2, cases 3 to 10 are shared
 * single instances, while cases 0, 1, 2 and 11 are built on each call from a string.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;

namespace Melronor.ArtifactScan
{
  public static partial class ArtifactScanVendor
  {
    internal sealed partial class ScalarCurriedClosure : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      /// <summary>
      /// Wraps a three-stage function that takes a ScalarValue, then two strings, and returns a
      /// string. The constructor only stores the function and never checks it for null. A null
      /// argument therefore fails only later, when Invoke dereferences InnerFunc.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ScalarCurriedClosure(global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(global::Melronor.Ir.ScalarValue value)
      {
        // Applies only the first argument. Whatever the inner function computes from the
        // ScalarValue alone runs here, once for each Invoke call, and is captured in the returned
        // partial function.
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> next = this.InnerFunc.Invoke(value);
        // Hands back a CurriedStringFunc around the two-string remainder rather than the inner
        // function's own object. For example, with f of v, a and b, Invoke(v) returns
        // CurriedStringFunc(f v), and the string arguments are then passed to that wrapper.
        return new global::Melronor.ArtifactScan.ArtifactScanVendor.CurriedStringFunc(next);
      }
    }

    /// <summary>
    /// Final one-argument stage produced by StringToScalarClosure: it takes a ScalarValue and
    /// returns the string. Because of the Serializable attribute, serializing an instance also
    /// serializes InnerFunc, so the wrapped function's runtime type must be serializable too.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ScalarToStringClosure : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string>
    {
      /// <summary>
      /// Hidden from debugger variable windows. The field is public and writable, so replacing it
      /// after construction changes what every later Invoke call runs.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ScalarToStringClosure(global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string> innerFunc)
      {
        // Stores the reference as given. Two wrappers built from the same function share it, and
        // so share any state that function captures.
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(global::Melronor.Ir.ScalarValue value)
      {
        // A pure pass-through: the inner result, and any exception the inner function throws,
        // reach the caller unchanged.
        return this.InnerFunc.Invoke(value);
      }
    }

    /// <summary>
    /// Two-stage function that takes a string first and a ScalarValue second, the reverse argument
    /// order of ScalarCurriedClosure's first two stages.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringToScalarClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string>> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringToScalarClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string>> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      /// <summary>
      /// Receives the string stage. The ScalarValue comes later, through the returned
      /// ScalarToStringClosure.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string> Invoke(string text)
      {
        // The partial result depends only on the text. Calling Invoke twice with the same text
        // calls the inner function twice and yields two separate partial results.
        global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string> next = this.InnerFunc.Invoke(text);
        // Wrapping the partial result keeps the second stage inside this family of wrapper types.
        // For example, Invoke("x") followed by Invoke(v) returns the inner function's result for
        // "x" and v.
        return new global::Melronor.ArtifactScan.ArtifactScanVendor.ScalarToStringClosure(next);
      }
    }

    /// <summary>
    /// One-argument int-to-string stage produced by IntCurriedClosure. Its body is identical to
    /// IntToStringWrapper and IntToStringForwarder; only the type differs, so each pair must be
    /// edited separately.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToStringClosure : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntToStringClosure(global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      /// <summary>
      /// Passes the int through unchanged. No range check is made here, so negative numbers and
      /// int.MinValue reach the inner function as they are.
      /// </summary>
      public override string Invoke(int value)
      {
        return this.InnerFunc.Invoke(value);
      }
    }

    /// <summary>
    /// Two-stage function over two ints. A call chain c.Invoke(3).Invoke(4) runs
    /// InnerFunc.Invoke(3), wraps that result in IntToStringClosure, and then returns that result's
    /// Invoke(4).
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntCurriedClosure : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntCurriedClosure(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int value)
      {
        // The first int is fixed here. Reusing the returned stage with different second ints
        // reuses this partial result rather than calling the outer inner function again.
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> next = this.InnerFunc.Invoke(value);
        // Only IntToStringClosure is produced here. Changing this line to another stage type
        // changes the runtime type every caller of IntCurriedClosure receives for the second
        // stage.
        return new global::Melronor.ArtifactScan.ArtifactScanVendor.IntToStringClosure(next);
      }
    }

    /// <summary>
    /// Same shape as IntToStringClosure. It is the stage type produced by IntCurriedWrapper.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToStringWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntToStringWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      /// <summary>
      /// Forwards the int and returns the inner string unchanged, including null if the inner
      /// function returns null.
      /// </summary>
      public override string Invoke(int value)
      {
        return this.InnerFunc.Invoke(value);
      }
    }

    /// <summary>
    /// Two-int curried wrapper whose second stage is always an IntToStringWrapper.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntCurriedWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntCurriedWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int value)
      {
        // Applies the first int once per call and keeps the resulting function as the second
        // stage.
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> next = this.InnerFunc.Invoke(value);
        // Wrapping here means the later Invoke on the second int also passes through a wrapper
        // before reaching the inner function.
        return new global::Melronor.ArtifactScan.ArtifactScanVendor.IntToStringWrapper(next);
      }
    }

    /// <summary>
    /// Int-to-string stage produced by IntCurriedForwarder. It behaves exactly like the other two
    /// int stages apart from its type.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToStringForwarder : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntToStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(int value)
      {
        return this.InnerFunc.Invoke(value);
      }
    }

    /// <summary>
    /// Third two-int curried wrapper. It pairs only with IntToStringForwarder.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntCurriedForwarder : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntCurriedForwarder(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int value)
      {
        // Evaluates the first stage eagerly. Side effects of the inner function for the first
        // argument happen now, not when the second int arrives.
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> next = this.InnerFunc.Invoke(value);
        return new global::Melronor.ArtifactScan.ArtifactScanVendor.IntToStringForwarder(next);
      }
    }

    /// <summary>
    /// ScalarValue-to-string stage. It is produced by ScalarCurriedForwarder and is the last stage
    /// of a StringCurriedClosure chain.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ScalarStringForwarder : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ScalarStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(global::Melronor.Ir.ScalarValue value)
      {
        // Returns whatever the inner function gives for this ScalarValue, with no conversion or
        // caching.
        return this.InnerFunc.Invoke(value);
      }
    }

    /// <summary>
    /// Two-stage function over two ScalarValues. Its Invoke returns a ScalarStringForwarder that
    /// waits for the second value.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ScalarCurriedForwarder : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string>> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ScalarCurriedForwarder(global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string>> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string> Invoke(global::Melronor.Ir.ScalarValue value)
      {
        // Applies only the first ScalarValue, leaving the second for the returned stage.
        global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string> next = this.InnerFunc.Invoke(value);
        // Wraps the second stage. For example, Invoke(v1).Invoke(v2) ends in
        // InnerFunc.Invoke(v1).Invoke(v2).
        return new global::Melronor.ArtifactScan.ArtifactScanVendor.ScalarStringForwarder(next);
      }
    }

    /// <summary>
    /// Three-stage function: a string, then two ScalarValues, producing a string. It is built from
    /// ScalarCurriedForwarder and ScalarStringForwarder, so all three stages go through wrappers.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurriedClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string>>> InnerFunc;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringCurriedClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string>>> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      /// <summary>
      /// Takes the string stage. The two ScalarValues follow through the wrappers returned here.
      /// </summary>
      public override global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string>> Invoke(string text)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.ScalarValue, string>> next = this.InnerFunc.Invoke(text);
        // For example, Invoke("t").Invoke(a).Invoke(b) passes through this class, then
        // ScalarCurriedForwarder, then ScalarStringForwarder, and ends with the inner function's
        // result for "t", a and b.
        return new global::Melronor.ArtifactScan.ArtifactScanVendor.ScalarCurriedForwarder(next);
      }
    }

    [global::System.Serializable]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    [global::System.Diagnostics.DebuggerDisplay("{__DebugDisplay(),nq}")]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
    internal partial class StToken2 : global::System.IEquatable<global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Case number read by Tag and by each Is property. It is set once in the constructor and
      /// cannot change afterwards, so a token's case is fixed for its lifetime.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal readonly int tag;

      /// <summary>
      /// Single shared instance for case 3. Every read of TAssign returns this same object, so two
      /// TAssign tokens are the same reference as well as sharing a tag.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 _unique_TAssign = new global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2(3);

      /// <summary>
      /// Shared instance for case 4, returned by TOutArrow.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 _unique_TOutArrow = new global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2(4);

      /// <summary>
      /// Shared instances for cases 5 and 6, TLParen and TRParen. They are built with the base
      /// class, not a nested subclass, because they carry no data.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 _unique_TLParen = new global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2(5);

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 _unique_TRParen = new global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2(6);

      /// <summary>
      /// Shared instances for cases 7 and 8, returned by TComma and TSemi.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 _unique_TComma = new global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2(7);

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 _unique_TSemi = new global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2(8);

      /// <summary>
      /// Shared instances for cases 9 and 10, returned by TColon and TDot. All of these static
      /// fields are initialised before first use of the class, so the properties never return null.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 _unique_TColon = new global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2(9);

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal static readonly global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 _unique_TDot = new global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2(10);

      /// <summary>
      /// Keeps the fields, nested types and properties of StToken2 when the assembly is trimmed, so
      /// reflection over its case types and members still finds them.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2))]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StToken2(int tag)
      {
        // Stores the tag without a range check. A token built with, say, 12 answers false to every
        // Is property and reports 12 from Tag.
        this.tag = tag;
      }

      /// <summary>
      /// Factory for case 0. Each call allocates a new TIdent, which derives from StToken2 since it
      /// is returned as one, holding the given string. Two calls with equal strings give two
      /// distinct objects.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal static global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 NewTIdent(string item)
      {
        return new global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2.TIdent(item);
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bool IsTIdent
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          // Tests the tag only, not the runtime type, so the answer depends on the number the case
          // type passed to the constructor.
          return this.tag == 0;
        }
      }

      /// <summary>
      /// Factory for case 1, which wraps the text in a new TNumber on each call. The string is
      /// passed through without parsing, so any text is accepted here.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal static global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 NewTNumber(string item)
      {
        return new global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2.TNumber(item);
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bool IsTNumber
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return this.tag == 1;
        }
      }

      /// <summary>
      /// Factory for case 2. Like the other string-carrying cases, it allocates on every call,
      /// unlike cases 3 to 10.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 2)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal static global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 NewTString(string item)
      {
        return new global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2.TString(item);
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bool IsTString
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return this.tag == 2;
        }
      }

      /// <summary>
      /// Returns the shared case-3 object rather than allocating, so reading it repeatedly costs no
      /// new instances.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal static global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 TAssign
      {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 3)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2._unique_TAssign;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bool IsTAssign
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          // Because TAssign is a single shared object, this test and a reference comparison with
          // TAssign agree for tokens taken from that property.
          return this.tag == 3;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal static global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 TOutArrow
      {
        // Getter for case 4. Tokens compared here share the one object built in _unique_TOutArrow.
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 4)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2._unique_TOutArrow;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bool IsTOutArrow
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return this.tag == 4;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal static global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 TLParen
      {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 5)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2._unique_TLParen;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bool IsTLParen
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return this.tag == 5;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal static global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 TRParen
      {
        // Case 6 getter; like each data-free case, it returns a static instance fixed at class
        // initialisation.
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 6)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2._unique_TRParen;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bool IsTRParen
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return this.tag == 6;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal static global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 TComma
      {
        // Case 7 getter. TComma.Tag is 7, which is the number IsTComma tests.
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 7)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2._unique_TComma;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bool IsTComma
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return this.tag == 7;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal static global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 TSemi
      {
        // Case 8 getter, returning the shared TSemi instance.
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 8)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2._unique_TSemi;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bool IsTSemi
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return this.tag == 8;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal static global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 TColon
      {
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 9)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2._unique_TColon;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bool IsTColon
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return this.tag == 9;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal static global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 TDot
      {
        // Case 10 getter, the highest of the shared data-free cases. Tag 11 belongs to a
        // string-carrying case.
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 10)]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2._unique_TDot;
        }
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bool IsTDot
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return this.tag == 10;
        }
      }

      /// <summary>
      /// Factory for case 11. It builds an OperatorToken from the given string; the matching test
      /// is named IsOp, not IsTOp.
      /// </summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 11)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal static global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2 NewTOp(string item)
      {
        return new global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2.OperatorToken(item);
      }

      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal bool IsOp
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          // Only tag 11 matches. A token holding an operator string is recognised here, not by
          // IsTIdent.
          return this.tag == 11;
        }
      }

      /// <summary>
      /// Exposes the raw case number so callers can switch on it. For example, TDot.Tag is 10 and a
      /// token from NewTIdent is expected to report 0.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal int Tag
      {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        get
        {
          return this.tag;
        }
      }

      /// <summary>
      /// Supplies the text for the class's DebuggerDisplay attribute. The nq option there shows the
      /// returned text without surrounding quotes.
      /// </summary>
      [global::System.Runtime.CompilerServices.SpecialName]
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal object __DebugDisplay()
      {
        // Builds a formatting function from the F# structured "%A" specifier with the given flags
        // and applies it to this token, returning the printed form as an object.
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.ArtifactScan.ArtifactScanVendor.StToken2, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("%+0.8A")).Invoke(this);
      }
    }
  }
}
