/*
 * Maps PLC vendor format names to renderer functions and size-limit messages, reading and writing
 * the shared state in RegistryState. Renderers take a document and a project IR and return a
 * string pair. Callers register them by format name and later fetch them with tryFind.
 * isVendorFormat checks only the fixed name list, not the renderer table, so a format can be
 * recognised with no renderer registered, or registered without being listed.
 */
using System;
using System.Collections.Concurrent;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using PlcExportCache;

namespace Melronor.Codegen;

public static class PlcVendorExportRegistry {

  public static FSharpList<string> vendorFormats => RegistryState.VendorFormatList;

  /// <summary>
  /// Aliases share a message; for example "omron" and "sysmac" both give the Omron Sysmac Studio
  /// text. Any other string, including a different-case alias, falls through to "&lt;format&gt;
  /// bundle exceeds 64 MiB".
  /// </summary>
  public static string budgetMessage(string format) => (string.Equals(format, "xgi", StringComparison.Ordinal) || string.Equals(format, "ls", StringComparison.Ordinal) || string.Equals(format, "xg5000", StringComparison.Ordinal)) ? "XGI UserFB bundle exceeds 64 MiB" : ((string.Equals(format, "tia", StringComparison.Ordinal) || string.Equals(format, "siemens", StringComparison.Ordinal)) ? "Siemens TIA Openness bundle exceeds 64 MiB" : ((string.Equals(format, "gxw3", StringComparison.Ordinal) || string.Equals(format, "mitsubishi", StringComparison.Ordinal)) ? "Mitsubishi GX Works3 bundle exceeds 64 MiB" : ((string.Equals(format, "l5x", StringComparison.Ordinal) || string.Equals(format, "rockwell", StringComparison.Ordinal)) ? "Rockwell Studio 5000 L5X bundle exceeds 64 MiB" : ((string.Equals(format, "sysmac", StringComparison.Ordinal) || string.Equals(format, "omron", StringComparison.Ordinal)) ? "Omron Sysmac Studio bundle exceeds 64 MiB" : ((!string.Equals(format, "codesys", StringComparison.Ordinal) && !string.Equals(format, "codesys3", StringComparison.Ordinal)) ? ((string.Equals(format, "twincat", StringComparison.Ordinal) || string.Equals(format, "beckhoff", StringComparison.Ordinal)) ? "Beckhoff TwinCAT 3 UserFB bundle exceeds 64 MiB" : format + " bundle exceeds 64 MiB") : "CODESYS V3 UserFB bundle exceeds 64 MiB")))));

  internal static ConcurrentDictionary<string, FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, Tuple<string, string>>>> renderers => RegistryState.RendererTable;

  /// <summary>
  /// The indexer set replaces any renderer already stored under the same name instead of failing on
  /// the duplicate.
  /// </summary>
  public static void register(string format, FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, Tuple<string, string>>> render) => renderers[format] = render;

  public static bool isVendorFormat(string format) => ContainsFormat<Unit>(format, null, vendorFormats);

  public static FSharpOption<FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, Tuple<string, string>>>> tryFind(string format) {
    if (renderers.TryGetValue(format, out var value)) {
      return FSharpOption<FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, Tuple<string, string>>>>.Some(value);
    }
    // A null FSharpOption is F#'s None, so a missing format returns None to F# callers.
    return null;
  }

  internal static bool ContainsFormat<a>(string format, a e, FSharpList<string> xs1) {
    while (true) {
      // In an F# list, only the empty list has a null tail, so reaching it means every element has
      // been checked without an ordinal match.
      if ((object)xs1.TailOrNull == null) {
        return false;
      }
      FSharpList<string> tailOrNull = xs1.TailOrNull;
      string headOrDefault = xs1.HeadOrDefault;
      if (string.Equals(format, headOrDefault, StringComparison.Ordinal)) {
        return true;
      }
      object obj = e;
      FSharpList<string> xs2 = tailOrNull;
      string text = format;
      // The argument e is passed along unchanged on each step and never used in the comparison.
      e = (a)obj;
      xs1 = xs2;
      format = text;
    }
  }
}
