/*
 * Exposes a module-level UTF-8 encoding for AASX file code by returning the shared plain UTF-8
 * encoding held in the repository helpers.
 */
using System.Runtime.CompilerServices;
using System.Text;
using Melronor.Codegen;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.ExtraTopLevelOperators;

namespace Melronor.Aas;

[CompilationMapping(SourceConstructFlags.Module)]
public static class AasxFileIO
{
  [CompilationMapping(SourceConstructFlags.Value)]
  internal static UTF8Encoding utf8NoBom
  {
    get
    {
      return AasRepositoryHelpers.AasSharedData.PlainUtf8Encoding;
    }
  }
}
