/*
 * Turns per-API round records into JSON report fragments, and holds small function objects that
 * pass curried arguments along one at a time. RepeatCandidateFilter combines a probe plan, round
 * evidence and a set of self-looping API names to pick rounds that declared a repeat, did not
 * self-restart and plan exactly one command. Its (api, planned, completions) result has the same
 * shape that PlannedCommandJsonBuilder turns into an object. The other JSON builders and mappers
 * keep no state, expose one shared instance, and emit either a single string value or a small
 * object whose keys come in a fixed order. ShortNameDerivationParser reads an optional
 * shortName/derivedFrom pair from a JSON node.
 */
namespace Melronor.Host
{
  public static partial class HostStateModule
  {
    /// <summary>
    /// Selects repeat candidates. Given a tuple of (round, rounds completed, observe-mode
    /// completions, two flags), it yields Some(api name, planned command count, chosen completion
    /// count) or None. The three public fields are assigned by whoever creates the instance and are
    /// read on every call, so one instance filters many rounds against the same plan and evidence.
    /// roundInfo and selfLoopingPlanned are dereferenced without a null check.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RepeatCandidateFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrApiRound, int, int, bool, bool>, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, int, int>>>
    {
      /// <summary>
      /// Probe plan passed unchanged to CountPlannedCommands together with the round's API name;
      /// this class never reads it directly.
      /// </summary>
      public global::System.Text.Json.Nodes.JsonObject probePlan;
      /// <summary>
      /// Round evidence. Its product-bound API set decides which completion count is reported, and
      /// its self-restart count can disqualify APIs listed in selfLoopingPlanned.
      /// </summary>
      public global::Melronor.Host.HostStateModule.RoundEvidenceSummary roundInfo;
      /// <summary>
      /// API names planned as self-looping. Only these are checked against the self-restart count,
      /// so an API not in this set is never treated as restarted, even when restarts were recorded.
      /// </summary>
      public global::Microsoft.FSharp.Collections.FSharpSet<string> selfLoopingPlanned;
      public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, int, int>> Invoke(global::System.Tuple<global::Melronor.Ir.IrApiRound, int, int, bool, bool> tupledArg)
      {
        // Each call depends only on this tuple and the three fields, and none of them is modified
        // here.
        global::Melronor.Ir.IrApiRound round = tupledArg.Item1;
        int roundsCompleted = tupledArg.Item2;
        int observeCompletions = tupledArg.Item3;
        bool firstFlag = tupledArg.Item4;
        bool secondFlag = tupledArg.Item5;
        // Number of commands the probe plan holds for this API. Only a count of exactly 1 lets the
        // round through below.
        int plannedCommands = global::Melronor.Host.HostStateModule.CountPlannedCommands(probePlan, round.ApiName);
        int selectedCount;
        // For product-bound APIs the observe-mode completion count is reported, and otherwise the
        // plain rounds-completed count. Example: with roundsCompleted 4 and observeCompletions 1,
        // a product-bound API gives completions 1, and an unbound API gives 4.
        if (roundInfo.productBoundApisValue.Contains(round.ApiName))
        {
          selectedCount = observeCompletions;
        }
        else
        {
          selectedCount = roundsCompleted;
        }
        int completions = selectedCount;
        bool restarted;
        // A round counts as self-restarted only when its API is planned as self-looping and the
        // evidence recorded at least one self-restarted round. The restart count is a single value
        // on roundInfo, not one per API, so any positive count flags every self-looping API.
        if (selfLoopingPlanned.Contains(round.ApiName))
        {
          restarted = roundInfo.selfRestartedRoundsValue > 0;
        }
        else
        {
          restarted = false;
        }
        bool selfRestarted = restarted;
        // All conditions must hold: the round declared a repeat, it was not self-restarted, and
        // the plan has exactly one command. Both 0 and 2 or more fail the range test. Example:
        // RepeatDeclared true, not self-looping, plannedCommands 1 and completions 3 yields
        // Some(api, 1, 3). The same round with plannedCommands 2 yields None.
        if (round.RepeatDeclared && !selfRestarted && plannedCommands > 0 && plannedCommands < 2)
        {
          // The tuple carries the API name, the planned count (which is 1 whenever this line runs)
          // and whichever completion count was chosen above.
          return global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, int, int>>.Some(new global::System.Tuple<string, int, int>(round.ApiName, plannedCommands, completions));
        }
        // Null is how FSharpOption represents None, so callers see None for every rejected round.
        return null;
      }
    }
    /// <summary>
    /// Final stage of the chain started by StringToCurriedIntFunc. It holds an int-to-string
    /// function, forwards the last argument to it and returns the string unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToStringForwarder : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      /// <summary>
      /// Wrapped function, hidden from debugger variable windows by the attribute.
      /// </summary>
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;

