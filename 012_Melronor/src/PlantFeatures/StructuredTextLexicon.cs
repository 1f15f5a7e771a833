/*
 * Holds the Structured Text lexical constants used elsewhere: an identifier pattern, a
 * case-insensitive reserved-word set, and shared boolean and integer scalar values. All of them
 * are built once, in the static constructor.
 */
using System;
using System.Text.RegularExpressions;

namespace PlantFeatures;

internal static class StructuredTextLexicon {
  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly Regex SafeIdentifierPattern;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly System.Collections.Generic.HashSet<string> ReservedKeywords;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly Melronor.Ir.ScalarValue TrueValue;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly Melronor.Ir.ScalarValue FalseValue;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly Melronor.Ir.ScalarValue ZeroValue;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static readonly Melronor.Ir.ScalarValue OneValue;

  [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
  internal static int SharedCount;

  static StructuredTextLexicon() {
    // A valid identifier starts with an ASCII letter followed by up to 59 letters, digits or
    // underscores, so it is 1 to 60 characters long. For example, "Motor_1" matches, while
    // "1Motor" and "_Motor" do not.
    SafeIdentifierPattern = new Regex("^[A-Za-z][A-Za-z0-9_]{0,59}$", RegexOptions.CultureInvariant);
    // The case-insensitive comparer makes "if", "If" and "IF" all count as reserved, so callers
    // need not uppercase a name before checking it.
    ReservedKeywords =
      new System.Collections.Generic.HashSet<string>(
        new[] {
          "PROGRAM",
          "END_PROGRAM",
          "VAR",
          "VAR_INPUT",
          "VAR_OUTPUT",
          "VAR_GLOBAL",
          "VAR_IN_OUT",
          "END_VAR",
          "CONSTANT",
          "RETAIN",
          "NON_RETAIN",
          "AT",
          "IF",
          "THEN",
          "ELSIF",
          "ELSE",
          "END_IF",
          "BOOL",
          "INT",
          "DINT",
          "REAL",
          "LREAL",
          "STRING",
          "TRUE",
          "FALSE",
          "AND",
          "OR",
          "XOR",
          "NOT",
          "MOD",
          "ABS",
          "REAL_TO_LREAL",
        }, StringComparer.OrdinalIgnoreCase);
    // These shared instances let callers reuse the common constants instead of building a new
    // value each time.
    TrueValue = Melronor.Ir.ScalarValue.NewBooleanValue(true);
    FalseValue = Melronor.Ir.ScalarValue.NewBooleanValue(false);
    ZeroValue = Melronor.Ir.ScalarValue.NewIntegerValue(0);
    OneValue = Melronor.Ir.ScalarValue.NewIntegerValue(1);
  }
}
