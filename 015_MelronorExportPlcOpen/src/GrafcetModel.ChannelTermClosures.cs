/*
 * Supplies small F# function objects that the GrafcetModel export code passes to list and map
 * operations when it turns IR works, calls and parsed I/O into Grafcet terms and step lookups.
 * Some hold captured state that the constructor sets once and each Invoke reads: a work, an API
 * declaration, a set of call indices, or two step maps. The stateless ones are reached through a
 * shared static Instance. Input specs become boolean variable terms, negated when their compare
 * value reads as false. Call/step/name triples are filtered, keyed by call index and projected to
 * step ids or step terms, and the paired wrapper classes forward curried string and integer
 * functions, re-wrapping each partial result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using IntrinsicFunctions = Microsoft.FSharp.Core.LanguagePrimitives.IntrinsicFunctions;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Export.PlcOpen;

public static partial class GrafcetModel
{
    internal sealed partial class IndexValueHolder : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
        /// <summary>
        /// Stores the given function in Inner; IntToIntStringWrapper builds one of these for each
        /// partial application.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IndexValueHolder(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Forwards the index to the wrapped function, so the result is exactly what the inner
        /// function gives for that value, including any exception it throws.
        /// </summary>
        public override string Invoke(int value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Curried two-integer-to-string function: applying the first integer calls Outer and wraps the
    /// partial result in an IndexValueHolder, so the second integer reaches the same function Outer
    /// produced.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToIntStringWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
        /// <summary>
        /// The captured curried function; set once by the constructor and not reassigned by this
        /// class.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Outer;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IntToIntStringWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> outer)
        {
            this.Outer = outer;
        }

        /// <summary>
        /// Outer runs at this first step, not later. For example, if Outer maps (a, b) to text,
        /// Invoke(2) returns a holder whose Invoke(5) yields Outer's result for 2 and then 5.
        /// </summary>
        public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int value)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner = Outer.Invoke(value);
            return new global::Melronor.Export.PlcOpen.GrafcetModel.IndexValueHolder(inner);
        }
    }

    /// <summary>
    /// Single-string forwarder that StringCurriedToStringWrapper builds for each first argument.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringFunctionWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringFunctionWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Returns the inner function's result for the string as is; a null input is handed to the
        /// inner function unchanged.
        /// </summary>
        public override string Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Two-string curried function: Invoke takes the first string, asks Outer for the matching
    /// one-argument function and wraps it in StringFunctionWrapper.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurriedToStringWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Outer;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringCurriedToStringWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> outer)
        {
            this.Outer = outer;
        }

        /// <summary>
        /// Outer is called once per first argument; the returned wrapper can then be applied to any
        /// number of second strings without calling Outer again.
        /// </summary>
        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner = Outer.Invoke(value);
            return new global::Melronor.Export.PlcOpen.GrafcetModel.StringFunctionWrapper(inner);
        }
    }

    /// <summary>
    /// Same forwarding shape as StringFunctionWrapper; it is the partial-result type produced by
    /// StringCurriedAdapter.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringFunctionAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringFunctionAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Curried two-string function paired with StringFunctionAdapter; the first string is applied
    /// at once and the second is deferred to the adapter.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurriedAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Outer;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringCurriedAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> outer)
        {
            this.Outer = outer;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner = Outer.Invoke(value);
            return new global::Melronor.Export.PlcOpen.GrafcetModel.StringFunctionAdapter(inner);
        }
    }

    /// <summary>
    /// Integer-to-string forwarder that StringToIntFunctionWrapper hands out after applying the
    /// string argument.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntFunctionWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IntFunctionWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(int value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Takes a string and then an integer. ChannelTermBuilder wraps the "%s_sns%d" formatter in it
    /// so the two values can be passed together through InvokeFast.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringToIntFunctionWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Outer;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringToIntFunctionWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> outer)
        {
            this.Outer = outer;
        }

        /// <summary>
        /// Applying the string calls Outer once and returns an IntFunctionWrapper waiting for the
        /// integer.
        /// </summary>
        public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string value)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner = Outer.Invoke(value);
            return new global::Melronor.Export.PlcOpen.GrafcetModel.IntFunctionWrapper(inner);
        }
    }

    /// <summary>
    /// Two-argument function from an input's zero-based position and its spec to a boolean Grafcet
    /// term. It captures the owning work so that inputs without a channel can be named after it.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ChannelTermBuilder : OptimizedClosures.FSharpFunc<int, AstInputSpec, GrafcetTerm>
    {
        /// <summary>
        /// Work whose SourceName prefixes the fallback variable name; captured at construction.
        /// </summary>
        public IrWork Work;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ChannelTermBuilder(IrWork work)
        {
            this.Work = work;
        }

        /// <summary>
        /// Naming rule: use the input's own channel when present, otherwise the work's source name,
        /// "_sns" and the one-based position. For example, SourceName "Press" with ii 0 and no
        /// channel gives "Press_sns1". The fallback text is built on every call, even when a
        /// channel is present, because the argument is evaluated before DefaultArg runs. A present
        /// but blank channel is used unchanged as the name.
        /// </summary>
        public override GrafcetTerm Invoke(int ii, AstInputSpec inp)
        {
            FSharpOption<string> channelOpt = inp.ChannelOpt;
            string name = global::Microsoft.FSharp.Core.Operators.DefaultArg<string>(channelOpt, FSharpFunc<string, int>.InvokeFast<string>(new global::Melronor.Export.PlcOpen.GrafcetModel.StringToIntFunctionWrapper(global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new global::Microsoft.FSharp.Core.PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s_sns%d"))), this.Work.SourceName, ii + 1));
            // The term keeps the original channel option, so a generated name still carries None
            // as its channel.
            GrafcetTerm inner = GrafcetTerm.NewGtBoolVar(name, inp.ChannelOpt);
            AstInputCondition condition = inp.Condition;
            AstInputCondition.InputCompare compare;
            // Only an InputCompare condition can negate the term; any other condition kind leaves
            // the plain variable.
            if ((object)condition is AstInputCondition.InputCompare)
            {
                compare = (AstInputCondition.InputCompare)(object)condition;
                string rhs = compare.rhs;
                bool eq;
                // The right-hand side counts as false when it is "false" in any letter case or
                // exactly "0". So "FALSE" negates, while " 0", "no" or "1" do not; the "0" check
                // is an ordinal comparison.
                if (rhs.Equals("false", StringComparison.OrdinalIgnoreCase))
                {
                    eq = true;
                }
                else
                {
                    eq = string.Equals(rhs, "0");
                }
                if (eq)
                {
                    // A false comparison means the input is active when the variable is off, so
                    // the term is wrapped by mkNot.
                    return GrafcetTermOps.mkNot(inner);
                }
                else
                {
                    return inner;
                }
            }
            else
            {
                return inner;
            }
        }
    }

    /// <summary>
    /// Works like ChannelTermBuilder but has no fallback name: an input yields a term only when it
    /// names a non-blank channel, otherwise None.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ChannelTermOptionFactory : FSharpFunc<AstInputSpec, FSharpOption<GrafcetTerm>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ChannelTermOptionFactory()
        {
        }

        /// <summary>
        /// A null option reference is F#'s None. For example, channel Some "X1" with compare rhs
        /// "0" gives Some(not X1), while Some "  " or None gives None.
        /// </summary>
        public override FSharpOption<GrafcetTerm> Invoke(AstInputSpec inp)
        {
            FSharpOption<string> channelOpt = inp.ChannelOpt;
            if ((object)channelOpt != null)
            {
                FSharpOption<string> some = channelOpt;
                string channel = some.Value;
                // Blank or whitespace-only channels are dropped here, whereas ChannelTermBuilder
                // keeps them as names.
                if (string.IsNullOrWhiteSpace(channel) != true)
                {
                    channel = some.Value;
                    // The channel serves as both the variable name and its Some channel, since
                    // this path never generates names.
                    GrafcetTerm inner = GrafcetTerm.NewGtBoolVar(channel, FSharpOption<string>.Some(channel));
                    AstInputCondition condition = inp.Condition;
                    AstInputCondition.InputCompare compare;
                    if ((object)condition is AstInputCondition.InputCompare)
                    {
                        compare = (AstInputCondition.InputCompare)(object)condition;
                        string rhs = compare.rhs;
                        bool eq;
                        if (rhs.Equals("false", StringComparison.OrdinalIgnoreCase))
                        {
                            eq = true;
                        }
                        else
                        {
                            eq = string.Equals(rhs, "0");
                        }
                        if (eq)
                        {
                            return FSharpOption<GrafcetTerm>.Some(GrafcetTermOps.mkNot(inner));
                        }
                        else
                        {
                            return FSharpOption<GrafcetTerm>.Some(inner);
                        }
                    }
                    else
                    {
                        return FSharpOption<GrafcetTerm>.Some(inner);
                    }
                }
            }
            // Reached for None or a blank channel; null is how F# represents None.
            return null;
        }

        /// <summary>
        /// Stateless, so one shared instance serves every call.
        /// </summary>
        internal static readonly ChannelTermOptionFactory Instance = new ChannelTermOptionFactory();
    }

    /// <summary>
    /// Projects a parsed I/O summary to its list of input specs.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InputsSelector : FSharpFunc<ParsedIoSummary, FSharpList<AstInputSpec>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InputsSelector()
        {
        }

        public override FSharpList<AstInputSpec> Invoke(ParsedIoSummary pio)
        {
            return pio.Inputs;
        }

        internal static readonly InputsSelector Instance = new InputsSelector();
    }

    /// <summary>
    /// Turns a (call, step, step name) triple into a pair keyed by the call's CallIndex, keeping
    /// the whole triple as the value. For example, call index 3 gives (3, (call, step, name)).
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallIndexKeyMapper : FSharpFunc<Tuple<IrCallSpec, GrafcetStep, string>, Tuple<int, Tuple<IrCallSpec, GrafcetStep, string>>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CallIndexKeyMapper()
        {
        }

        public override Tuple<int, Tuple<IrCallSpec, GrafcetStep, string>> Invoke(Tuple<IrCallSpec, GrafcetStep, string> tupledArg)
        {
            IrCallSpec callSpec = tupledArg.Item1;
            GrafcetStep step = tupledArg.Item2;
            string stepName = tupledArg.Item3;
            return new Tuple<int, Tuple<IrCallSpec, GrafcetStep, string>>(callSpec.CallIndex, new Tuple<IrCallSpec, GrafcetStep, string>(callSpec, step, stepName));
        }

        internal static readonly CallIndexKeyMapper Instance = new CallIndexKeyMapper();
    }

    /// <summary>
    /// Integer-to-string forwarder created by StringIntFunctionAdapter after its string argument is
    /// applied.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntFunctionAdapter : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IntFunctionAdapter(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(int value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Same shape as StringToIntFunctionWrapper: the string comes first and the integer second,
    /// with the partial result wrapped in IntFunctionAdapter.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringIntFunctionAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Outer;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringIntFunctionAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> outer)
        {
            this.Outer = outer;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string value)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner = Outer.Invoke(value);
            return new global::Melronor.Export.PlcOpen.GrafcetModel.IntFunctionAdapter(inner);
        }
    }

    /// <summary>
    /// Keeps a triple only when its call index is absent from the captured set, so calls listed in
    /// the set are excluded.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NonTerminalMacroFilter : FSharpFunc<Tuple<IrCallSpec, GrafcetStep, string>, bool>
    {
        /// <summary>
        /// Held by reference, so changes made to the set after construction affect later results.
        /// </summary>
        public HashSet<int> nonTerminalMacroSet;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal NonTerminalMacroFilter(HashSet<int> nonTerminalMacroSet)
        {
            this.nonTerminalMacroSet = nonTerminalMacroSet;
        }

        public override bool Invoke(Tuple<IrCallSpec, GrafcetStep, string> tupledArg)
        {
            IrCallSpec callSpec = tupledArg.Item1;
            GrafcetStep step = tupledArg.Item2;
            string stepName = tupledArg.Item3;
            // Only CallIndex decides the result. For example, with the set {2, 5}, a call with
            // index 5 gives false and one with index 4 gives true.
            return !this.nonTerminalMacroSet.Contains(callSpec.CallIndex);
        }
    }

    /// <summary>
    /// Maps a triple to a step variable term named by its third element, the step name, rather than
    /// by the step's id.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StepTermFactory : FSharpFunc<Tuple<IrCallSpec, GrafcetStep, string>, GrafcetTerm>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StepTermFactory()
        {
        }

        public override GrafcetTerm Invoke(Tuple<IrCallSpec, GrafcetStep, string> tupledArg)
        {
            IrCallSpec callSpec = tupledArg.Item1;
            GrafcetStep step = tupledArg.Item2;
            string stepName = tupledArg.Item3;
            return GrafcetTerm.NewGtStepVar(stepName);
        }

        internal static readonly StepTermFactory Instance = new StepTermFactory();
    }

    /// <summary>
    /// Projects a triple to its step's stepId.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StepIdSelector : FSharpFunc<Tuple<IrCallSpec, GrafcetStep, string>, string>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StepIdSelector()
        {
        }

        public override string Invoke(Tuple<IrCallSpec, GrafcetStep, string> tupledArg)
        {
            IrCallSpec callSpec = tupledArg.Item1;
            GrafcetStep step = tupledArg.Item2;
            string stepName = tupledArg.Item3;
            return step.stepId;
        }

        internal static readonly StepIdSelector Instance = new StepIdSelector();
    }

    /// <summary>
    /// Returns the step's stepId, the same value StepIdSelector gives, so both produce equal keys
    /// for the same triple.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StepKeySelector : FSharpFunc<Tuple<IrCallSpec, GrafcetStep, string>, string>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StepKeySelector()
        {
        }

        public override string Invoke(Tuple<IrCallSpec, GrafcetStep, string> tupledArg)
        {
            IrCallSpec callSpec = tupledArg.Item1;
            GrafcetStep step = tupledArg.Item2;
            string stepName = tupledArg.Item3;
            return step.stepId;
        }

        internal static readonly StepKeySelector Instance = new StepKeySelector();
    }

    /// <summary>
    /// True for a call that lists no predecessor calls.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RootCallPredicate : FSharpFunc<Tuple<IrCallSpec, GrafcetStep, string>, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal RootCallPredicate()
        {
        }

        public override bool Invoke(Tuple<IrCallSpec, GrafcetStep, string> tupledArg)
        {
            IrCallSpec callSpec = tupledArg.Item1;
            GrafcetStep step = tupledArg.Item2;
            string stepName = tupledArg.Item3;
            // An empty F# list has a null tail, so this test is true exactly when
            // PredecessorCallIndices is empty. A call with even one predecessor has a non-null
            // tail and is not a root.
            return (object)callSpec.PredecessorCallIndices.TailOrNull == null;
        }

        internal static readonly RootCallPredicate Instance = new RootCallPredicate();
    }

    /// <summary>
    /// Maps a work id to its entry step ids by handing both captured maps and the id to
    /// GetEntryStepIds.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MacroStepsLookup : FSharpFunc<string, FSharpList<string>>
    {
        /// <summary>
        /// Immutable F# map from work id to a pair of strings, passed through unchanged on every
        /// lookup.
        /// </summary>
        public FSharpMap<string, Tuple<string, string>> stepPairByWorkId;
        /// <summary>
        /// Mutable dictionary of call triples per work id; held by reference, so later changes by
        /// its owner show up in later lookups.
        /// </summary>
        public Dictionary<string, FSharpList<Tuple<IrCallSpec, GrafcetStep, string>>> macroStepsByWorkId;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal MacroStepsLookup(FSharpMap<string, Tuple<string, string>> stepPairByWorkId, Dictionary<string, FSharpList<Tuple<IrCallSpec, GrafcetStep, string>>> macroStepsByWorkId)
        {
            this.stepPairByWorkId = stepPairByWorkId;
            this.macroStepsByWorkId = macroStepsByWorkId;
        }

        public override FSharpList<string> Invoke(string wid)
        {
            return GrafcetModel.GetEntryStepIds(this.stepPairByWorkId, this.macroStepsByWorkId, wid);
        }
    }

    /// <summary>
    /// Keys a work by the pair (Uid, Id). Two works give equal keys only when both strings match,
    /// since Tuple compares item by item.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkKeySelector : FSharpFunc<IrWork, Tuple<string, string>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal WorkKeySelector()
        {
        }

        public override Tuple<string, string> Invoke(IrWork x)
        {
            return new Tuple<string, string>(x.Uid, x.Id);
        }

        internal static readonly WorkKeySelector Instance = new WorkKeySelector();
    }

    /// <summary>
    /// Forwarder for the partial result of StringTransformCurried.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringTransformWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringTransformWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Curried two-string function; the first string goes to Outer right away and the resulting
    /// function is wrapped in StringTransformWrapper.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringTransformCurried : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Outer;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringTransformCurried(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> outer)
        {
            this.Outer = outer;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner = Outer.Invoke(value);
            return new global::Melronor.Export.PlcOpen.GrafcetModel.StringTransformWrapper(inner);
        }
    }

    /// <summary>
    /// Forwarder for the partial result of StringIdentityCurried; it returns whatever the inner
    /// function returns.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringIdentityWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringIdentityWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Curried two-string function paired with StringIdentityWrapper, with the same shape as
    /// StringTransformCurried.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringIdentityCurried : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Outer;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringIdentityCurried(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> outer)
        {
            this.Outer = outer;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner = Outer.Invoke(value);
            return new global::Melronor.Export.PlcOpen.GrafcetModel.StringIdentityWrapper(inner);
        }
    }

    /// <summary>
    /// Projects a system declaration to its API declarations.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ApisSelector : FSharpFunc<SystemDecl, FSharpList<ApiDecl>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ApisSelector()
        {
        }

        public override FSharpList<ApiDecl> Invoke(SystemDecl s)
        {
            return s.Apis;
        }

        internal static readonly ApisSelector Instance = new ApisSelector();
    }

    /// <summary>
    /// Selects the system declaration whose Name equals the captured work's SystemName.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SystemNameMatcher : FSharpFunc<SystemDecl, bool>
    {
        public IrWork Work;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SystemNameMatcher(IrWork work)
        {
            this.Work = work;
        }

        public override bool Invoke(SystemDecl s)
        {
            // The comparison is ordinal and case-sensitive, so "Line1" and "line1" do not match,
            // while two nulls do.
            return string.Equals(s.Name, this.Work.SystemName);
        }
    }

    /// <summary>
    /// Matches an API round to one API of the captured work's system.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ApiRoundMatcher : FSharpFunc<IrApiRound, bool>
    {
        public IrWork Work;
        public ApiDecl apiDecl;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ApiRoundMatcher(IrWork work, ApiDecl apiDecl)
        {
            this.Work = work;
            this.apiDecl = apiDecl;
        }

        public override bool Invoke(IrApiRound r)
        {
            // Both names must match exactly. The system check comes first, so a round from another
            // system with the same API name is rejected.
            if (string.Equals(r.SystemName, this.Work.SystemName))
            {
                return string.Equals(r.ApiName, this.apiDecl.Name);
            }
            return false;
        }
    }

    /// <summary>
    /// Forwarder for the partial result of StringPipeCurried.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPipeWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string value)
        {
            return Inner.Invoke(value);
        }
    }

    /// <summary>
    /// Curried two-string function paired with StringPipeWrapper.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringPipeCurried : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Outer;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeCurried(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> outer)
        {
            this.Outer = outer;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner = Outer.Invoke(value);
            return new global::Melronor.Export.PlcOpen.GrafcetModel.StringPipeWrapper(inner);
        }
    }

    /// <summary>
    /// Forwarder for the partial result of CurriedFunctionStep.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringChainWrapper : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Innermost;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringChainWrapper(global::Microsoft.FSharp.Core.FSharpFunc<string, string> innermost)
        {
            this.Innermost = innermost;
        }

        public override string Invoke(string value)
        {
            return Innermost.Invoke(value);
        }
    }

    /// <summary>
    /// Curried two-string function that wraps the one-argument function returned by Inner in a
    /// StringChainWrapper.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedFunctionStep : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedFunctionStep(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> innermost = Inner.Invoke(value);
            return new global::Melronor.Export.PlcOpen.GrafcetModel.StringChainWrapper(innermost);
        }
    }

    [global::System.Serializable]
    internal sealed partial class CurriedTernaryStep : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
    {
        /// <summary>
        /// Curried three-string function held by this wrapper; each string applied to it leaves a
        /// function of one fewer argument.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> FirstStage;
    }
}
