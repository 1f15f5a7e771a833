/*
 * Turns DS2 source text into an AAS submodel bundle: JSON environment, AASX package and SDF ZIP,
 * plus hashes and counts. convertToStrictDs2V2ForAas first decides whether the text can be used as
 * is. buildFromDs2Source then parses it, lowers it to IR, encodes the environment, and builds the
 * packages. Finally it decodes that environment back into DS2 and re-parses it. The Collect*
 * helpers reduce the original and round-tripped IR to comparable tuple lists, and the build throws
 * unless they match. ConceptEntry is an ordered, equatable record of three strings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Aas {
  /// <summary>DS2 → AAS submodel profile: strict DS2 v2 normalization, AAS JSON environment, AASX package, SDF ZIP and round-trip verification.</summary>
  public static partial class Ds2AasSubmodel1 {
    /// <summary>
    /// Returns the text to project, whether a lossy conversion happened, and a list of hint
    /// strings. Text that is already strict comes back with false and an empty hint list.
    /// </summary>
    public static Tuple<string, bool, FSharpList<string>> convertToStrictDs2V2ForAas(string rawSource) {
      // Line endings are unified first so the header regex and the later hashes see the same text
      // for CRLF and LF input.
      string normalized = rawSource.Replace("\r\n", "\n");
      bool isV2 = Regex.IsMatch(normalized, "\\A(?:\\s|//[^\\n]*|/\\*[\\s\\S]*?\\*/)*ds2\\s+v2\\s*;");
      bool alreadyStrict;
      if (!isV2) {
        alreadyStrict = false;
      } else {
        try {
          // A v2 header alone is not enough: the text must also parse without error diagnostics
          // and with no system matching WorksNonEmptyFilter.
          Tuple<SdfDocument, FSharpList<Diagnostic>> analyzed = CoreEngine.parseAndAnalyzeDs2(normalized);
          SdfDocument sdf = analyzed.Item1;
          bool hasErrors = ListModule.Exists<Diagnostic>(ErrorDiagnosticFilter.Instance, analyzed.Item2);
          bool anySystemFlagged = ListModule.Exists<SystemDecl>(WorksNonEmptyFilter.Instance, sdf.Project.Systems);
          alreadyStrict = !hasErrors && !anySystemFlagged;
        } catch (Exception) {
          // Any exception thrown while parsing or analyzing counts as "not strict", so such input
          // goes to flt instead of failing here.
          alreadyStrict = false;
        }
      }

      if (alreadyStrict) {
        return new Tuple<string, bool, FSharpList<string>>(normalized, false, FSharpList<string>.Empty);
      }

      // Every non-strict case, whether it has a non-v2 header, errors or flagged systems, is
      // handed to flt, which supplies the loss flag and hints.
      return flt(normalized, null);
    }

    /// <summary>
    /// Reduces each product schema to its name and an ordered list of (name, kind, default,
    /// excluded-from-match) field tuples. Two IR values can then be compared on just these values
    /// with structural equality.
    /// </summary>
    internal static FSharpList<Tuple<string, FSharpList<Tuple<string, FSharpOption<ScalarKind>, FSharpOption<ScalarValue>, bool>>>> CollectProductFields(FSharpList<IrProductSchema> prods) {
      ListCollector<Tuple<string, FSharpList<Tuple<string, FSharpOption<ScalarKind>, FSharpOption<ScalarValue>, bool>>>> collector = default(ListCollector<Tuple<string, FSharpList<Tuple<string, FSharpOption<ScalarKind>, FSharpOption<ScalarValue>, bool>>>>);
      // An F# list's empty node has a null tail, so the loop stops there and visits each real
      // element in order. An empty list yields an empty result.
      for (FSharpList<IrProductSchema> remaining = prods; remaining != null && remaining.TailOrNull != null; remaining = remaining.TailOrNull) {
        IrProductSchema product = remaining.HeadOrDefault;
        string name = product.Name;
        ListCollector<Tuple<string, FSharpOption<ScalarKind>, FSharpOption<ScalarValue>, bool>> collector2 = default(ListCollector<Tuple<string, FSharpOption<ScalarKind>, FSharpOption<ScalarValue>, bool>>);
        FSharpList<IrScalarField> remainingFields = product.Fields;
        while (remainingFields != null && remainingFields.TailOrNull != null) {
          IrScalarField x = remainingFields.HeadOrDefault;
          collector2.Add(new Tuple<string, FSharpOption<ScalarKind>, FSharpOption<ScalarValue>, bool>(x.Name, x.Kind, x.DefaultValue, x.ExcludedFromMatch));
          remainingFields = remainingFields.TailOrNull;
        }

        collector.Add(new Tuple<string, FSharpList<Tuple<string, FSharpOption<ScalarKind>, FSharpOption<ScalarValue>, bool>>>(name, collector2.Close()));
      }

      // Close returns the items in the order they were added, so the comparison is order
      // sensitive.
      return collector.Close();
    }

    /// <summary>
    /// Projects each work onto the fields the round-trip check cares about. The three policy and id
    /// values are nested in an inner tuple to fit them into one row.
    /// </summary>
    internal static FSharpList<Tuple<string, string, string, string, bool, int, int, Tuple<ActionPolicy, SensingPolicy, Minted4IdBundle>>> CollectWorkRows(ControlProjectIr projIr) {
      ListCollector<Tuple<string, string, string, string, bool, int, int, Tuple<ActionPolicy, SensingPolicy, Minted4IdBundle>>> collector = default(ListCollector<Tuple<string, string, string, string, bool, int, int, Tuple<ActionPolicy, SensingPolicy, Minted4IdBundle>>>);
      for (FSharpList<IrWork> remaining = projIr.Works; remaining != null && remaining.TailOrNull != null; remaining = remaining.TailOrNull) {
        IrWork work = remaining.HeadOrDefault;
        collector.Add(new Tuple<string, string, string, string, bool, int, int, Tuple<ActionPolicy, SensingPolicy, Minted4IdBundle>>(work.Uid, work.QualifiedId, work.SystemInstanceId, work.FlowName, work.InitialFinished, work.DurationMs, work.SensingMs, new Tuple<ActionPolicy, SensingPolicy, Minted4IdBundle>(work.ActionPolicy, work.SensingPolicy, work.MintedIds)));
      }

      return collector.Close();
    }

    /// <summary>
    /// Projects each edge group onto its scope, operator, transfer and reset flags, and source and
    /// target endpoints, keeping list order.
    /// </summary>
    internal static FSharpList<Tuple<string, CausalOp, bool, bool, FSharpList<EndpointItem>, FSharpList<EndpointItem>>> CollectEdgeRows(ControlProjectIr projIr) {
      ListCollector<Tuple<string, CausalOp, bool, bool, FSharpList<EndpointItem>, FSharpList<EndpointItem>>> collector = default(ListCollector<Tuple<string, CausalOp, bool, bool, FSharpList<EndpointItem>, FSharpList<EndpointItem>>>);
      for (FSharpList<IrEdgeGroup> remaining = projIr.Edges; remaining != null && remaining.TailOrNull != null; remaining = remaining.TailOrNull) {
        IrEdgeGroup edge = remaining.HeadOrDefault;
        collector.Add(new Tuple<string, CausalOp, bool, bool, FSharpList<EndpointItem>, FSharpList<EndpointItem>>(edge.Scope, edge.Op, edge.IsTransfer, edge.IsReset, edge.Sources, edge.Targets));
      }

      return collector.Close();
    }

    /// <summary>
    /// Each of the four parameters is a separate curried argument. The options fall back to
    /// defaults: the file name to "model.ds2", and the commit and slug through their helpers.
    /// </summary>
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    public static AasSubmodel1Bundle buildFromDs2Source(string rawSource, FSharpOption<string> fileNameOpt, FSharpOption<string> buildCommitOpt, FSharpOption<string> idSlugOpt) {
      Tuple<string, bool, FSharpList<string>> converted = convertToStrictDs2V2ForAas(rawSource);
      FSharpList<string> sdfLossHints = converted.Item3;
      bool ds2SdfLoss = converted.Item2;
      string strictDs2 = converted.Item1;
      // The normalized text is re-parsed because a non-strict input has been rewritten, and errors
      // in the rewritten text are reported here.
      Tuple<SdfDocument, FSharpList<Diagnostic>> loaded = CoreEngine.parseAndAnalyzeDs2(strictDs2);
      SdfDocument localSdf1 = loaded.Item1;
      FSharpList<Diagnostic> analyzed1 = loaded.Item2;
      FSharpList<Diagnostic> errors1 = ListModule.Filter<Diagnostic>(ErrorSeverityPredicate.Instance, analyzed1);
      // A non-null tail means the list is non-empty. All error lines are joined with "; " into one
      // exception message.
      if (errors1.TailOrNull != null) {
        FSharpList<string> messages = ListModule.Map<Diagnostic, string>(DiagnosticLineFormatter.Instance, errors1);
        throw new InvalidOperationException(string.Concat("MELRONOR-C023 Cannot project invalid DS2 source to AAS: ", StringModule.Concat("; ", messages)));
      }

      // Two hashes are kept: one over DS2 regenerated from the parsed document, and one over the
      // strict text. Both are UTF-8 encoded; the strict text is the normalized or converted text,
      // not the raw input.
      string ds2Regen = CoreEngine.sdfToDs2Text(localSdf1);
      string ds2TextSha256Lower = EquipmentLifecycleSubmodels.sha256HexBytes(Encoding.UTF8.GetBytes(ds2Regen));
      byte[] ds2OriginalBytes = Encoding.UTF8.GetBytes(strictDs2);
      string ds2OriginalSha256Lower = EquipmentLifecycleSubmodels.sha256HexBytes(ds2OriginalBytes);
      ControlProjectIr irStrict = IrLowering.lowerSdfToIr(localSdf1, 10);
      ModelNode projectModel = buildProjectModelFromDs2(strictDs2, localSdf1, irStrict);
      string fileName = Operators.DefaultArg<string>(fileNameOpt, "model.ds2");
      // The slug is derived from the optional slug, the file name and the strict-text hash, and
      // every identifier below is built from it.
      string refSlug = sanitizeUrnSlug(idSlugOpt, fileName, ds2OriginalSha256Lower);
      // All four identifiers share one slug and differ only in suffix. For example, slug "line1"
      // gives "urn:example:melronor:line1:sm:sequence" and "urn:example:melronor:line1:shell".
      string headerId = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("urn:example:melronor:%s:sm:sequence")).Invoke(refSlug);
      string documentId = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("urn:example:melronor:%s:sm:documents")).Invoke(refSlug);
      string shellId = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("urn:example:melronor:%s:shell")).Invoke(refSlug);
      string assetId = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("urn:example:melronor:%s:asset")).Invoke(refSlug);
      string buildCommit = normalizeBuildCommit(buildCommitOpt);
      JVal envJ = encodeEnvironment(projectModel, fileName, ds2OriginalBytes, "ds2/v2", "DS2-SPEC-V2.0", ds2TextSha256Lower, buildCommit, headerId, documentId, shellId, assetId);
      string jsonPart = serializeJVal(envJ);
      // The AASX and the SDF ZIP embed the strict-text bytes, not the raw input.
      byte[] aasxBytes = buildAasxBytes(envJ, fileName, ds2OriginalBytes);
      byte[] sdfZipBytes = buildSdfZipBytes(localSdf1.Project.Name, localSdf1.Project.Uid, strictDs2, ds2Regen, ds2OriginalSha256Lower, ds2TextSha256Lower, buildCommit, ds2SdfLoss, sdfLossHints, localSdf1, irStrict);
      string sdfZipSha256Lower = EquipmentLifecycleSubmodels.sha256HexBytes(sdfZipBytes);
      // The round trip starts from the encoded JSON environment, not from the in-memory model.
      // Anything the encoder drops shows up as a difference below.
      string ds2Roundtrip = renderProjectToDs2(decodeEnvironment(envJ));
      Tuple<SdfDocument, FSharpList<Diagnostic>> roundLoad = CoreEngine.parseAndAnalyzeDs2(ds2Roundtrip);
      SdfDocument sdfRound = roundLoad.Item1;
      FSharpList<Diagnostic> rAnalyzed = roundLoad.Item2;
      // Errors in the reconstructed text abort the build instead of being returned.
      if (ListModule.Filter<Diagnostic>(ErrorSeverityPredicateAlt.Instance, rAnalyzed).TailOrNull != null) {
        throw new InvalidOperationException("MELRONOR-C023 Reconstructed .ds2 failed static analysis");
      }

      ControlProjectIr irRound = IrLowering.lowerSdfToIr(sdfRound, 10);
      // Compares project-level facts: uid, name, active systems, product fields, the flv
      // projection and the minted id registry.
      bool dL0Cmp = string.Equals(localSdf1.Project.Uid, sdfRound.Project.Uid) && string.Equals(localSdf1.Project.Name, sdfRound.Project.Name) && localSdf1.Project.ActiveSystems.Equals(sdfRound.Project.ActiveSystems, LanguagePrimitives.GenericEqualityComparer) && CollectProductFields(irStrict.Products).Equals(CollectProductFields(irRound.Products), LanguagePrimitives.GenericEqualityComparer) && flv(localSdf1).Equals(flv(sdfRound), LanguagePrimitives.GenericEqualityComparer) && localSdf1.Minted4IdRegistry.Equals(sdfRound.Minted4IdRegistry, LanguagePrimitives.GenericEqualityComparer);
      // Compares the control IR: work rows, edge rows, mutexes and zone mutexes.
      bool dirRoundOk = CollectWorkRows(irStrict).Equals(CollectWorkRows(irRound), LanguagePrimitives.GenericEqualityComparer) && CollectEdgeRows(irStrict).Equals(CollectEdgeRows(irRound), LanguagePrimitives.GenericEqualityComparer) && irStrict.Mutexes.Equals(irRound.Mutexes, LanguagePrimitives.GenericEqualityComparer) && irStrict.ZoneMutexes.Equals(irRound.ZoneMutexes, LanguagePrimitives.GenericEqualityComparer);
      // Either mismatch throws, so every returned bundle carries true for both comparison flags.
      if (!(dL0Cmp && dirRoundOk)) {
        throw new InvalidOperationException("MELRONOR-C023 Reconstructed .ds2 L0_CoreAst or ControlProjectIr mismatch");
      }

      // Counts come from the model tree: systems contain flows, flows hold works and causals, and
      // works hold calls.
      FSharpList<ModelNode> systems = getNodeListField("Systems", projectModel);
      int workCount = 0;
      int causalCount = 0;
      int callCount = 0;
      foreach (ModelNode system in systems) {
        foreach (ModelNode flow in getNodeListField("Flows", system)) {
          FSharpList<ModelNode> works = getNodeListField("Works", flow);
          // Checked addition raises OverflowException instead of wrapping if a count passes
          // Int32.MaxValue.
          workCount = checked(workCount + works.Length);
          causalCount = checked(causalCount + getNodeListField("Causals", flow).Length);
          foreach (ModelNode work in works) {
            callCount = checked(callCount + getNodeListField("Calls", work).Length);
          }
        }
      }

      // The concept description count is read back from the encoded environment, so it reflects
      // what was actually written.
      int localCd = jArr("conceptDescriptions", envJ).Length;
      return new AasSubmodel1Bundle(Profile, SpecId, AasVersion, "ds2/v2", "DS2-SPEC-V2.0", localSdf1.Project.Name, localSdf1.Project.Uid, fileName, ds2OriginalSha256Lower, ds2Regen, ds2TextSha256Lower, ds2Roundtrip, buildCommit, headerId, documentId, shellId, assetId, jsonContainerDepth(envJ), systems.Length, workCount, causalCount, callCount, localCd, dL0Cmp, dirRoundOk, ds2SdfLoss, sdfLossHints, sdfZipSha256Lower, sdfZipBytes, envJ, jsonPart, aasxBytes);
    }

    /// <summary>
    /// A reusable F# function value that swaps a string pair, for example ("a","b") becomes
    /// ("b","a").
    /// </summary>
    [Serializable]
    internal sealed class SwapPairMapper : FSharpFunc<Tuple<string, string>, Tuple<string, string>> {
      /// <summary>
      /// A single shared instance is enough because the mapper holds no state.
      /// </summary>
      internal static readonly SwapPairMapper Instance = new SwapPairMapper();

      internal SwapPairMapper() {
      }

      public override Tuple<string, string> Invoke(Tuple<string, string> tupledArg) {
        string first = tupledArg.Item1;
        string second = tupledArg.Item2;
        return new Tuple<string, string>(second, first);
      }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class ConceptEntry : IEquatable<ConceptEntry>, IStructuralEquatable, IComparable<ConceptEntry>, IComparable, IStructuralComparable {
      /// <summary>
      /// Storage field names differ from their properties: Kind2 holds Form, Category holds
      /// Definition and Description holds Values.
      /// </summary>
      internal string Kind2;
      internal string Category;
      internal string Description;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string Form {
        get {
          return Kind2;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public string Definition {
        get {
          return Category;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public string Values {
        get {
          return Description;
        }
      }

      /// <summary>
      /// The arguments are stored as given, including null.
      /// </summary>
      public ConceptEntry(string form, string definition, string values) {
        Kind2 = form;
        Category = definition;
        Description = values;
      }

      /// <summary>
      /// Uses F#'s %+A structured formatting, which prints the record with its field names.
      /// </summary>
      public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ConceptEntry, string>>(new PrintfFormat<FSharpFunc<ConceptEntry, string>, Unit, string, string, ConceptEntry>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Ordering is ordinal and field by field: Form, then Definition, then Values. A null
      /// argument sorts before this entry, so the result is 1.
      /// </summary>
      public int CompareTo(ConceptEntry obj) {
        if (obj == null) {
          return 1;
        }

        int formCmp = string.CompareOrdinal(Kind2, obj.Kind2);
        if (formCmp != 0) {
          return formCmp;
        }

        int definitionCmp = string.CompareOrdinal(Category, obj.Category);
        if (definitionCmp != 0) {
          return definitionCmp;
        }

        return string.CompareOrdinal(Description, obj.Description);
      }

      /// <summary>
      /// The cast throws InvalidCastException for any non-ConceptEntry argument, and null reaches
      /// the null branch above.
      /// </summary>
      public int CompareTo(object obj) {
        return CompareTo((ConceptEntry)obj);
      }

      /// <summary>
      /// The comparer argument is ignored; the result is the same ordinal ordering as the typed
      /// CompareTo.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) {
        ConceptEntry other = (ConceptEntry)obj;
        if (other == null) {
          return 1;
        }

        int formCmp = string.CompareOrdinal(Kind2, other.Kind2);
        if (formCmp != 0) {
          return formCmp;
        }

        int definitionCmp = string.CompareOrdinal(Category, other.Category);
        if (definitionCmp != 0) {
          return definitionCmp;
        }

        return string.CompareOrdinal(Description, other.Description);
      }

      /// <summary>
      /// Hashes the fields in reverse declaration order, Values first, mixing each with shifted
      /// copies of the running hash. Null fields add 0, and the comparer argument is not used.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        int hash = 0;
        hash = -1640531527 + ((Description == null ? 0 : Description.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((Category == null ? 0 : Category.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        hash = -1640531527 + ((Kind2 == null ? 0 : Kind2.GetHashCode()) + ((hash << 6) + (hash >> 2)));
        return hash;
      }

      public sealed override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      public bool Equals(ConceptEntry obj, IEqualityComparer comp) {
        if (obj == null) {
          return false;
        }

        // string.Equals is ordinal and case-sensitive, so entries that differ only in letter case
        // are unequal, matching CompareTo.
        return string.Equals(Kind2, obj.Kind2) && string.Equals(Category, obj.Category) && string.Equals(Description, obj.Description);
      }

      /// <summary>
      /// A null or non-ConceptEntry argument is never equal.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp) {
        ConceptEntry other = obj as ConceptEntry;
        if (other != null) {
          return Equals(other, comp);
        }

        return false;
      }
    }
  }
}
