/*
 * Provides F# function objects that split curried calls and pairs, and an immutable record that
 * gathers the results of a submodel build. PartialStringFunction applies a string and wraps the
 * remaining two-int function in IndexCurryFunc2. IndexCurryFunc2 then applies the first int and
 * hands the last stage to IndexFuncWrapper2. ModelNodeSelector and FirstItemSelector split an
 * (int, ModelNode) pair into its parts, and KeyValuePairToTuple turns dictionary entries into
 * tuples. AasSubmodel1Bundle holds identifiers, hashes, counts, equality flags and the produced
 * JSON and archive bytes behind read-only properties filled by its constructor.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
  public static partial class Ds2AasSubmodel1 {
    internal sealed partial class IndexCurryFunc2 : FSharpFunc<int, FSharpFunc<int, string>> {
      /// <summary>
      /// Stores the curried function without checking it, so a null here only fails later, when
      /// Invoke calls it.
      /// </summary>
      internal IndexCurryFunc2(FSharpFunc<int, FSharpFunc<int, string>> innerFunc) {
        this.InnerFunc = innerFunc;
      }

      /// <summary>
      /// Applies only the first index and defers the second. For example, Invoke(3) takes the inner
      /// function's partial for 3 and wraps it, so the second int is supplied later through
      /// IndexFuncWrapper2.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(int index) {
        FSharpFunc<int, string> partial = InnerFunc.Invoke(index);
        return new IndexFuncWrapper2(partial);
      }
    }

    /// <summary>
    /// Curried string → int → int → string function that forwards to curriedFunction one argument
    /// at a time. Each stage returns a new wrapper object, so applying all three arguments
    /// allocates two wrappers.
    /// </summary>
    [Serializable]
    internal sealed class PartialStringFunction : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> {
      /// <summary>
      /// Public mutable field, so replacing it changes what later Invoke calls on this instance
      /// produce.
      /// </summary>
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> curriedFunction;

      internal PartialStringFunction(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> curriedFunction) {
        this.curriedFunction = curriedFunction;
      }

      /// <summary>
      /// Example: Invoke("x") gets curriedFunction's partial for "x" and wraps it in
      /// IndexCurryFunc2, which then takes the two ints.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string text) {
        FSharpFunc<int, FSharpFunc<int, string>> partial = curriedFunction.Invoke(text);
        return new IndexCurryFunc2(partial);
      }
    }

    /// <summary>
    /// Projects the ModelNode out of an (index, node) pair and drops the index. It keeps no state,
    /// so the shared Instance can be reused by every caller.
    /// </summary>
    [Serializable]
    internal sealed class ModelNodeSelector : FSharpFunc<Tuple<int, ModelNode>, ModelNode> {
      internal static readonly ModelNodeSelector Instance = new ModelNodeSelector();

      internal ModelNodeSelector() {
      }

      /// <summary>
      /// For (2, n) this returns n. A null tuple throws when Item2 is read.
      /// </summary>
      public override ModelNode Invoke(Tuple<int, ModelNode> tupledArg) {
        return tupledArg.Item2;
      }
    }

    /// <summary>
    /// Projects the int out of the same (int, ModelNode) pair shape that ModelNodeSelector takes.
    /// For (2, n) it returns 2, and the shared Instance is stateless like the other selectors.
    /// </summary>
    [Serializable]
    internal sealed class FirstItemSelector : FSharpFunc<Tuple<int, ModelNode>, int> {
      internal static readonly FirstItemSelector Instance = new FirstItemSelector();

      internal FirstItemSelector() {
      }

      public override int Invoke(Tuple<int, ModelNode> tupledArg) {
        return tupledArg.Item1;
      }
    }

    /// <summary>
    /// Converts a KeyValuePair entry into a Tuple, so dictionary contents can be consumed as pairs.
    /// For example, ["a"] = "b" becomes ("a", "b").
    /// </summary>
    [Serializable]
    internal sealed class KeyValuePairToTuple : FSharpFunc<KeyValuePair<string, string>, Tuple<string, string>> {
      internal static readonly KeyValuePairToTuple Instance = new KeyValuePairToTuple();

      internal KeyValuePairToTuple() {
      }

      /// <summary>
      /// KeyValuePair is a struct, so kv itself is never null. A null Key or Value is carried into
      /// the tuple unchanged.
      /// </summary>
      public override Tuple<string, string> Invoke(KeyValuePair<string, string> kv) {
        return new Tuple<string, string>(kv.Key, kv.Value);
      }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed partial class AasSubmodel1Bundle {
      /// <summary>
      /// Backing fields hold the constructor arguments, and the public properties below only read
      /// them. Code outside this assembly therefore cannot change a bundle once it is built.
      /// </summary>
      internal string profileValue;
      internal string specIdValue;
      internal string aasVersionValue;
      internal string languageVersionValue;
      internal string specVersionValue;
      internal string projectNameValue;
      internal string projectUidValue;
      internal string sourceFileNameValue;
      internal string sourceSha256HexValue;
      internal string canonicalDs2TextValue;
      internal string canonicalDs2Sha256HexValue;
      internal string reconstructedDs2TextValue;
      internal string buildCommitValue;
      internal string sequenceSubmodelIdValue;
      internal string documentsSubmodelIdValue;
      internal string shellIdValue;
      internal string assetIdValue;
      internal int jsonContainerDepthValue;
      internal int systemCountValue;
      internal int workCountValue;
      internal int causalCountValue;
      internal int callCountValue;
      internal int conceptDescriptionCountValue;
      internal bool l0CoreAstEqualValue;
      internal bool fullIrEqualValue;
      internal bool adapterAppliedValue;
      /// <summary>
      /// The list is stored as passed. An empty list and a null reference are both accepted,
      /// whatever AdapterApplied says.
      /// </summary>
      internal FSharpList<string> adapterRulesValue;
      internal string sdfZipSha256HexValue;
      /// <summary>
      /// Both byte arrays are stored and returned as the same references. Writing into SdfZipBytes
      /// or AasxBytes from outside alters the bundle's content.
      /// </summary>
      internal byte[] sdfZipBytesValue;
      /// <summary>
      /// The environment is kept both as a JVal tree and as JSON text, and the constructor does not
      /// check that the two agree.
      /// </summary>
      internal JVal environmentJValValue;
      internal string environmentJsonValue;
      internal byte[] aasxBytesValue;

      public string Profile => profileValue;
      public string SpecId => specIdValue;
      public string AasVersion => aasVersionValue;
      public string LanguageVersion => languageVersionValue;
      public string SpecVersion => specVersionValue;
      public string ProjectName => projectNameValue;
      public string ProjectUid => projectUidValue;
      public string SourceFileName => sourceFileNameValue;
      public string SourceSha256Hex => sourceSha256HexValue;
      public string CanonicalDs2Text => canonicalDs2TextValue;
      public string CanonicalDs2Sha256Hex => canonicalDs2Sha256HexValue;
      public string ReconstructedDs2Text => reconstructedDs2TextValue;
      public string BuildCommit => buildCommitValue;
      public string SequenceSubmodelId => sequenceSubmodelIdValue;
      public string DocumentsSubmodelId => documentsSubmodelIdValue;
      public string ShellId => shellIdValue;
      public string AssetId => assetIdValue;
      public int JsonContainerDepth => jsonContainerDepthValue;
      public int SystemCount => systemCountValue;
      public int WorkCount => workCountValue;
      public int CausalCount => causalCountValue;
      public int CallCount => callCountValue;
      public int ConceptDescriptionCount => conceptDescriptionCountValue;
      public bool L0CoreAstEqual => l0CoreAstEqualValue;
      public bool FullIrEqual => fullIrEqualValue;
      public bool AdapterApplied => adapterAppliedValue;
      public FSharpList<string> AdapterRules => adapterRulesValue;
      public string SdfZipSha256Hex => sdfZipSha256HexValue;
      public byte[] SdfZipBytes => sdfZipBytesValue;
      public JVal EnvironmentJVal => environmentJValValue;
      public string EnvironmentJson => environmentJsonValue;
      public byte[] AasxBytes => aasxBytesValue;

      /// <summary>
      /// Assigns all 32 positional arguments one-to-one, with no validation or copying. Many
      /// adjacent parameters share the type string or int, so a swapped pair still compiles and
      /// only the call-site order keeps fields correct.
      /// </summary>
      public AasSubmodel1Bundle(string profile, string specId, string aasVersion, string languageVersion, string specVersion, string projectName, string projectUid, string sourceFileName, string sourceSha256Hex, string canonicalDs2Text, string canonicalDs2Sha256Hex, string reconstructedDs2Text, string buildCommit, string sequenceSubmodelId, string documentsSubmodelId, string shellId, string assetId, int jsonContainerDepth, int systemCount, int workCount, int causalCount, int callCount, int conceptDescriptionCount, bool l0CoreAstEqual, bool fullIrEqual, bool adapterApplied, FSharpList<string> adapterRules, string sdfZipSha256Hex, byte[] sdfZipBytes, JVal environmentJVal, string environmentJson, byte[] aasxBytes) {
        profileValue = profile;
        specIdValue = specId;
        aasVersionValue = aasVersion;
        languageVersionValue = languageVersion;
        specVersionValue = specVersion;
        projectNameValue = projectName;
        projectUidValue = projectUid;
        sourceFileNameValue = sourceFileName;
        sourceSha256HexValue = sourceSha256Hex;
        canonicalDs2TextValue = canonicalDs2Text;
        canonicalDs2Sha256HexValue = canonicalDs2Sha256Hex;
        reconstructedDs2TextValue = reconstructedDs2Text;
        buildCommitValue = buildCommit;
        sequenceSubmodelIdValue = sequenceSubmodelId;
        documentsSubmodelIdValue = documentsSubmodelId;
        shellIdValue = shellId;
        assetIdValue = assetId;
        jsonContainerDepthValue = jsonContainerDepth;
        systemCountValue = systemCount;
        workCountValue = workCount;
        causalCountValue = causalCount;
        callCountValue = callCount;
        conceptDescriptionCountValue = conceptDescriptionCount;
        l0CoreAstEqualValue = l0CoreAstEqual;
        fullIrEqualValue = fullIrEqual;
        adapterAppliedValue = adapterApplied;
        adapterRulesValue = adapterRules;
        sdfZipSha256HexValue = sdfZipSha256Hex;
        sdfZipBytesValue = sdfZipBytes;
        environmentJValValue = environmentJVal;
        environmentJsonValue = environmentJson;
        aasxBytesValue = aasxBytes;
      }

      /// <summary>
      /// Renders the record with F# structured "%+A" printing. The format object and printer are
      /// built anew on each call and then applied to this bundle.
      /// </summary>
      public override string ToString() {
        var format = new PrintfFormat<FSharpFunc<AasSubmodel1Bundle, string>, Unit, string, string, AasSubmodel1Bundle>("%+A");
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<AasSubmodel1Bundle, string>>(format).Invoke(this);
      }
    }
  }
}
