/*
 * Names the nine call phases, each with a fixed integer code from 0 to 8, and converts between
 * phase values, those codes and their text names. toName, nameOfByte and nameOfInt return the same
 * nine strings, and any input they cannot match falls back to "Unissued". tryParse goes the other
 * way for text and accepts only exact names. canonicalizeOr builds on tryParse, passing valid
 * names through and swapping anything else for a caller-supplied fallback.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Rt
{
  [CompilationMapping(SourceConstructFlags.Module)]
  public static class RtCallPhase
  {
    /// <summary>
    /// Code 0 doubles as the default: each name lookup below maps an unknown value to Unissued's
    /// name.
    /// </summary>
    [Literal]
    public const int UnissuedCode = 0;
    [Literal]
    public const int RunningCode = 1;
    [Literal]
    public const int SucceededCode = 2;
    [Literal]
    public const int PendingCode = 3;
    [Literal]
    public const int BypassedCode = 4;
    [Literal]
    public const int FailedCode = 5;
    [Literal]
    public const int CancelledCode = 6;
    [Literal]
    public const int InterruptedCode = 7;
    [Literal]
    public const int UnsupportedCode = 8;

    /// <summary>
    /// Compares the phase against each case in turn, and a value matching none of the nine cases
    /// yields "Unissued" rather than throwing.
    /// </summary>
    public static string toName(CallPhase phase)
    {
      return phase == CallPhase.Unissued ? "Unissued" :
             phase == CallPhase.Running ? "Running" :
             phase == CallPhase.Succeeded ? "Succeeded" :
             phase == CallPhase.Pending ? "Pending" :
             phase == CallPhase.Bypassed ? "Bypassed" :
             phase == CallPhase.Failed ? "Failed" :
             phase == CallPhase.Cancelled ? "Cancelled" :
             phase == CallPhase.Interrupted ? "Interrupted" :
             phase == CallPhase.Unsupported ? "Unsupported" :
             "Unissued";
    }

    /// <summary>
    /// Widens the byte to int and compares it with the literal codes 0 to 8, so any byte from 9 to
    /// 255 yields "Unissued".
    /// </summary>
    public static string nameOfByte(byte b)
    {
      int public_code = b;
      return (public_code == 0) ? "Unissued" :
             (public_code == 1) ? "Running" :
             (public_code == 2) ? "Succeeded" :
             (public_code == 3) ? "Pending" :
             (public_code == 4) ? "Bypassed" :
             (public_code == 5) ? "Failed" :
             (public_code == 6) ? "Cancelled" :
             (public_code == 7) ? "Interrupted" :
             (public_code == 8) ? "Unsupported" :
             "Unissued";
    }

    public static string nameOfInt(int code)
    {
      // Sets the code to 0 when it is outside 0..8, before the byte cast, so out-of-range values
      // cannot wrap into a valid code. For example, an unchecked cast of 260 to byte gives 4
      // ("Bypassed"), but this check makes it 0 and the result is "Unissued".
      int public_code = ((code >= 0 && code <= 8) ? (byte)code : (byte)0);
      return (public_code == 0) ? "Unissued" :
             (public_code == 1) ? "Running" :
             (public_code == 2) ? "Succeeded" :
             (public_code == 3) ? "Pending" :
             (public_code == 4) ? "Bypassed" :
             (public_code == 5) ? "Failed" :
             (public_code == 6) ? "Cancelled" :
             (public_code == 7) ? "Interrupted" :
             (public_code == 8) ? "Unsupported" :
             "Unissued";
    }

    /// <summary>
    /// string.Equals here is ordinal and case-sensitive, so "running" or " Running" give null,
    /// which is F#'s None. A null input also gives None because no name equals it.
    /// </summary>
    public static FSharpOption<CallPhase> tryParse(string s)
    {
      return string.Equals(s, "Unissued") ? FSharpOption<CallPhase>.Some(CallPhase.Unissued) :
             string.Equals(s, "Pending") ? FSharpOption<CallPhase>.Some(CallPhase.Pending) :
             string.Equals(s, "Running") ? FSharpOption<CallPhase>.Some(CallPhase.Running) :
             string.Equals(s, "Succeeded") ? FSharpOption<CallPhase>.Some(CallPhase.Succeeded) :
             string.Equals(s, "Bypassed") ? FSharpOption<CallPhase>.Some(CallPhase.Bypassed) :
             string.Equals(s, "Failed") ? FSharpOption<CallPhase>.Some(CallPhase.Failed) :
             string.Equals(s, "Cancelled") ? FSharpOption<CallPhase>.Some(CallPhase.Cancelled) :
             string.Equals(s, "Interrupted") ? FSharpOption<CallPhase>.Some(CallPhase.Interrupted) :
             string.Equals(s, "Unsupported") ? FSharpOption<CallPhase>.Some(CallPhase.Unsupported) :
             null;
    }

    /// <summary>
    /// Curried in F#, with fallback first and then the text. The parsed phase is turned back into
    /// its name, so a valid input comes back unchanged. For example, canonicalizeOr("Unissued",
    /// "Failed") gives "Failed", while canonicalizeOr("Unissued", "failed") gives the fallback.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    public static string canonicalizeOr(string fallback, string s)
    {
      FSharpOption<CallPhase> p_state = tryParse(s);
      // F# represents None as a null reference, so this test is the Some check.
      if ((object)p_state != null)
      {
        FSharpOption<CallPhase> phase = p_state;
        return phase.Value == CallPhase.Unissued ? "Unissued" :
               phase.Value == CallPhase.Running ? "Running" :
               phase.Value == CallPhase.Succeeded ? "Succeeded" :
               phase.Value == CallPhase.Pending ? "Pending" :
               phase.Value == CallPhase.Bypassed ? "Bypassed" :
               phase.Value == CallPhase.Failed ? "Failed" :
               phase.Value == CallPhase.Cancelled ? "Cancelled" :
               phase.Value == CallPhase.Interrupted ? "Interrupted" :
               phase.Value == CallPhase.Unsupported ? "Unsupported" :
               "Unissued";
      }
      else
      {
        return fallback;
      }
    }
  }
}
