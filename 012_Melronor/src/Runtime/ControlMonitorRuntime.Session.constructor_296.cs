/*
 * Predicate choosing the entry work among IR works of the active system. The configured entry id
 * is matched against the plain Id, the qualified id, or the project name followed by a dot and the
 * entry id.
 */
using System;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Runtime
{
  public static partial class ControlMonitorRuntime
  {
    [Serializable]
    internal sealed class IsEntryWork : global::Microsoft.FSharp.Core.FSharpFunc<IrWork, bool>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public Session @this;

      public string entryWorkId;

      public override bool Invoke(IrWork w)
      {
        if (w.SystemKind.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer))
        {
          // With entry id Start in project Line, a work with Id Start, QualifiedId Start or
          // QualifiedId Line.Start matches. Works whose SystemKind is not ActiveSystem never
          // match.
          if (!string.Equals(w.Id, entryWorkId, StringComparison.Ordinal) && !string.Equals(w.QualifiedId, entryWorkId, StringComparison.Ordinal))
          {
            return string.Equals(w.QualifiedId, this.@this.ir.ProjectName + "." + entryWorkId, StringComparison.Ordinal);
          }
          return true;
        }
        return false;
      }
    }
  }
}
