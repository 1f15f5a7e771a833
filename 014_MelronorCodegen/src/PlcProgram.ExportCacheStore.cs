/*
 * Turns a requested PLC export format into a JSON artifact, and defines the record, helper
 * closures and shared caches that sit around that export. ExportInvoker.Invoke normalizes the
 * format, then picks one of three paths: the ready-made ST text, XML built from per-instruction
 * graphs under object and byte budgets, or a registered vendor exporter. Whichever path runs, the
 * text and content type are stored in an artifact header together with a SHA-256 of the text. Any
 * exception inside the try becomes an error artifact with the same schema tag instead.
 * PageErrorHandler and ExportErrorHandler are closures that hold one captured exception and return
 * an error artifact for any argument. PlcCacheStore's static constructor sets up the shared
 * serializer options and the concurrent caches once, before any of its fields are first read.
 */
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
namespace Melronor.Codegen
{
  public static partial class PlcProgram
  {
    internal sealed partial class ExportInvoker : FSharpFunc<string, JsonObject>
    {
      public override JsonObject Invoke(string format)
      {
        // Collects one graph tuple per instruction on the XML path; Close returns them as an F#
        // list in the order they were added, which is instruction order.
        ListCollector<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>> graphs = default;
        JsonObject result;
        try
        {
          // The branches below use string.Equals, which is ordinal and case-sensitive, so they
          // match only the exact spellings this call returns.
          string exportFormat = PlcProgram.canonicalExportFormat(format);
          Tuple<string, string> export;
          if (string.Equals(exportFormat, "st"))
          {
            // The collision check runs before any text is returned, so an ST export never carries
            // colliding addresses.
            FSharpResult<Unit, FSharpList<Tuple<string, string, string, string>>> collisions = PlcProgram.validateAddressCollisions(FSharpOption<SdfDocument>.Some(Sdf2), ProjectedIr2);
            // TailOrNull is null only for an empty F# list, so an Error whose list is empty does
            // not throw. When collisions exist, only the head of the list is reported.
            if (collisions.IsError && collisions.ErrorValue.TailOrNull != null)
            {
              Tuple<string, string, string, string> collision = collisions.ErrorValue.HeadOrDefault;
              throw new AddressCollisionException("st", collision.Item1, collision.Item2, collision.Item3, collision.Item4);
            }
            // The ST path reuses the already generated ST text and applies no size budget.
            export = new Tuple<string, string>(StText2, "text/plain; charset=utf-8");
          }
          else if (string.Equals(exportFormat, "xml"))
          {
            // This is the same collision check as the ST path, but the exception it throws names
            // "xml" as the format.
            FSharpResult<Unit, FSharpList<Tuple<string, string, string, string>>> collisions = PlcProgram.validateAddressCollisions(FSharpOption<SdfDocument>.Some(Sdf2), ProjectedIr2);
            if (collisions.IsError && collisions.ErrorValue.TailOrNull != null)
            {
              Tuple<string, string, string, string> collision = collisions.ErrorValue.HeadOrDefault;
              throw new AddressCollisionException("xml", collision.Item1, collision.Item2, collision.Item3, collision.Item4);
            }
            // A single mutable cell is shared by every BuildInstructionGraph call, so the object
            // budget adds up across the whole program and does not reset per instruction.
            FSharpRef<int> budget = new FSharpRef<int>(0);
            foreach (Instruction instruction in program.InstructionList)
            {
              Tuple<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>, FSharpFunc<Unit, int>> built = PlcProgram.BuildInstructionGraph("XML_OBJECT_BUDGET", 4194304L, budget, instruction);
              // Because the check sits inside the loop, the running total is tested after each
              // instruction rather than once after all graphs are built.
              PlcProgram.bounded("XML_OBJECT_BUDGET", 4194304L, budget.contents, "PLC XML exceeds 4,194,304 executable graphic objects");
              graphs.Add(built.Item1);
            }
            FSharpList<Tuple<Instruction, FSharpList<Node>, FSharpList<Wire>>> graphList = graphs.Close();
            string xml = PlcProgram.emitXml(program, graphList);
            // The limit is counted in UTF-8 bytes, not characters, so non-ASCII text reaches it
            // sooner than its string length would suggest.
            PlcProgram.bounded("XML_BYTES_BUDGET", 536870912L, Encoding.UTF8.GetByteCount(xml), "PLC XML exceeds 512 MiB");
            export = new Tuple<string, string>(xml, "application/xml; charset=utf-8");
          }
          else if (PlcVendorExportRegistry.isVendorFormat(exportFormat))
          {
            // An F# None option is represented as null, so the null test below is the check for a
            // missing exporter.
            FSharpOption<FSharpFunc<SdfDocument, FSharpFunc<ControlProjectIr, Tuple<string, string>>>> exporter = PlcVendorExportRegistry.tryFind(exportFormat);
            if (exporter != null)
            {
              // InvokeFast applies the curried exporter to both arguments in one call. The
              // exporter returns the text and its content type.
              Tuple<string, string> vendorExport = FSharpFunc<SdfDocument, ControlProjectIr>.InvokeFast<Tuple<string, string>>(exporter.Value, Sdf2, ProjectedIr2);
              // Vendor output has a tighter byte ceiling (67108864) than the XML path's 536870912,
              // and its failure message comes from the registry for each format.
              PlcProgram.bounded("XML_BYTES_BUDGET", 67108864L, Encoding.UTF8.GetByteCount(vendorExport.Item1), PlcVendorExportRegistry.budgetMessage(exportFormat));
              export = new Tuple<string, string>(vendorExport.Item1, vendorExport.Item2);
            }
            else
            {
              // The format is recognized as a vendor format, but no exporter is registered for it.
              // The throw is caught below and becomes an error artifact.
              export = PlcProgram.ThrowUnsupported<Tuple<string, string>>("Vendor PLC export '" + exportFormat + "' is not registered; Melronor.Export.PlcVendors must be initialized by the host");
            }
          }
          else
          {
            export = PlcProgram.ThrowUnsupported<Tuple<string, string>>("Only st, xml, xgi, tia, gxw3, l5x, sysmac, codesys and twincat PLC exports are supported");
          }
          string text = export.Item1;
          string contentType = export.Item2;
          // The header fields come from the values the invoker captured, so export and error
          // artifacts from the same invoker share period and hashes.
          JsonObject payload = PlcProgram.BuildArtifactHeader(period, sourceHash, irHash, indexHash, "melronor-plc-program-export/1");
          ((JsonNode)payload)["format"] = PlcProgram.ToJsonNode<string>(exportFormat);
          ((JsonNode)payload)["text"] = PlcProgram.ToJsonNode<string>(text);
          ((JsonNode)payload)["sha256"] = PlcProgram.ToJsonNode<string>(Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant());
          ((JsonNode)payload)["contentType"] = PlcProgram.ToJsonNode<string>(contentType);
          result = payload;
        }
        catch (Exception caught)
        {
          // Non-Exception throws arrive wrapped in RuntimeWrappedException. Unwrapping them means
          // the error artifact describes the inner object.
          object unwrapped = caught is RuntimeWrappedException ? ((RuntimeWrappedException) caught).WrappedException : (object) caught;
          Exception error = (Exception) unwrapped;
          // Collision, budget and unsupported-format failures all end here and come back as an
          // error artifact, not a thrown exception.
          result = PlcProgram.BuildArtifactError(period, sourceHash, irHash, indexHash, "melronor-plc-program-export/1", error);
        }
        return result;
      }
    }
    /// <summary>
    /// Closure that always returns the page error artifact for its captured exception, whatever
    /// argument it receives.
    /// </summary>
    [Serializable]
    internal sealed class PageErrorHandler : FSharpFunc<FSharpList<int>, JsonObject>
    {
      public int period;
      public string sourceHash;
      /// <summary>
      /// irHash and indexHash are ref cells, so BuildArtifactError receives the cells themselves
      /// rather than copies of their current strings.
      /// </summary>
      public FSharpRef<string> irHash;
      public FSharpRef<string> indexHash;
      public System.Exception Error;
      [DebuggerNonUserCode]
      internal PageErrorHandler(int period, string sourceHash, FSharpRef<string> irHash, FSharpRef<string> indexHash, System.Exception error)
      {
        this.period = period;
        this.sourceHash = sourceHash;
        this.irHash = irHash;
        this.indexHash = indexHash;
        this.Error = error;
      }

