/*
 * Defines the small F# function objects that ClosedInitialGuard passes to collection and result
 * helpers. Some pull the name out of a named dynamic ref, and some split FSharpResult values into
 * an error option or a value option. One resolves each named dynamic ref to a named ScalarValue
 * using the GuardEnvironment, caller-supplied tokens and a work-finish test. Others test names
 * against the environment or against records, and chains of one-argument stages apply a curried
 * string function one argument at a time. Stateless classes expose a shared Instance, while the
 * others keep what they capture in public fields set once by their constructor.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;

#nullable enable
namespace Melronor.Ir
{
  public static partial class ClosedInitialGuard
  {
/// <summary>
/// Projects a named dynamic ref to its name alone; the ref in Item2 is ignored, so two entries with
/// the same name give the same key.
/// </summary>
[Serializable]
internal sealed class DynamicRefKey : FSharpFunc<Tuple<string, GuardDynamicRef>, string>
{
    internal DynamicRefKey()
    {
    }

    public override string Invoke(Tuple<string, GuardDynamicRef> tupledArg)
    {
        return tupledArg.Item1;
    }

    /// <summary>
    /// The class holds no state, so this single shared instance can serve every caller.
    /// </summary>
    internal static readonly ClosedInitialGuard.DynamicRefKey Instance = new ClosedInitialGuard.DynamicRefKey();
}

/// <summary>
/// Used with DynamicRefValue, each result lands in exactly one of the two: an Ok result gives None
/// here and Some in DynamicRefValue, and an Error result gives the reverse.
/// </summary>
[Serializable]
internal sealed class DynamicRefError : FSharpFunc<FSharpResult<Tuple<string, GuardDynamicRef>, TypedInputError>, FSharpOption<TypedInputError>>
{
    internal DynamicRefError()
    {
    }

    public override FSharpOption<TypedInputError> Invoke(FSharpResult<Tuple<string, GuardDynamicRef>, TypedInputError> _arg1)
    {
        // Tag 0 is the Ok case of FSharpResult; returning null is how the F# core library
        // represents None.
        if (_arg1.Tag == 0)
        {
            return (FSharpOption<TypedInputError>)null;
        }

        return FSharpOption<TypedInputError>.Some(_arg1.ErrorValue);
    }

    internal static readonly ClosedInitialGuard.DynamicRefError Instance = new ClosedInitialGuard.DynamicRefError();
}

/// <summary>
/// Keeps the successful named ref and drops the error, mirroring DynamicRefError case for case.
/// </summary>
[Serializable]
internal sealed class DynamicRefValue : FSharpFunc<FSharpResult<Tuple<string, GuardDynamicRef>, TypedInputError>, FSharpOption<Tuple<string, GuardDynamicRef>>>
{
    internal DynamicRefValue()
    {
    }

    public override FSharpOption<Tuple<string, GuardDynamicRef>> Invoke(FSharpResult<Tuple<string, GuardDynamicRef>, TypedInputError> _arg2)
    {
        // Tag 1 is the Error case, so an error result contributes no value.
        if (_arg2.Tag == 1)
        {
            return (FSharpOption<Tuple<string, GuardDynamicRef>>)null;
        }

        return FSharpOption<Tuple<string, GuardDynamicRef>>.Some(_arg2.ResultValue);
    }

    internal static readonly ClosedInitialGuard.DynamicRefValue Instance = new ClosedInitialGuard.DynamicRefValue();
}

[Serializable]
internal sealed partial class FirstEnvironmentPredicate : FSharpFunc<string, bool>
{
    /// <summary>
    /// The environment is captured when the predicate is built, and GuardStatics is read from it on
    /// every call.
    /// </summary>
    public GuardEnvironment env;

    internal FirstEnvironmentPredicate(GuardEnvironment env)
    {
        this.env = env;
    }

    /// <summary>Whether the name is one of the environment's fixed (static) inputs.</summary>
    public override bool Invoke(string name) => env.GuardStatics.ContainsKey(name);
}

/// <summary>
/// Turns one named dynamic ref into a named scalar, keeping the name from Item1 unchanged as the
/// result's key.
/// </summary>
[Serializable]
internal sealed class DynamicRefScalar : FSharpFunc<Tuple<string, GuardDynamicRef>, Tuple<string, ScalarValue>>
{
    public GuardEnvironment env;

    /// <summary>
    /// Decides whether a work id counts as finished; it is consulted only for WorkFinishRef
    /// entries, never for token fields.
    /// </summary>
    public FSharpFunc<string, bool> finishOf;

    /// <summary>
    /// These are the tokens supplied by the caller. When they hold a key, they take precedence over
    /// env.GuardTokenInitial and env.GuardNotApplicableTokenFields.
    /// </summary>
    public FSharpMap<string, ScalarValue> tokens;

    internal DynamicRefScalar(GuardEnvironment env, FSharpFunc<string, bool> finishOf, FSharpMap<string, ScalarValue> tokens)
    {
        this.env = env;
        this.finishOf = finishOf;
        this.tokens = tokens;
    }

    public override Tuple<string, ScalarValue> Invoke(Tuple<string, GuardDynamicRef> tupledArg)
    {
        // The key is passed through as is, so the output pairs line up one-to-one with the input
        // pairs.
        string key = tupledArg.Item1;
        GuardDynamicRef guardDynamicRef = tupledArg.Item2;
        string text;
        // Token-field refs read "token.<field>" with three fallbacks. A value in the supplied
        // tokens wins, then a value in env.GuardTokenInitial, then NotApplicableValue if env.GuardNotApplicableTokenFields contains the
        // bare field name, and otherwise UnmeasuredValue.
        if (guardDynamicRef is GuardDynamicRef.TokenFieldRef tokenFieldRef)
        {
            text = tokenFieldRef._field;
            string key2 = "token." + text;
            // The environment map is keyed with the "token." prefix, but the env.GuardNotApplicableTokenFields check below
            // uses the bare field name. Changing either key form changes which fallback applies.
            FSharpOption<ScalarValue> fSharpOption = MapModule.TryFind(key2, env.GuardTokenInitial);
            ScalarValue value;
            if (fSharpOption != null)
            {
                value = fSharpOption.Value;
            }
            else if (env.GuardNotApplicableTokenFields.Contains(text))
            {
                value = ScalarValue.NotApplicableValue;
            }
            else
            {
                value = ScalarValue.UnmeasuredValue;
            }
            // value2 holds the environment default so that the tokens lookup below can fall back
            // to it when tokens has no entry.
            ScalarValue value2 = value;
            // The supplied tokens are checked last so they override every environment default. For
            // example, if env.GuardTokenInitial holds "token.x" = A and tokens holds "token.x" = B, the result
            // is B.
            FSharpOption<ScalarValue> fSharpOption2 = MapModule.TryFind(key2, tokens);
            value = (fSharpOption2?.Value) ?? value2;
            return Tuple.Create(key, value);
        }
        // Any ref that is not a TokenFieldRef is cast to WorkFinishRef; a ref of any other case
        // would throw InvalidCastException here.
        text = ((GuardDynamicRef.WorkFinishRef)guardDynamicRef)._workId;
        // The finish test's bool is wrapped as a boolean scalar, so finishOf returning true for
        // "w1" gives the pair (key, BooleanValue true).
        return Tuple.Create(key, ScalarValue.NewBooleanValue(finishOf.Invoke(text)));
    }
}

/// <summary>
/// Tests one work item against a fixed id: the result is true only when the ids are equal and that
/// work's InitialFinished is set.
/// </summary>
[Serializable]
internal sealed class IsFinishedWork : FSharpFunc<IrWork, bool>
{
    public string workId;

    internal IsFinishedWork(string workId)
    {
        this.workId = workId;
    }

    public override bool Invoke(IrWork work)
    {
        // string.Equals compares ordinally and case-sensitively, so "W1" does not match "w1"; a
        // work whose id differs yields false whatever its InitialFinished says.
        if (string.Equals(work.Id, workId))
        {
            return work.InitialFinished;
        }
        return false;
    }
}

/// <summary>
/// Extracts the error from a program result, giving None for Ok and Some error for Error, in the
/// same way as DynamicRefError.
/// </summary>
[Serializable]
internal sealed class ProgramError : FSharpFunc<FSharpResult<GuardProgram, TypedInputError>, FSharpOption<TypedInputError>>
{
    internal ProgramError()
    {
    }

    public override FSharpOption<TypedInputError> Invoke(FSharpResult<GuardProgram, TypedInputError> _arg1)
    {
        // Tag 0 is the Ok case, which carries no error.
        if (_arg1.Tag == 0)
        {
            return (FSharpOption<TypedInputError>)null;
        }

        return FSharpOption<TypedInputError>.Some(_arg1.ErrorValue);
    }

    internal static readonly ClosedInitialGuard.ProgramError Instance = new ClosedInitialGuard.ProgramError();
}

/// <summary>
/// Extracts the GuardProgram from a successful result; an Error result gives None, the reverse of
/// ProgramError.
/// </summary>
[Serializable]
internal sealed class ProgramValue : FSharpFunc<FSharpResult<GuardProgram, TypedInputError>, FSharpOption<GuardProgram>>
{
    internal ProgramValue()
    {
    }

    public override FSharpOption<GuardProgram> Invoke(FSharpResult<GuardProgram, TypedInputError> _arg2)
    {
        if (_arg2.Tag == 1)
        {
            return (FSharpOption<GuardProgram>)null;
        }

        return FSharpOption<GuardProgram>.Some(_arg2.ResultValue);
    }

    internal static readonly ClosedInitialGuard.ProgramValue Instance = new ClosedInitialGuard.ProgramValue();
}

[Serializable]
internal sealed partial class ThirdEnvironmentPredicate : FSharpFunc<string, bool>
{
    /// <summary>
    /// Captured environment whose GuardDynamicTokenFields set is checked on each call.
    /// </summary>
    public GuardEnvironment env;

    internal ThirdEnvironmentPredicate(GuardEnvironment env)
    {
        this.env = env;
    }

    /// <summary>Whether the name is one of the environment's dynamic token fields.</summary>
    public override bool Invoke(string name) => env.GuardDynamicTokenFields.Contains(name);
}

/// <summary>
/// First stage of a seven-argument curried string function: each stage applies one argument to the
/// function it holds and wraps the partial result in the next stage. For example,
/// SevenArgFormat1(f).Invoke("a")...Invoke("g") returns f("a")("b")...("g").
/// </summary>
[Serializable]
internal sealed class SevenArgFormat1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
{
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> clo1;

    internal SevenArgFormat1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> clo1)
    {
        this.clo1 = clo1;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string arg10)
    {
        // Applying arg10 first keeps the argument order of the wrapped function; swapping stages
        // would shift every later argument.
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> fSharpFunc = clo1.Invoke(arg10);
        return new SevenArgFormat2(fSharpFunc);
    }
}

/// <summary>
/// Second stage: takes the second argument and hands the remaining five-argument function to
/// SevenArgFormat3.
/// </summary>
[Serializable]
internal sealed class SevenArgFormat2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
{
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> clo2;

    internal SevenArgFormat2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> clo2)
    {
        this.clo2 = clo2;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg20)
    {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> fSharpFunc = clo2.Invoke(arg20);
        return new SevenArgFormat3(fSharpFunc);
    }
}

/// <summary>
/// Third stage: applies one string and passes the four-argument remainder to SevenArgFormat4.
/// </summary>
[Serializable]
internal sealed class SevenArgFormat3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
{
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo3;

    internal SevenArgFormat3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo3)
    {
        this.clo3 = clo3;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg30)
    {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> fSharpFunc = clo3.Invoke(arg30);
        return new SevenArgFormat4(fSharpFunc);
    }
}

/// <summary>
/// Fourth stage: applies one string and passes the three-argument remainder to SevenArgFormat5.
/// </summary>
[Serializable]
internal sealed class SevenArgFormat4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
{
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo4;

    internal SevenArgFormat4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo4)
    {
        this.clo4 = clo4;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg40)
    {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> fSharpFunc = clo4.Invoke(arg40);
        return new SevenArgFormat5(fSharpFunc);
    }
}

[Serializable]
internal sealed partial class SecondEnvironmentPredicate : FSharpFunc<string, bool>
{
    /// <summary>
    /// Captured environment whose GuardWorkAliases keys are checked on each call.
    /// </summary>
    public GuardEnvironment env;

    internal SecondEnvironmentPredicate(GuardEnvironment env)
    {
        this.env = env;
    }

    /// <summary>Whether the name is one of the environment's work aliases.</summary>
    public override bool Invoke(string name) => env.GuardWorkAliases.ContainsKey(name);
}

/// <summary>
/// Fifth stage of the six-argument chain: applies one string and leaves a single argument for
/// SixArgFormat6.
/// </summary>
[Serializable]
internal sealed class SixArgFormat5 : FSharpFunc<string, FSharpFunc<string, string>>
{
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo5;

    internal SixArgFormat5(FSharpFunc<string, FSharpFunc<string, string>> clo5)
    {
        this.clo5 = clo5;
    }

    public override FSharpFunc<string, string> Invoke(string arg50)
    {
        FSharpFunc<string, string> fSharpFunc = clo5.Invoke(arg50);
        return new SixArgFormat6(fSharpFunc);
    }
}

[Serializable]
internal sealed partial class FourthEnvironmentPredicate : FSharpFunc<string, bool>
{
    /// <summary>
    /// Captured environment whose GuardNotApplicableTokenFields set is checked on each call;
    /// DynamicRefScalar consults the same set with the bare field name.
    /// </summary>
    public GuardEnvironment env;

    internal FourthEnvironmentPredicate(GuardEnvironment env)
    {
        this.env = env;
    }

    /// <summary>Whether the name is one of the environment's not-applicable token fields.</summary>
    public override bool Invoke(string name) => env.GuardNotApplicableTokenFields.Contains(name);
}

/// <summary>
/// Matches a guard input record by GuardName using ordinal, case-sensitive equality against the
/// captured name.
/// </summary>
[Serializable]
internal sealed class InputNameMatches : FSharpFunc<GuardInputRecord, bool>
{
    public string name;

    internal InputNameMatches(string name)
    {
        this.name = name;
    }

    public override bool Invoke(GuardInputRecord input)
    {
        // Two null names compare equal under string.Equals, so a record with a null GuardName
        // matches a null captured name.
        return string.Equals(input.GuardName, name);
    }
}

/// <summary>
/// Matches a scoped variable by its QualifiedName with ordinal, case-sensitive equality; a variable
/// sharing only the short part of a qualified name does not match.
/// </summary>
[Serializable]
internal sealed class VariableNameMatches : FSharpFunc<IrScopedVariable, bool>
{
    public string name;

    internal VariableNameMatches(string name)
    {
        this.name = name;
    }

    public override bool Invoke(IrScopedVariable variable)
    {
        return string.Equals(variable.QualifiedName, name);
    }
}

/// <summary>
/// Second stage of the three-argument chain: applies the middle argument and leaves the last one
/// for ThreeArgFormat3.
/// </summary>
[Serializable]
internal sealed class ThreeArgFormat2 : FSharpFunc<string, FSharpFunc<string, string>>
{
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo2;

    internal ThreeArgFormat2(FSharpFunc<string, FSharpFunc<string, string>> clo2)
    {
        this.clo2 = clo2;
    }

    public override FSharpFunc<string, string> Invoke(string arg20)
    {
        FSharpFunc<string, string> fSharpFunc = clo2.Invoke(arg20);
        return new ThreeArgFormat3(fSharpFunc);
    }
}

/// <summary>
/// First stage of a three-argument curried string function;
/// ThreeArgFormat1(f).Invoke(a).Invoke(b).Invoke(c) returns f(a)(b)(c).
/// </summary>
[Serializable]
internal sealed class ThreeArgFormat1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
{
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

    internal ThreeArgFormat1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
    {
        this.clo1 = clo1;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
    {
        FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc = clo1.Invoke(arg10);
        return new ThreeArgFormat2(fSharpFunc);
    }
}

/// <summary>
/// Fifth stage of the seven-argument chain: applies one string and leaves two for SevenArgFormat6.
/// </summary>
[Serializable]
internal sealed class SevenArgFormat5 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
{
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo5;

    internal SevenArgFormat5(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo5)
    {
        this.clo5 = clo5;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg50)
    {
        FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc = clo5.Invoke(arg50);
        return new SevenArgFormat6(fSharpFunc);
    }
}

/// <summary>
/// Sixth stage: applies one string and leaves the final argument for SevenArgFormat7.
/// </summary>
[Serializable]
internal sealed class SevenArgFormat6 : FSharpFunc<string, FSharpFunc<string, string>>
{
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, string>> clo6;

    internal SevenArgFormat6(FSharpFunc<string, FSharpFunc<string, string>> clo6)
    {
        this.clo6 = clo6;
    }

    public override FSharpFunc<string, string> Invoke(string arg60)
    {
        FSharpFunc<string, string> fSharpFunc = clo6.Invoke(arg60);
        return new SevenArgFormat7(fSharpFunc);
    }
}

/// <summary>
/// Third stage of the six-argument chain: applies one string and passes the three-argument
/// remainder to SixArgFormat4.
/// </summary>
[Serializable]
internal sealed class SixArgFormat3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
{
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo3;

    internal SixArgFormat3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo3)
    {
        this.clo3 = clo3;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg30)
    {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> fSharpFunc = clo3.Invoke(arg30);
        return new SixArgFormat4(fSharpFunc);
    }
}

/// <summary>
/// Fourth stage of the six-argument chain: applies one string and passes the two-argument remainder
/// to SixArgFormat5.
/// </summary>
[Serializable]
internal sealed class SixArgFormat4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
{
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo4;

    internal SixArgFormat4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo4)
    {
        this.clo4 = clo4;
    }

    public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg40)
    {
        FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc = clo4.Invoke(arg40);
        return new SixArgFormat5(fSharpFunc);
    }
}

/// <summary>
/// Last stage of the seven-argument chain: the seventh argument completes the call and yields the
/// finished string.
/// </summary>
[Serializable]
internal sealed class SevenArgFormat7 : FSharpFunc<string, string>
{
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo7;

    internal SevenArgFormat7(FSharpFunc<string, string> clo7)
    {
        this.clo7 = clo7;
    }

    public override string Invoke(string arg70)
    {
        return clo7.Invoke(arg70);
    }
}

[Serializable]
internal sealed partial class SixArgFormat2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
{
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo2;

    /// <summary>
    /// Holds a function of five strings; each following stage takes one of them in order, ending in
    /// SixArgFormat6.
    /// </summary>
    internal SixArgFormat2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> clo2)
    {
        this.clo2 = clo2;
    }

    public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg20)
    {
        FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> fSharpFunc = clo2.Invoke(arg20);
        return new SixArgFormat3(fSharpFunc);
    }
}

/// <summary>
/// Last stage of the three-argument chain: the third argument completes the call and the finished
/// string is returned unchanged.
/// </summary>
[Serializable]
internal sealed class ThreeArgFormat3 : FSharpFunc<string, string>
{
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo3;

    internal ThreeArgFormat3(FSharpFunc<string, string> clo3)
    {
        this.clo3 = clo3;
    }

    public override string Invoke(string arg30)
    {
        return clo3.Invoke(arg30);
    }
}

/// <summary>
/// Last stage of the six-argument chain: the final argument produces the finished string.
/// </summary>
[Serializable]
internal sealed class SixArgFormat6 : FSharpFunc<string, string>
{
    [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
    public FSharpFunc<string, string> clo6;

    internal SixArgFormat6(FSharpFunc<string, string> clo6)
    {
        this.clo6 = clo6;
    }

    public override string Invoke(string arg60)
    {
        return clo6.Invoke(arg60);
    }
}
  }
}
