/*
 * Supplies F# function objects for curried string formatting and for a reserved-keyword search
 * over token segments. The formatting group applies a curried string function one argument at a
 * time: each step calls the wrapped function with one string and wraps what remains in the next
 * object, so the final string is what the original function returns for all its arguments. In the
 * search group, IndexSegment turns an index and a (token, token list) segment into the triple that
 * FindReservedKeyword takes. FindReservedKeyword checks the segment's head token first and then
 * scans its remaining tokens with IsReservedIdentifier. Both search closures hold the same
 * FSharpRef cell for the language version and read it on every call, so they follow its latest
 * contents.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;
using LanguagePrimitives = Microsoft.FSharp.Core.LanguagePrimitives;
using Operators = Microsoft.FSharp.Core.Operators;
using PrintfFormat = Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>, Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit, Microsoft.FSharp.Core.Unit>;

namespace Melronor.Core
{
  public static partial class CoreEngine
  {
    /// <summary>
    /// Starts a three-string curried chain: applying it to the first string yields a
    /// Format3AltSecond that holds the rest of the function and takes the last two strings.
    /// </summary>
    [Serializable]
    internal sealed class FormatPartialThree : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      /// <summary>
      /// The curried three-argument function this object starts from; it is hidden from debugger
      /// views.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

      [DebuggerNonUserCode]
      internal FormatPartialThree(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
      {
        this.clo1 = clo1;
      }

      /// <summary>
      /// Only the first argument is applied here, and clo1.Invoke runs immediately rather than when
      /// the last string arrives, so any work it does on the first argument happens at this step.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
      {
        FSharpFunc<string, FSharpFunc<string, string>> f = this.clo1.Invoke(arg10);
        // The partly applied function is wrapped again, so the chain keeps going until the last
        // string is supplied.
        return new Format3AltSecond(f);
      }
    }

    /// <summary>
    /// Last step of a two-string chain: it forwards the second string to the function left over
    /// after FormatPartial1 applied the first, so the result equals the original function called
    /// with both strings.
    /// </summary>
    [Serializable]
    internal sealed class FormatApplied1 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal FormatApplied1(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Takes a curried two-string function; Invoke applies the first string and returns a
    /// FormatApplied1 around what remains. Each numbered FormatPartial/FormatApplied pair below
    /// repeats this shape.
    /// </summary>
    [Serializable]
    internal sealed class FormatPartial1 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal FormatPartial1(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      /// <summary>
      /// Example: for a function f where f "a" "b" is "a-b", Invoke("a") calls f with "a" once and
      /// returns a FormatApplied1 whose Invoke("b") gives "a-b".
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> f = this.clo1.Invoke(arg10);
        return new FormatApplied1(f);
      }
    }

    /// <summary>
    /// Second step for FormatPartial2; it passes the second string straight through to the stored
    /// function.
    /// </summary>
    [Serializable]
    internal sealed class FormatApplied2 : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal FormatApplied2(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Same two-step shape as FormatPartial1, but it hands the remainder to FormatApplied2.
    /// </summary>
    [Serializable]
    internal sealed class FormatPartial2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal FormatPartial2(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      /// <summary>
      /// The first string is consumed here, and the returned wrapper waits for the second one.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> f = this.clo1.Invoke(arg10);
        return new FormatApplied2(f);
      }
    }

    /// <summary>
    /// Second step for FormatPartial3; the result is exactly what clo2 returns.
    /// </summary>
    [Serializable]
    internal sealed class FormatApplied3 : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal FormatApplied3(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string partial application that ends in FormatApplied3.
    /// </summary>
    [Serializable]
    internal sealed class FormatPartial3 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal FormatPartial3(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> f = this.clo1.Invoke(arg10);
        return new FormatApplied3(f);
      }
    }

    /// <summary>
    /// Second step for FormatPartial4; it forwards its argument without changing it.
    /// </summary>
    [Serializable]
    internal sealed class FormatApplied4 : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal FormatApplied4(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string partial application that ends in FormatApplied4.
    /// </summary>
    [Serializable]
    internal sealed class FormatPartial4 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal FormatPartial4(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> f = this.clo1.Invoke(arg10);
        return new FormatApplied4(f);
      }
    }

    /// <summary>
    /// Second step for FormatPartial5; it forwards its argument without changing it.
    /// </summary>
    [Serializable]
    internal sealed class FormatApplied5 : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal FormatApplied5(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string partial application that ends in FormatApplied5.
    /// </summary>
    [Serializable]
    internal sealed class FormatPartial5 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal FormatPartial5(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> f = this.clo1.Invoke(arg10);
        return new FormatApplied5(f);
      }
    }

    /// <summary>
    /// Second step for FormatPartial6; it forwards its argument without changing it.
    /// </summary>
    [Serializable]
    internal sealed class FormatApplied6 : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal FormatApplied6(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string partial application that ends in FormatApplied6.
    /// </summary>
    [Serializable]
    internal sealed class FormatPartial6 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal FormatPartial6(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> f = this.clo1.Invoke(arg10);
        return new FormatApplied6(f);
      }
    }

    /// <summary>
    /// Second step for FormatPartial7; it forwards its argument without changing it.
    /// </summary>
    [Serializable]
    internal sealed class FormatApplied7 : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal FormatApplied7(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string partial application that ends in FormatApplied7.
    /// </summary>
    [Serializable]
    internal sealed class FormatPartial7 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal FormatPartial7(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> f = this.clo1.Invoke(arg10);
        return new FormatApplied7(f);
      }
    }

    /// <summary>
    /// Predicate over a (token, token list) segment. It ignores the token and is true only when the
    /// segment's list is empty; FindReservedKeyword uses it to test every segment at once with
    /// ListModule.ForAll.
    /// </summary>
    [Serializable]
    internal sealed class SegmentIsEmpty : FSharpFunc<Tuple<Tok, FSharpList<Tok>>, bool>
    {
      [DebuggerNonUserCode]
      internal SegmentIsEmpty()  {}
      public override bool Invoke(Tuple<Tok, FSharpList<Tok>> tupledArg)
      {
        Tok arg00 = tupledArg.Item1;
        FSharpList<Tok> ifTok = tupledArg.Item2;
        // On an F# list, TailOrNull is null only for the empty list, so this tests for emptiness
        // without walking the list.
        return ifTok.TailOrNull == null;
      }

      /// <summary>
      /// The predicate holds no state, so one shared instance serves every call instead of a new
      /// allocation each time.
      /// </summary>
      internal static readonly SegmentIsEmpty Instance = new SegmentIsEmpty();
    }

    /// <summary>
    /// Predicate for ListModule.TryFind: true only for a token whose duo is "IDENT" and whose dup
    /// isReservedKeyword reports as reserved under the current language version.
    /// </summary>
    [Serializable]
    internal sealed class IsReservedIdentifier : FSharpFunc<Tok, bool>
    {
      /// <summary>
      /// This is a ref cell, not a string, so each Invoke reads the version that is current at call
      /// time. FindReservedKeyword passes in its own cell, so both closures see the same value.
      /// </summary>
      public FSharpRef<string> sourceLanguageVersion;

      [DebuggerNonUserCode]
      internal IsReservedIdentifier(FSharpRef<string> sourceLanguageVersion)
      {
        this.sourceLanguageVersion = sourceLanguageVersion;
      }

      public override bool Invoke(Tok idxTok)
      {
        // A token that is not an IDENT gives false without isReservedKeyword being called.
        return string.Equals(idxTok.duo, "IDENT") ? isReservedKeyword(this.sourceLanguageVersion.contents, idxTok.dup) : false;
      }
    }

    /// <summary>
    /// Chooser over an (index, head token, remaining tokens) segment. It returns the first reserved
    /// token found, or None when there is none.
    /// </summary>
    [Serializable]
    internal sealed class FindReservedKeyword : FSharpFunc<Tuple<int, Tok, FSharpList<Tok>>, FSharpOption<Tok>>
    {
      public FSharpRef<string> sourceLanguageVersion;

      /// <summary>
      /// All segments of the statement under test. They are used only to decide whether the segment
      /// being checked fits one of the two simple-declaration shapes.
      /// </summary>
      public FSharpList<Tuple<Tok, FSharpList<Tok>>> segs;

      [DebuggerNonUserCode]
      internal FindReservedKeyword(FSharpRef<string> sourceLanguageVersion, FSharpList<Tuple<Tok, FSharpList<Tok>>> segs)
      {
        this.sourceLanguageVersion = sourceLanguageVersion;
        this.segs = segs;
      }

      public override FSharpOption<Tok> Invoke(Tuple<int, Tok, FSharpList<Tok>> tupledArg)
      {
        int       arg00  = tupledArg.Item1;
        Tok       arg01  = tupledArg.Item2;
        FSharpList<Tok> arg02 = tupledArg.Item3;
        // For FSharpOption, null stands for None, so a null value here means the head token gave
        // no match.
        FSharpOption<Tok> matchValue = null;
        // A head whose duo is "STR" is never reported, whatever its text. Every other head is
        // judged by its dup against the reserved set for the current version.
        if (!string.Equals(arg01.duo, "STR") && isReservedKeyword(this.sourceLanguageVersion.contents, arg01.dup))
        {
          // Simple declaration means one of two shapes: exactly two segments, this one first, and
          // every segment's list empty; or exactly three segments, this one second, and the lists
          // of segments 1 and 2 empty. In the three-segment case the first segment's list is not
          // checked. Example: three segments, index 1, segs[1] and segs[2] empty gives true; a
          // single token in segs[2] makes it false.
          bool simpleDeclaration =
            (this.segs.Length == 2 && arg00 == 0 && ListModule.ForAll(SegmentIsEmpty.Instance, this.segs))
            || (this.segs.Length == 3 && arg00 == 1 && this.segs[1].Item2.TailOrNull == null && this.segs[2].Item2.TailOrNull == null);
          // Only the head "variable" inside a simple declaration is let through as no match. Any
          // other reserved head, or "variable" in any other shape, is returned as the hit.
          matchValue = simpleDeclaration && string.Equals(arg01.dup, "variable") ? null : FSharpOption<Tok>.Some(arg01);
        }
        // If the head gave no match, the remaining tokens are scanned in order and the first
        // reserved IDENT among them is returned. An empty list gives None.
        return matchValue != null ? matchValue : ListModule.TryFind(new IsReservedIdentifier(this.sourceLanguageVersion), arg02);
      }
    }

    /// <summary>
    /// Two-argument closure that joins an index and a segment into the triple FindReservedKeyword
    /// takes. Because it derives from OptimizedClosures.FSharpFunc, a caller can pass both
    /// arguments in one Invoke rather than in two curried calls.
    /// </summary>
    [Serializable]
    internal sealed class IndexSegment : OptimizedClosures.FSharpFunc<int, Tuple<Tok, FSharpList<Tok>>, Tuple<int, Tok, FSharpList<Tok>>>
    {
      [DebuggerNonUserCode]
      internal IndexSegment()  {}
      public override Tuple<int, Tok, FSharpList<Tok>> Invoke(int arg00, Tuple<Tok, FSharpList<Tok>> tupledArg)
      {
        Tok        lexTok    = tupledArg.Item1;
        FSharpList<Tok> fctTokRem = tupledArg.Item2;
        // Example: index 2 with segment (t, [a; b]) becomes (2, t, [a; b]), with the list object
        // passed along as it is.
        return new Tuple<int, Tok, FSharpList<Tok>>(arg00, lexTok, fctTokRem);
      }

      /// <summary>
      /// The closure holds no state, so this single shared instance is reused.
      /// </summary>
      internal static readonly IndexSegment Instance = new IndexSegment();
    }

    /// <summary>
    /// Second step for FormatPartial8; the result is whatever clo2 returns for the second string.
    /// </summary>
    [Serializable]
    internal sealed class FormatApplied8 : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal FormatApplied8(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string partial application that ends in FormatApplied8.
    /// </summary>
    [Serializable]
    internal sealed class FormatPartial8 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal FormatPartial8(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> f = this.clo1.Invoke(arg10);
        return new FormatApplied8(f);
      }
    }

    /// <summary>
    /// Second step for FormatPartial9; it forwards its argument without changing it.
    /// </summary>
    [Serializable]
    internal sealed class FormatApplied9 : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal FormatApplied9(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string partial application that ends in FormatApplied9.
    /// </summary>
    [Serializable]
    internal sealed class FormatPartial9 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal FormatPartial9(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> f = this.clo1.Invoke(arg10);
        return new FormatApplied9(f);
      }
    }

    /// <summary>
    /// Second step for FormatPartial10; it forwards its argument without changing it.
    /// </summary>
    [Serializable]
    internal sealed class FormatApplied10 : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal FormatApplied10(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string partial application that ends in FormatApplied10.
    /// </summary>
    [Serializable]
    internal sealed class FormatPartial10 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal FormatPartial10(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> f = this.clo1.Invoke(arg10);
        return new FormatApplied10(f);
      }
    }

    /// <summary>
    /// Second step for FormatPartial11; it forwards its argument without changing it.
    /// </summary>
    [Serializable]
    internal sealed class FormatApplied11 : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal FormatApplied11(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string partial application that ends in FormatApplied11.
    /// </summary>
    [Serializable]
    internal sealed class FormatPartial11 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal FormatPartial11(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> f = this.clo1.Invoke(arg10);
        return new FormatApplied11(f);
      }
    }

    /// <summary>
    /// Second step for FormatPartial12; it forwards its argument without changing it.
    /// </summary>
    [Serializable]
    internal sealed class FormatApplied12 : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal FormatApplied12(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string partial application that ends in FormatApplied12.
    /// </summary>
    [Serializable]
    internal sealed class FormatPartial12 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal FormatPartial12(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> f = this.clo1.Invoke(arg10);
        return new FormatApplied12(f);
      }
    }

    /// <summary>
    /// Second step for FormatPartial13; it forwards its argument without changing it.
    /// </summary>
    [Serializable]
    internal sealed class FormatApplied13 : FSharpFunc<string, string>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> clo2;

      [DebuggerNonUserCode]
      internal FormatApplied13(FSharpFunc<string, string> clo2)
      {
        this.clo2 = clo2;
      }

      public override string Invoke(string arg20)
      {
        return this.clo2.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-string partial application that ends in FormatApplied13. As in each pair, the first
    /// string is applied as soon as Invoke is called.
    /// </summary>
    [Serializable]
    internal sealed class FormatPartial13 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> clo1;

      [DebuggerNonUserCode]
      internal FormatPartial13(FSharpFunc<string, FSharpFunc<string, string>> clo1)
      {
        this.clo1 = clo1;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        FSharpFunc<string, string> f = this.clo1.Invoke(arg10);
        return new FormatApplied13(f);
      }
    }
  }
}
