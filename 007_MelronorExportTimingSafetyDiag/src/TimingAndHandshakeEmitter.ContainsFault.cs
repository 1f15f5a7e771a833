/*
 * Scans an F# string list for an exact ordinal match of a fault name, looping rather than
 * recursing.
 */
using System;
using System.Text.Json.Nodes;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.TimingSafetyDiag
{
  public static partial class TimingAndHandshakeEmitter
  {
    internal static bool ContainsFault<TContext>(string fault, TContext e, FSharpList<string> xs1) {
      while (true) {
        // A null tail marks the empty list, so no match was found.
        if ((object)xs1.TailOrNull != null) {
        } else {
          return false;
        } ;
        FSharpList<string> rest = xs1.TailOrNull;
        string head = xs1.HeadOrDefault;
        // Two null strings also count as equal.
        if (string.Equals(fault, head)) {
          return true;
        }
        xs1 = rest;
      };
    }
  }
}
