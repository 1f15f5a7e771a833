/*
 * Holds the small F# function objects that the traceability engine uses to build titles, labels
 * and JSON properties. Most are curried-function adapters: an outer class stores an inner curried
 * function, and when given one argument it calls that function and wraps the partial result in a
 * next-stage class, down to a final one-argument forwarder. Through this chain a printf-style
 * format with several holes can be applied one argument at a time. The inner functions are passed
 * in by the caller, so no text is formatted here. The rest build JsonObject properties through
 * EquipmentLifecycleSubmodels, test strings or join links, or store context for executed genealogy
 * steps.
 */
using System;
using System.Diagnostics;
using System.Text.Json.Nodes;
using Melronor.Codegen;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class DppTraceabilityEngine
{
  /// <summary>
  /// Outer stage for a three-string curried function: each Invoke applies one argument and hands
  /// the two-argument remainder to CurriedStringFunctionAlt, so the last two strings are applied
  /// through that type.
  /// </summary>
  [Serializable]
  internal sealed class PrintfFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    /// <summary>
    /// The wrapped function, set once by the constructor. The attribute only hides it from debugger
    /// variable windows and has no effect at run time.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;
    [DebuggerNonUserCode]
    internal PrintfFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
    {
      this.clo1 = clo1;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
    {
      // Applying the first argument here does no formatting yet; it only yields the next partially
      // applied stage.
      FSharpFunc<string, FSharpFunc<string, string>> clo = this.clo1.Invoke(arg10);
      return new DppTraceabilityEngine.CurriedStringFunctionAlt(clo);
    }
  }

  /// <summary>
  /// Stateless string filter, usable wherever an FSharpFunc&lt;string, bool&gt; is expected, for
  /// example a filter over a sequence of strings.
  /// </summary>
  [Serializable]
  internal sealed class NonEmptyPredicate : FSharpFunc<string, bool>
  {
    [DebuggerNonUserCode]
    internal NonEmptyPredicate()
    {
    }

    /// <summary>
    /// Ordinal comparison against the empty literal. Only an exact empty string returns false; null
    /// is not equal to it, so null returns true.
    /// </summary>
    public override bool Invoke(string s) => !string.Equals(s, "");

    /// <summary>
    /// One shared instance is enough because the class holds no state.
    /// </summary>
    internal static readonly DppTraceabilityEngine.NonEmptyPredicate Instance = new DppTraceabilityEngine.NonEmptyPredicate();
  }

  /// <summary>
  /// Last stage behind NameplateTitleFormatter: it forwards the final argument unchanged to the
  /// captured one-argument function.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncAdapter : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo2;
    [DebuggerNonUserCode]
    internal StringFuncAdapter(FSharpFunc<string, string> clo2)
    {
      this.clo2 = clo2;
    }

    public override string Invoke(string arg20) => this.clo2.Invoke(arg20);
  }

  /// <summary>
  /// Two-string curried adapter. Applying the first string returns a StringFuncAdapter that is
  /// waiting for the second.
  /// </summary>
  [Serializable]
  internal sealed class NameplateTitleFormatter : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo1;
    [DebuggerNonUserCode]
    internal NameplateTitleFormatter(FSharpFunc<string, FSharpFunc<string, string>> clo1)
    {
      this.clo1 = clo1;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> clo = this.clo1.Invoke(arg10);
      return new DppTraceabilityEngine.StringFuncAdapter(clo);
    }
  }

  /// <summary>
  /// Last stage behind ProjectLabelFormatter. It simply forwards to the captured function.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncRelay : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo2;
    [DebuggerNonUserCode]
    internal StringFuncRelay(FSharpFunc<string, string> clo2)
    {
      this.clo2 = clo2;
    }

    public override string Invoke(string arg20) => this.clo2.Invoke(arg20);
  }

  /// <summary>
  /// Same two-stage shape as NameplateTitleFormatter, but its second stage is a StringFuncRelay.
  /// </summary>
  [Serializable]
  internal sealed class ProjectLabelFormatter : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo1;
    [DebuggerNonUserCode]
    internal ProjectLabelFormatter(FSharpFunc<string, FSharpFunc<string, string>> clo1)
    {
      this.clo1 = clo1;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> clo = this.clo1.Invoke(arg10);
      return new DppTraceabilityEngine.StringFuncRelay(clo);
    }
  }

  /// <summary>
  /// Maps a specification code to a JsonObject through EquipmentLifecycleSubmodels.rawProp. That
  /// call gets an empty first argument, an absent option (null is how F# represents None), a fixed
  /// URI constant, the xs:string value type, and specCode as the last argument.
  /// </summary>
  [Serializable]
  internal sealed class SpecificationRefFactory : FSharpFunc<string, JsonObject>
  {
    [DebuggerNonUserCode]
    internal SpecificationRefFactory()
    {
    }

    public override JsonObject Invoke(string specCode) => EquipmentLifecycleSubmodels.rawProp("", (FSharpOption<string>) null, "https://admin-shell.io/idta/cds/contentSpecificationId/1", "xs:string", specCode);

    /// <summary>
    /// Stateless, so a single shared instance serves every call.
    /// </summary>
    internal static readonly DppTraceabilityEngine.SpecificationRefFactory Instance = new DppTraceabilityEngine.SpecificationRefFactory();
  }

  /// <summary>
  /// Last stage behind DppMetadataTitleFormatter. It forwards to the captured function.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncWrapper : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo2;
    [DebuggerNonUserCode]
    internal StringFuncWrapper(FSharpFunc<string, string> clo2)
    {
      this.clo2 = clo2;
    }

    public override string Invoke(string arg20) => this.clo2.Invoke(arg20);
  }

  /// <summary>
  /// Two-string curried adapter whose remainder is wrapped in StringFuncWrapper.
  /// </summary>
  [Serializable]
  internal sealed class DppMetadataTitleFormatter : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo1;
    [DebuggerNonUserCode]
    internal DppMetadataTitleFormatter(FSharpFunc<string, FSharpFunc<string, string>> clo1)
    {
      this.clo1 = clo1;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> clo = this.clo1.Invoke(arg10);
      return new DppTraceabilityEngine.StringFuncWrapper(clo);
    }
  }

  /// <summary>
  /// Last stage behind NodeIdFormatter. It takes the string argument after the integer has already
  /// been applied.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncHolder : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo2;
    [DebuggerNonUserCode]
    internal StringFuncHolder(FSharpFunc<string, string> clo2)
    {
      this.clo2 = clo2;
    }

    public override string Invoke(string arg20) => this.clo2.Invoke(arg20);
  }

  /// <summary>
  /// Curried over an int and then a string. Applying the int returns a StringFuncHolder that waits
  /// for the string.
  /// </summary>
  [Serializable]
  internal sealed class NodeIdFormatter : FSharpFunc<int, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<string, string>> clo1;
    [DebuggerNonUserCode]
    internal NodeIdFormatter(FSharpFunc<int, FSharpFunc<string, string>> clo1)
    {
      this.clo1 = clo1;
    }

    public override FSharpFunc<string, string> Invoke(int arg10)
    {
      FSharpFunc<string, string> clo = this.clo1.Invoke(arg10);
      return new DppTraceabilityEngine.StringFuncHolder(clo);
    }
  }

  /// <summary>
  /// Third and last stage of the EntityLabelFormatter chain. It forwards the third string.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncStage : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo3;
    [DebuggerNonUserCode]
    internal StringFuncStage(FSharpFunc<string, string> clo3)
    {
      this.clo3 = clo3;
    }

    public override string Invoke(string arg30) => this.clo3.Invoke(arg30);
  }

  /// <summary>
  /// Middle stage of the EntityLabelFormatter chain: it applies the second string and wraps the
  /// result in StringFuncStage.
  /// </summary>
  [Serializable]
  internal sealed class TwoArgPartial : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo2;
    [DebuggerNonUserCode]
    internal TwoArgPartial(FSharpFunc<string, FSharpFunc<string, string>> clo2)
    {
      this.clo2 = clo2;
    }

    public override FSharpFunc<string, string> Invoke(string arg20)
    {
      FSharpFunc<string, string> clo = this.clo2.Invoke(arg20);
      return new DppTraceabilityEngine.StringFuncStage(clo);
    }
  }

  /// <summary>
  /// Three-string curried adapter. A full call passes through EntityLabelFormatter, then
  /// TwoArgPartial, then StringFuncStage, each applying one argument.
  /// </summary>
  [Serializable]
  internal sealed class EntityLabelFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;
    [DebuggerNonUserCode]
    internal EntityLabelFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
    {
      this.clo1 = clo1;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
    {
      FSharpFunc<string, FSharpFunc<string, string>> clo = this.clo1.Invoke(arg10);
      return new DppTraceabilityEngine.TwoArgPartial(clo);
    }
  }

  /// <summary>
  /// Last stage behind StringPairCurry. It forwards the second string.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncLink : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo2;
    [DebuggerNonUserCode]
    internal StringFuncLink(FSharpFunc<string, string> clo2)
    {
      this.clo2 = clo2;
    }

    public override string Invoke(string arg20) => this.clo2.Invoke(arg20);
  }

  /// <summary>
  /// Two-string adapter that JoinedPartJsonBuilder wraps around the "%s (%s)" formatter, so both
  /// holes can be filled with InvokeFast.
  /// </summary>
  [Serializable]
  internal sealed class StringPairCurry : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo1;
    [DebuggerNonUserCode]
    internal StringPairCurry(FSharpFunc<string, FSharpFunc<string, string>> clo1)
    {
      this.clo1 = clo1;
    }

    public override FSharpFunc<string, string> Invoke(string arg10)
    {
      FSharpFunc<string, string> clo = this.clo1.Invoke(arg10);
      return new DppTraceabilityEngine.StringFuncLink(clo);
    }
  }

  /// <summary>
  /// Turns one component join link and its position into a JSON property. Deriving from
  /// OptimizedClosures lets a caller pass the index and the link in one call rather than one at a
  /// time, as an indexed map over a list of links would.
  /// </summary>
  [Serializable]
  internal sealed class JoinedPartJsonBuilder : OptimizedClosures.FSharpFunc<int, QualityDppCorrelation.ComponentJoinLink, JsonObject>
  {
    [DebuggerNonUserCode]
    internal JoinedPartJsonBuilder()
    {
    }

    public override JsonObject Invoke(int jIdx, QualityDppCorrelation.ComponentJoinLink c)
    {
      // jIdx is zero-based, so one is added before formatting with %02d. For example, jIdx 0 gives
      // "JoinedPart_01" and jIdx 11 gives "JoinedPart_12". From jIdx 99 the number gets wider:
      // "JoinedPart_100".
      string treeNode = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("JoinedPart_%02d")).Invoke(jIdx + 1);
      // Every joined-part property is typed as a plain string.
      string valueType = "xs:string";
      // Fills "%s (%s)" with the child token id and then the component role. For example, child
      // "T-7" with role "housing" gives "T-7 (housing)". The order of arguments to InvokeFast
      // decides which value goes in the parentheses.
      string desc = FSharpFunc<string, string>.InvokeFast<string>((FSharpFunc<string, FSharpFunc<string, string>>) new DppTraceabilityEngine.StringPairCurry(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s (%s)"))), c.ChildTokenId, c.ComponentRole);
      // The indexed name, the value type and the description are passed to arbProp in that order.
      return EquipmentLifecycleSubmodels.arbProp(treeNode, valueType, desc);
    }

    /// <summary>
    /// Stateless, so the same instance is reused for every list of links.
    /// </summary>
    internal static readonly DppTraceabilityEngine.JoinedPartJsonBuilder Instance = new DppTraceabilityEngine.JoinedPartJsonBuilder();
  }

  /// <summary>
  /// Tests whether a join link belongs to the captured genealogy step. It holds one step per
  /// instance, so a new predicate is built for each step being filtered.
  /// </summary>
  [Serializable]
  internal sealed class WorkIdMatchPredicate : FSharpFunc<QualityDppCorrelation.ComponentJoinLink, bool>
  {
    public QualityDppCorrelation.EvaluatedGenealogyStep st;
    [DebuggerNonUserCode]
    internal WorkIdMatchPredicate(QualityDppCorrelation.EvaluatedGenealogyStep st)
    {
      this.st = st;
    }

    /// <summary>
    /// Ordinal, case-sensitive match between the link's JoinWorkId and the step's WorkId. Two null
    /// ids count as equal.
    /// </summary>
    public override bool Invoke(QualityDppCorrelation.ComponentJoinLink c) => string.Equals(c.JoinWorkId, this.st.WorkId);
  }

  /// <summary>
  /// Last stage of the ThreeArgStringCurryOuter chain. It forwards the third string.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncChain : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo3;
    [DebuggerNonUserCode]
    internal StringFuncChain(FSharpFunc<string, string> clo3)
    {
      this.clo3 = clo3;
    }

    public override string Invoke(string arg30) => this.clo3.Invoke(arg30);
  }

  /// <summary>
  /// Middle stage: it applies the second string and wraps the result in StringFuncChain.
  /// </summary>
  [Serializable]
  internal sealed class StringPairPartial : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo2;
    [DebuggerNonUserCode]
    internal StringPairPartial(FSharpFunc<string, FSharpFunc<string, string>> clo2)
    {
      this.clo2 = clo2;
    }

    public override FSharpFunc<string, string> Invoke(string arg20)
    {
      FSharpFunc<string, string> clo = this.clo2.Invoke(arg20);
      return new DppTraceabilityEngine.StringFuncChain(clo);
    }
  }

  /// <summary>
  /// Three-string curried adapter chained through StringPairPartial and then StringFuncChain.
  /// </summary>
  [Serializable]
  internal sealed class ThreeArgStringCurryOuter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;
    [DebuggerNonUserCode]
    internal ThreeArgStringCurryOuter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
    {
      this.clo1 = clo1;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
    {
      FSharpFunc<string, FSharpFunc<string, string>> clo = this.clo1.Invoke(arg10);
      return new DppTraceabilityEngine.StringPairPartial(clo);
    }
  }

  /// <summary>
  /// Last stage of the IndexedCurryStep chain. It forwards the final string.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncNode : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo3;
    [DebuggerNonUserCode]
    internal StringFuncNode(FSharpFunc<string, string> clo3)
    {
      this.clo3 = clo3;
    }

    public override string Invoke(string arg30) => this.clo3.Invoke(arg30);
  }

  /// <summary>
  /// Middle stage of the IndexedCurryStep chain. It applies the first string after the int.
  /// </summary>
  [Serializable]
  internal sealed class StringPairCurryRelay : FSharpFunc<string, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo2;
    [DebuggerNonUserCode]
    internal StringPairCurryRelay(FSharpFunc<string, FSharpFunc<string, string>> clo2)
    {
      this.clo2 = clo2;
    }

    public override FSharpFunc<string, string> Invoke(string arg20)
    {
      FSharpFunc<string, string> clo = this.clo2.Invoke(arg20);
      return new DppTraceabilityEngine.StringFuncNode(clo);
    }
  }

  /// <summary>
  /// Curried over an int and then two strings: int, then StringPairCurryRelay, then StringFuncNode.
  /// </summary>
  [Serializable]
  internal sealed class IndexedCurryStep : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> clo1;
    [DebuggerNonUserCode]
    internal IndexedCurryStep(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
    {
      this.clo1 = clo1;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(int arg10)
    {
      FSharpFunc<string, FSharpFunc<string, string>> clo = this.clo1.Invoke(arg10);
      return new DppTraceabilityEngine.StringPairCurryRelay(clo);
    }
  }

  /// <summary>
  /// Last stage behind IndexedIntCurry. It forwards the second int.
  /// </summary>
  [Serializable]
  internal sealed class IndexedStringFunc : FSharpFunc<int, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, string> clo2;
    [DebuggerNonUserCode]
    internal IndexedStringFunc(FSharpFunc<int, string> clo2)
    {
      this.clo2 = clo2;
    }

    public override string Invoke(int arg20) => this.clo2.Invoke(arg20);
  }

  /// <summary>
  /// Curried over two ints. Applying the first returns an IndexedStringFunc that waits for the
  /// second.
  /// </summary>
  [Serializable]
  internal sealed class IndexedIntCurry : FSharpFunc<int, FSharpFunc<int, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<int, string>> clo1;
    [DebuggerNonUserCode]
    internal IndexedIntCurry(FSharpFunc<int, FSharpFunc<int, string>> clo1)
    {
      this.clo1 = clo1;
    }

    public override FSharpFunc<int, string> Invoke(int arg10)
    {
      FSharpFunc<int, string> clo = this.clo1.Invoke(arg10);
      return new DppTraceabilityEngine.IndexedStringFunc(clo);
    }
  }

  /// <summary>
  /// Last stage of the IndexedNestedCurry chain. It forwards the trailing string.
  /// </summary>
  [Serializable]
  internal sealed class StringFuncTail : FSharpFunc<string, string>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo3;
    [DebuggerNonUserCode]
    internal StringFuncTail(FSharpFunc<string, string> clo3)
    {
      this.clo3 = clo3;
    }

    public override string Invoke(string arg30) => this.clo3.Invoke(arg30);
  }

  /// <summary>
  /// Middle stage: it applies the second int and wraps the remainder in StringFuncTail.
  /// </summary>
  [Serializable]
  internal sealed class IndexedStringPartial : FSharpFunc<int, FSharpFunc<string, string>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<string, string>> clo2;
    [DebuggerNonUserCode]
    internal IndexedStringPartial(FSharpFunc<int, FSharpFunc<string, string>> clo2)
    {
      this.clo2 = clo2;
    }

    public override FSharpFunc<string, string> Invoke(int arg20)
    {
      FSharpFunc<string, string> clo = this.clo2.Invoke(arg20);
      return new DppTraceabilityEngine.StringFuncTail(clo);
    }
  }

  /// <summary>
  /// Curried over two ints and then a string. Each stage applies one argument and passes the rest
  /// on.
  /// </summary>
  [Serializable]
  internal sealed class IndexedNestedCurry : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> clo1;
    [DebuggerNonUserCode]
    internal IndexedNestedCurry(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> clo1)
    {
      this.clo1 = clo1;
    }

    public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(int arg10)
    {
      FSharpFunc<int, FSharpFunc<string, string>> clo = this.clo1.Invoke(arg10);
      return new DppTraceabilityEngine.IndexedStringPartial(clo);
    }
  }

  [Serializable]
  internal sealed partial class ExecutedStepMapper : OptimizedClosures.FSharpFunc<int, QualityDppCorrelation.EvaluatedGenealogyStep, JsonObject>
  {
    /// <summary>
    /// Context for turning an indexed genealogy step into JSON. Every field is assigned once by the
    /// constructor and read for each step mapped.
    /// </summary>
    public string facilityAssetUri;
    public string srcHash;
    public DppTraceabilityEngine.DppGovernanceOptions Governance;
    /// <summary>
    /// Optional ids, where null means None in F#. Code that reads them has to handle the absent
    /// case.
    /// </summary>
    public FSharpOption<string> equipShellIdOpt;
    public FSharpOption<string> equipSeqSmIdOpt;
    /// <summary>
    /// The passport whose steps are being mapped.
    /// </summary>
    public QualityDppCorrelation.TracedProductPassport Passport;
    public string facId;
    /// <summary>
    /// Copies each argument into its field unchanged. gov is stored as Governance and p as
    /// Passport.
    /// </summary>
    [DebuggerNonUserCode]
    internal ExecutedStepMapper(
      string facilityAssetUri,
      string srcHash,
      DppTraceabilityEngine.DppGovernanceOptions gov,
      FSharpOption<string> equipShellIdOpt,
      FSharpOption<string> equipSeqSmIdOpt,
      QualityDppCorrelation.TracedProductPassport p,
      string facId)
    {
      this.facilityAssetUri = facilityAssetUri;
      this.srcHash = srcHash;
      this.Governance = gov;
      this.equipShellIdOpt = equipShellIdOpt;
      this.equipSeqSmIdOpt = equipSeqSmIdOpt;
      this.Passport = p;
      this.facId = facId;
    }
  }
}
