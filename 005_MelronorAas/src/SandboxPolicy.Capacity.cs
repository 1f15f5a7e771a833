using System;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

internal static partial class SandboxPolicy
{
  /// <summary>
  /// The most zone members that can be Going at once: the largest subset of members with no
  /// mutex between any two of them. chosen holds the members already taken; each remaining member
  /// is either skipped or taken when it has no mutex with any chosen one.
  /// </summary>
  internal static int ArcCapacitySafe(ControlProjectIr ir, FSharpList<string> members, FSharpList<string> chosen)
  {
    if (members.IsEmpty)
    {
      return chosen.Length;
    }
    string head = members.Head;
    FSharpList<string> rest = members.Tail;
    int skipped = ArcCapacitySafe(ir, rest, chosen);
    bool compatible = ListModule.ForAll<string>(FuncConvert.FromFunc<string, bool>(c => !HasMutexBetween(ir, head, c)), chosen);
    if (!compatible)
    {
      return skipped;
    }
    return Math.Max(skipped, ArcCapacitySafe(ir, rest, FSharpList<string>.Cons(head, chosen)));
  }
}
