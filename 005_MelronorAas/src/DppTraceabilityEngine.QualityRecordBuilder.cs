/*
 * Turns one SPC quality outcome into a JSON submodel element collection, and supplies small F#
 * function objects used by the traceability engine. QualityRecordBuilder takes a zero-based index
 * and an outcome. It gathers property objects in a fixed order and wraps them with rawSmc under a
 * numbered short id. Each StringFuncCurry class and formatter takes one string, calls its wrapped
 * function with it, and wraps the partial result in the next class down the chain, until a
 * StringFuncAdapter forwards the final argument. The other classes are single-argument closures: a
 * severity filter, a passport matcher, a fixed-identifier property builder and an asset-path
 * builder over captured governance options.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text.Json.Nodes;
using Melronor.Codegen;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Aas
{
  public static partial class DppTraceabilityEngine
  {
    internal sealed partial class QualityRecordBuilder : OptimizedClosures.FSharpFunc<int, QualityDppCorrelation.QualitySpcOutcome, JsonObject>
    {
      /// <summary>
      /// Builds the collection for outcome q at position qIdx. As an OptimizedClosures two-argument
      /// function, it lets callers pass both arguments in one call instead of applying them one at
      /// a time.
      /// </summary>
      public override JsonObject Invoke(int qIdx, QualityDppCorrelation.QualitySpcOutcome q)
      {
        // The timing flag is true when the stage is exactly INLINE_TIMING_GAUGE (ordinal,
        // case-sensitive) or the characteristic name ends in Ms in any letter case. So CycleTimeMs
        // and cycletimeMS qualify while CycleTime does not; the flag is used only by
        // measurementProp below.
        var isTimingMs =
          string.Equals(q.InspectionStage, "INLINE_TIMING_GAUGE") ||
          q.CharacteristicName.EndsWith("Ms", StringComparison.OrdinalIgnoreCase);

        // These four string properties are always present and always come first. The list order is
        // the order of elements in the resulting collection, so inserting earlier changes the
        // output layout.
        var props = new List<JsonObject>
        {
          EquipmentLifecycleSubmodels.arbProp("InspectionId", "xs:string", q.InspectionId),
          EquipmentLifecycleSubmodels.arbProp("CharacteristicName", "xs:string", q.CharacteristicName),
          EquipmentLifecycleSubmodels.arbProp("InspectionStage", "xs:string", q.InspectionStage),
          EquipmentLifecycleSubmodels.arbProp("Verdict", "xs:string", q.Verdict)
        };

        // Optional numeric fields are visited in a fixed order, so present values appear as
        // MeasuredValue, TargetValue, LowerSpecLimit, UpperSpecLimit. Absent ones are left out
        // entirely rather than written as empty properties.
        foreach (var (name, value) in new[]
                 {
                   ("MeasuredValue", q.MeasuredValueOpt),
                   ("TargetValue", q.TargetValueOpt),
                   ("LowerSpecLimit", q.LowerSpecLimitOpt),
                   ("UpperSpecLimit", q.UpperSpecLimitOpt)
                 })
        {
          // An F# None option is represented as null, so this null test is the absence check, and
          // Value is read only after it passes.
          if (value != null)
          {
            // Every present value goes through measurementProp with the same timing flag, so the
            // measured value and all limits of one record are handled alike.
            props.Add(DppTraceabilityEngine.measurementProp(isTimingMs, name, value.Value));
          }
        }

        // Z-score and Cpk are independent: either, both or neither may be emitted. Each is typed
        // xs:double and rendered through fmtDouble rather than the default number formatting.
        if (q.SpcZScoreOpt != null)
        {
          props.Add(EquipmentLifecycleSubmodels.arbProp("SpcZScore", "xs:double",
            DppTraceabilityEngine.fmtDouble(q.SpcZScoreOpt.Value)));
        }

        if (q.SpcCpkOpt != null)
        {
          props.Add(EquipmentLifecycleSubmodels.arbProp("SpcCpk", "xs:double",
            DppTraceabilityEngine.fmtDouble(q.SpcCpkOpt.Value)));
        }

        // SpcRuleViolation is written unconditionally, whatever its content, so every record
        // carries this element between the SPC numbers and the optional defect code.
        props.Add(EquipmentLifecycleSubmodels.arbProp("SpcRuleViolation", "xs:string", q.SpcRuleViolation));

        // DefectCode is added only when it differs from the empty string. string.Equals returns
        // false for a null DefectCode, so a null code still reaches the add.
        if (!string.Equals(q.DefectCode, ""))
        {
          props.Add(EquipmentLifecycleSubmodels.arbProp("DefectCode", "xs:string", q.DefectCode));
        }

        // EvidenceUri is always the last property in the collection.
        props.Add(EquipmentLifecycleSubmodels.arbProp("EvidenceUri", "xs:string", q.EvidenceUri));

        // The short id uses a one-based counter padded to at least three digits: qIdx 0 gives
        // Insp_001, qIdx 41 gives Insp_042, and qIdx 999 gives Insp_1000, since the width is a
        // minimum, not a cap. Next come the characteristic name as the optional second argument, a
        // fixed semantic reference, and the properties converted to an F# list in the same order.
        return
          EquipmentLifecycleSubmodels.rawSmc(
            PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit,
                string, string, int>("Insp_%03d")).Invoke(qIdx + 1),
            FSharpOption<string>.Some(q.CharacteristicName),
            "https://admin-shell.io/SMT/General/Arbitrary",
            ListModule.OfSeq<JsonObject>(props));
      }

      /// <summary>
      /// The builder has no fields, so this one shared instance can serve every call.
      /// </summary>
      internal static readonly QualityRecordBuilder Instance = new QualityRecordBuilder();
    }

    /// <summary>
    /// Last link of the chain started by StringFuncCurry5. It takes the final string and returns
    /// the wrapped function's result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncAdapter1 : FSharpFunc<string, string>
    {
      /// <summary>
      /// Function still waiting for its last argument, assigned by the constructor.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFuncAdapter1(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg)
      {
        return Inner.Invoke(arg);
      }
    }

    /// <summary>
    /// Two-string step: applying one string to Inner gives a one-argument function, which is
    /// wrapped in StringFuncAdapter1.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal StringFuncCurry2(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        var next = Inner.Invoke(arg);
        return new StringFuncAdapter1(next);
      }
    }

    /// <summary>
    /// Three-string step: applying one string gives a partial function, which is wrapped in
    /// StringFuncCurry2.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      [DebuggerNonUserCode]
      internal StringFuncCurry3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
      {
        var next = Inner.Invoke(arg);
        return new StringFuncCurry2(next);
      }
    }

    /// <summary>
    /// Four-string step: applying one string gives a partial function, which is wrapped in
    /// StringFuncCurry3.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

      [DebuggerNonUserCode]
      internal StringFuncCurry4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
      {
        var next = Inner.Invoke(arg);
        return new StringFuncCurry3(next);
      }
    }

    /// <summary>
    /// Entry of a five-string chain that runs StringFuncCurry5, StringFuncCurry4, StringFuncCurry3,
    /// StringFuncCurry2, StringFuncAdapter1. Each Invoke allocates a new wrapper, and the final
    /// string is whatever the innermost wrapped function returns.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry5 : FSharpFunc<string,
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

      [DebuggerNonUserCode]
      internal StringFuncCurry5(FSharpFunc<string,
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        Invoke(string arg)
      {
        // Applying the first argument here only narrows the function. No string is produced until
        // all five arguments have been supplied.
        var next = Inner.Invoke(arg);
        return new StringFuncCurry4(next);
      }
    }

    /// <summary>
    /// Wraps a single string as an xs:string property tagged with a fixed semantic identifier. The
    /// first two rawProp arguments are the same constants on every call, so only the value varies.
    /// </summary>
    [Serializable]
    internal sealed class FixedIdentifierProperty : FSharpFunc<string, JsonObject>
    {
      [DebuggerNonUserCode]
      internal FixedIdentifierProperty()
      {
      }

      public override JsonObject Invoke(string ph)
      {
        return EquipmentLifecycleSubmodels.rawProp("", null, "0173-1#02-ABG858#003", "xs:string", ph);
      }

      /// <summary>
      /// Stateless, so one shared instance is reused.
      /// </summary>
      internal static readonly FixedIdentifierProperty Instance = new FixedIdentifierProperty();
    }

    /// <summary>
    /// End of the DescriptionFormatter chain; it forwards the fourth string to the wrapped
    /// function.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncAdapter2 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFuncAdapter2(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg)
      {
        return Inner.Invoke(arg);
      }
    }

    /// <summary>
    /// Two-string step of the DescriptionFormatter chain, handing its partial result to
    /// StringFuncAdapter2.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry6 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal StringFuncCurry6(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        var next = Inner.Invoke(arg);
        return new StringFuncAdapter2(next);
      }
    }

    /// <summary>
    /// Three-string step of the DescriptionFormatter chain, handing its partial result to
    /// StringFuncCurry6.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry7 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      [DebuggerNonUserCode]
      internal StringFuncCurry7(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
      {
        var next = Inner.Invoke(arg);
        return new StringFuncCurry6(next);
      }
    }

    /// <summary>
    /// Four-string chain that runs DescriptionFormatter, StringFuncCurry7, StringFuncCurry6,
    /// StringFuncAdapter2. The text returned is exactly what Inner produces once all four strings
    /// have been applied; none of the wrappers changes it.
    /// </summary>
    [Serializable]
    internal sealed class DescriptionFormatter : FSharpFunc<string,
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

      [DebuggerNonUserCode]
      internal DescriptionFormatter(FSharpFunc<string,
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        Invoke(string arg)
      {
        var next = Inner.Invoke(arg);
        return new StringFuncCurry7(next);
      }
    }

    /// <summary>
    /// Keeps diagnostics whose Severity equals error in any letter case, so Error and ERROR pass
    /// and warning does not. Severity is read with an instance call, so a null Severity throws
    /// NullReferenceException instead of returning false.
    /// </summary>
    [Serializable]
    internal sealed class ErrorSeverityFilter : FSharpFunc<Diagnostic, bool>
    {
      [DebuggerNonUserCode]
      internal ErrorSeverityFilter()
      {
      }

      public override bool Invoke(Diagnostic d)
      {
        return d.Severity.Equals("error", StringComparison.OrdinalIgnoreCase);
      }

      /// <summary>
      /// Stateless, so one shared instance is reused.
      /// </summary>
      internal static readonly ErrorSeverityFilter Instance = new ErrorSeverityFilter();
    }

    /// <summary>
    /// Final link after StringFuncCurry9; it forwards the second string.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncAdapter3 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFuncAdapter3(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg)
      {
        return Inner.Invoke(arg);
      }
    }

    /// <summary>
    /// Two-string chain: the first argument yields a partial function, wrapped in
    /// StringFuncAdapter3.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry9 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal StringFuncCurry9(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        var next = Inner.Invoke(arg);
        return new StringFuncAdapter3(next);
      }
    }

    /// <summary>
    /// Matches a traced passport against one captured key, checking TokenId first and falling back
    /// to ProductKey. Both comparisons are ordinal, so case and culture matter: wanted ABC matches
    /// a TokenId of ABC but not abc.
    /// </summary>
    [Serializable]
    internal sealed class PassportMatchPredicate : FSharpFunc<Melronor.Codegen.QualityDppCorrelation.TracedProductPassport, bool>
    {
      /// <summary>
      /// Key supplied at construction; each predicate instance tests against its own value.
      /// </summary>
      public string wanted;

      [DebuggerNonUserCode]
      internal PassportMatchPredicate(string wanted)
      {
        this.wanted = wanted;
      }

      public override bool Invoke(Melronor.Codegen.QualityDppCorrelation.TracedProductPassport p)
      {
        var wanted = this.wanted;
        if (p.TokenId.Equals(wanted, StringComparison.Ordinal))
        {
          return true;
        }

        // Reached only when TokenId does not match; returns true for a ProductKey match and false
        // otherwise.
        return p.ProductKey.Equals(wanted, StringComparison.Ordinal);
      }
    }

    /// <summary>
    /// Final link after StringFuncCurry10; it forwards the second string.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncAdapter4 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFuncAdapter4(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg)
      {
        return Inner.Invoke(arg);
      }
    }

    /// <summary>
    /// Two-string chain: the first argument yields a partial function, wrapped in
    /// StringFuncAdapter4.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry10 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal StringFuncCurry10(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        var next = Inner.Invoke(arg);
        return new StringFuncAdapter4(next);
      }
    }

    /// <summary>
    /// Final link after StringFuncCurry11; it forwards the second string.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncAdapter5 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFuncAdapter5(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg)
      {
        return Inner.Invoke(arg);
      }
    }

    /// <summary>
    /// Two-string chain: the first argument yields a partial function, wrapped in
    /// StringFuncAdapter5.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry11 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal StringFuncCurry11(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        var next = Inner.Invoke(arg);
        return new StringFuncAdapter5(next);
      }
    }

    /// <summary>
    /// End of the ProductPathFormatter chain; it forwards the fourth string.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncAdapter6 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFuncAdapter6(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg)
      {
        return Inner.Invoke(arg);
      }
    }

    /// <summary>
    /// Two-string step of the ProductPathFormatter chain, handing its partial result to
    /// StringFuncAdapter6.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry12 : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal StringFuncCurry12(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        var next = Inner.Invoke(arg);
        return new StringFuncAdapter6(next);
      }
    }

    /// <summary>
    /// Three-string step of the ProductPathFormatter chain, handing its partial result to
    /// StringFuncCurry12.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncCurry13 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

      [DebuggerNonUserCode]
      internal StringFuncCurry13(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
      {
        var next = Inner.Invoke(arg);
        return new StringFuncCurry12(next);
      }
    }

    /// <summary>
    /// Four-string chain that runs ProductPathFormatter, StringFuncCurry13, StringFuncCurry12,
    /// StringFuncAdapter6. The result string comes unchanged from Inner after the fourth argument.
    /// </summary>
    [Serializable]
    internal sealed class ProductPathFormatter : FSharpFunc<string,
      FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string,
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

      [DebuggerNonUserCode]
      internal ProductPathFormatter(FSharpFunc<string,
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        Invoke(string arg)
      {
        var next = Inner.Invoke(arg);
        return new StringFuncCurry13(next);
      }
    }

    /// <summary>
    /// Closure that fixes the governance options and project segment, so that a passport alone
    /// yields its asset path through BuildAssetPath. Both captured values are shared by every call
    /// on this instance.
    /// </summary>
    [Serializable]
    internal sealed class PassportIdentifierFunc : FSharpFunc<Melronor.Codegen.QualityDppCorrelation.TracedProductPassport, string>
    {
      /// <summary>
      /// Public and assignable, so a change here affects later calls on the same instance.
      /// </summary>
      public DppTraceabilityEngine.DppGovernanceOptions Governance;
      public string projectSegment;

      [DebuggerNonUserCode]
      internal PassportIdentifierFunc(
        DppTraceabilityEngine.DppGovernanceOptions gov,
        string projectSegment)
      {
        this.Governance = gov;
        this.projectSegment = projectSegment;
      }

      public override string Invoke(Melronor.Codegen.QualityDppCorrelation.TracedProductPassport p)
      {
        return DppTraceabilityEngine.BuildAssetPath(this.Governance, this.projectSegment, p);
      }
    }

    [Serializable]
    internal sealed class StringFuncAdapter7 : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> Inner;

      [DebuggerNonUserCode]
      internal StringFuncAdapter7(FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }

      public override string Invoke(string arg)
      {
        return Inner.Invoke(arg);
      }
    }

    /// <summary>
    /// Two-string chain: the first argument produces a partial function wrapped in
    /// StringFuncAdapter7, which forwards the second argument and returns the wrapped result
    /// unchanged.
    /// </summary>
    [Serializable]
    internal sealed class ShellIdFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> Inner;

      [DebuggerNonUserCode]
      internal ShellIdFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg)
      {
        var next = Inner.Invoke(arg);
        return new StringFuncAdapter7(next);
      }
    }
  }
}
