/*
 * Holds small function objects for the TypedPlcIr module. One maps edge groups to an int list once
 * works and edge groups together number at least two. One keeps works whose Id differs from a
 * captured work, one projects a work to its Id, and the rest wrap curried functions of three
 * strings. Each three-string chain runs the same path: the outer formatter applies its stored
 * function to the first string and wraps the partial result in a level-2 object, which applies it
 * to the second string and wraps that in a level-3 object, which applies it to the third and
 * returns the text. Objects share no state beyond the function or work each captures at
 * construction, and the stateless ones are reached through static Instance singletons.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Codegen
{
  public static partial class TypedPlcIr
  {
    /// <summary>
    /// Function object from a (works, edge groups) tuple to a list of ints, one per edge group and
    /// in edge-group order. It holds no fields, so callers go through the shared Instance rather
    /// than constructing it.
    /// </summary>
    [Serializable]
    internal sealed class WorkEdgeIndexer : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrEdgeGroup>>, global::Microsoft.FSharp.Collections.FSharpList<int>>
    {
      /// <summary>
      /// Empty constructor; DebuggerNonUserCode makes the debugger step over it.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal WorkEdgeIndexer()
        : base()
      {
      }

      /// <summary>
      /// Returns the mapped list only when the combined count reaches two. For example, 0 works and
      /// 2 edge groups give two ints, 1 work and 1 edge group give one int, and 1 work and 0 edge
      /// groups give an empty list.
      /// </summary>
      public override sealed global::Microsoft.FSharp.Collections.FSharpList<int> Invoke(global::System.Tuple<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrWork>, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Ir.IrEdgeGroup>> tupledArg)
      {
        // Only the length of works is read below; the works themselves never reach the result.
        var works = tupledArg.Item1;
        var edgeGroups = tupledArg.Item2;
        // F# list Length walks every node, so this test costs time linear in both lists. With no
        // works and a single edge group the sum is 1, so the empty list comes back even though an
        // edge group exists.
        if (works.Length + edgeGroups.Length >= 2)
        {
          // ListModule.Map keeps list order and yields exactly one int per edge group, each
          // computed by EdgeIndexOrderKey.Instance. If edgeGroups is empty (say 2 works and 0
          // groups), this branch also returns an empty list.
          return ListModule.Map<global::Melronor.Ir.IrEdgeGroup, int>(global::Melronor.Codegen.TypedPlcIr.EdgeIndexOrderKey.Instance, edgeGroups);
        }
        // The shared Empty list is returned, so the below-threshold case allocates nothing.
        return global::Microsoft.FSharp.Collections.FSharpList<int>.Empty;
      }

      /// <summary>
      /// One instance created at type initialization; since the class has no fields, every caller
      /// can reuse it.
      /// </summary>
      internal static readonly global::Melronor.Codegen.TypedPlcIr.WorkEdgeIndexer Instance = new global::Melronor.Codegen.TypedPlcIr.WorkEdgeIndexer();
    }

    /// <summary>
    /// Predicate over works that captures one work and answers true for every work whose Id differs
    /// from it. Used as a filter, it drops the captured work and any other work carrying the same
    /// Id.
    /// </summary>
    [Serializable]
    internal sealed class OtherWorkFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, bool>
    {
      /// <summary>
      /// The work to compare against. It is public and writable, so assigning a different work
      /// changes the outcome of all later Invoke calls on this object.
      /// </summary>
      public global::Melronor.Ir.IrWork Work;

      /// <summary>
      /// Takes the reference as given with no null check; a null work only fails later, when Invoke
      /// reads Work.Id.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal OtherWorkFilter(global::Melronor.Ir.IrWork work)
        : base()
      {
        this.Work = work;
      }

      /// <summary>
      /// Uses the static String.Equals, which is ordinal and case-sensitive. For example, Ids "W1"
      /// and "w1" are unequal, so the work with "w1" is kept and the result is true.
      /// </summary>
      public override sealed bool Invoke(global::Melronor.Ir.IrWork x)
      {
        // The static overload accepts nulls: two null Ids count as equal, giving false, and
        // exactly one null Id gives true. A null x or a null Work still throws here, when its Id
        // is read.
        return !global::System.String.Equals(x.Id, Work.Id);
      }
    }

    /// <summary>
    /// Projects a work to its Id string, giving a key function of shape IrWork to string. It has no
    /// fields, so the static Instance serves every caller.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdKey : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Ir.IrWork, string>
    {
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal WorkIdKey()
        : base()
      {
      }

      public override sealed string Invoke(global::Melronor.Ir.IrWork x)
      {
        // Returns the Id reference as stored, null included; a null work throws when Id is read.
        return x.Id;
      }

      /// <summary>
      /// Shared singleton, built once when the type initializes.
      /// </summary>
      internal static readonly global::Melronor.Codegen.TypedPlcIr.WorkIdKey Instance = new global::Melronor.Codegen.TypedPlcIr.WorkIdKey();
    }

    /// <summary>
    /// Last link of chain A. It holds the function left after two strings have been applied and
    /// turns the third string into the final result.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel3A : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      /// <summary>
      /// The remaining one-string function. DebuggerBrowsable Never hides it from debugger variable
      /// views, so inspecting a partial application shows no captured state.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      /// <summary>
      /// In this file only StringChainLevel2A.Invoke constructs it, passing in its partial result.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel3A(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Passes arg30 straight to Inner and returns its value unchanged. The final string is
      /// therefore whatever the captured curried function yields for the three strings supplied so
      /// far.
      /// </summary>
      public override sealed string Invoke(string arg30)
      {
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle link of chain A. It accepts the second string and returns a StringChainLevel3A
    /// waiting for the third.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel2A : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      /// <summary>
      /// Function still needing two strings, received from ProductFieldNoteFormatter.Invoke.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel2A(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Applies Inner to arg20 right away and then wraps the function that comes back. Any work
      /// Inner does for the second argument happens here, once, and the returned wrapper can be
      /// invoked repeatedly with different third strings without redoing it.
      /// </summary>
      public override sealed global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg20)
      {
        var inner = this.Inner.Invoke(arg20);
        // A new wrapper is allocated on every call, so each partial application is its own object
        // and none are cached.
        return new global::Melronor.Codegen.TypedPlcIr.StringChainLevel3A(inner);
      }
    }

    /// <summary>
    /// Entry point of chain A, wrapping a curried function of three strings. Invoke("a"), then
    /// Invoke("b") on its result, then Invoke("c") on that, yields Inner("a")("b")("c") after
    /// passing through StringChainLevel2A and StringChainLevel3A.
    /// </summary>
    [Serializable]
    internal sealed class ProductFieldNoteFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      /// <summary>
      /// The full three-string function. The text it builds is fixed by whoever constructs this
      /// formatter, not by this class.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ProductFieldNoteFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
        : base()
      {
        // Stored without a null check; a null Inner throws on the first Invoke.
        this.Inner = inner;
      }

      /// <summary>
      /// Consumes only the first string. The returned object must be invoked twice more before any
      /// string comes back.
      /// </summary>
      public override sealed global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg10)
      {
        // Inner sees arg10 here, before the other two strings exist. If Inner returns null, the
        // wrapper below holds null and the next Invoke throws NullReferenceException.
        var inner = this.Inner.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringChainLevel2A(inner);
      }
    }

    /// <summary>
    /// Last link of chain B; like StringChainLevel3A, it forwards the third string to the captured
    /// function.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel3B : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      /// <summary>
      /// Partial result from StringChainLevel2B; hidden from debugger views.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel3B(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        : base()
      {
        this.Inner = inner;
      }

      public override sealed string Invoke(string arg30)
      {
        // The output of chain B comes from this single call.
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle link of chain B. Callers see only the FSharpFunc base type, so a partial result from
    /// this chain can stand wherever one from chain A is expected.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel2B : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel2B(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Fixes the second string by calling Inner immediately, then wraps the resulting one-string
      /// function.
      /// </summary>
      public override sealed global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg20)
      {
        var inner = this.Inner.Invoke(arg20);
        return new global::Melronor.Codegen.TypedPlcIr.StringChainLevel3B(inner);
      }
    }

    /// <summary>
    /// Entry of chain B, with the same shape as ProductFieldNoteFormatter but paired with
    /// StringChainLevel2B and StringChainLevel3B. Being Serializable, it can be binary-serialized
    /// only if the captured Inner object is serializable too.
    /// </summary>
    [Serializable]
    internal sealed class ProductFieldOwnNoteFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      /// <summary>
      /// The curried three-string function this chain forwards to.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ProductFieldOwnNoteFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// First step of chain B: applies Inner to arg10 and returns the level-2 wrapper.
      /// </summary>
      public override sealed global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg10)
      {
        var inner = this.Inner.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringChainLevel2B(inner);
      }
    }

    /// <summary>
    /// Last link of chain C; returns Inner applied to the third string.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel3C : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel3C(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Passes through whatever Inner returns, including null.
      /// </summary>
      public override sealed string Invoke(string arg30)
      {
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle link of chain C; built only by ProductFieldMeasureNoteFormatter.Invoke in this file.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel2C : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel2C(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Each call with a new second string yields an independent StringChainLevel3C, and earlier
      /// partial results are not affected.
      /// </summary>
      public override sealed global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg20)
      {
        var inner = this.Inner.Invoke(arg20);
        return new global::Melronor.Codegen.TypedPlcIr.StringChainLevel3C(inner);
      }
    }

    /// <summary>
    /// Entry of chain C. Applying it to three strings in turn returns Inner applied to those
    /// strings in the same order; nothing is reordered.
    /// </summary>
    [Serializable]
    internal sealed class ProductFieldMeasureNoteFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      /// <summary>
      /// Full curried function for chain C, set once in the constructor and read on every
      /// first-step Invoke.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ProductFieldMeasureNoteFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Returns a StringChainLevel2C around Inner(arg10); no string is produced at this step.
      /// </summary>
      public override sealed global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg10)
      {
        var inner = this.Inner.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringChainLevel2C(inner);
      }
    }

    /// <summary>
    /// Last link of chain D.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel3D : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel3D(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Final step of chain D: one call to the captured function.
      /// </summary>
      public override sealed string Invoke(string arg30)
      {
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle link of chain D, created by StringChainLevel1D.Invoke.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel2D : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel2D(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Applies the captured function to the second string before any third string is known.
      /// </summary>
      public override sealed global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg20)
      {
        var inner = this.Inner.Invoke(arg20);
        return new global::Melronor.Codegen.TypedPlcIr.StringChainLevel3D(inner);
      }
    }

    /// <summary>
    /// Entry of chain D, following the same first, second, third order. Its two-string partial
    /// result is a StringChainLevel2D.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel1D : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel1D(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Calls Inner with arg10 and wraps the result for the second string.
      /// </summary>
      public override sealed global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg10)
      {
        var inner = this.Inner.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringChainLevel2D(inner);
      }
    }

    /// <summary>
    /// Last link of chain E.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel3E : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel3E(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Returns the captured function's result for the third string.
      /// </summary>
      public override sealed string Invoke(string arg30)
      {
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle link of chain E, produced by GlobalNoteFormatter.Invoke.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel2E : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel2E(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Binds the second string and hands back a StringChainLevel3E.
      /// </summary>
      public override sealed global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg20)
      {
        var inner = this.Inner.Invoke(arg20);
        return new global::Melronor.Codegen.TypedPlcIr.StringChainLevel3E(inner);
      }
    }

    /// <summary>
    /// Entry of chain E. With a captured function f and strings p, q and r, the three Invoke calls
    /// return f(p)(q)(r).
    /// </summary>
    [Serializable]
    internal sealed class GlobalNoteFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal GlobalNoteFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// The first string is bound here; the later two are still open.
      /// </summary>
      public override sealed global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg10)
      {
        var inner = this.Inner.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringChainLevel2E(inner);
      }
    }

    /// <summary>
    /// Last link of chain F.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel3F : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel3F(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// The final string for chain F is Inner's return value, unchanged.
      /// </summary>
      public override sealed string Invoke(string arg30)
      {
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle link of chain F, produced by GlobalMeasureNoteFormatter.Invoke.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel2F : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel2F(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Applies Inner to the second string and wraps the result in a StringChainLevel3F.
      /// </summary>
      public override sealed global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg20)
      {
        var inner = this.Inner.Invoke(arg20);
        return new global::Melronor.Codegen.TypedPlcIr.StringChainLevel3F(inner);
      }
    }

    /// <summary>
    /// Entry of chain F; curries three strings through StringChainLevel2F and StringChainLevel3F
    /// into the captured function.
    /// </summary>
    [Serializable]
    internal sealed class GlobalMeasureNoteFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal GlobalMeasureNoteFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Binds arg10 and allocates the level-2 wrapper for the next string.
      /// </summary>
      public override sealed global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg10)
      {
        var inner = this.Inner.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringChainLevel2F(inner);
      }
    }

    /// <summary>
    /// Last link of chain G.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel3G : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel3G(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Returns Inner(arg30); an exception thrown by Inner propagates to the caller unhandled.
      /// </summary>
      public override sealed string Invoke(string arg30)
      {
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle link of chain G, produced by ControlNameFormatter.Invoke.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel2G : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel2G(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Binds the second string and returns a StringChainLevel3G.
      /// </summary>
      public override sealed global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg20)
      {
        var inner = this.Inner.Invoke(arg20);
        return new global::Melronor.Codegen.TypedPlcIr.StringChainLevel3G(inner);
      }
    }

    /// <summary>
    /// Entry of chain G. Its result is a string only after three Invoke calls, one string each, in
    /// order.
    /// </summary>
    [Serializable]
    internal sealed class ControlNameFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal ControlNameFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Applies Inner to the first string and wraps the partial result in a StringChainLevel2G.
      /// </summary>
      public override sealed global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg10)
      {
        var inner = this.Inner.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringChainLevel2G(inner);
      }
    }

    /// <summary>
    /// Last link of chain H.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel3H : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel3H(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Produces chain H's final string from the third argument.
      /// </summary>
      public override sealed string Invoke(string arg30)
      {
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle link of chain H, produced by BackpropTraceFormatter.Invoke.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel2H : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel2H(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Binds arg20 and returns the last wrapper of the chain.
      /// </summary>
      public override sealed global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg20)
      {
        var inner = this.Inner.Invoke(arg20);
        return new global::Melronor.Codegen.TypedPlcIr.StringChainLevel3H(inner);
      }
    }

    /// <summary>
    /// Entry of chain H, wrapping a curried three-string function the same way the other formatters
    /// do.
    /// </summary>
    [Serializable]
    internal sealed class BackpropTraceFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal BackpropTraceFormatter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// First of three Invoke steps; it returns a StringChainLevel2H.
      /// </summary>
      public override sealed global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string arg10)
      {
        var inner = this.Inner.Invoke(arg10);
        return new global::Melronor.Codegen.TypedPlcIr.StringChainLevel2H(inner);
      }
    }

    /// <summary>
    /// Last link of chain I; forwards the third string to the captured function.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel3I : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel3I(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Returns Inner(arg30) with no further processing.
      /// </summary>
      public override sealed string Invoke(string arg30)
      {
        return this.Inner.Invoke(arg30);
      }
    }

    /// <summary>
    /// Middle link of chain I; it binds the second string and creates a StringChainLevel3I.
    /// </summary>
    [Serializable]
    internal sealed class StringChainLevel2I : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
      internal StringChainLevel2I(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
        : base()
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Calls Inner with arg20 and wraps the resulting function.
      /// </summary>
      public override sealed global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg20)
      {
        var inner = this.Inner.Invoke(arg20);
        return new global::Melronor.Codegen.TypedPlcIr.StringChainLevel3I(inner);
      }
    }

    [Serializable]
    internal sealed partial class CaptureTraceFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
      /// <summary>
      /// The curried three-string function this formatter captures. Like the other Inner fields, it
      /// is hidden from debugger views and must be serializable for the Serializable attribute to
      /// take effect.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;
    }
  }
}
