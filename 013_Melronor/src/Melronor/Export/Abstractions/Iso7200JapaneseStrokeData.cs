/*
 * Answers per-character lookups against a lazily built table of four-number tuple arrays that
 * AddressParsing.GlyphTable owns and this class only forwards.
 */
using System;
using System.IO.Compression;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Abstractions {
  internal static class Iso7200JapaneseStrokeData {
    internal static string payloadBase64 {
      get {
        return AddressParsing.GlyphTable.FontData;
      }

    }
    internal static Lazy<Dictionary<char, Tuple<double, double, double, double>[]>> strokeTable {
      get {
        return AddressParsing.GlyphTable.Glyphs;
      }

    }
    internal static bool isSupported(char ch) {
      // FSharpOption represents None as null, so this is true only when a table entry exists.
      return tryGetStrokes(ch) != null;
    }
    internal static FSharpOption<Tuple<double, double, double, double>[]> tryGetStrokes(char ch) {
      int arg = (int)ch;
      // Characters below 8192 return None without forcing the lazy table; 'A' (65) never triggers
      // its construction.
      if (arg < 8192) {
        return null;
      }
      Tuple<double, double, double, double>[] tmp1;
      if (Iso7200JapaneseStrokeData.strokeTable.Value.TryGetValue(ch, out tmp1)) {
        return FSharpOption<Tuple<double, double, double, double>[]>.Some(tmp1);
      }
      return null;
    }
  }
}
