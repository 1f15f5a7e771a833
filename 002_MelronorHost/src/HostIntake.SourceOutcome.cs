/*
 * Defines the SourceOutcome record, which bundles a source intake JSON object, a next-action
 * string, a JSON array of next calls and a list of guidance objects, and gives it equality and
 * hashing over those four values. Also defines small function objects that can stand in wherever
 * F# functions are expected. A chain of wrappers applies a six-argument function to its arguments
 * one at a time. Converters turn ints, strings, findings and rule tuples into JsonNode values.
 * Predicates filter findings, rows, works, rounds and request pairs. Stateless ones are shared
 * through a static Instance; the others keep the value they compare against in a field set by
 * their constructor.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Text.Json.Nodes;
using Melronor.Ir;

namespace Melronor.Host
{
  public static partial class HostIntake
  {
    /// <summary>
    /// Immutable F# record: each field is set once by the constructor. Equality and hashing cover
    /// all four fields, so two outcomes built from equal parts compare equal and hash alike.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SourceOutcome : IEquatable<HostIntake.SourceOutcome>, IStructuralEquatable
    {
      /// <summary>
      /// Backing value for SourceIntake; the other three fields back SourceNextAction,
      /// SourceNextCalls and Guidance in the same way.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly JsonObject intake2;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly string nextAction;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly JsonArray nextCalls2;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly FSharpList<JsonObject> guidanceList;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public JsonObject SourceIntake
      {
        [DebuggerNonUserCode]
        get
        {
          return this.intake2;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public string SourceNextAction
      {
        [DebuggerNonUserCode]
        get
        {
          return this.nextAction;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public JsonArray SourceNextCalls
      {
        [DebuggerNonUserCode]
        get
        {
          return this.nextCalls2;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public FSharpList<JsonObject> Guidance
      {
        [DebuggerNonUserCode]
        get
        {
          return this.guidanceList;
        }
      }

      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(HostIntake.SourceOutcome))]
      public SourceOutcome(JsonObject sourceIntake, string sourceNextAction, JsonArray sourceNextCalls, FSharpList<JsonObject> guidance)
      {
        this.intake2 = sourceIntake;
        this.nextAction = sourceNextAction;
        this.nextCalls2 = sourceNextCalls;
        this.guidanceList = guidance;
      }

      public override string ToString()
      {
        // "%+A" prints the record in F# structured form with its field names, nesting into the
        // JSON values and the guidance list.
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HostIntake.SourceOutcome, string>>(new PrintfFormat<FSharpFunc<HostIntake.SourceOutcome, string>, Unit, string, string, HostIntake.SourceOutcome>("%+A")).Invoke(this);
      }

      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          int hash = 0;
          // Fields are mixed in reverse order (guidance, next calls, next action, intake). Each
          // step adds the field hash and the running hash shifted left by 6 and right by 2, then
          // adds a fixed constant. With hash starting at 0, this first step gives the constant
          // plus the guidance hash. Reordering these steps changes every hash value.
          hash = -1640531527 + ((this.guidanceList.GetHashCode(comp) + (hash << 6)) + (hash >> 2));
          hash = -1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<JsonArray>(comp, this.nextCalls2) + (hash << 6)) + (hash >> 2));
          int seed = -1640531527;
          string text = this.nextAction;
          int textHash;
          // A null next action hashes as 0 instead of throwing, so records built with a null
          // action can still be hashed.
          if (text == null)
          {
            textHash = 0;
          }
          else
          {
            // The string hash is taken directly, not through comp, matching the ordinal
            // string.Equals used for this field in both Equals overloads.
            textHash = text.GetHashCode();
          }
          hash = seed + ((textHash + (hash << 6)) + (hash >> 2));
          hash = -1640531527 + ((LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<JsonObject>(comp, this.intake2) + (hash << 6)) + (hash >> 2));
          return hash;
        }
        // Reached only if the instance test above fails.
        return 0;
      }

      public override sealed int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      public bool Equals(HostIntake.SourceOutcome obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            // Compares in field order and stops at the first mismatch, so later fields are not
            // examined once an earlier one differs. The JSON fields go through comp; the action
            // string is compared ordinally.
            if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonObject>(comp, this.intake2, obj.intake2))
            {
              if (string.Equals(this.nextAction, obj.nextAction))
              {
                if (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonArray>(comp, this.nextCalls2, obj.nextCalls2))
                {
                  FSharpList<JsonObject> guidance = this.guidanceList;
                  FSharpList<JsonObject> otherGuidance = obj.guidanceList;
                  // Guidance is compared element by element through the F# list's own structural
                  // Equals, using the same comp.
                  return guidance.Equals(otherGuidance, comp);
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        // Reached only if the instance test fails: equal when obj is also null.
        return !(obj != null);
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        HostIntake.SourceOutcome self = this;
        object other = obj;
        // Any object that is not a SourceOutcome, including null, is unequal rather than an error.
        if (other is HostIntake.SourceOutcome)
        {
          HostIntake.SourceOutcome outcome = (HostIntake.SourceOutcome)other;
          return self.Equals(outcome, comp);
        }
        return false;
      }

      public bool Equals(HostIntake.SourceOutcome obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            // Same field order as the comparer overload, but uses F# generic equality with no
            // external comparer. This is the path taken by Equals(object) and by IEquatable
            // callers.
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<JsonObject>(this.intake2, obj.intake2))
            {
              if (string.Equals(this.nextAction, obj.nextAction))
              {
                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<JsonArray>(this.nextCalls2, obj.nextCalls2))
                {
                  // The guidance lists are compared with the same generic equality, which walks
                  // both lists element by element.
                  return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<JsonObject>>(this.guidanceList, obj.guidanceList);
                }
                return false;
              }
              return false;
            }
            return false;
          }
          return false;
        }
        return !(obj != null);
      }

      public override sealed bool Equals(object obj)
      {
        object other = obj;
        if (other is HostIntake.SourceOutcome)
        {
          HostIntake.SourceOutcome outcome = (HostIntake.SourceOutcome)other;
          return this.Equals(outcome);
        }
        return false;
      }
    }

    internal sealed partial class IntToStringFunc2 : FSharpFunc<int, string>
    {
      [DebuggerNonUserCode]
      internal IntToStringFunc2(FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      /// <summary>
      /// Last link of the curried chain: applies InnerFunc to the final int and returns its string.
      /// </summary>
      public override string Invoke(int value)
      {
        return this.InnerFunc.Invoke(value);
      }
    }

    [Serializable]
    internal sealed class StringToIntStringWrapper : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> inner;

      [DebuggerNonUserCode]
      internal StringToIntStringWrapper(FSharpFunc<string, FSharpFunc<int, string>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Applies the wrapped function to this string and wraps the int-to-string remainder, so the
      /// last argument is also routed through a wrapper.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> func = this.inner.Invoke(value);
        return new HostIntake.IntToStringFunc2(func);
      }
    }

    [Serializable]
    internal sealed class StringStringToIntStringWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> inner;

      [DebuggerNonUserCode]
      internal StringStringToIntStringWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Peels one string argument and hands the rest to StringToIntStringWrapper.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<int, string>> func = this.inner.Invoke(value);
        return new HostIntake.StringToIntStringWrapper(func);
      }
    }

    [Serializable]
    internal sealed class ThreeStringToIntStringWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> inner;

      [DebuggerNonUserCode]
      internal ThreeStringToIntStringWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Peels one string argument and hands the rest to StringStringToIntStringWrapper.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Invoke(string value)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> func = this.inner.Invoke(value);
        return new HostIntake.StringStringToIntStringWrapper(func);
      }
    }

    [Serializable]
    internal sealed class IntThreeStringWrapper : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> inner;

      [DebuggerNonUserCode]
      internal IntThreeStringWrapper(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Peels the int argument and hands the three-string remainder to
      /// ThreeStringToIntStringWrapper.
      /// </summary>
      public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> Invoke(int value)
      {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>> func = this.inner.Invoke(value);
        return new HostIntake.ThreeStringToIntStringWrapper(func);
      }
    }

    [Serializable]
    internal sealed class StringIntThreeStringWrapper : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>> inner;

      [DebuggerNonUserCode]
      internal StringIntThreeStringWrapper(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>>> inner)
      {
        this.inner = inner;
      }

      /// <summary>
      /// Outermost link: taking arguments in the order string, int, string, string, string, int
      /// returns a string. Each Invoke applies one argument, so a call with all six arguments
      /// passes through six wrappers.
      /// </summary>
      public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> Invoke(string value)
      {
        FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>> func = this.inner.Invoke(value);
        return new HostIntake.IntThreeStringWrapper(func);
      }
    }

    [Serializable]
    internal sealed class IntToJsonNodeConverter : FSharpFunc<int, JsonNode>
    {
      /// <summary>
      /// Shared stateless instance; the same applies to every other static Instance in this file.
      /// </summary>
      internal static readonly HostIntake.IntToJsonNodeConverter Instance = new HostIntake.IntToJsonNodeConverter();

      [DebuggerNonUserCode]
      internal IntToJsonNodeConverter()
      {
      }

      public override JsonNode Invoke(int value)
      {
        JsonNodeOptions? options = default(JsonNodeOptions?);
        // Passing null options creates the value with default node options. The same holds for the
        // string converter and the rule-tuple converter.
        return JsonValue.Create(value, options);
      }
    }

    [Serializable]
    internal sealed class ErrorFindingPredicate : FSharpFunc<HostIntake.Finding, bool>
    {
      internal static readonly HostIntake.ErrorFindingPredicate Instance = new HostIntake.ErrorFindingPredicate();

      [DebuggerNonUserCode]
      internal ErrorFindingPredicate()
      {
      }

      public override bool Invoke(HostIntake.Finding f)
      {
        // Exact, case-sensitive match on "error": "Error" or a null severity yields false.
        return string.Equals(f.severityText, "error");
      }
    }

    [Serializable]
    internal sealed class RowSystemPredicate2 : FSharpFunc<HostIntake.Row, bool>
    {
      public string system;

      [DebuggerNonUserCode]
      internal RowSystemPredicate2(string system)
      {
        this.system = system;
      }

      public override bool Invoke(HostIntake.Row c)
      {
        // Keeps rows whose "sys" string, read through ReadString, equals the captured system
        // exactly.
        return string.Equals(HostIntake.ReadString(c, "sys"), this.system);
      }
    }

    [Serializable]
    internal sealed class WorkMatchesRoundPredicate : FSharpFunc<IrWork, bool>
    {
      public HostIntake.ApiRound row;

      [DebuggerNonUserCode]
      internal WorkMatchesRoundPredicate(HostIntake.ApiRound row)
      {
        this.row = row;
      }

      public override bool Invoke(IrWork w)
      {
        // A work matches its round either by identical id or by an id ending in "." plus the key.
        // For key "pump", ids "pump" and "plant.pump" match, but "plantpump" does not, because of
        // the required dot.
        if (string.Equals(w.Id, this.row.commandWorkKey))
        {
          return true;
        }
        // Ordinal comparison, so case and culture settings never make two different ids match.
        return w.Id.EndsWith("." + this.row.commandWorkKey, StringComparison.Ordinal);
      }
    }

    [Serializable]
    internal sealed class AutoRoundLabelPredicate : FSharpFunc<HostIntake.ApiRound, bool>
    {
      public HostIntake.CheckResult result;
      public ControlProjectIr ControlIr;

      [DebuggerNonUserCode]
      internal AutoRoundLabelPredicate(HostIntake.CheckResult result, ControlProjectIr ir)
      {
        this.result = result;
        this.ControlIr = ir;
      }

      public override bool Invoke(HostIntake.ApiRound row)
      {
        // TryFind returns the first matching work in ControlIr.Works order, so if several ids end
        // with the same key, only the earliest one decides the system.
        FSharpOption<IrWork> work = ListModule.TryFind<IrWork>(new HostIntake.WorkMatchesRoundPredicate(row), this.ControlIr.Works);
        FSharpOption<string> systemName = work == null ? null : FSharpOption<string>.Some(work.Value.SystemName);
        // Each step yields null when the previous one found nothing. A round with no matching
        // work, or whose system has no cycle mode, ends up with a null mode.
        FSharpOption<string> mode = systemName == null ? null : HostIntake.CycleMode(this.result, systemName.Value);
        // True only when the system's cycle mode is exactly "auto" and the round has observed at
        // least one completion. A count of 0 or less excludes the round even in auto mode.
        return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<FSharpOption<string>>(mode, FSharpOption<string>.Some("auto")) && row.observeCompletionCount > 0;
      }
    }

    [Serializable]
    internal sealed class ErrorFindingPredicateAlt : FSharpFunc<HostIntake.Finding, bool>
    {
      internal static readonly HostIntake.ErrorFindingPredicateAlt Instance = new HostIntake.ErrorFindingPredicateAlt();

      [DebuggerNonUserCode]
      internal ErrorFindingPredicateAlt()
      {
      }

      public override bool Invoke(HostIntake.Finding f)
      {
        return string.Equals(f.severityText, "error");
      }
    }

    [Serializable]
    internal sealed class RequestValueMissingPredicate : FSharpFunc<Tuple<string, JsonNode>, bool>
    {
      public FSharpOption<JsonObject> request;

      [DebuggerNonUserCode]
      internal RequestValueMissingPredicate(FSharpOption<JsonObject> request)
      {
        this.request = request;
      }

      public override bool Invoke(Tuple<string, JsonNode> tupledArg)
      {
        string item = tupledArg.Item1;
        // Only the name in Item1 is looked up; the JsonNode in Item2 is ignored. The pair counts
        // as missing when requestValue returns null for that name in the captured request.
        return HostIntake.requestValue(this.request, item) == null;
      }
    }

    [Serializable]
    internal sealed class IntakeS1ErrorPredicate : FSharpFunc<HostIntake.Finding, bool>
    {
      internal static readonly HostIntake.IntakeS1ErrorPredicate Instance = new HostIntake.IntakeS1ErrorPredicate();

      [DebuggerNonUserCode]
      internal IntakeS1ErrorPredicate()
      {
      }

      public override bool Invoke(HostIntake.Finding f)
      {
        if (string.Equals(f.severityText, "error"))
        {
          // Both conditions are required: severity "error" and a code starting with "INTAKE-S1".
          // Because this is a prefix test, a code such as "INTAKE-S10" also qualifies.
          return f.codeText.StartsWith("INTAKE-S1", StringComparison.Ordinal);
        }
        return false;
      }
    }

    [Serializable]
    internal sealed class ErrorFindingPredicateSecond : FSharpFunc<HostIntake.Finding, bool>
    {
      internal static readonly HostIntake.ErrorFindingPredicateSecond Instance = new HostIntake.ErrorFindingPredicateSecond();

      [DebuggerNonUserCode]
      internal ErrorFindingPredicateSecond()
      {
      }

      public override bool Invoke(HostIntake.Finding f)
      {
        return string.Equals(f.severityText, "error");
      }
    }

    [Serializable]
    internal sealed class ErrorFindingPredicateThird : FSharpFunc<HostIntake.Finding, bool>
    {
      internal static readonly HostIntake.ErrorFindingPredicateThird Instance = new HostIntake.ErrorFindingPredicateThird();

      [DebuggerNonUserCode]
      internal ErrorFindingPredicateThird()
      {
      }

      public override bool Invoke(HostIntake.Finding f)
      {
        return string.Equals(f.severityText, "error");
      }
    }

    [Serializable]
    internal sealed class NonUserKindPredicate : FSharpFunc<string, bool>
    {
      internal static readonly HostIntake.NonUserKindPredicate Instance = new HostIntake.NonUserKindPredicate();

      [DebuggerNonUserCode]
      internal NonUserKindPredicate()
      {
      }

      public override bool Invoke(string k)
      {
        // Empty and "user" both yield false; any other kind yields true, including null, since
        // null equals neither string.
        if (!string.Equals(k, ""))
        {
          return !string.Equals(k, "user");
        }
        return false;
      }
    }

    [Serializable]
    internal sealed class RowKindSelector : FSharpFunc<HostIntake.Row, string>
    {
      internal static readonly HostIntake.RowKindSelector Instance = new HostIntake.RowKindSelector();

      [DebuggerNonUserCode]
      internal RowKindSelector()
      {
      }

      public override string Invoke(HostIntake.Row row)
      {
        // Projects each row to its "kind" string, as read by ReadString.
        return HostIntake.ReadString(row, "kind");
      }
    }

    [Serializable]
    internal sealed class StringToJsonNodeConverter : FSharpFunc<string, JsonNode>
    {
      internal static readonly HostIntake.StringToJsonNodeConverter Instance = new HostIntake.StringToJsonNodeConverter();

      [DebuggerNonUserCode]
      internal StringToJsonNodeConverter()
      {
      }

      public override JsonNode Invoke(string value)
      {
        JsonNodeOptions? options = default(JsonNodeOptions?);
        return JsonValue.Create(value, options);
      }
    }

    [Serializable]
    internal sealed class HasKindPredicate : FSharpFunc<HostIntake.Finding, bool>
    {
      internal static readonly HostIntake.HasKindPredicate Instance = new HostIntake.HasKindPredicate();

      [DebuggerNonUserCode]
      internal HasKindPredicate()
      {
      }

      public override bool Invoke(HostIntake.Finding f)
      {
        // True when the finding's lineNumber is non-null.
        return (object)f.lineNumber != null;
      }
    }

    [Serializable]
    internal sealed class NotGuidedPredicate : FSharpFunc<HostIntake.Finding, bool>
    {
      public FSharpList<HostIntake.Finding> guided;

      [DebuggerNonUserCode]
      internal NotGuidedPredicate(FSharpList<HostIntake.Finding> guided)
      {
        this.guided = guided;
      }

      public override bool Invoke(HostIntake.Finding f)
      {
        // Keeps a finding only when ContainsFinding, given f as both of its first two arguments,
        // does not report it as present in the captured guided list.
        return !HostIntake.ContainsFinding<HostIntake.Finding>(f, f, this.guided);
      }
    }

    [Serializable]
    internal sealed class FindingToJsonNodeConverter : FSharpFunc<HostIntake.Finding, JsonNode>
    {
      internal static readonly HostIntake.FindingToJsonNodeConverter Instance = new HostIntake.FindingToJsonNodeConverter();

      [DebuggerNonUserCode]
      internal FindingToJsonNodeConverter()
      {
      }

      public override JsonNode Invoke(HostIntake.Finding f)
      {
        // Delegates each finding to findingNode, so the JSON shape of a finding is defined in one
        // place.
        return HostIntake.findingNode(f);
      }
    }

    [Serializable]
    internal sealed class SeverityPredicate : FSharpFunc<HostIntake.Finding, bool>
    {
      public string Severity2;

      [DebuggerNonUserCode]
      internal SeverityPredicate(string sev)
      {
        this.Severity2 = sev;
      }

      public override bool Invoke(HostIntake.Finding f)
      {
        // Keeps findings whose severity equals the captured text exactly and case-sensitively.
        return string.Equals(f.severityText, this.Severity2);
      }
    }

    [Serializable]
    internal sealed class RuleTupleToJsonNodeConverter : FSharpFunc<Tuple<string, string, string>, JsonNode>
    {
      /// <summary>
      /// Rules are only passed to echo, which decides the text written for each token.
      /// </summary>
      public HostIntake.IntakeRules Rules;

      [DebuggerNonUserCode]
      internal RuleTupleToJsonNodeConverter(HostIntake.IntakeRules r)
      {
        this.Rules = r;
      }

      public override JsonNode Invoke(Tuple<string, string, string> tupledArg)
      {
        // Items are read by position as line, token and class; swapping tuple elements at the call
        // site would swap these JSON fields.
        string line = tupledArg.Item1;
        string token = tupledArg.Item2;
        string tokenClass = tupledArg.Item3;
        JsonNodeOptions? options = default(JsonNodeOptions?);
        JsonObject jsonObject = new JsonObject(options);
        jsonObject["line"] = JsonValue.Create(line, options);
        // Only the token goes through echo; line and class are written exactly as received.
        string echoedToken = HostIntake.echo(this.Rules, token);
        jsonObject["token"] = JsonValue.Create(echoedToken, options);
        jsonObject["class"] = JsonValue.Create(tokenClass, options);
        // The result is a new object with exactly three properties: "line", "token" and "class".
        return jsonObject;
      }
    }

    [Serializable]
    internal sealed partial class ExpectationJsonBuilder : FSharpFunc<Tuple<string, int, int>, JsonNode>
    {
      /// <summary>
      /// Holds no state: the constructor sets nothing, so every instance behaves alike.
      /// </summary>
      [DebuggerNonUserCode]
      internal ExpectationJsonBuilder()
      {
      }
    }
  }
}
