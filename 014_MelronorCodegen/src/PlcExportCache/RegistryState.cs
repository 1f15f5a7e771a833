/*
 * Holds the process-wide shared state for vendor exports: a fixed list of accepted vendor format
 * names and a concurrent renderer table that starts empty and is filled at runtime.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

namespace PlcExportCache;

internal static class RegistryState {

  internal static readonly FSharpList<string> VendorFormatList = ListModule.OfArray(new string[15] { "xgi", "ls", "xg5000", "tia", "siemens", "gxw3", "mitsubishi", "l5x", "rockwell", "sysmac", "omron", "codesys", "codesys3", "twincat", "beckhoff" });

  /// <summary>
  /// Keys are compared ordinally, so lookups are case-sensitive and "TIA" does not match "tia".
  /// </summary>
  internal static readonly ConcurrentDictionary<string, FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, Tuple<string, string>>>> RendererTable = new ConcurrentDictionary<string, FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, Tuple<string, string>>>>((IEqualityComparer<string>)StringComparer.Ordinal);

  internal static int Counter;
}
