using System.Collections.Immutable;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Core {
  /// <summary>One validation diagnostic line.</summary>
  public class Diagnostic {

    /// <summary>
    /// Values are stored unchanged, with no null or range checks, so projected tuples carry any
    /// null field or negative position as given.
    /// </summary>
    public Diagnostic(string kind, string field, int lineNum, int colNum, string message) {
      this.Kind = kind;
      this.Field = field;
      this.LineNum = lineNum;
      this.ColNum = colNum;
      this.Message = message;
    }

    /// <summary>Diagnostic kind.</summary>
    public string Kind { get; }
    /// <summary>Field the diagnostic refers to.</summary>
    public string Field { get; }
    /// <summary>Source line number.</summary>
    public int LineNum { get; }
    /// <summary>Source column number.</summary>
    public int ColNum { get; }
    /// <summary>Diagnostic text.</summary>
    public string Message { get; }
  }
}