      /// <summary>
      /// Marked as non-user code, so a debugger using Just My Code steps over this constructor.
      /// </summary>
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntToStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Performs no transformation: the result, and any exception, come straight from Inner.
      /// </summary>
      public override string Invoke(int value)
      {
        return this.Inner.Invoke(value);
      }
    }
    /// <summary>
    /// Middle stage of the StringToCurriedIntFunc chain. Applying the first int yields the inner
    /// int-to-string function, which is rewrapped so that the last stage is also a forwarder.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToStringCurryStep : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntToStringCurryStep(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int value)
      {
        // Inner is applied here, at partial application, rather than when the final argument
        // arrives. Any side effect or exception of this stage therefore happens now.
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> next = this.Inner.Invoke(value);
        return new global::Melronor.Host.HostStateModule.IntToStringForwarder(next);
      }
    }
    /// <summary>
    /// Entry point of a three-argument curried function string -&gt; int -&gt; int -&gt; string.
    /// Tracing f "a" 1 2: Invoke("a") wraps Inner("a") in IntToStringCurryStep, its Invoke(1) wraps
    /// the next result in IntToStringForwarder, and Invoke(2) returns Inner's string. The final
    /// result equals applying the inner function directly.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringToCurriedIntFunc : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringToCurriedIntFunc(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> next = this.Inner.Invoke(value);
        return new global::Melronor.Host.HostStateModule.IntToStringCurryStep(next);
      }
    }
    /// <summary>
    /// Last stage of the StringCurryMapper chain. It forwards the final int to the inner function
    /// and returns that function's string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToStringInvoker : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntToStringInvoker(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(int value)
      {
        return this.Inner.Invoke(value);
      }
    }
    /// <summary>
    /// Fourth stage of the StringCurryMapper chain. It takes the first of the two trailing ints and
    /// returns an IntToStringInvoker.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntCurryStepInvoker : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntCurryStepInvoker(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int value)
      {
        // The returned wrapper holds the partially applied function, so it can be invoked several
        // times with different last ints, and each invocation calls Inner again.
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> next = this.Inner.Invoke(value);
        return new global::Melronor.Host.HostStateModule.IntToStringInvoker(next);
      }
    }
    /// <summary>
    /// Third stage of the StringCurryMapper chain. It consumes the second string argument and
    /// returns an IntCurryStepInvoker over the remaining int -&gt; int -&gt; string function.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryStepInvoker : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringCurryStepInvoker(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> next = this.Inner.Invoke(value);
        return new global::Melronor.Host.HostStateModule.IntCurryStepInvoker(next);
      }
    }
    /// <summary>
    /// Second stage of the StringCurryMapper chain. It consumes the first int and wraps the
    /// resulting string-taking function in StringCurryStepInvoker.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToStringCurryMapper : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntToStringCurryMapper(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Invoke(int value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> next = this.Inner.Invoke(value);
        return new global::Melronor.Host.HostStateModule.StringCurryStepInvoker(next);
      }
    }
    /// <summary>
    /// Entry point of a five-argument curried function string -&gt; int -&gt; string -&gt; int
    /// -&gt; int -&gt; string. Each Invoke applies one argument to Inner and wraps the result in
    /// the next stage: IntToStringCurryMapper, StringCurryStepInvoker, IntCurryStepInvoker, then
    /// IntToStringInvoker. For the arguments ("a", 1, "b", 2, 3), five Invoke calls run and the
    /// last one returns Inner's string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryMapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringCurryMapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Invoke(string value)
      {
        // Partial application happens here. The new wrapper carries the string already supplied,
        // so it can be kept and applied later.
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> next = this.Inner.Invoke(value);
        return new global::Melronor.Host.HostStateModule.IntToStringCurryMapper(next);
      }
    }
    /// <summary>
    /// Last stage of the DoubleStringCurryBinder chain. It forwards the final int and returns
    /// Inner's string.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntStringBinder : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntStringBinder(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(int value)
      {
        return this.Inner.Invoke(value);
      }
    }
    /// <summary>
    /// Third stage of the DoubleStringCurryBinder chain. It consumes the first int and returns an
    /// IntStringBinder.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntCurryBinder : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntCurryBinder(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> next = this.Inner.Invoke(value);
        return new global::Melronor.Host.HostStateModule.IntStringBinder(next);
      }
    }
    /// <summary>
    /// Second stage of the DoubleStringCurryBinder chain. It consumes the second string and returns
    /// an IntCurryBinder. Its signature matches StringToCurriedIntFunc, but it builds its own stage
    /// types, so the two chains never hand each other wrappers.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryBinder : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringCurryBinder(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> next = this.Inner.Invoke(value);
        return new global::Melronor.Host.HostStateModule.IntCurryBinder(next);
      }
    }
    /// <summary>
    /// Entry point of a four-argument curried function string -&gt; string -&gt; int -&gt; int
    /// -&gt; string, unwrapped one argument per Invoke through StringCurryBinder, IntCurryBinder
    /// and IntStringBinder. Example: applying "x", "y", 5 and 7 in turn makes four calls and
    /// returns what Inner gives for the same arguments.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DoubleStringCurryBinder : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal DoubleStringCurryBinder(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Invoke(string value)
      {
        // Each call builds a fresh StringCurryBinder, so wrappers produced from different first
        // strings never share state.
        global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> next = this.Inner.Invoke(value);
        return new global::Melronor.Host.HostStateModule.StringCurryBinder(next);
      }
    }
    /// <summary>
    /// Last stage of the StringIntStringForwarder chain. It forwards the trailing int.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntStringTailForwarder : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntStringTailForwarder(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(int value)
      {
        return this.Inner.Invoke(value);
      }
    }
    /// <summary>
    /// Entry point of a two-argument curried function string -&gt; int -&gt; string. The string is
    /// applied at once, and the remaining function is wrapped in IntStringTailForwarder.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringIntStringForwarder : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringIntStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<int, string> next = this.Inner.Invoke(value);
        return new global::Melronor.Host.HostStateModule.IntStringTailForwarder(next);
      }
    }
    /// <summary>
    /// Maps a round tuple to a JSON string value. The output depends only on the round's ApiName.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ApiNameJsonMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrApiRound, int, int, bool, bool>, global::System.Text.Json.Nodes.JsonNode>
    {
      /// <summary>
      /// One shared instance, built once by the static constructor. The class holds no fields, so a
      /// single instance can serve every caller.
      /// </summary>
      internal static readonly global::Melronor.Host.HostStateModule.ApiNameJsonMapper Shared;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      static ApiNameJsonMapper()
      {
        Shared = new global::Melronor.Host.HostStateModule.ApiNameJsonMapper();
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ApiNameJsonMapper()
      {
      }
      public override global::System.Text.Json.Nodes.JsonNode Invoke(global::System.Tuple<global::Melronor.Ir.IrApiRound, int, int, bool, bool> tupledArg)
      {
        global::Melronor.Ir.IrApiRound round = tupledArg.Item1;
        int roundsCompleted = tupledArg.Item2;
        int observeCompletions = tupledArg.Item3;
        bool firstFlag = tupledArg.Item4;
        bool secondFlag = tupledArg.Item5;
        string apiName = round.ApiName;
        global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions> options;
        // A null options value means default JsonNodeOptions.
        options = default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>);
        return global::System.Text.Json.Nodes.JsonValue.Create(apiName, options);
      }
    }
    /// <summary>
    /// Builds an object with the keys "api", "plannedCommands" and "observeNormalCompletions" from
    /// a (string, int, int) tuple, the same shape RepeatCandidateFilter returns. Example: ("p", 1,
    /// 3) gives {"api":"p","plannedCommands":1,"observeNormalCompletions":3}.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PlannedCommandJsonBuilder : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, int, int>, global::System.Text.Json.Nodes.JsonNode>
    {
      internal static readonly global::Melronor.Host.HostStateModule.PlannedCommandJsonBuilder Shared;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      static PlannedCommandJsonBuilder()
      {
        Shared = new global::Melronor.Host.HostStateModule.PlannedCommandJsonBuilder();
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal PlannedCommandJsonBuilder()
      {
      }
      public override global::System.Text.Json.Nodes.JsonNode Invoke(global::System.Tuple<string, int, int> tupledArg)
      {
        string apiName = tupledArg.Item1;
        int plannedCommands = tupledArg.Item2;
        int observeCompletions = tupledArg.Item3;
        global::System.Text.Json.Nodes.JsonObject result;
        global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions> options;
        options = default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>);
        // Without JsonNodeOptions the object uses default settings, under which property names are
        // matched case-sensitively.
        result = new global::System.Text.Json.Nodes.JsonObject(options);
        // Keys are added in a fixed order, and JsonObject keeps insertion order, so serialized
        // output lists api, plannedCommands, then observeNormalCompletions.
        global::System.Text.Json.Nodes.JsonObject apiTarget = result;
        string apiKey = "api";
        string apiValue = apiName;
        // Options is reset to default before each value is created, so every node here is built
        // with the same default settings.
        options = default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>);
        ((global::System.Text.Json.Nodes.JsonNode) apiTarget)[apiKey] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create(apiValue, options);
        global::System.Text.Json.Nodes.JsonObject plannedTarget = result;
        string plannedKey = "plannedCommands";
        int plannedValue = plannedCommands;
        options = default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>);
        ((global::System.Text.Json.Nodes.JsonNode) plannedTarget)[plannedKey] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create(plannedValue, options);
        global::System.Text.Json.Nodes.JsonObject observeTarget = result;
        // The third tuple item is stored under this key unchanged.
        string observeKey = "observeNormalCompletions";
        int observeValue = observeCompletions;
        options = default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>);
        ((global::System.Text.Json.Nodes.JsonNode) observeTarget)[observeKey] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create(observeValue, options);
        // A new object is returned on every call, so each result has no parent yet and can be
        // attached to a containing JSON node.
        return result;
      }
    }
    /// <summary>
    /// Builds a round summary object from (api, planned commands, rounds completed, rejected
    /// receipts). The first three keys are always written, in that order.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RoundSummaryJsonBuilder2 : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, int, int, int>, global::System.Text.Json.Nodes.JsonNode>
    {
      internal static readonly global::Melronor.Host.HostStateModule.RoundSummaryJsonBuilder2 Shared;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      static RoundSummaryJsonBuilder2()
      {
        Shared = new global::Melronor.Host.HostStateModule.RoundSummaryJsonBuilder2();
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RoundSummaryJsonBuilder2()
      {
      }
      public override global::System.Text.Json.Nodes.JsonNode Invoke(global::System.Tuple<string, int, int, int> tupledArg)
      {
        string apiName = tupledArg.Item1;
        int plannedCommands = tupledArg.Item2;
        int roundsCompleted = tupledArg.Item3;
        int rejectedReceipts = tupledArg.Item4;
        global::System.Text.Json.Nodes.JsonObject result;
        global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions> options;
        options = default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>);
        result = new global::System.Text.Json.Nodes.JsonObject(options);
        global::System.Text.Json.Nodes.JsonObject apiTarget = result;
        string apiKey = "api";
        string apiValue = apiName;
        options = default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>);
        ((global::System.Text.Json.Nodes.JsonNode) apiTarget)[apiKey] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create(apiValue, options);
        global::System.Text.Json.Nodes.JsonObject plannedTarget = result;
        string plannedKey = "plannedCommands";
        int plannedValue = plannedCommands;
        options = default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>);
        ((global::System.Text.Json.Nodes.JsonNode) plannedTarget)[plannedKey] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create(plannedValue, options);
        global::System.Text.Json.Nodes.JsonObject roundsTarget = result;
        string roundsKey = "roundsCompleted";
        int roundsValue = roundsCompleted;
        options = default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>);
        ((global::System.Text.Json.Nodes.JsonNode) roundsTarget)[roundsKey] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create(roundsValue, options);
        // A zero or negative count leaves the key out entirely rather than writing 0. Example:
        // ("a", 2, 2, 0) gives {"api":"a","plannedCommands":2,"roundsCompleted":2}, while ("a", 2,
        // 1, 3) also adds "rejectedReceipts":3 as a fourth key.
        if (rejectedReceipts > 0)
        {
          global::System.Text.Json.Nodes.JsonObject rejectedTarget = result;
          string rejectedKey = "rejectedReceipts";
          int rejectedValue = rejectedReceipts;
          options = default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>);
          ((global::System.Text.Json.Nodes.JsonNode) rejectedTarget)[rejectedKey] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create(rejectedValue, options);
        }
        return result;
      }
    }
    /// <summary>
    /// Turns a bare API name into a JSON string value. It works like ApiNameJsonMapper but takes
    /// the name directly instead of a round tuple.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ApiNameToJsonMapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::System.Text.Json.Nodes.JsonNode>
    {
      internal static readonly global::Melronor.Host.HostStateModule.ApiNameToJsonMapper Shared;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      static ApiNameToJsonMapper()
      {
        Shared = new global::Melronor.Host.HostStateModule.ApiNameToJsonMapper();
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ApiNameToJsonMapper()
      {
      }
      public override global::System.Text.Json.Nodes.JsonNode Invoke(string api)
      {
        string apiValue = api;
        global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions> options;
        options = default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>);
        return global::System.Text.Json.Nodes.JsonValue.Create(apiValue, options);
      }
    }
    /// <summary>
    /// Builds an object with the keys "api", "plannedCommands" and "roundsCompleted" from a
    /// (string, int, int) tuple. It has the same layout as RoundSummaryJsonBuilder2 without the
    /// optional rejectedReceipts key. Example: ("a", 1, 0) gives
    /// {"api":"a","plannedCommands":1,"roundsCompleted":0}.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RoundProgressJsonBuilder : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, int, int>, global::System.Text.Json.Nodes.JsonNode>
    {
      internal static readonly global::Melronor.Host.HostStateModule.RoundProgressJsonBuilder Shared;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      static RoundProgressJsonBuilder()
      {
        Shared = new global::Melronor.Host.HostStateModule.RoundProgressJsonBuilder();
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal RoundProgressJsonBuilder()
      {
      }
      public override global::System.Text.Json.Nodes.JsonNode Invoke(global::System.Tuple<string, int, int> tupledArg)
      {
        string apiName = tupledArg.Item1;
        int plannedCommands = tupledArg.Item2;
        int roundsCompleted = tupledArg.Item3;
        global::System.Text.Json.Nodes.JsonObject result;
        global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions> options;
        options = default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>);
        result = new global::System.Text.Json.Nodes.JsonObject(options);
        global::System.Text.Json.Nodes.JsonObject apiTarget = result;
        string apiKey = "api";
        string apiValue = apiName;
        options = default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>);
        ((global::System.Text.Json.Nodes.JsonNode) apiTarget)[apiKey] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create(apiValue, options);
        global::System.Text.Json.Nodes.JsonObject plannedTarget = result;
        string plannedKey = "plannedCommands";
        int plannedValue = plannedCommands;
        options = default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>);
        ((global::System.Text.Json.Nodes.JsonNode) plannedTarget)[plannedKey] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create(plannedValue, options);
        global::System.Text.Json.Nodes.JsonObject roundsTarget = result;
        string roundsKey = "roundsCompleted";
        int roundsValue = roundsCompleted;
        options = default(global::System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>);
        ((global::System.Text.Json.Nodes.JsonNode) roundsTarget)[roundsKey] = (global::System.Text.Json.Nodes.JsonNode) global::System.Text.Json.Nodes.JsonValue.Create(roundsValue, options);
        return result;
      }
    }
    /// <summary>
    /// Reads an optional (shortName, derivedFrom) pair from a JSON node. A node without a usable
    /// shortName yields None, and derivedFrom is optional.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ShortNameDerivationParser : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.Json.Nodes.JsonNode, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>>>
    {
      internal static readonly global::Melronor.Host.HostStateModule.ShortNameDerivationParser Shared;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      static ShortNameDerivationParser()
      {
        Shared = new global::Melronor.Host.HostStateModule.ShortNameDerivationParser();
      }
      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal ShortNameDerivationParser()
      {
      }
      public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>> Invoke(global::System.Text.Json.Nodes.JsonNode node)
      {
        // A null node returns None, and so does a shortName that is absent or JSON null, because
        // the indexer returns null in both cases and F# generic equality treats two nulls as
        // equal. The string indexer requires node to be a JSON object and throws for arrays and
        // plain values.
        if (((object) node == null) || global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::System.Text.Json.Nodes.JsonNode>(node["shortName"], (global::System.Text.Json.Nodes.JsonNode) null ))
        {
          return null;
        }
        // GetValue<string> throws when shortName holds a number, boolean, object or array, so only
        // string values reach the result.
        string shortName = node["shortName"].GetValue<string>();
        string derivedFrom;
        // An absent or null derivedFrom becomes the empty string, so callers cannot tell it apart
        // from an explicit empty string. Example: {"shortName":"s"} gives Some("s", ""), and
        // {"shortName":"s","derivedFrom":"t"} gives Some("s", "t").
        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::System.Text.Json.Nodes.JsonNode>(node["derivedFrom"], (global::System.Text.Json.Nodes.JsonNode) null ))
        {
          derivedFrom = "";
        }
        else
        {
          derivedFrom = node["derivedFrom"].GetValue<string>();
        }
        // Neither string is trimmed or checked, so an empty shortName passes through as it is.
        return global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, string>>.Some(new global::System.Tuple<string, string>(shortName, derivedFrom));
      }
    }
    /// <summary>
    /// Last stage of the StringCurryStringForwarder chain. It forwards the second string to Inner.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringToStringForwarder : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringToStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
      {
        this.Inner = inner;
      }
      public override string Invoke(string value)
      {
        return this.Inner.Invoke(value);
      }
    }
    /// <summary>
    /// Entry point of a two-argument curried function string -&gt; string -&gt; string. The first
    /// string is applied at once, and the remaining function is wrapped in StringToStringForwarder.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurryStringForwarder : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal StringCurryStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }
      public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
      {
        global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.Inner.Invoke(value);
        return new global::Melronor.Host.HostStateModule.StringToStringForwarder(next);
      }
    }
    /// <summary>
    /// Wraps an int -&gt; string function with the same behaviour as the other final-stage
    /// forwarders.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToStringTailInvoker : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
      [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;

      [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
      internal IntToStringTailInvoker(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
      {
        this.Inner = inner;
      }
      /// <summary>
      /// Nothing is cached: every call invokes Inner again and returns its string as it is.
      /// </summary>
      public override string Invoke(int value)
      {
        return this.Inner.Invoke(value);
      }
    }
  }
}
