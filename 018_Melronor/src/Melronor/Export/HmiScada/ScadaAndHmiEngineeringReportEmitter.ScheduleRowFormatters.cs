/*
 * Wraps curried F# functions so that a report row formatter can be fed one argument at a time.
 * Each formatter class keeps the function in a public Wrapped field. Its Invoke applies one
 * argument and then wraps the returned function in the class for the next argument, so a chain
 * goes down by one parameter per object until a string comes back. Arguments must be supplied in
 * the order of the declared types, and the final string always comes from the wrapped function
 * itself. WorkSystemKey and WorkFlowKey are separate key selectors over IrWork that hold no state
 * and are shared through static instances.
 */
using System;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.Export.HmiScada;

public static partial class ScadaAndHmiEngineeringReportEmitter
{
    /// <summary>
    /// Third stage of the schedule row chain. A string and an int are already bound, and eight
    /// arguments remain: three strings, four ints and a last string. Invoke binds the first of
    /// these strings.
    /// </summary>
    internal sealed class StringArgsPartialApplier : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>
    {
        /// <summary>
        /// Invoke reads this field and never reassigns it. One instance can therefore be applied to
        /// several different strings, and each call yields its own independent next stage.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> Wrapped;

        /// <summary>
        /// Nothing is checked here, so a null function only fails with a NullReferenceException
        /// once Invoke runs.
        /// </summary>
        internal StringArgsPartialApplier(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> wrapped)
        {
            Wrapped = wrapped;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>> Invoke(string argument)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>> next = Wrapped.Invoke(argument);
            // The result is wrapped rather than returned bare, so the caller's next step is still
            // a stage of this chain, expecting the fourth of the ten arguments.
            return new TwoStringFourIntStringCurryBinder(next);
        }
    }

    /// <summary>
    /// Stage of the schedule row chain for the remaining two strings, four ints and the last
    /// string; it binds one string and hands the rest back unwrapped.
    /// </summary>
    internal sealed class TwoStringFourIntStringCurryBinder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>> Wrapped;

