/*
 * Loads a compiled PLC program as ST text, PLCopen LD XML, or both, and hashes the exact bytes
 * that will be executed. It checks that digest against an optional expected value before it builds
 * any scan runner. There are two entry points: one takes sealed byte arrays, the other first
 * compiles a ds2 source. Both normalise targetLayer, choose primary and optional XML bytes, call
 * computeLoadedArtifactDigest and then verifyExpectedArtifactSha, and pass the runner pair to
 * runClosedLoopCore, which produces a PlcSilsRunSummary. The nested FSharpFunc classes are
 * predicates, mappers and curried formatters over works, PLC variables, IO channel bindings, plant
 * ports and axis states.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using ArtifactScanClosedLoop = Melronor.ArtifactScan.ArtifactScanClosedLoop;
using IArtifactScanRunner = Melronor.ArtifactScan.IArtifactScanRunner;
using LdXmlScanRunner = Melronor.ArtifactScan.ArtifactScanLd.LdXmlScanRunner;
using StScanRunner = Melronor.ArtifactScan.ArtifactScanSt.StScanRunner;
using Diagnostic = Melronor.Core.Diagnostic;
using PlcProgram = Melronor.Codegen.PlcProgram;
using PlcVarSpec = Melronor.Codegen.TypedPlcIr.PlcVarSpec;
using ControlProjectIr = Melronor.Ir.ControlProjectIr;
using IoChannelBindingV2 = Melronor.Ir.IoChannelBindingV2;
using IrWork = Melronor.Ir.IrWork;
using PlantAxisState = Melronor.Ir.PlantAxisState;
using PlantPort = Melronor.Ir.PlantPort;
using PlantPortDirection = Melronor.Ir.PlantPortDirection;
using PlantProgram = Melronor.Ir.PlantProgram;
using PlantValue = Melronor.Ir.PlantValue;
using ScalarValue = Melronor.Ir.ScalarValue;

namespace Melronor.Runtime
{
  /// <summary>
  /// Closed-loop SILS driver: verifies the loaded ST and/or LD XML artifact
  /// against an expected digest and runs it scan by scan against live
  /// <c>PlantIrRuntime.PlantMachine</c> instances.
  /// </summary>
  [CompilationMapping(SourceConstructFlags.Module)]
  public static partial class SilsArtifactClosedLoop
  {
    /// <summary>
    /// Raised by verifyExpectedArtifactSha when a caller-supplied digest differs from the digest of
    /// the loaded artifact bytes. Both digests are kept so the caller can report them side by side.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.Exception)]
    [Serializable]
    public class ArtifactShaMismatchException : Exception, IStructuralEquatable
    {
      /// <summary>
      /// Holds the digest the caller asked for, exactly as supplied, including its prefix and
      /// letter case.
      /// </summary>
      internal string expectedShaValue;

      /// <summary>
      /// Holds the digest computed from the loaded bytes, in the form "sha256:" followed by
      /// lowercase hex.
      /// </summary>
      internal string loadedShaValue;

      /// <summary>
      /// Stores both digests without checking them. The base Exception is built with no message,
      /// because Message is overridden below.
      /// </summary>
      public ArtifactShaMismatchException(string expectedSha, string loadedSha) : base()
      {
        this.expectedShaValue = expectedSha;
        this.loadedShaValue = loadedSha;
      }

      /// <summary>
      /// Leaves both digest fields null, so expectedSha and loadedSha return null and both hash to
      /// 0 in GetHashCode.
      /// </summary>
      public ArtifactShaMismatchException() : base()
      {
      }

      /// <summary>
      /// Restores only the base Exception state from the serialization info; the two digest fields
      /// are not read here and stay null.
      /// </summary>
      protected ArtifactShaMismatchException(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string expectedSha
      {
        get
        {
          return this.expectedShaValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public string loadedSha
      {
        get
        {
          return this.loadedShaValue;
        }
      }

      public override string Message
      {
        get
        {
          // Builds the message with F# "%+A" structured printing of the whole exception, so the
          // text depends on that printer's layout rather than on a fixed template.
          return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsArtifactClosedLoop.ArtifactShaMismatchException, string>>(new PrintfFormat<FSharpFunc<SilsArtifactClosedLoop.ArtifactShaMismatchException, string>, Unit, string, string, SilsArtifactClosedLoop.ArtifactShaMismatchException>("%+A")).Invoke(this);
        }
      }

      /// <summary>
      /// Folds loadedSha first and expectedSha second through HashStep, starting from 0; a null
      /// digest contributes 0. The comparer argument is not consulted, so the result matches
      /// GetHashCode().
      /// </summary>
      public virtual int GetHashCode(IEqualityComparer comp)
      {
        int num = 0;
        num = HashStep(num, NullableStringHash(this.loadedSha));
        num = HashStep(num, NullableStringHash(this.expectedSha));
        return num;
      }

      public override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Two mismatch exceptions are equal when both digests match by ordinal, case-sensitive
      /// comparison. Any other Exception type gives false, and the comparer argument plays no part.
      /// </summary>
      public virtual bool Equals(Exception obj, IEqualityComparer comp)
      {
        var other = obj as SilsArtifactClosedLoop.ArtifactShaMismatchException;
        if (other == null)
        {
          return false;
        }
        return string.Equals(this.expectedSha, other.expectedSha) && string.Equals(this.loadedSha, other.loadedSha);
      }

      /// <summary>
      /// Accepts only Exception instances and forwards them to the typed overload; any other
      /// object, including null, is unequal.
      /// </summary>
      public virtual bool Equals(object obj, IEqualityComparer comp)
      {
        var exception = obj as Exception;
        if (exception != null)
        {
          return this.Equals(exception, comp);
        }
        return false;
      }

      /// <summary>
      /// Same ordinal comparison of the two digests as the comparer overload, without a comparer.
      /// </summary>
      public virtual bool Equals(Exception obj)
      {
        var other = obj as SilsArtifactClosedLoop.ArtifactShaMismatchException;
        if (other == null)
        {
          return false;
        }
        return string.Equals(this.expectedSha, other.expectedSha) && string.Equals(this.loadedSha, other.loadedSha);
      }

      /// <summary>
      /// Overrides Object.Equals by forwarding any Exception to the typed Equals; non-exceptions
      /// and null compare unequal.
      /// </summary>
      public override bool Equals(object obj)
      {
        var exception = obj as Exception;
        if (exception != null)
        {
          return this.Equals(exception);
        }
        return false;
      }
    }

    /// <summary>
    /// Immutable result record of one closed-loop run, with fourteen read-only properties set once
    /// by the constructor. Equality and hashing are structural over every field.
    /// </summary>
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [Serializable]
    public sealed class PlcSilsRunSummary : IEquatable<SilsArtifactClosedLoop.PlcSilsRunSummary>, IStructuralEquatable
    {
      /// <summary>
      /// Caller-chosen run identifier; the same string is also handed to every PlantMachine created
      /// through PlantMachineFactory.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string runIdValue;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string backendKindValue;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string programNameValue;

      /// <summary>
      /// Program hash; runClosedLoopFromSealedBytes passes in the caller's value, and
      /// runClosedLoopForLayerWithExpectedSha passes in the compiler's "programHash" field.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string programHashValue;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string ioBindingSha256Value;

      /// <summary>
      /// Number of scans as a 64-bit count; ComputeStructuralHash folds it into an int by XOR of
      /// its two halves.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal long totalScansValue;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool completedValue;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string terminalWorkIdValue;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool terminalFinishedValue;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal bool stLdEquivalentValue;

      /// <summary>
      /// F# option: null stands for None, and Some carries a text value.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpOption<string> faultOptValue;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int usesModelStepValue;

      /// <summary>
      /// JSON receipt object, stored as the reference passed to the constructor.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal JsonObject receiptJsonValue;

      /// <summary>
      /// Immutable F# list of log lines; compared element by element in both Equals overloads.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpList<string> logLinesValue;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string RunId
      {
        [DebuggerNonUserCode]
        get
        {
          return this.runIdValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public string BackendKind
      {
        [DebuggerNonUserCode]
        get
        {
          return this.backendKindValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public string ProgramName
      {
        [DebuggerNonUserCode]
        get
        {
          return this.programNameValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public string ProgramHash
      {
        [DebuggerNonUserCode]
        get
        {
          return this.programHashValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public string IoBindingSha256
      {
        [DebuggerNonUserCode]
        get
        {
          return this.ioBindingSha256Value;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 5)]
      public long TotalScans
      {
        [DebuggerNonUserCode]
        get
        {
          return this.totalScansValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 6)]
      public bool Completed
      {
        [DebuggerNonUserCode]
        get
        {
          return this.completedValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 7)]
      public string TerminalWorkId
      {
        [DebuggerNonUserCode]
        get
        {
          return this.terminalWorkIdValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 8)]
      public bool TerminalFinished
      {
        [DebuggerNonUserCode]
        get
        {
          return this.terminalFinishedValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 9)]
      public bool StLdEquivalent
      {
        [DebuggerNonUserCode]
        get
        {
          return this.stLdEquivalentValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 10)]
      public FSharpOption<string> FaultOpt
      {
        [DebuggerNonUserCode]
        get
        {
          return this.faultOptValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 11)]
      public int UsesModelStep
      {
        [DebuggerNonUserCode]
        get
        {
          return this.usesModelStepValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 12)]
      public JsonObject ReceiptJson
      {
        [DebuggerNonUserCode]
        get
        {
          return this.receiptJsonValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 13)]
      public FSharpList<string> LogLines
      {
        [DebuggerNonUserCode]
        get
        {
          return this.logLinesValue;
        }
      }

      /// <summary>
      /// Assigns each argument straight to its backing field with no validation; null strings and a
      /// null option are accepted. The JsonObject and list are held as the references passed in.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SilsArtifactClosedLoop.PlcSilsRunSummary))]
      public PlcSilsRunSummary(string runId, string backendKind, string programName, string programHash, string ioBindingSha256, long totalScans, bool completed, string terminalWorkId, bool terminalFinished, bool stLdEquivalent, FSharpOption<string> faultOpt, int usesModelStep, JsonObject receiptJson, FSharpList<string> logLines)
      {
        this.runIdValue = runId;
        this.backendKindValue = backendKind;
        this.programNameValue = programName;
        this.programHashValue = programHash;
        this.ioBindingSha256Value = ioBindingSha256;
        this.totalScansValue = totalScans;
        this.completedValue = completed;
        this.terminalWorkIdValue = terminalWorkId;
        this.terminalFinishedValue = terminalFinished;
        this.stLdEquivalentValue = stLdEquivalent;
        this.faultOptValue = faultOpt;
        this.usesModelStepValue = usesModelStep;
        this.receiptJsonValue = receiptJson;
        this.logLinesValue = logLines;
      }

      /// <summary>
      /// Renders the record through F# "%+A" structured printing, which lists field names and
      /// values.
      /// </summary>
      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SilsArtifactClosedLoop.PlcSilsRunSummary, string>>(new PrintfFormat<FSharpFunc<SilsArtifactClosedLoop.PlcSilsRunSummary, string>, Unit, string, string, SilsArtifactClosedLoop.PlcSilsRunSummary>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Delegates to ComputeStructuralHash, so option, JSON and list fields are hashed with the
      /// given comparer.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        return SilsArtifactClosedLoop.ComputeStructuralHash(comp, this, null);
      }

      public sealed override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Compares the five leading strings ordinally, then hands the remaining nine fields to
      /// EqualsTailFields with the same comparer. A null argument gives false before any field is
      /// touched.
      /// </summary>
      public bool Equals(SilsArtifactClosedLoop.PlcSilsRunSummary obj, IEqualityComparer comp)
      {
        if (obj == null)
        {
          return false;
        }
        return string.Equals(this.runIdValue, obj.runIdValue)
          && string.Equals(this.backendKindValue, obj.backendKindValue)
          && string.Equals(this.programNameValue, obj.programNameValue)
          && string.Equals(this.programHashValue, obj.programHashValue)
          && string.Equals(this.ioBindingSha256Value, obj.ioBindingSha256Value)
          && SilsArtifactClosedLoop.EqualsTailFields(this, obj, comp, null);
      }

      /// <summary>
      /// Non-summary objects, including null, compare unequal; summaries go to the comparer
      /// overload.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        var summary = obj as SilsArtifactClosedLoop.PlcSilsRunSummary;
        if (summary != null)
        {
          return this.Equals(summary, comp);
        }
        return false;
      }

      /// <summary>
      /// Compares the first four strings ordinally, then EqualsTypedFields checks ioBindingSha256
      /// and the rest using F# equivalence-relation equality for the option, JSON and list fields.
      /// </summary>
      public bool Equals(SilsArtifactClosedLoop.PlcSilsRunSummary obj)
      {
        if (obj == null)
        {
          return false;
        }
        return string.Equals(this.runIdValue, obj.runIdValue)
          && string.Equals(this.backendKindValue, obj.backendKindValue)
          && string.Equals(this.programNameValue, obj.programNameValue)
          && string.Equals(this.programHashValue, obj.programHashValue)
          && SilsArtifactClosedLoop.EqualsTypedFields(this, obj, null);
      }

      /// <summary>
      /// Sealed override of Object.Equals that forwards summaries to the typed Equals and rejects
      /// everything else.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        var summary = obj as SilsArtifactClosedLoop.PlcSilsRunSummary;
        if (summary != null)
        {
          return this.Equals(summary);
        }
        return false;
      }
    }

    /// <summary>
    /// Mixes one value into a running hash: the constant, plus the value, plus the hash shifted
    /// left by 6, plus the hash shifted right by 2 (arithmetic shift). For example, HashStep(0, 5)
    /// = -1640531527 + 5 = -1640531522. In C#'s default unchecked context, overflow wraps rather
    /// than throwing.
    /// </summary>
    private static int HashStep(int hash, int value)
    {
      return -1640531527 + (value + ((hash << 6) + (hash >> 2)));
    }

    /// <summary>
    /// Maps null to 0 so null fields hash without throwing. Non-null strings use
    /// string.GetHashCode, which on .NET Core is randomised per process, so these hashes must not
    /// be persisted or compared across runs.
    /// </summary>
    private static int NullableStringHash(string text)
    {
      return text == null ? 0 : text.GetHashCode();
    }

    /// <summary>
    /// Returns the byte length that was hashed and a digest string of "sha256:" plus 64 lowercase
    /// hex characters. With no XML, only the primary bytes are hashed. With XML, the hashed buffer
    /// is primary bytes, one separator byte, then XML bytes. For example, 3 primary bytes and 2 XML
    /// bytes give a 6-byte buffer whose index 3 holds 10.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static Tuple<int, string> computeLoadedArtifactDigest(byte[] primaryBytes, FSharpOption<byte[]> xmlBytesOpt)
    {
      if (xmlBytesOpt != null)
      {
        var xmlBytes = xmlBytesOpt.Value;
        // The length is the sum of both inputs plus one for the separator; ZeroCreate gives a
        // zeroed array that the two copies and the separator fill completely.
        byte[] combined = ArrayModule.ZeroCreate<byte>(primaryBytes.Length + 1 + xmlBytes.Length);
        Buffer.BlockCopy(primaryBytes, 0, combined, 0, primaryBytes.Length);
        // The separator byte keeps the boundary between the two artifacts inside the hashed data,
        // so moving bytes from one artifact to the other changes the digest.
        combined[primaryBytes.Length] = 10;
        Buffer.BlockCopy(xmlBytes, 0, combined, primaryBytes.Length + 1, xmlBytes.Length);
        // Hex output is lowercased so the digest string is stable, although
        // verifyExpectedArtifactSha compares case-insensitively anyway.
        return new Tuple<int, string>(combined.Length, "sha256:" + Convert.ToHexString(SHA256.HashData(combined)).ToLowerInvariant());
      }
      return new Tuple<int, string>(primaryBytes.Length, "sha256:" + Convert.ToHexString(SHA256.HashData(primaryBytes)).ToLowerInvariant());
    }

    /// <summary>
    /// Does nothing when no expected digest is given (None is null). Otherwise it throws
    /// ArtifactShaMismatchException unless the strings match. The comparison covers the whole
    /// string, so an expected value must carry the same "sha256:" prefix the loaded digest has.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1 })]
    internal static void verifyExpectedArtifactSha(FSharpOption<string> expectedShaOpt, string loadedSha)
    {
      if (expectedShaOpt != null)
      {
        var expectedSha = expectedShaOpt.Value;
        // OrdinalIgnoreCase accepts an uppercase-hex expected digest such as "SHA256:AB…" against
        // the lowercase loaded one, but a bare hex string without the prefix never matches.
        if (!string.Equals(expectedSha, loadedSha, StringComparison.OrdinalIgnoreCase))
        {
          throw new ArtifactShaMismatchException(expectedSha, loadedSha);
        }
      }
    }

    /// <summary>
    /// Folds all fourteen fields through HashStep, starting at 0, in reverse declaration order:
    /// logLines first and runId last. Options and JSON use the supplied comparer, booleans
    /// contribute 1 or 0, and null strings contribute 0. Changing this order changes every hash
    /// value.
    /// </summary>
    internal static int ComputeStructuralHash(IEqualityComparer comp, SilsArtifactClosedLoop.PlcSilsRunSummary @this, Unit unitVar)
    {
      int num = 0;
      num = HashStep(num, @this.logLinesValue.GetHashCode(comp));
      num = HashStep(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<JsonObject>(comp, @this.receiptJsonValue));
      num = HashStep(num, @this.usesModelStepValue);
      num = HashStep(num, LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.faultOptValue));
      num = HashStep(num, @this.stLdEquivalentValue ? 1 : 0);
      num = HashStep(num, @this.terminalFinishedValue ? 1 : 0);
      num = HashStep(num, NullableStringHash(@this.terminalWorkIdValue));
      num = HashStep(num, @this.completedValue ? 1 : 0);
      long totalScans = @this.totalScansValue;
      // Reduces the 64-bit scan count to 32 bits by XOR of its low and high halves. For example,
      // 4294967297 (2^32 + 1) gives 1 XOR 1 = 0, the same as a count of 0.
      num = HashStep(num, (int)totalScans ^ (int)(totalScans >> 32));
      num = HashStep(num, NullableStringHash(@this.ioBindingSha256Value));
      num = HashStep(num, NullableStringHash(@this.programHashValue));
      num = HashStep(num, NullableStringHash(@this.programNameValue));
      num = HashStep(num, NullableStringHash(@this.backendKindValue));
      num = HashStep(num, NullableStringHash(@this.runIdValue));
      return num;
    }

    /// <summary>
    /// Checks the nine fields after ioBindingSha256, in declaration order, with short-circuit
    /// &amp;&amp;. The option and JSON fields use the given comparer, and the list uses its own
    /// comparer-aware Equals.
    /// </summary>
    internal static bool EqualsTailFields(SilsArtifactClosedLoop.PlcSilsRunSummary @this, SilsArtifactClosedLoop.PlcSilsRunSummary obj, IEqualityComparer comp, Unit unitVar)
    {
      return @this.totalScansValue == obj.totalScansValue
        && @this.completedValue == obj.completedValue
        && string.Equals(@this.terminalWorkIdValue, obj.terminalWorkIdValue)
        && @this.terminalFinishedValue == obj.terminalFinishedValue
        && @this.stLdEquivalentValue == obj.stLdEquivalentValue
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpOption<string>>(comp, @this.faultOptValue, obj.faultOptValue)
        && @this.usesModelStepValue == obj.usesModelStepValue
        && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonObject>(comp, @this.receiptJsonValue, obj.receiptJsonValue)
        && @this.logLinesValue.Equals(obj.logLinesValue, comp);
    }

    /// <summary>
    /// Checks ioBindingSha256 and the nine later fields. Option, JSON and list use F#
    /// equivalence-relation equality instead of a supplied comparer.
    /// </summary>
    internal static bool EqualsTypedFields(SilsArtifactClosedLoop.PlcSilsRunSummary @this, SilsArtifactClosedLoop.PlcSilsRunSummary obj, Unit unitVar)
    {
      return string.Equals(@this.ioBindingSha256Value, obj.ioBindingSha256Value)
        && @this.totalScansValue == obj.totalScansValue
        && @this.completedValue == obj.completedValue
        && string.Equals(@this.terminalWorkIdValue, obj.terminalWorkIdValue)
        && @this.terminalFinishedValue == obj.terminalFinishedValue
        && @this.stLdEquivalentValue == obj.stLdEquivalentValue
        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpOption<string>>(@this.faultOptValue, obj.faultOptValue)
        && @this.usesModelStepValue == obj.usesModelStepValue
        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<JsonObject>(@this.receiptJsonValue, obj.receiptJsonValue)
        && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(@this.logLinesValue, obj.logLinesValue);
    }

    /// <summary>
    /// Looks up a work by reference across two IR views and returns the first match. A miss throws
    /// InvalidOperationException carrying the reference after the code PLC_SILS_UNKNOWN_WORK.
    /// </summary>
    internal static IrWork ResolveWork(ControlProjectIr ir, ControlProjectIr projectedIr, string wref)
    {
      // The projected IR's works are placed ahead of the original IR's works, so when both contain
      // a matching work, the projected one is returned. WorkRefPredicate accepts four spellings of
      // a reference.
      FSharpOption<IrWork> found = ListModule.TryFind<IrWork>(new SilsArtifactClosedLoop.WorkRefPredicate(wref), Operators.op_Append<IrWork>(projectedIr.Works, ir.Works));
      if (found == null)
      {
        string message = "PLC_SILS_UNKNOWN_WORK: " + wref;
        throw new InvalidOperationException(message);
      }
      return found.Value;
    }

    /// <summary>
    /// Turns a caller's layer name into one of three canonical values, or throws. Null, empty or
    /// whitespace input defaults to ST_AND_LD_LOCKSTEP. Other input is trimmed and uppercased, so "
    /// ld " becomes "LD".
    /// </summary>
    internal static string normalizeTargetLayer(string targetLayer)
    {
      string text;
      // Blank input never reaches the validation error below; it always selects lockstep mode.
      if (string.IsNullOrWhiteSpace(targetLayer))
      {
        text = "ST_AND_LD_LOCKSTEP";
      }
      else
      {
        text = targetLayer.Trim().ToUpperInvariant();
      }
      var value = text;
      if (!string.Equals(value, "ST") && !string.Equals(value, "LD") && !string.Equals(value, "ST_AND_LD_LOCKSTEP"))
      {
        // The error quotes the caller's raw targetLayer, not the trimmed and uppercased form that
        // failed validation.
        string message = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("SILS_ECAPABILITY: unsupported targetLayer '%s'; expected 'ST', 'LD', or 'ST_AND_LD_LOCKSTEP'")).Invoke(targetLayer);
        throw new InvalidOperationException(message);
      }
      return value;
    }

    /// <summary>
    /// Runs from pre-built artifact bytes rather than from source. It picks the bytes for the
    /// normalised layer, fails fast if a required artifact is absent, verifies the digest of those
    /// raw bytes, then decodes them and builds the runners. In LD mode the ST bytes are ignored
    /// entirely; in ST mode the LD bytes are ignored.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1, 1 })]
    public static SilsArtifactClosedLoop.PlcSilsRunSummary runClosedLoopFromSealedBytes(string runId, string ds2Source, string programHash, byte[] stBytes, byte[] ldXmlBytes, FSharpList<PlantProgram> plants, string entryWorkRef, string terminalWorkRef, int scanPeriodMs, int maxScans, string targetLayer, FSharpOption<string> expectedArtifactShaOpt)
    {
      string layer = SilsArtifactClosedLoop.normalizeTargetLayer(targetLayer);
      // Strict decoding: invalid UTF-8 makes GetString throw instead of inserting replacement
      // characters. The false argument only concerns emitting a byte order mark when encoding.
      var strictUtf8 = new UTF8Encoding(false, true);
      // A null array and a zero-length array both count as absent, so an empty artifact is
      // rejected the same way as a missing one.
      bool hasSt = stBytes != null && stBytes.Length > 0;
      bool hasLd = ldXmlBytes != null && ldXmlBytes.Length > 0;
      byte[] primaryBytes;
      FSharpOption<byte[]> xmlBytesOpt;
      // LD mode hashes only the LD XML bytes, with no separator byte, so its digest equals a plain
      // SHA-256 of that file.
      if (string.Equals(layer, "LD"))
      {
        if (!hasLd)
        {
          throw new InvalidOperationException("SILS_BUNDLE_LAYER_UNAVAILABLE: sealed bundle has no LD XML artifact");
        }
        primaryBytes = ldXmlBytes;
        xmlBytesOpt = null;
      }
      else if (string.Equals(layer, "ST"))
      {
        if (!hasSt)
        {
          throw new InvalidOperationException("SILS_BUNDLE_LAYER_UNAVAILABLE: sealed bundle has no ST artifact");
        }
        primaryBytes = stBytes;
        xmlBytesOpt = null;
      }
      else
      {
        // Lockstep mode needs both artifacts; ST is the primary bytes and LD XML is the appended
        // part of the digest.
        if (!hasSt || !hasLd)
        {
          throw new InvalidOperationException("SILS_BUNDLE_LAYER_UNAVAILABLE: sealed bundle requires both ST and LD XML artifacts");
        }
        primaryBytes = stBytes;
        xmlBytesOpt = FSharpOption<byte[]>.Some(ldXmlBytes);
      }
      // Digest work happens before any text decoding, so a digest mismatch is reported even for
      // bytes that are not valid UTF-8.
      var digest = SilsArtifactClosedLoop.computeLoadedArtifactDigest(primaryBytes, xmlBytesOpt);
      var loadedSha = digest.Item2;
      // Must stay ahead of runner construction, so that no runner is built from unverified bytes.
      SilsArtifactClosedLoop.verifyExpectedArtifactSha(expectedArtifactShaOpt, loadedSha);
      FSharpOption<Tuple<IArtifactScanRunner, byte[]>> primaryRunnerOpt;
      FSharpOption<Tuple<IArtifactScanRunner, byte[]>> secondaryRunnerOpt;
      // Each runner is paired with the raw bytes it was built from. The layer branches here mirror
      // the digest branches above, so the runners use exactly the bytes that were hashed.
      if (string.Equals(layer, "LD"))
      {
        string ldXmlText = strictUtf8.GetString(ldXmlBytes);
        primaryRunnerOpt = FSharpOption<Tuple<IArtifactScanRunner, byte[]>>.Some(new Tuple<IArtifactScanRunner, byte[]>(new LdXmlScanRunner(ldXmlText), ldXmlBytes));
        secondaryRunnerOpt = null;
      }
      else if (string.Equals(layer, "ST"))
      {
        string stText = strictUtf8.GetString(stBytes);
        primaryRunnerOpt = FSharpOption<Tuple<IArtifactScanRunner, byte[]>>.Some(new Tuple<IArtifactScanRunner, byte[]>(new StScanRunner(stText), stBytes));
        secondaryRunnerOpt = null;
      }
      else
      {
        // In lockstep, ST drives the primary runner and LD XML the secondary one; decoding ST
        // first means an ST decoding error is reported before any LD error.
        string stText = strictUtf8.GetString(stBytes);
        primaryRunnerOpt = FSharpOption<Tuple<IArtifactScanRunner, byte[]>>.Some(new Tuple<IArtifactScanRunner, byte[]>(new StScanRunner(stText), stBytes));
        string ldXmlText = strictUtf8.GetString(ldXmlBytes);
        secondaryRunnerOpt = FSharpOption<Tuple<IArtifactScanRunner, byte[]>>.Some(new Tuple<IArtifactScanRunner, byte[]>(new LdXmlScanRunner(ldXmlText), ldXmlBytes));
      }
      // The caller's programHash is forwarded as Some even when it is null. The expected digest is
      // forwarded again, alongside the two runner options.
      return SilsArtifactClosedLoop.runClosedLoopCore(runId, ds2Source, plants, entryWorkRef, terminalWorkRef, scanPeriodMs, maxScans, FSharpOption<string>.Some(programHash), expectedArtifactShaOpt, primaryRunnerOpt, secondaryRunnerOpt);
    }

    /// <summary>
    /// Compiles ds2Source at the given scan period, then follows the same layer selection, digest
    /// check and runner construction as the sealed-bytes path. The digest covers the compiler's
    /// text re-encoded as UTF-8 bytes, so an expected digest must match those bytes.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1, 1, 1 })]
    public static SilsArtifactClosedLoop.PlcSilsRunSummary runClosedLoopForLayerWithExpectedSha(string runId, string ds2Source, FSharpList<PlantProgram> plants, string entryWorkRef, string terminalWorkRef, int scanPeriodMs, int maxScans, string targetLayer, FSharpOption<string> expectedArtifactShaOpt)
    {
      string layer = SilsArtifactClosedLoop.normalizeTargetLayer(targetLayer);
      // Compiles once; the returned JSON object supplies status, diagnostics, programHash, ST text
      // and, outside ST mode, PLCopen text.
      JsonObject compiled = PlcProgram.compile(ds2Source, scanPeriodMs);
      // Any status other than exactly "OK" aborts with the diagnostics array serialised into the
      // message. A missing "status" key makes the indexer yield null and fails with a
      // NullReferenceException instead.
      if (!string.Equals(compiled["status"].GetValue<string>(), "OK"))
      {
        string message = "PLC_SILS_COMPILE_FAIL: " + compiled["diagnostics"].ToJsonString();
        throw new InvalidOperationException(message);
      }
      string programHash = compiled["programHash"].GetValue<string>();
      string stText = compiled["st"]["text"].GetValue<string>();
      // ST text is always read and encoded, even in LD mode, where it takes no part in the digest
      // or the runner.
      byte[] stBytes = Encoding.UTF8.GetBytes(stText);
      FSharpOption<string> ldXmlTextOpt;
      FSharpOption<byte[]> ldXmlBytesOpt;
      // PLCopen text is read only when LD output is needed, so ST mode works even if the compiler
      // result has no "plcopen" entry.
      if (string.Equals(layer, "ST"))
      {
        ldXmlTextOpt = null;
        ldXmlBytesOpt = null;
      }
      else
      {
        string ldXmlText = compiled["plcopen"]["text"].GetValue<string>();
        ldXmlTextOpt = FSharpOption<string>.Some(ldXmlText);
        ldXmlBytesOpt = FSharpOption<byte[]>.Some(Encoding.UTF8.GetBytes(ldXmlText));
      }
      byte[] primaryBytes;
      FSharpOption<byte[]> xmlBytesOpt;
      // This branch mirrors the one in runClosedLoopFromSealedBytes. In LD mode the option was
      // filled just above, so .Value is present.
      if (string.Equals(layer, "LD"))
      {
        primaryBytes = ldXmlBytesOpt.Value;
        xmlBytesOpt = null;
      }
      else if (string.Equals(layer, "ST"))
      {
        primaryBytes = stBytes;
        xmlBytesOpt = null;
      }
      else
      {
        primaryBytes = stBytes;
        xmlBytesOpt = ldXmlBytesOpt;
      }
      // Same digest rule as the sealed path. Lockstep hashes ST bytes, a separator byte, then LD
      // bytes; single-layer modes hash one artifact.
      var digest = SilsArtifactClosedLoop.computeLoadedArtifactDigest(primaryBytes, xmlBytesOpt);
      string loadedSha = digest.Item2;
      SilsArtifactClosedLoop.verifyExpectedArtifactSha(expectedArtifactShaOpt, loadedSha);
      FSharpOption<Tuple<IArtifactScanRunner, byte[]>> primaryRunnerOpt;
      FSharpOption<Tuple<IArtifactScanRunner, byte[]>> secondaryRunnerOpt;
      // Runners are built from the already decoded compiler text, paired with the encoded bytes
      // that were hashed.
      if (string.Equals(layer, "LD"))
      {
        primaryRunnerOpt = FSharpOption<Tuple<IArtifactScanRunner, byte[]>>.Some(new Tuple<IArtifactScanRunner, byte[]>(new LdXmlScanRunner(ldXmlTextOpt.Value), ldXmlBytesOpt.Value));
        secondaryRunnerOpt = null;
      }
      else if (string.Equals(layer, "ST"))
      {
        primaryRunnerOpt = FSharpOption<Tuple<IArtifactScanRunner, byte[]>>.Some(new Tuple<IArtifactScanRunner, byte[]>(new StScanRunner(stText), stBytes));
        secondaryRunnerOpt = null;
      }
      else
      {
        primaryRunnerOpt = FSharpOption<Tuple<IArtifactScanRunner, byte[]>>.Some(new Tuple<IArtifactScanRunner, byte[]>(new StScanRunner(stText), stBytes));
        secondaryRunnerOpt = FSharpOption<Tuple<IArtifactScanRunner, byte[]>>.Some(new Tuple<IArtifactScanRunner, byte[]>(new LdXmlScanRunner(ldXmlTextOpt.Value), ldXmlBytesOpt.Value));
      }
      // Hands the compiler's programHash on as Some, with the same expected digest and runner
      // options, to the shared core.
      return SilsArtifactClosedLoop.runClosedLoopCore(runId, ds2Source, plants, entryWorkRef, terminalWorkRef, scanPeriodMs, maxScans, FSharpOption<string>.Some(programHash), expectedArtifactShaOpt, primaryRunnerOpt, secondaryRunnerOpt);
    }

    /// <summary>
    /// Selects diagnostics whose Severity is exactly "error"; the comparison is ordinal and
    /// case-sensitive, so "Error" does not match.
    /// </summary>
    [Serializable]
    internal sealed class ErrorSeverityPredicate : FSharpFunc<Diagnostic, bool>
    {
      [DebuggerNonUserCode]
      internal ErrorSeverityPredicate()
      {
      }

      public override bool Invoke(Diagnostic d)
      {
        return string.Equals(d.Severity, "error");
      }

      /// <summary>
      /// A single shared instance serves every caller, since the predicate holds no state.
      /// </summary>
      internal static readonly ErrorSeverityPredicate Instance = new ErrorSeverityPredicate();
    }

    /// <summary>
    /// Matches a work against one reference string, captured at construction.
    /// </summary>
    [Serializable]
    internal sealed class WorkRefPredicate : FSharpFunc<IrWork, bool>
    {
      public string wref;

      [DebuggerNonUserCode]
      internal WorkRefPredicate(string wref)
      {
        this.wref = wref;
      }

      public override bool Invoke(IrWork w)
      {
        // Four spellings are tried in order: Id, QualifiedId, SystemName.FlowName.SourceName
        // joined by dots, and bare SourceName. For example, "Line1.Main.Pick" matches a work whose
        // system, flow and source names are Line1, Main and Pick. A bare source name can match
        // several works; TryFind in ResolveWork keeps the first.
        return string.Equals(w.Id, this.wref) || string.Equals(w.QualifiedId, this.wref) || string.Equals(w.SystemName + "." + w.FlowName + "." + w.SourceName, this.wref) || string.Equals(w.SourceName, this.wref);
      }
    }

    /// <summary>
    /// Picks PLC variables with role COMMAND_INPUT that belong to the captured entry work.
    /// </summary>
    [Serializable]
    internal sealed class CommandInputVarPredicate : FSharpFunc<PlcVarSpec, bool>
    {
      public IrWork entryWork;

      [DebuggerNonUserCode]
      internal CommandInputVarPredicate(IrWork entryWork)
      {
        this.entryWork = entryWork;
      }

      public override bool Invoke(PlcVarSpec v)
      {
        // Ownership is accepted either by OwnerWorkId equal to the work's Id, or by SourceName
        // equal to the work's QualifiedId. Any other role is rejected outright.
        if (string.Equals(v.Role, "COMMAND_INPUT"))
        {
          if (string.Equals(v.OwnerWorkId, this.entryWork.Id))
          {
            return true;
          }
          return string.Equals(v.SourceName, this.entryWork.QualifiedId);
        }
        return false;
      }
    }

    /// <summary>
    /// Picks the variable with role FINISH whose OwnerWorkId equals the captured terminal work's
    /// Id; it does not fall back to a source-name match.
    /// </summary>
    [Serializable]
    internal sealed class FinishVarPredicate : FSharpFunc<PlcVarSpec, bool>
    {
      public IrWork terminalWork;

      [DebuggerNonUserCode]
      internal FinishVarPredicate(IrWork terminalWork)
      {
        this.terminalWork = terminalWork;
      }

      public override bool Invoke(PlcVarSpec v)
      {
        if (string.Equals(v.Role, "FINISH"))
        {
          return string.Equals(v.OwnerWorkId, this.terminalWork.Id);
        }
        return false;
      }
    }

    /// <summary>
    /// Same owner rule as FinishVarPredicate, but for role EXEC_ID.
    /// </summary>
    [Serializable]
    internal sealed class ExecIdVarPredicate : FSharpFunc<PlcVarSpec, bool>
    {
      public IrWork terminalWork;

      [DebuggerNonUserCode]
      internal ExecIdVarPredicate(IrWork terminalWork)
      {
        this.terminalWork = terminalWork;
      }

      public override bool Invoke(PlcVarSpec v)
      {
        if (string.Equals(v.Role, "EXEC_ID"))
        {
          return string.Equals(v.OwnerWorkId, this.terminalWork.Id);
        }
        return false;
      }
    }

    /// <summary>
    /// Projects a string pair to its second element; used by DistinctSecondItemsMapper.
    /// </summary>
    [Serializable]
    internal sealed class SecondItemSelector : FSharpFunc<Tuple<string, string>, string>
    {
      [DebuggerNonUserCode]
      internal SecondItemSelector()
      {
      }

      public override string Invoke(Tuple<string, string> tupledArg)
      {
        return tupledArg.Item2;
      }

      internal static readonly SecondItemSelector Instance = new SecondItemSelector();
    }

    /// <summary>
    /// Turns a grouped pair (key, pairs) into (key, distinct second items). List.distinct keeps
    /// first-occurrence order, so ("A", [("A","x"); ("A","y"); ("A","x")]) becomes ("A", ["x";
    /// "y"]).
    /// </summary>
    [Serializable]
    internal sealed class DistinctSecondItemsMapper : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>>
    {
      [DebuggerNonUserCode]
      internal DistinctSecondItemsMapper()
      {
      }

      public override Tuple<string, FSharpList<string>> Invoke(Tuple<string, FSharpList<Tuple<string, string>>> tupledArg)
      {
        var key = tupledArg.Item1;
        var pairs = tupledArg.Item2;
        return new Tuple<string, FSharpList<string>>(key, ListModule.Distinct<string>(ListModule.Map<Tuple<string, string>, string>(SecondItemSelector.Instance, pairs)));
      }

      internal static readonly DistinctSecondItemsMapper Instance = new DistinctSecondItemsMapper();
    }

    /// <summary>
    /// Projects a string pair to its first element.
    /// </summary>
    [Serializable]
    internal sealed class FirstItemSelector : FSharpFunc<Tuple<string, string>, string>
    {
      [DebuggerNonUserCode]
      internal FirstItemSelector()
      {
      }

      public override string Invoke(Tuple<string, string> tupledArg)
      {
        return tupledArg.Item1;
      }

      internal static readonly FirstItemSelector Instance = new FirstItemSelector();
    }

    /// <summary>
    /// For a binding whose direction tag is 0 and which names a plant channel, yields (plant
    /// channel, PLC symbol); all other bindings give None, so a choose over bindings drops them.
    /// </summary>
    [Serializable]
    internal sealed class OutputChannelMapper : FSharpFunc<IoChannelBindingV2, FSharpOption<Tuple<string, string>>>
    {
      [DebuggerNonUserCode]
      internal OutputChannelMapper()
      {
      }

      public override FSharpOption<Tuple<string, string>> Invoke(IoChannelBindingV2 ch)
      {
        var direction = ch.Direction;
        var plantChannel = ch.PlantChannel;
        if (direction.Tag == 0 && plantChannel != null)
        {
          var channel = plantChannel.Value;
          return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(channel, ch.PlcSymbol));
        }
        return null;
      }

      internal static readonly OutputChannelMapper Instance = new OutputChannelMapper();
    }

    /// <summary>
    /// Yields the variable name only when DataType is exactly "BOOL"; other types give None.
    /// </summary>
    [Serializable]
    internal sealed class BoolVarNameSelector : FSharpFunc<PlcVarSpec, FSharpOption<string>>
    {
      [DebuggerNonUserCode]
      internal BoolVarNameSelector()
      {
      }

      public override FSharpOption<string> Invoke(PlcVarSpec v)
      {
        if (string.Equals(v.DataType, "BOOL"))
        {
          return FSharpOption<string>.Some(v.Name);
        }
        return null;
      }

      internal static readonly BoolVarNameSelector Instance = new BoolVarNameSelector();
    }

    /// <summary>
    /// For bindings with direction tag 0, finds a boolean validity variable to pair with the PLC
    /// symbol. The captured set holds the names that exist as BOOL variables.
    /// </summary>
    [Serializable]
    internal sealed class BoolChannelMapper : FSharpFunc<IoChannelBindingV2, FSharpOption<Tuple<string, string>>>
    {
      public FSharpSet<string> boolVars;

      [DebuggerNonUserCode]
      internal BoolChannelMapper(FSharpSet<string> boolVars)
      {
        this.boolVars = boolVars;
      }

      public override FSharpOption<Tuple<string, string>> Invoke(IoChannelBindingV2 ch)
      {
        var direction = ch.Direction;
        var validBitSymbol = ch.ValidBitSymbol;
        // Bindings with any other direction never get a validity bit.
        if (direction.Tag != 0)
        {
          return null;
        }
        // An explicit ValidBitSymbol wins if it is non-empty and present in the set. Otherwise the
        // code falls through to the name-derived rule below rather than failing.
        if (validBitSymbol != null)
        {
          string validBit = validBitSymbol.Value;
          if (!string.Equals(validBit, "") && SetModule.Contains<string>(validBit, this.boolVars))
          {
            return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(ch.PlcSymbol, validBit));
          }
        }
        FSharpOption<string> suffixOpt;
        // The prefix is stripped by fixed length: 5 characters for "IO_I_" and 6 for "INPUT_". So
        // "IO_I_Door" and "INPUT_Door" both give the suffix "Door". "IO_I_" is tested first.
        if (ch.PlcSymbol.StartsWith("IO_I_", StringComparison.Ordinal))
        {
          suffixOpt = FSharpOption<string>.Some(ch.PlcSymbol.Substring(5));
        }
        else if (ch.PlcSymbol.StartsWith("INPUT_", StringComparison.Ordinal))
        {
          suffixOpt = FSharpOption<string>.Some(ch.PlcSymbol.Substring(6));
        }
        else
        {
          suffixOpt = null;
        }
        // The derived name is "IO_V_" plus the suffix, and it is used only if such a BOOL variable
        // exists. For example, "IO_I_Door" pairs with "IO_V_Door"; with no such variable the
        // result is None.
        if (suffixOpt != null && SetModule.Contains<string>("IO_V_" + suffixOpt.Value, this.boolVars))
        {
          return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(ch.PlcSymbol, "IO_V_" + suffixOpt.Value));
        }
        return null;
      }
    }

    /// <summary>
    /// For a binding whose direction tag is 1 and which names a plant channel, yields (plant
    /// channel, whole binding), keeping the full binding for later symbol lookups.
    /// </summary>
    [Serializable]
    internal sealed class InputChannelMapper : FSharpFunc<IoChannelBindingV2, FSharpOption<Tuple<string, IoChannelBindingV2>>>
    {
      [DebuggerNonUserCode]
      internal InputChannelMapper()
      {
      }

      public override FSharpOption<Tuple<string, IoChannelBindingV2>> Invoke(IoChannelBindingV2 ch)
      {
        var direction = ch.Direction;
        var plantChannel = ch.PlantChannel;
        if (direction.Tag == 1 && plantChannel != null)
        {
          var channel = plantChannel.Value;
          return FSharpOption<Tuple<string, IoChannelBindingV2>>.Some(new Tuple<string, IoChannelBindingV2>(channel, ch));
        }
        return null;
      }

      internal static readonly InputChannelMapper Instance = new InputChannelMapper();
    }

    /// <summary>
    /// Final link of a curried chain: passes the last long argument to the wrapped function and
    /// returns its string.
    /// </summary>
    [Serializable]
    internal sealed class ClosureLongToString : FSharpFunc<long, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<long, string> innerFunction;

      [DebuggerNonUserCode]
      internal ClosureLongToString(FSharpFunc<long, string> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override string Invoke(long arg)
      {
        return this.innerFunction.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class ClosureStringLongToString : FSharpFunc<string, FSharpFunc<long, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<long, string>> innerFunction;

      [DebuggerNonUserCode]
      internal ClosureStringLongToString(FSharpFunc<string, FSharpFunc<long, string>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<long, string> Invoke(string arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new ClosureLongToString(func);
      }
    }

    [Serializable]
    internal sealed class ClosureLongStringLongToString : FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>> innerFunction;

      [DebuggerNonUserCode]
      internal ClosureLongStringLongToString(FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<string, FSharpFunc<long, string>> Invoke(long arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new ClosureStringLongToString(func);
      }
    }

    /// <summary>
    /// Outermost link of an int, long, string, long chain. Each Invoke applies one argument to the
    /// wrapped function and wraps the result in the next adapter, until ClosureLongToString returns
    /// the string.
    /// </summary>
    [Serializable]
    internal sealed class ClosureIntLongStringLongToString : FSharpFunc<int, FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>>> innerFunction;

      [DebuggerNonUserCode]
      internal ClosureIntLongStringLongToString(FSharpFunc<int, FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<long, FSharpFunc<string, FSharpFunc<long, string>>> Invoke(int arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new ClosureLongStringLongToString(func);
      }
    }

    /// <summary>
    /// Builds a fresh PlantMachine for each plant program and pairs it with that program. Every
    /// machine gets the captured run id, so they share one run identity.
    /// </summary>
    [Serializable]
    internal sealed class PlantMachineFactory : FSharpFunc<PlantProgram, Tuple<PlantProgram, PlantIrRuntime.PlantMachine>>
    {
      public string runId;

      [DebuggerNonUserCode]
      internal PlantMachineFactory(string runId)
      {
        this.runId = runId;
      }

      public override Tuple<PlantProgram, PlantIrRuntime.PlantMachine> Invoke(PlantProgram p)
      {
        // A new machine is created on every Invoke, so mapping the same plant twice yields two
        // independent machines.
        return new Tuple<PlantProgram, PlantIrRuntime.PlantMachine>(p, new PlantIrRuntime.PlantMachine(p, this.runId));
      }
    }

    [Serializable]
    internal sealed class StringUnaryAdapter : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunction;

      [DebuggerNonUserCode]
      internal StringUnaryAdapter(FSharpFunc<string, string> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override string Invoke(string arg)
      {
        return this.innerFunction.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class BoolStringAdapter : FSharpFunc<bool, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<bool, FSharpFunc<string, string>> innerFunction;

      [DebuggerNonUserCode]
      internal BoolStringAdapter(FSharpFunc<bool, FSharpFunc<string, string>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<string, string> Invoke(bool arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new StringUnaryAdapter(func);
      }
    }

    [Serializable]
    internal sealed class IntBoolStringAdapter : FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, string>>> innerFunction;

      [DebuggerNonUserCode]
      internal IntBoolStringAdapter(FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, string>>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<bool, FSharpFunc<string, string>> Invoke(int arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new BoolStringAdapter(func);
      }
    }

    [Serializable]
    internal sealed class IntIntBoolStringAdapter : FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, string>>>> innerFunction;

      [DebuggerNonUserCode]
      internal IntIntBoolStringAdapter(FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, string>>>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, string>>> Invoke(int arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new IntBoolStringAdapter(func);
      }
    }

    /// <summary>
    /// Wraps the string, int, int, bool, string portion of the chain that
    /// StringStringIntIntBoolStringAdapter starts; applies one string, then hands off to
    /// IntIntBoolStringAdapter.
    /// </summary>
    [Serializable]
    internal sealed class StringIntIntBoolStringAdapter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, string>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, string>>>>> innerFunction;

      [DebuggerNonUserCode]
      internal StringIntIntBoolStringAdapter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, string>>>>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, string>>>> Invoke(string arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new IntIntBoolStringAdapter(func);
      }
    }

    /// <summary>
    /// Outermost link of a string, string, int, int, bool, string chain. Each step applies one
    /// argument and wraps the rest, ending in StringUnaryAdapter.
    /// </summary>
    [Serializable]
    internal sealed class StringStringIntIntBoolStringAdapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, string>>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, string>>>>>> innerFunction;

      [DebuggerNonUserCode]
      internal StringStringIntIntBoolStringAdapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, string>>>>>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<bool, FSharpFunc<string, string>>>>> Invoke(string arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new StringIntIntBoolStringAdapter(func);
      }
    }

    /// <summary>
    /// Projects a plant program to its IrSha256 value.
    /// </summary>
    [Serializable]
    internal sealed class PlantIrHashSelector : FSharpFunc<PlantProgram, string>
    {
      [DebuggerNonUserCode]
      internal PlantIrHashSelector()
      {
      }

      public override string Invoke(PlantProgram p)
      {
        return p.IrSha256;
      }

      internal static readonly PlantIrHashSelector Instance = new PlantIrHashSelector();
    }

    [Serializable]
    internal sealed class StringUnaryWrapper : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunction;

      [DebuggerNonUserCode]
      internal StringUnaryWrapper(FSharpFunc<string, string> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override string Invoke(string arg)
      {
        return this.innerFunction.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class BoolStringWrapper : FSharpFunc<bool, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<bool, FSharpFunc<string, string>> innerFunction;

      [DebuggerNonUserCode]
      internal BoolStringWrapper(FSharpFunc<bool, FSharpFunc<string, string>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<string, string> Invoke(bool arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new StringUnaryWrapper(func);
      }
    }

    [Serializable]
    internal sealed class StringBoolStringWrapper : FSharpFunc<string, FSharpFunc<bool, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<bool, FSharpFunc<string, string>>> innerFunction;

      [DebuggerNonUserCode]
      internal StringBoolStringWrapper(FSharpFunc<string, FSharpFunc<bool, FSharpFunc<string, string>>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<bool, FSharpFunc<string, string>> Invoke(string arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new BoolStringWrapper(func);
      }
    }

    [Serializable]
    internal sealed class StringStringBoolStringWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<string, string>>>> innerFunction;

      [DebuggerNonUserCode]
      internal StringStringBoolStringWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<string, string>>>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<string, FSharpFunc<bool, FSharpFunc<string, string>>> Invoke(string arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new StringBoolStringWrapper(func);
      }
    }

    [Serializable]
    internal sealed class StringStringStringBoolStringWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<string, string>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<string, string>>>>> innerFunction;

      [DebuggerNonUserCode]
      internal StringStringStringBoolStringWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<string, string>>>>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<string, string>>>> Invoke(string arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new StringStringBoolStringWrapper(func);
      }
    }

    /// <summary>
    /// Outermost link of a four-string, bool, string chain. Arguments are applied one at a time
    /// down to StringUnaryWrapper, which yields the final string.
    /// </summary>
    [Serializable]
    internal sealed class StringStringStringStringBoolStringWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<string, string>>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<string, string>>>>>> innerFunction;

      [DebuggerNonUserCode]
      internal StringStringStringStringBoolStringWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<string, string>>>>>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<bool, FSharpFunc<string, string>>>>> Invoke(string arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new StringStringStringBoolStringWrapper(func);
      }
    }

    [Serializable]
    internal sealed class StringUnaryBridge : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunction;

      [DebuggerNonUserCode]
      internal StringUnaryBridge(FSharpFunc<string, string> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override string Invoke(string arg)
      {
        return this.innerFunction.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class StringBinaryAdapter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunction;

      [DebuggerNonUserCode]
      internal StringBinaryAdapter(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new StringUnaryBridge(func);
      }
    }

    /// <summary>
    /// Outermost link of a long, string, string chain, ending in StringUnaryBridge.
    /// </summary>
    [Serializable]
    internal sealed class LongStringStringAdapter : FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>> innerFunction;

      [DebuggerNonUserCode]
      internal LongStringStringAdapter(FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(long arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new StringBinaryAdapter(func);
      }
    }

    /// <summary>
    /// Tests one (name, expected value) pair against the captured map. It returns true when the
    /// name is missing from the map or its value differs.
    /// </summary>
    [Serializable]
    internal sealed class ScalarMismatchPredicate : FSharpFunc<Tuple<string, ScalarValue>, bool>
    {
      public FSharpMap<string, ScalarValue> ldAfter;

      [DebuggerNonUserCode]
      internal ScalarMismatchPredicate(FSharpMap<string, ScalarValue> ldAfter)
      {
        this.ldAfter = ldAfter;
      }

      public override bool Invoke(Tuple<string, ScalarValue> tupledArg)
      {
        var name = tupledArg.Item1;
        var expected = tupledArg.Item2;
        var actualOpt = MapModule.TryFind<string, ScalarValue>(name, this.ldAfter);
        var expectedOpt = FSharpOption<ScalarValue>.Some(expected);
        // Both sides are wrapped in options and compared structurally, so a missing name (None)
        // always counts as a mismatch against Some expected.
        return !LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<ScalarValue>>(actualOpt, expectedOpt);
      }
    }

    /// <summary>
    /// Matches a variable whose Name equals the captured string exactly.
    /// </summary>
    [Serializable]
    internal sealed class VarNamePredicate : FSharpFunc<PlcVarSpec, bool>
    {
      public string firstSlot;

      [DebuggerNonUserCode]
      internal VarNamePredicate(string firstSlot)
      {
        this.firstSlot = firstSlot;
      }

      public override bool Invoke(PlcVarSpec v)
      {
        return string.Equals(v.Name, this.firstSlot);
      }
    }

    [Serializable]
    internal sealed class ScalarListFormatter : FSharpFunc<FSharpList<Tuple<string, ScalarValue>>, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<FSharpList<Tuple<string, ScalarValue>>, string> innerFunction;

      [DebuggerNonUserCode]
      internal ScalarListFormatter(FSharpFunc<FSharpList<Tuple<string, ScalarValue>>, string> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override string Invoke(FSharpList<Tuple<string, ScalarValue>> arg)
      {
        return this.innerFunction.Invoke(arg);
      }
    }

    /// <summary>
    /// Two-step chain: applies a long, then a list of (name, scalar) pairs, through
    /// ScalarListFormatter.
    /// </summary>
    [Serializable]
    internal sealed class LongScalarListFormatter : FSharpFunc<long, FSharpFunc<FSharpList<Tuple<string, ScalarValue>>, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<long, FSharpFunc<FSharpList<Tuple<string, ScalarValue>>, string>> innerFunction;

      [DebuggerNonUserCode]
      internal LongScalarListFormatter(FSharpFunc<long, FSharpFunc<FSharpList<Tuple<string, ScalarValue>>, string>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<FSharpList<Tuple<string, ScalarValue>>, string> Invoke(long arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new ScalarListFormatter(func);
      }
    }

    [Serializable]
    internal sealed class StringUnaryBridgeTwo : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunction;

      [DebuggerNonUserCode]
      internal StringUnaryBridgeTwo(FSharpFunc<string, string> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override string Invoke(string arg)
      {
        return this.innerFunction.Invoke(arg);
      }
    }

    /// <summary>
    /// Two-step chain: applies a long, then a string, through StringUnaryBridgeTwo.
    /// </summary>
    [Serializable]
    internal sealed class LongStringAdapter : FSharpFunc<long, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<long, FSharpFunc<string, string>> innerFunction;

      [DebuggerNonUserCode]
      internal LongStringAdapter(FSharpFunc<long, FSharpFunc<string, string>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<string, string> Invoke(long arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new StringUnaryBridgeTwo(func);
      }
    }

    /// <summary>
    /// For a (channel, binding) pair, looks up the binding's PLC symbol in the captured scalar map.
    /// A hit yields (PLC symbol, value); a miss gives None. The channel element is not used.
    /// </summary>
    [Serializable]
    internal sealed class ChannelScalarMapper : FSharpFunc<Tuple<string, IoChannelBindingV2>, FSharpOption<Tuple<string, ScalarValue>>>
    {
      public FSharpMap<string, ScalarValue> stAfter;

      [DebuggerNonUserCode]
      internal ChannelScalarMapper(FSharpMap<string, ScalarValue> stAfter)
      {
        this.stAfter = stAfter;
      }

      public override FSharpOption<Tuple<string, ScalarValue>> Invoke(Tuple<string, IoChannelBindingV2> tupledArg)
      {
        var binding = tupledArg.Item2;
        var scalarOpt = MapModule.TryFind<string, ScalarValue>(binding.PlcSymbol, this.stAfter);
        if (scalarOpt == null)
        {
          return null;
        }
        return FSharpOption<Tuple<string, ScalarValue>>.Some(new Tuple<string, ScalarValue>(binding.PlcSymbol, scalarOpt.Value));
      }
    }

    [Serializable]
    internal sealed class BoolFormatAdapter : FSharpFunc<bool, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<bool, string> innerFunction;

      [DebuggerNonUserCode]
      internal BoolFormatAdapter(FSharpFunc<bool, string> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override string Invoke(bool arg)
      {
        return this.innerFunction.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class IntBoolFormatAdapter : FSharpFunc<int, FSharpFunc<bool, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<bool, string>> innerFunction;

      [DebuggerNonUserCode]
      internal IntBoolFormatAdapter(FSharpFunc<int, FSharpFunc<bool, string>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<bool, string> Invoke(int arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new BoolFormatAdapter(func);
      }
    }

    [Serializable]
    internal sealed class StringIntBoolFormatAdapter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>> innerFunction;

      [DebuggerNonUserCode]
      internal StringIntBoolFormatAdapter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<int, FSharpFunc<bool, string>> Invoke(string arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new IntBoolFormatAdapter(func);
      }
    }

    /// <summary>
    /// Outermost link of a long, string, int, bool chain, ending in BoolFormatAdapter.
    /// </summary>
    [Serializable]
    internal sealed class LongStringIntBoolFormatAdapter : FSharpFunc<long, FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<long, FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>>> innerFunction;

      [DebuggerNonUserCode]
      internal LongStringIntBoolFormatAdapter(FSharpFunc<long, FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<bool, string>>> Invoke(long arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new StringIntBoolFormatAdapter(func);
      }
    }

    /// <summary>
    /// Keeps plant ports whose direction equals PlantPortDirection.ActuatorInput, compared with F#
    /// generic equality.
    /// </summary>
    [Serializable]
    internal sealed class ActuatorInputPortPredicate : FSharpFunc<PlantPort, bool>
    {
      [DebuggerNonUserCode]
      internal ActuatorInputPortPredicate()
      {
      }

      public override bool Invoke(PlantPort pt)
      {
        var direction = pt.Direction;
        var actuatorInput = PlantPortDirection.ActuatorInput;
        return direction.Equals(actuatorInput, LanguagePrimitives.GenericEqualityComparer);
      }

      internal static readonly ActuatorInputPortPredicate Instance = new ActuatorInputPortPredicate();
    }

    /// <summary>
    /// Computes the value to drive into one plant port, from the port's output binding and the
    /// captured scalar map.
    /// </summary>
    [Serializable]
    internal sealed class PortValueMapper : FSharpFunc<PlantPort, Tuple<string, PlantValue>>
    {
      public FSharpMap<string, IoChannelBindingV2> outputChannelMap;

      public FSharpMap<string, ScalarValue> stAfter;

      [DebuggerNonUserCode]
      internal PortValueMapper(FSharpMap<string, IoChannelBindingV2> outputChannelMap, FSharpMap<string, ScalarValue> stAfter)
      {
        this.outputChannelMap = outputChannelMap;
        this.stAfter = stAfter;
      }

      public override Tuple<string, PlantValue> Invoke(PlantPort pt)
      {
        // A port with no SafeValue falls back to PlantBool false. That value is returned whenever
        // no scalar is found, and it is also passed to the conversion below.
        var safeValueOpt = pt.SafeValue;
        var defaultValue = PlantValue.NewPlantBool(false);
        PlantValue safeValue = safeValueOpt != null ? safeValueOpt.Value : defaultValue;
        // Both lookups must succeed, first the port channel to a binding, then the binding's PLC
        // symbol to a scalar. Otherwise the port simply gets its safe value.
        var bindingOpt = MapModule.TryFind<string, IoChannelBindingV2>(pt.Channel, this.outputChannelMap);
        if (bindingOpt != null)
        {
          var scalarOpt = MapModule.TryFind<string, ScalarValue>(bindingOpt.Value.PlcSymbol, this.stAfter);
          if (scalarOpt != null)
          {
            // Conversion goes through ArtifactScanClosedLoop.scalarToPlant with the port's
            // declared value type, and the safe value is given to it as the third argument.
            return new Tuple<string, PlantValue>(pt.Channel, ArtifactScanClosedLoop.scalarToPlant(pt.ValueType, scalarOpt.Value, safeValue));
          }
        }
        return new Tuple<string, PlantValue>(pt.Channel, safeValue);
      }
    }

    [Serializable]
    internal sealed class BoolFormatWrapper : FSharpFunc<bool, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<bool, string> innerFunction;

      [DebuggerNonUserCode]
      internal BoolFormatWrapper(FSharpFunc<bool, string> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override string Invoke(bool arg)
      {
        return this.innerFunction.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class DoubleBoolFormatAdapter : FSharpFunc<double, FSharpFunc<bool, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<double, FSharpFunc<bool, string>> innerFunction;

      [DebuggerNonUserCode]
      internal DoubleBoolFormatAdapter(FSharpFunc<double, FSharpFunc<bool, string>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<bool, string> Invoke(double arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new BoolFormatWrapper(func);
      }
    }

    [Serializable]
    internal sealed class DoubleDoubleBoolFormatAdapter : FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>> innerFunction;

      [DebuggerNonUserCode]
      internal DoubleDoubleBoolFormatAdapter(FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<double, FSharpFunc<bool, string>> Invoke(double arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new DoubleBoolFormatAdapter(func);
      }
    }

    /// <summary>
    /// Outermost link of a string, double, double, bool chain, used by AxisStateFormatter; ends in
    /// BoolFormatWrapper.
    /// </summary>
    [Serializable]
    internal sealed class StringDoubleDoubleBoolFormatAdapter : FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>>> innerFunction;

      [DebuggerNonUserCode]
      internal StringDoubleDoubleBoolFormatAdapter(FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>> Invoke(string arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new DoubleDoubleBoolFormatAdapter(func);
      }
    }

    /// <summary>
    /// Formats one named axis state with three decimals for position and velocity.
    /// </summary>
    [Serializable]
    internal sealed class AxisStateFormatter : FSharpFunc<Tuple<string, PlantAxisState>, string>
    {
      [DebuggerNonUserCode]
      internal AxisStateFormatter()
      {
      }

      public override string Invoke(Tuple<string, PlantAxisState> tupledArg)
      {
        var axisName = tupledArg.Item1;
        var axisState = tupledArg.Item2;
        var func = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<double, FSharpFunc<double, FSharpFunc<bool, string>>>>, Unit, string, string, Tuple<string, double, double, bool>>("%s(pos=%.3f,vel=%.3f,ack=%b)"));
        // InvokeFast applies the four values in order through the adapter chain. For example,
        // ("X", 1.5, 0.0, true) gives "X(pos=1.500,vel=0.000,ack=true)".
        return FSharpFunc<string, double>.InvokeFast<double, bool, string>(new StringDoubleDoubleBoolFormatAdapter(func), axisName, axisState.Position, axisState.Velocity, axisState.Ack);
      }

      internal static readonly AxisStateFormatter Instance = new AxisStateFormatter();
    }

    [Serializable]
    internal sealed class StringFormatWrapper : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> innerFunction;

      [DebuggerNonUserCode]
      internal StringFormatWrapper(FSharpFunc<string, string> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override string Invoke(string arg)
      {
        return this.innerFunction.Invoke(arg);
      }
    }

    [Serializable]
    internal sealed class StringStringFormatAdapter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> innerFunction;

      [DebuggerNonUserCode]
      internal StringStringFormatAdapter(FSharpFunc<string, FSharpFunc<string, string>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new StringFormatWrapper(func);
      }
    }

    /// <summary>
    /// Outermost link of a long, string, string chain, ending in StringFormatWrapper.
    /// </summary>
    [Serializable]
    internal sealed class LongStringStringFormatAdapter : FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>> innerFunction;

      [DebuggerNonUserCode]
      internal LongStringStringFormatAdapter(FSharpFunc<long, FSharpFunc<string, FSharpFunc<string, string>>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(long arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new StringStringFormatAdapter(func);
      }
    }

    [Serializable]
    internal sealed class IntFormatWrapper : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> innerFunction;

      [DebuggerNonUserCode]
      internal IntFormatWrapper(FSharpFunc<int, string> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override string Invoke(int arg)
      {
        return this.innerFunction.Invoke(arg);
      }
    }

    /// <summary>
    /// Two-step chain: applies a long, then an int, through IntFormatWrapper.
    /// </summary>
    [Serializable]
    internal sealed class LongIntFormatAdapter : FSharpFunc<long, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<long, FSharpFunc<int, string>> innerFunction;

      [DebuggerNonUserCode]
      internal LongIntFormatAdapter(FSharpFunc<long, FSharpFunc<int, string>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<int, string> Invoke(long arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new IntFormatWrapper(func);
      }
    }

    [Serializable]
    internal sealed class IntFormatBridge : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> innerFunction;

      [DebuggerNonUserCode]
      internal IntFormatBridge(FSharpFunc<int, string> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override string Invoke(int arg)
      {
        return this.innerFunction.Invoke(arg);
      }
    }

    /// <summary>
    /// Another long, int chain with the same shape, ending in IntFormatBridge.
    /// </summary>
    [Serializable]
    internal sealed class LongIntFormatBridge : FSharpFunc<long, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<long, FSharpFunc<int, string>> innerFunction;

      [DebuggerNonUserCode]
      internal LongIntFormatBridge(FSharpFunc<long, FSharpFunc<int, string>> innerFunction)
      {
        this.innerFunction = innerFunction;
      }

      public override FSharpFunc<int, string> Invoke(long arg)
      {
        var func = this.innerFunction.Invoke(arg);
        return new IntFormatBridge(func);
      }
    }
  }
}
