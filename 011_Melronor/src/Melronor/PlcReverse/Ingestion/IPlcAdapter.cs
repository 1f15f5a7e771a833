/*
 * Declares the contract a PLC project parser implements: a vendor label, the file extensions it
 * accepts, and an asynchronous parse that yields either an LsplcParseResult or an error message.
 */
using System.Security.Cryptography;
using System.Xml.XPath;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Reflection;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Quotations;

namespace Melronor.PlcReverse.Ingestion
{
  /// <summary>
  /// A vendor-agnostic interface for parsing PLC project files.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.ObjectType)]
  public interface IPlcAdapter
  {
    string Vendor { get; }

    string[] SupportedExtensions { get; }

    /// <summary>
    /// The returned FSharpAsync does no work until it is started, for example with
    /// FSharpAsync.StartAsTask; the Error case carries a string message.
    /// </summary>
    global::Microsoft.FSharp.Control.FSharpAsync<global::Microsoft.FSharp.Core.FSharpResult<LsplcParseResult, string>> ParseAsync(string filePath);
  }
}