      /// <summary>
      /// The network indexes are ignored. Every page request made through this handler gets the
      /// same error artifact.
      /// </summary>
      public override JsonObject Invoke(FSharpList<int> networkIndexes)
      {
        return PlcProgram.BuildArtifactError(period, sourceHash, irHash, indexHash, "melronor-plc-program-page/1", Error);
      }
    }
    /// <summary>
    /// Export counterpart of PageErrorHandler: it ignores the requested format and always answers
    /// with the export schema's error artifact.
    /// </summary>
    [Serializable]
    internal sealed class ExportErrorHandler : FSharpFunc<string, JsonObject>
    {
      public int period;
      public string sourceHash;
      public FSharpRef<string> irHash;
      public FSharpRef<string> indexHash;
      public System.Exception Error;
      [DebuggerNonUserCode]
      internal ExportErrorHandler(int period, string sourceHash, FSharpRef<string> irHash, FSharpRef<string> indexHash, System.Exception error)
      {
        this.period = period;
        this.sourceHash = sourceHash;
        this.irHash = irHash;
        this.indexHash = indexHash;
        this.Error = error;
      }

      public override JsonObject Invoke(string format)
      {
        return PlcProgram.BuildArtifactError(period, sourceHash, irHash, indexHash, "melronor-plc-program-export/1", Error);
      }
    }
    /// <summary>
    /// Immutable record holding a prepared ST observation: its source and IR inputs, the ST text,
    /// three SHA-256 strings, source spans by index and a network count. Equality and ordering look
    /// at the source hash and scan period first, then at the documents, and hand the remaining
    /// fields to PlcProgram helpers.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class PreparedStObservationArtifact : IEquatable<PreparedStObservationArtifact>, IStructuralEquatable, IComparable<PreparedStObservationArtifact>, IComparable, IStructuralComparable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string sourceHashValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int scanPeriodValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal SdfDocument sdfValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal ControlProjectIr projectedIrValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal TypedPlcIr.LoweredPlcBundle bundleValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal TypedPlcIr.OriginPostureSummary originPostureValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string stTextValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string stSha256Value;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string sourceMapSha256Value;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string manifestSha256Value;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpMap<int, Tuple<int, int>> sourceSpansValue;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int networkCountValue;
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string SourceHash
      {
        [DebuggerNonUserCode]
        get
        {
          return sourceHashValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public int ScanPeriodMs
      {
        [DebuggerNonUserCode]
        get
        {
          return scanPeriodValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public SdfDocument Sdf
      {
        [DebuggerNonUserCode]
        get
        {
          return sdfValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public ControlProjectIr ProjectedIr
      {
        [DebuggerNonUserCode]
        get
        {
          return projectedIrValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public TypedPlcIr.LoweredPlcBundle Bundle
      {
        [DebuggerNonUserCode]
        get
        {
          return bundleValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public TypedPlcIr.OriginPostureSummary OriginPosture
      {
        [DebuggerNonUserCode]
        get
        {
          return originPostureValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 6)]
      public string StText
      {
        [DebuggerNonUserCode]
        get
        {
          return stTextValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 7)]
      public string StSha256
      {
        [DebuggerNonUserCode]
        get
        {
          return stSha256Value;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 8)]
      public string SourceMapSha256
      {
        [DebuggerNonUserCode]
        get
        {
          return sourceMapSha256Value;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 9)]
      public string ManifestSha256
      {
        [DebuggerNonUserCode]
        get
        {
          return manifestSha256Value;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 10)]
      public FSharpMap<int, Tuple<int, int>> SourceSpansByIndex
      {
        [DebuggerNonUserCode]
        get
        {
          return sourceSpansValue;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 11)]
      public int NetworkCount
      {
        [DebuggerNonUserCode]
        get
        {
          return networkCountValue;
        }
      }
      /// <summary>
      /// Stores every argument as given, with no validation, so null references and any int values
      /// are kept unchanged.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(PreparedStObservationArtifact))]
      public PreparedStObservationArtifact(string sourceHash, int scanPeriodMs, SdfDocument sdf, ControlProjectIr projectedIr, TypedPlcIr.LoweredPlcBundle bundle, TypedPlcIr.OriginPostureSummary originPosture, string stText, string stSha256, string sourceMapSha256, string manifestSha256, FSharpMap<int, Tuple<int, int>> sourceSpansByIndex, int networkCount)
      {
        sourceHashValue = sourceHash;
        scanPeriodValue = scanPeriodMs;
        sdfValue = sdf;
        projectedIrValue = projectedIr;
        bundleValue = bundle;
        originPostureValue = originPosture;
        stTextValue = stText;
        stSha256Value = stSha256;
        sourceMapSha256Value = sourceMapSha256;
        manifestSha256Value = manifestSha256;
        sourceSpansValue = sourceSpansByIndex;
        networkCountValue = networkCount;
      }
      public override string ToString()
      {
        // "%+A" prints the record in F# structured form, with each field's name and value.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PreparedStObservationArtifact, string>>(new PrintfFormat<FSharpFunc<PreparedStObservationArtifact, string>, Unit, string, string, PreparedStObservationArtifact>("%+A")).Invoke(this);
      }
      public int CompareTo(PreparedStObservationArtifact obj)
      {
        if (this is object)
        {
          if (obj is object)
          {
            int result;
            IComparer comparer = LanguagePrimitives.GenericComparer;
            // Ordinal comparison orders the source hashes by raw character code, independent of
            // culture.
            result = string.CompareOrdinal(sourceHashValue, obj.sourceHashValue);
            if (result < 0)
            {
              return result;
            }
            else
            {
              if (result > 0)
              {
                return result;
              }
            }
            comparer = LanguagePrimitives.GenericComparer;
            int periodResult;
            int left = scanPeriodValue;
            int right = obj.scanPeriodValue;
            // Subtracting the two booleans gives exactly -1, 0 or 1 and cannot overflow the way
            // left - right could. Example: left 10, right 20 gives 0 - 1 = -1.
            periodResult = (left > right ? 1 : 0) - (left < right ? 1 : 0);
            if (periodResult < 0)
            {
              return periodResult;
            }
            else
            {
              if (periodResult > 0)
              {
                return periodResult;
              }
            }
            comparer = LanguagePrimitives.GenericComparer;
            SdfDocument thisSdf = sdfValue;
            SdfDocument otherSdf = obj.sdfValue;
            // The SDF documents are compared with F#'s generic comparer only after the hash and
            // period tie.
            result = thisSdf.CompareTo(otherSdf, comparer);
            if (result < 0)
            {
              return result;
            }
            else
            {
              if (result > 0)
              {
                return result;
              }
            }
            // Fields after the SDF document are ordered by CompareArtifacts.
            return PlcProgram.CompareArtifacts(this, obj, default);
          }
          else
          {
            // Any instance sorts after a null argument.
            return 1;
          }
        }
        else
        {
          if (obj is null)
          {
            return 0;
          }
          else
          {
            return -1;
          }
        }
      }
      public int CompareTo(object obj)
      {
        // The cast throws InvalidCastException when obj is not a PreparedStObservationArtifact. A
        // null obj passes through the cast and compares as null.
        return CompareTo((PreparedStObservationArtifact)obj);
      }
      public int CompareTo(object obj, IComparer comp)
      {
        PreparedStObservationArtifact other = ((PreparedStObservationArtifact)(obj));
        if (this is object)
        {
          if (other is object)
          {
            int result;
            result = string.CompareOrdinal(sourceHashValue, other.sourceHashValue);
            if (result < 0)
            {
              return result;
            }
            else
            {
              if (result > 0)
              {
                return result;
              }
            }
            int periodResult;
            int left = scanPeriodValue;
            int right = other.scanPeriodValue;
            periodResult = (left > right ? 1 : 0) - (left < right ? 1 : 0);
            if (periodResult < 0)
            {
              return periodResult;
            }
            else
            {
              if (periodResult > 0)
              {
                return periodResult;
              }
            }
            SdfDocument thisSdf = sdfValue;
            SdfDocument otherSdf = other.sdfValue;
            // This overload threads the caller's comparer into the SDF comparison and the
            // remaining fields, instead of always using the generic comparer.
            result = thisSdf.CompareTo(otherSdf, comp);
            if (result < 0)
            {
              return result;
            }
            else
            {
              if (result > 0)
              {
                return result;
              }
            }
            return PlcProgram.CompareArtifactsByComparer(comp, this, other, default);
          }
          else
          {
            return 1;
          }
        }
        else
        {
          if (other is null)
          {
            return 0;
          }
          else
          {
            return -1;
          }
        }
      }
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this is object)
        {
          return PlcProgram.GetArtifactHashCode(comp, this, default);
        }
        else
        {
          return 0;
        }
      }
      public override sealed int GetHashCode()
      {
        // Uses the same structural hash as the comparer-aware overload, so equal records hash
        // alike under generic equality.
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      public bool Equals(PreparedStObservationArtifact obj, IEqualityComparer comp)
      {
        if (this is object)
        {
          if (obj is object)
          {
            if (string.Equals(sourceHashValue, obj.sourceHashValue))
            {
              if (scanPeriodValue == obj.scanPeriodValue)
              {
                SdfDocument thisSdf = sdfValue;
                SdfDocument otherSdf = obj.sdfValue;
                // Unlike Equals(PreparedStObservationArtifact), this overload checks the SDF
                // document and projected IR inline with the caller's comparer before delegating.
                if (thisSdf.Equals((object)otherSdf, comp))
                {
                  ControlProjectIr thisIr = projectedIrValue;
                  ControlProjectIr otherIr = obj.projectedIrValue;
                  if (thisIr.Equals((object)otherIr, comp))
                  {
                    return PlcProgram.ArtifactsEqual(this, obj, comp, default);
                  }
                  else
                  {
                    return false;
                  }
                }
                else
                {
                  return false;
                }
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          if (obj is null)
          {
            return true;
          }
          else
          {
            return false;
          }
        }
      }
      public bool Equals(object obj, IEqualityComparer comp)
      {
        PreparedStObservationArtifact self = this;
        // The `as` cast yields null for other types, so any non-artifact argument is unequal
        // rather than a cast error.
        PreparedStObservationArtifact other = obj as PreparedStObservationArtifact;
        if (other != null)
        {
          return self.Equals(other, comp);
        }
        else
        {
          return false;
        }
      }
      public bool Equals(PreparedStObservationArtifact obj)
      {
        if (this is object)
        {
          if (obj is object)
          {
            if (string.Equals(sourceHashValue, obj.sourceHashValue))
            {
              if (scanPeriodValue == obj.scanPeriodValue)
              {
                // Only the source hash and scan period are checked inline here; every other field
                // is left to ArtifactsEqual.
                return PlcProgram.ArtifactsEqual(this, obj, default);
              }
              else
              {
                return false;
              }
            }
            else
            {
              return false;
            }
          }
          else
          {
            return false;
          }
        }
        else
        {
          if (obj is null)
          {
            return true;
          }
          else
          {
            return false;
          }
        }
      }
      public override sealed bool Equals(object obj)
      {
        PreparedStObservationArtifact other;
        other = obj as PreparedStObservationArtifact;
        if (other != null)
        {
          return Equals(other);
        }
        else
        {
          return false;
        }
      }
    }
    /// <summary>
    /// Wraps a string-to-string F# function and forwards each call to it unchanged.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringFunction : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;
      [DebuggerNonUserCode]
      internal CurriedStringFunction(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string text)
      {
        return Inner.Invoke(text);
      }
    }
    /// <summary>
    /// Applies the wrapped curried function to its int argument, then wraps the returned function
    /// in a fresh CurriedStringFunction on every call.
    /// </summary>
    [Serializable]
    internal sealed class CurriedIntFunction : FSharpFunc<int, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, string>> Inner;
      [DebuggerNonUserCode]
      internal CurriedIntFunction(FSharpFunc<int, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override FSharpFunc<string, string> Invoke(int value)
      {
        FSharpFunc<string, string> inner = Inner.Invoke(value);
        return new PlcProgram.CurriedStringFunction(inner);
      }
    }
  }
}
namespace PlcExportCache
{
  /// <summary>
  /// Process-wide static holder for the serializer options and the two string-keyed caches. Each
  /// cache is paired with a concurrent queue of keys.
  /// </summary>
  internal static class PlcCacheStore
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly JsonSerializerOptions SerializerOptions;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static JsonSerializerOptions DefaultJsonOptions;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly ConcurrentDictionary<string, Melronor.Codegen.PlcProgram.SharedPlcCompilation> CompilationCache;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly ConcurrentQueue<string> CompilationOrder;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly ConcurrentDictionary<string, FSharpOption<Melronor.Codegen.PlcProgram.PreparedStObservationArtifact>> ArtifactCache;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static readonly ConcurrentQueue<string> ArtifactOrder;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal static int CacheCounter;
    static PlcCacheStore()
    {
      DefaultJsonOptions = new JsonSerializerOptions();
      // JsonSerializerOptions becomes read-only once it is first used to serialize or deserialize,
      // so these settings must be applied before that point. The relaxed encoder leaves
      // HTML-sensitive characters such as < and > unescaped, and the depth limit is raised to 512
      // levels.
      Melronor.Codegen.PlcProgram.SerializerOptionsOverride.Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping;
      Melronor.Codegen.PlcProgram.SerializerOptionsOverride.MaxDepth = 512;
      // The field now refers to the same options object that PlcProgram exposes, so a change made
      // through either name shows up in both.
      SerializerOptions = Melronor.Codegen.PlcProgram.SerializerOptionsOverride;
      // Ordinal comparison makes the keys match case-sensitively and character for character, with
      // no culture rules.
      CompilationCache = new ConcurrentDictionary<string, Melronor.Codegen.PlcProgram.SharedPlcCompilation>(StringComparer.Ordinal);
      CompilationOrder = new ConcurrentQueue<string>();
      ArtifactCache = new ConcurrentDictionary<string, FSharpOption<Melronor.Codegen.PlcProgram.PreparedStObservationArtifact>>(StringComparer.Ordinal);
      ArtifactOrder = new ConcurrentQueue<string>();
    }
  }
}