        internal TwoStringFourIntStringCurryBinder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>> wrapped)
        {
            Wrapped = wrapped;
        }

        public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> Invoke(string argument)
        {
            // The six arguments after this one (a string, four ints and a string) go straight to
            // the function returned here, and no further wrapper objects are created for them.
            return Wrapped.Invoke(argument);
        }
    }

    /// <summary>
    /// Second stage of the schedule row chain. It binds the int that follows the first string, and
    /// nine arguments remain before it is invoked.
    /// </summary>
    internal sealed class IntArgPartialApplier : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>
    {
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>> Wrapped;

        internal IntArgPartialApplier(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>> wrapped)
        {
            Wrapped = wrapped;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> Invoke(int argument)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>> next = Wrapped.Invoke(argument);
            // Passing the remainder to StringArgsPartialApplier lines the next Invoke up with the
            // string that follows this int.
            return new StringArgsPartialApplier(next);
        }
    }

    /// <summary>
    /// Entry stage of the ten-argument schedule row formatter, taken in the order string, int,
    /// string, string, string, int, int, int, int, string. For example, Invoke("S") gives an
    /// IntArgPartialApplier, Invoke(2) on that gives a StringArgsPartialApplier, and Invoke("X")
    /// gives a TwoStringFourIntStringCurryBinder. Invoke("Y") on the binder then returns the raw
    /// six-argument remainder.
    /// </summary>
    internal sealed class ScheduleRowFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>> Wrapped;

        internal ScheduleRowFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>>> wrapped)
        {
            Wrapped = wrapped;
        }

        public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>> Invoke(string argument)
        {
            // The first string is bound before any wrapping, so any exception the wrapped function
            // throws on partial application surfaces here, not on a later call.
            FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>>>> next = Wrapped.Invoke(argument);
            return new IntArgPartialApplier(next);
        }
    }

    /// <summary>
    /// Key selector that maps a work item to its SystemInstanceId. Two works compare equal under
    /// this key exactly when their system instance ids are equal strings.
    /// </summary>
    internal sealed class WorkSystemKey : FSharpFunc<IrWork, string>
    {
        internal WorkSystemKey()
        {
        }

        public override string Invoke(IrWork work)
        {
            // Reading the property needs a non-null work, so a null argument throws here.
            return work.SystemInstanceId;
        }

        /// <summary>
        /// The selector keeps no state, so this single instance serves every caller.
        /// </summary>
        internal static readonly WorkSystemKey Instance = new WorkSystemKey();
    }

    /// <summary>
    /// Composite key made from system instance id and flow name. System.Tuple compares component by
    /// component, so ("S1", "F") from two works gives equal keys, while ("S1", "F") and ("S2", "F")
    /// stay distinct even though the flow name matches.
    /// </summary>
    internal sealed class WorkFlowKey : FSharpFunc<IrWork, Tuple<string, string>>
    {
        internal WorkFlowKey()
        {
        }

        public override Tuple<string, string> Invoke(IrWork work)
        {
            return new Tuple<string, string>(work.SystemInstanceId, work.FlowName);
        }

        /// <summary>
        /// Shared single instance, since the selector keeps no state.
        /// </summary>
        internal static readonly WorkFlowKey Instance = new WorkFlowKey();
    }

    /// <summary>
    /// Last stage of VariableCountFormatter. It applies the second int and returns the wrapped
    /// function's string unchanged.
    /// </summary>
    internal sealed class IntDelegateWrapper : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Wrapped;

        internal IntDelegateWrapper(FSharpFunc<int, string> wrapped)
        {
            Wrapped = wrapped;
        }

        public override string Invoke(int argument)
        {
            return Wrapped.Invoke(argument);
        }
    }

    /// <summary>
    /// Two-int formatter. The first Invoke binds one int and returns an IntDelegateWrapper for the
    /// other. For example, Invoke(3) followed by Invoke(5) yields whatever the wrapped function
    /// produces for 3 and 5.
    /// </summary>
    internal sealed class VariableCountFormatter : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Wrapped;

        internal VariableCountFormatter(FSharpFunc<int, FSharpFunc<int, string>> wrapped)
        {
            Wrapped = wrapped;
        }

        public override FSharpFunc<int, string> Invoke(int argument)
        {
            FSharpFunc<int, string> next = Wrapped.Invoke(argument);
            return new IntDelegateWrapper(next);
        }
    }

    /// <summary>
    /// Last stage of LayerNodeFormatter. It forwards the second string and returns the result as
    /// is.
    /// </summary>
    internal sealed class StringDelegateWrapper : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Wrapped;

        internal StringDelegateWrapper(FSharpFunc<string, string> wrapped)
        {
            Wrapped = wrapped;
        }

        public override string Invoke(string argument)
        {
            return Wrapped.Invoke(argument);
        }
    }

    /// <summary>
    /// Two-string formatter that follows the same pattern. The first string is bound immediately,
    /// and the remainder is wrapped in a StringDelegateWrapper for the second string.
    /// </summary>
    internal sealed class LayerNodeFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;

        internal LayerNodeFormatter(FSharpFunc<string, FSharpFunc<string, string>> wrapped)
        {
            Wrapped = wrapped;
        }

        public override FSharpFunc<string, string> Invoke(string argument)
        {
            FSharpFunc<string, string> next = Wrapped.Invoke(argument);
            return new StringDelegateWrapper(next);
        }
    }

    /// <summary>
    /// Last stage of MailboxRowFormatter. It receives the third string and returns the finished
    /// text.
    /// </summary>
    internal sealed class StringDelegateWrapperThree : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Wrapped;

        internal StringDelegateWrapperThree(FSharpFunc<string, string> wrapped)
        {
            Wrapped = wrapped;
        }

        public override string Invoke(string argument)
        {
            return Wrapped.Invoke(argument);
        }
    }

    /// <summary>
    /// Middle stage of the three-string mailbox chain. It binds the second string and hands the
    /// rest to StringDelegateWrapperThree.
    /// </summary>
    internal sealed class StringSecondPartialApplier : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;

        internal StringSecondPartialApplier(FSharpFunc<string, FSharpFunc<string, string>> wrapped)
        {
            Wrapped = wrapped;
        }

        public override FSharpFunc<string, string> Invoke(string argument)
        {
            FSharpFunc<string, string> next = Wrapped.Invoke(argument);
            return new StringDelegateWrapperThree(next);
        }
    }

    /// <summary>
    /// Entry stage of a three-string row formatter. Calling Invoke three times in a row (this
    /// class, StringSecondPartialApplier, then StringDelegateWrapperThree) produces the row string.
    /// </summary>
    internal sealed class MailboxRowFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Wrapped;

        internal MailboxRowFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> wrapped)
        {
            Wrapped = wrapped;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string argument)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Wrapped.Invoke(argument);
            return new StringSecondPartialApplier(next);
        }
    }

    /// <summary>
    /// Last stage of the seven-string WritableParamRowFormatter chain. The seventh string is
    /// applied here and the row text comes back.
    /// </summary>
    internal sealed class StringDelegateWrapperSeven : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Wrapped;

        internal StringDelegateWrapperSeven(FSharpFunc<string, string> wrapped)
        {
            Wrapped = wrapped;
        }

        public override string Invoke(string argument)
        {
            return Wrapped.Invoke(argument);
        }
    }

    /// <summary>
    /// Sixth stage of the seven-string chain. It binds the sixth string and wraps the remaining
    /// one-string function in StringDelegateWrapperSeven.
    /// </summary>
    internal sealed class StringDelegateWrapperSix : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Wrapped;

        internal StringDelegateWrapperSix(FSharpFunc<string, FSharpFunc<string, string>> wrapped)
        {
            Wrapped = wrapped;
        }

        public override FSharpFunc<string, string> Invoke(string argument)
        {
            FSharpFunc<string, string> next = Wrapped.Invoke(argument);
            return new StringDelegateWrapperSeven(next);
        }
    }

    /// <summary>
    /// Fifth stage of the seven-string chain, with three strings still to come when it is invoked.
    /// </summary>
    internal sealed class StringFifthPartialApplier : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Wrapped;

        internal StringFifthPartialApplier(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> wrapped)
        {
            Wrapped = wrapped;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string argument)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Wrapped.Invoke(argument);
            return new StringDelegateWrapperSix(next);
        }
    }

    /// <summary>
    /// Fourth stage of the seven-string chain. It binds the fourth string and leads on to
    /// StringFifthPartialApplier.
    /// </summary>
    internal sealed class StringFourthPartialApplier : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Wrapped;

        internal StringFourthPartialApplier(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> wrapped)
        {
            Wrapped = wrapped;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string argument)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Wrapped.Invoke(argument);
            return new StringFifthPartialApplier(next);
        }
    }

    /// <summary>
    /// Third stage of the seven-string chain, reached after the first two strings have been bound.
    /// </summary>
    internal sealed class StringThirdPartialApplier : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Wrapped;

        internal StringThirdPartialApplier(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> wrapped)
        {
            Wrapped = wrapped;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string argument)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = Wrapped.Invoke(argument);
            return new StringFourthPartialApplier(next);
        }
    }

    /// <summary>
    /// Second stage of the seven-string chain. The suffix B keeps it apart from the mailbox chain's
    /// StringSecondPartialApplier, whose function type is shorter.
    /// </summary>
    internal sealed class StringSecondPartialApplierB : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Wrapped;

        internal StringSecondPartialApplierB(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> wrapped)
        {
            Wrapped = wrapped;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string argument)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> next = Wrapped.Invoke(argument);
            return new StringThirdPartialApplier(next);
        }
    }

    /// <summary>
    /// Entry stage of the seven-string row formatter. Seven Invoke calls in sequence go through
    /// this class, StringSecondPartialApplierB, StringThirdPartialApplier,
    /// StringFourthPartialApplier, StringFifthPartialApplier, StringDelegateWrapperSix and
    /// StringDelegateWrapperSeven. Together they create six wrapper objects before the string
    /// returns.
    /// </summary>
    internal sealed class WritableParamRowFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> Wrapped;

        internal WritableParamRowFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> wrapped)
        {
            Wrapped = wrapped;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string argument)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> next = Wrapped.Invoke(argument);
            return new StringSecondPartialApplierB(next);
        }
    }

    /// <summary>
    /// One-string pass-through with the same shape as the final stages above. Invoke hands its
    /// argument to Wrapped and returns the result as is.
    /// </summary>
    internal sealed class StringDelegateWrapperFive : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Wrapped;

        internal StringDelegateWrapperFive(FSharpFunc<string, string> wrapped)
        {
            Wrapped = wrapped;
        }

        public override string Invoke(string argument)
        {
            return Wrapped.Invoke(argument);
        }
    }

    [Serializable]
    internal sealed partial class StringArgBinder1 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        /// <summary>
        /// Curried two-string function held by StringArgBinder1: it takes the first string, then
        /// the second, and yields a string.
        /// </summary>
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    }
}
