using System;


namespace Melronor.Core {
  /// <summary>Projections of validation diagnostics to tuple form.</summary>
  public static partial class CoreEngine {

    /// <summary>Project a diagnostic to a sortable tuple key for deterministic comparison.</summary>
    /// <remarks>
    /// Order of the key: LineNum, ColNum, Kind, Field, Message.
    /// </remarks>
    public static Tuple<int, int, string, string, string> PROJECT_DIAGNOSTIC(Diagnostic d) =>
      Tuple.Create(d.LineNum, d.ColNum, d.Kind, d.Field, d.Message);


    /// <summary>Project a diagnostic to a tuple in field order.</summary>
    public static Tuple<string, string, int, int, string> DIAGNOSTIC_TO_DICT(Diagnostic d) =>
      Tuple.Create(d.Kind, d.Field, d.LineNum, d.ColNum, d.Message);
  }
}
