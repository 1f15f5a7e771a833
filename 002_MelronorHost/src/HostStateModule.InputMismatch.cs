/*
 * Matches an IR work's input against a given name, and chains curried text-formatting functions.
 * WorkInputMatcher takes a pair of a work and its input spec list. It returns true when the stored
 * name equals one of five spellings built from the work's ids, project, system and flow names, or
 * when ChannelNameMatcher finds an input spec whose channel equals that name. The StringPipeStep
 * classes, InputMismatchFormatter, FixGuidanceFormatter and the IntStringPipe classes are F#
 * closure wrappers: each holds an inner curried function, applies it to one argument, and wraps
 * the partly applied result in the next wrapper down until a final string comes out. No wrapper
 * changes an argument or the text; the result comes entirely from the innermost function held in
 * Inner.
 */
using System;

namespace Melronor.Host;

public static partial class HostStateModule
{
    internal sealed partial class SingleWorkFinder : Microsoft.FSharp.Core.FSharpFunc<
        Melronor.Ir.IrWork,
        Microsoft.FSharp.Core.FSharpOption<
            System.Tuple<
                Melronor.Ir.IrWork,
                Microsoft.FSharp.Collections.FSharpList<Melronor.Core.AstInputSpec>
            >
        >
    >
    {
        /// <summary>
        /// A single shared instance built with no arguments, for use wherever a function is needed
        /// from an IrWork to an optional pair of that work and its input spec list; an F# option
        /// result of None is represented as null.
        /// </summary>
        internal static readonly Melronor.Host.HostStateModule.SingleWorkFinder Default = new Melronor.Host.HostStateModule.SingleWorkFinder(
        );
    }

    /// <summary>
    /// Predicate over one input spec, closed over the name being looked up. WorkInputMatcher passes
    /// it to ListModule.Exists, so one spec with a matching channel is enough for a true result.
    /// </summary>
    [System.Serializable]
    internal sealed class ChannelNameMatcher : Microsoft.FSharp.Core.FSharpFunc<Melronor.Core.AstInputSpec, bool>
    {
        /// <summary>
        /// Called once per spec by ListModule.Exists, which stops at the first true result, so
        /// later specs are not examined after a match.
        /// </summary>
        public override bool Invoke(Melronor.Core.AstInputSpec inp) {
            // ChannelOpt is an F# option, and a None value is represented by null, so the
            // reference check below is how a missing channel is detected.
            Microsoft.FSharp.Core.FSharpOption<
                string
            > channel = inp.ChannelOpt;
            // Both sides are trimmed and compared ordinally without case, so a channel of
            // Press.Input with a trailing space matches a name of press.input.
            if ((object)channel != null)
                return string.Equals(
                    channel.Value.Trim(),
                    name.Trim(),
                    StringComparison.OrdinalIgnoreCase
                );
            // An input spec without a channel never matches, whatever the name.
            return false;
        }

        /// <summary>
        /// Name captured at construction; it is trimmed only for the comparison, and the field
        /// keeps its original spacing.
        /// </summary>
        public string name;

        [System.Diagnostics.DebuggerNonUserCode]
        internal ChannelNameMatcher(string name) {
            this.name = name;
        }
    }

    /// <summary>
    /// Predicate over a pair of a work and its input specs, closed over the project IR and the name
    /// to look for. It accepts the pair when the name spells the work's input in any of the
    /// recognised forms, or names one of its input channels.
    /// </summary>
    [System.Serializable]
    internal sealed class WorkInputMatcher : Microsoft.FSharp.Core.FSharpFunc<
        System.Tuple<Melronor.Ir.IrWork, Microsoft.FSharp.Collections.FSharpList<Melronor.Core.AstInputSpec>>,
        bool
    >
    {
        public override bool Invoke(
            System.Tuple<Melronor.Ir.IrWork, Microsoft.FSharp.Collections.FSharpList<Melronor.Core.AstInputSpec>> tupledArg
        ) {
            // The tuple is split into the work and its input specs; the specs are used only for
            // the channel comparison.
            Melronor.Ir.IrWork work = tupledArg.Item1;
            Microsoft.FSharp.Collections.FSharpList<Melronor.Core.AstInputSpec> inputs = tupledArg.Item2;
            // The trailing dot keeps a project named Plant from matching an id that merely starts
            // with those letters, such as PlantB.Press.
            string projectPrefix = ProjectIr.ProjectName + ".";
            string qualifiedInput = work.QualifiedId + ".input";
            // relativeInput drops the project prefix when the qualified id has one, and otherwise
            // equals qualifiedInput. With project Plant, id Plant.Line1.Press gives
            // Line1.Press.input, and id Line1.Press also gives Line1.Press.input.
            string relativeInput = work.QualifiedId.StartsWith(projectPrefix, StringComparison.Ordinal)
                ? (work.QualifiedId.Substring(projectPrefix.Length) + ".input")
                : qualifiedInput;
            // absoluteInput works the other way and adds the project prefix when it is absent. For
            // id Line1.Press this gives Plant.Line1.Press.input; for Plant.Line1.Press it equals
            // qualifiedInput.
            string absoluteInput = work.QualifiedId.StartsWith(projectPrefix, StringComparison.Ordinal) ? qualifiedInput : (projectPrefix + qualifiedInput);
            // A null or empty system or flow name adds nothing, so fullInput never gets a leading
            // or doubled dot from a missing name.
            string systemPrefix = string.IsNullOrEmpty(work.SystemName) ? "" : (work.SystemName + ".");
            string flowPrefix = string.IsNullOrEmpty(work.FlowName) ? "" : (work.FlowName + ".");
            // fullInput is built from the bare Id rather than QualifiedId. With system Line1, flow
            // Main and id Press it is Line1.Main.Press.input; with neither name it is Press.input.
            string fullInput = systemPrefix + flowPrefix + (work.Id + ".input");
            // flowInput leaves out the system name: Main.Press.input in the example above, or
            // Press.input when the flow name is empty.
            string flowInput = string.IsNullOrEmpty(work.FlowName) ? (work.Id + ".input") : (work.FlowName + "." + work.Id + ".input");
            // The channel search runs before the comparisons below, so it happens on every call,
            // even when a spelled form already matches. An empty spec list gives false.
            bool channelMatch = Microsoft.FSharp.Collections.ListModule.Exists(
                new Melronor.Host.HostStateModule.ChannelNameMatcher(name),
                inputs
            );
            // The spelled forms are compared ordinally and with case, unlike the channel check,
            // which trims and ignores case. A name such as Line1.Press.INPUT fails all five
            // comparisons and matches only if some input channel equals it ignoring case.
            return string.Equals(name, qualifiedInput, StringComparison.Ordinal)
                || string.Equals(name, relativeInput, StringComparison.Ordinal)
                || string.Equals(name, absoluteInput, StringComparison.Ordinal)
                || string.Equals(name, fullInput, StringComparison.Ordinal)
                || string.Equals(name, flowInput, StringComparison.Ordinal)
                || channelMatch;
        }

        [System.Diagnostics.DebuggerNonUserCode]
        internal WorkInputMatcher(Melronor.Ir.ControlProjectIr ir, string name) {
            // ProjectName is read from this IR on each call, so the prefix used above always comes
            // from the project passed here.
            this.ProjectIr = ir;
            this.name = name;
        }

        public Melronor.Ir.ControlProjectIr ProjectIr;

        /// <summary>
        /// The exact text looked up. It is compared untrimmed against the spelled forms, but
        /// trimmed against channels.
        /// </summary>
        public string name;
    }

    /// <summary>
    /// Last link of a three-string chain. It holds the function left after two arguments have been
    /// applied and returns that function's string when given the third.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPipeStep1 : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        /// <summary>
        /// Only forwards the argument; any formatting is done by Inner.
        /// </summary>
        public override string Invoke(string value) {
            return Inner.Invoke(value);
        }

        /// <summary>
        /// Hidden from debugger variable views; the constructor sets it once.
        /// </summary>
        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeStep1(Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Middle link. It takes the second string, applies the two-argument function it holds, and
    /// wraps the remaining one-argument function in a StringPipeStep1.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPipeStep2 : Microsoft.FSharp.Core.FSharpFunc<
        string,
        Microsoft.FSharp.Core.FSharpFunc<string, string>
    >
    {
        public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value) {
            // Inner is applied as soon as the argument arrives, not deferred until the last string
            // is given.
            Microsoft.FSharp.Core.FSharpFunc<string, string> next = Inner.Invoke(value);
            return new Melronor.Host.HostStateModule.StringPipeStep1(next);
        }

        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        > Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeStep2(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Entry link of a three-string chain built around a curried function of three strings. Calling
    /// f.Invoke(a).Invoke(b).Invoke(c) passes through StringPipeStep2 and StringPipeStep1 and
    /// returns Inner applied to a, b and c in that order.
    /// </summary>
    [System.Serializable]
    internal sealed class InputMismatchFormatter : Microsoft.FSharp.Core.FSharpFunc<
        string,
        Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        >
    >
    {
        public override Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        > Invoke(string value) {
            // Each call creates a fresh StringPipeStep2, so applying this instance twice with
            // different first strings yields two separate wrappers.
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<string, string>
            > next = Inner.Invoke(value);
            return new Melronor.Host.HostStateModule.StringPipeStep2(next);
        }

        /// <summary>
        /// The three-string function whose final string becomes the chain's result.
        /// </summary>
        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<string, string>
            >
        > Inner;

        /// <summary>
        /// DebuggerNonUserCode makes the debugger step over this constructor, which only stores the
        /// function.
        /// </summary>
        [System.Diagnostics.DebuggerNonUserCode]
        internal InputMismatchFormatter(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        >> inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Final link of the chain StringPipeStep6, then StringPipeStep5, then this one. It hands the
    /// third string to Inner and returns its text.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPipeStep4 : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        /// <summary>
        /// Pure forwarding: the argument and the result pass through untouched.
        /// </summary>
        public override string Invoke(string value) {
            return Inner.Invoke(value);
        }

        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeStep4(Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Applies the second string and wraps the remaining one-argument function in a
    /// StringPipeStep4.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPipeStep5 : Microsoft.FSharp.Core.FSharpFunc<
        string,
        Microsoft.FSharp.Core.FSharpFunc<string, string>
    >
    {
        public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value) {
            Microsoft.FSharp.Core.FSharpFunc<string, string> next = Inner.Invoke(value);
            return new Melronor.Host.HostStateModule.StringPipeStep4(next);
        }

        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        > Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeStep5(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Entry link of a three-string chain. After three Invoke calls, first on this instance and
    /// then on the StringPipeStep5 and StringPipeStep4 it produces, the result is Inner applied to
    /// all three strings.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPipeStep6 : Microsoft.FSharp.Core.FSharpFunc<
        string,
        Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        >
    >
    {
        public override Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        > Invoke(string value) {
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<string, string>
            > next = Inner.Invoke(value);
            // The order of links is fixed by the types: StringPipeStep5 accepts exactly the
            // two-string function that remains.
            return new Melronor.Host.HostStateModule.StringPipeStep5(next);
        }

        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<string, string>
            >
        > Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeStep6(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        >> inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Last link of the chain started by StringPipeStep9; it returns Inner's string for the third
    /// argument.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPipeStep7 : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        public override string Invoke(string value) {
            return Inner.Invoke(value);
        }

        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeStep7(Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Second link of that chain; it applies one string and passes the rest to a StringPipeStep7.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPipeStep8 : Microsoft.FSharp.Core.FSharpFunc<
        string,
        Microsoft.FSharp.Core.FSharpFunc<string, string>
    >
    {
        /// <summary>
        /// Inner is called with the second string right away, and only its result is kept.
        /// </summary>
        public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value) {
            Microsoft.FSharp.Core.FSharpFunc<string, string> next = Inner.Invoke(value);
            return new Melronor.Host.HostStateModule.StringPipeStep7(next);
        }

        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        > Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeStep8(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Entry link of another three-string chain with the same shape as InputMismatchFormatter:
    /// StringPipeStep9, then StringPipeStep8, then StringPipeStep7.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPipeStep9 : Microsoft.FSharp.Core.FSharpFunc<
        string,
        Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        >
    >
    {
        public override Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        > Invoke(string value) {
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<string, string>
            > next = Inner.Invoke(value);
            // Nothing here catches exceptions, so if Inner throws for some argument, the exception
            // surfaces at the Invoke call that supplied it.
            return new Melronor.Host.HostStateModule.StringPipeStep8(next);
        }

        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<string, string>
            >
        > Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeStep9(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        >> inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Last link after FixGuidanceFormatter and StringPipeStep11; it returns the string Inner
    /// produces.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPipeStep10 : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        public override string Invoke(string value) {
            return Inner.Invoke(value);
        }

        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeStep10(Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Applies the second of three strings and wraps the rest in a StringPipeStep10.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPipeStep11 : Microsoft.FSharp.Core.FSharpFunc<
        string,
        Microsoft.FSharp.Core.FSharpFunc<string, string>
    >
    {
        public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value) {
            Microsoft.FSharp.Core.FSharpFunc<string, string> next = Inner.Invoke(value);
            return new Melronor.Host.HostStateModule.StringPipeStep10(next);
        }

        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        > Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeStep11(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Entry link of a three-string chain: FixGuidanceFormatter, then StringPipeStep11, then
    /// StringPipeStep10. Its Invoke does no formatting itself; the returned text is whatever Inner
    /// builds from the three strings.
    /// </summary>
    [System.Serializable]
    internal sealed class FixGuidanceFormatter : Microsoft.FSharp.Core.FSharpFunc<
        string,
        Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        >
    >
    {
        public override Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        > Invoke(string value) {
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<string, string>
            > next = Inner.Invoke(value);
            // Two more strings are needed after this one, and StringPipeStep11 and
            // StringPipeStep10 take them in turn.
            return new Melronor.Host.HostStateModule.StringPipeStep11(next);
        }

        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<string, string>
            >
        > Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal FixGuidanceFormatter(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        >> inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Final link of the seven-string chain that starts at StringPipeStep19. It takes the seventh
    /// string and returns Inner's result.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPipeStep13 : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        /// <summary>
        /// Returns exactly what Inner returns for the last argument.
        /// </summary>
        public override string Invoke(string value) {
            return Inner.Invoke(value);
        }

        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeStep13(Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Takes the sixth string of that chain and wraps the one-argument remainder in a
    /// StringPipeStep13.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPipeStep14 : Microsoft.FSharp.Core.FSharpFunc<
        string,
        Microsoft.FSharp.Core.FSharpFunc<string, string>
    >
    {
        /// <summary>
        /// The returned StringPipeStep13 is all that still needs an argument.
        /// </summary>
        public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value) {
            Microsoft.FSharp.Core.FSharpFunc<string, string> next = Inner.Invoke(value);
            return new Melronor.Host.HostStateModule.StringPipeStep13(next);
        }

        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        > Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeStep14(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Takes the fifth string; after it two arguments remain, handled by StringPipeStep14 and
    /// StringPipeStep13.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPipeStep15 : Microsoft.FSharp.Core.FSharpFunc<
        string,
        Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        >
    >
    {
        public override Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        > Invoke(string value) {
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<string, string>
            > next = Inner.Invoke(value);
            return new Melronor.Host.HostStateModule.StringPipeStep14(next);
        }

        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<string, string>
            >
        > Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeStep15(Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>
        > inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Takes the fourth of seven strings and passes the three-string remainder to a
    /// StringPipeStep15.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPipeStep16 : Microsoft.FSharp.Core.FSharpFunc<
        string,
        Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<string, string>
            >
        >
    >
    {
        /// <summary>
        /// After this call three strings remain to be supplied.
        /// </summary>
        public override Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<string, string>
            >
        > Invoke(string value) {
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<
                    string,
                    Microsoft.FSharp.Core.FSharpFunc<string, string>
                >
            > next = Inner.Invoke(value);
            return new Melronor.Host.HostStateModule.StringPipeStep15(next);
        }

        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<
                    string,
                    Microsoft.FSharp.Core.FSharpFunc<string, string>
                >
            >
        > Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeStep16(Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<
                    string,
                    Microsoft.FSharp.Core.FSharpFunc<string, string>
                >
            >
        > inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Takes the third string of the seven; four remain, handled from StringPipeStep16 down.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPipeStep17 : Microsoft.FSharp.Core.FSharpFunc<
        string,
        Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<
                    string,
                    Microsoft.FSharp.Core.FSharpFunc<string, string>
                >
            >
        >
    >
    {
        public override Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<
                    string,
                    Microsoft.FSharp.Core.FSharpFunc<string, string>
                >
            >
        > Invoke(string value) {
            // The var stands for the same nested function type that the StringPipeStep16
            // constructor expects.
            var next = Inner.Invoke(value);
            return new Melronor.Host.HostStateModule.StringPipeStep16(next);
        }

        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<
                    string,
                    Microsoft.FSharp.Core.FSharpFunc<
                        string,
                        Microsoft.FSharp.Core.FSharpFunc<string, string>
                    >
                >
            >
        > Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeStep17(Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<
                    string,
                    Microsoft.FSharp.Core.FSharpFunc<
                        string,
                        Microsoft.FSharp.Core.FSharpFunc<string, string>
                    >
                >
            >
        > inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Takes the second string of the seven and wraps the five-string remainder in a
    /// StringPipeStep17.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPipeStep18 : Microsoft.FSharp.Core.FSharpFunc<
        string,
        Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<
                    string,
                    Microsoft.FSharp.Core.FSharpFunc<
                        string,
                        Microsoft.FSharp.Core.FSharpFunc<string, string>
                    >
                >
            >
        >
    >
    {
        public override Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<
                    string,
                    Microsoft.FSharp.Core.FSharpFunc<
                        string,
                        Microsoft.FSharp.Core.FSharpFunc<string, string>
                    >
                >
            >
        > Invoke(string value) {
            // Five strings are still to come: StringPipeStep17 accepts the next and passes on the
            // other four.
            var next = Inner.Invoke(value);
            return new Melronor.Host.HostStateModule.StringPipeStep17(next);
        }

        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<
                    string,
                    Microsoft.FSharp.Core.FSharpFunc<
                        string,
                        Microsoft.FSharp.Core.FSharpFunc<
                            string,
                            Microsoft.FSharp.Core.FSharpFunc<string, string>
                        >
                    >
                >
            >
        > Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeStep18(Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<
                    string,
                    Microsoft.FSharp.Core.FSharpFunc<
                        string,
                        Microsoft.FSharp.Core.FSharpFunc<
                            string,
                            Microsoft.FSharp.Core.FSharpFunc<string, string>
                        >
                    >
                >
            >
        > inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Entry link of a seven-string chain. One Invoke per argument walks from here through
    /// StringPipeStep18 down to StringPipeStep13, so for arguments a to g the final string is Inner
    /// applied to a, b, c, d, e, f, g in that order. A full application creates six wrappers in
    /// addition to Inner's own results.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPipeStep19 : Microsoft.FSharp.Core.FSharpFunc<
        string,
        Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<
                    string,
                    Microsoft.FSharp.Core.FSharpFunc<
                        string,
                        Microsoft.FSharp.Core.FSharpFunc<
                            string,
                            Microsoft.FSharp.Core.FSharpFunc<string, string>
                        >
                    >
                >
            >
        >
    >
    {
        public override Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<
                    string,
                    Microsoft.FSharp.Core.FSharpFunc<
                        string,
                        Microsoft.FSharp.Core.FSharpFunc<
                            string,
                            Microsoft.FSharp.Core.FSharpFunc<string, string>
                        >
                    >
                >
            >
        > Invoke(string value) {
            // Applying Inner here fixes the first string; the other six are supplied through the
            // returned StringPipeStep18.
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<
                    string,
                    Microsoft.FSharp.Core.FSharpFunc<
                        string,
                        Microsoft.FSharp.Core.FSharpFunc<
                            string,
                            Microsoft.FSharp.Core.FSharpFunc<
                                string,
                                Microsoft.FSharp.Core.FSharpFunc<string, string>
                            >
                        >
                    >
                >
            > next = Inner.Invoke(value);
            return new Melronor.Host.HostStateModule.StringPipeStep18(next);
        }

        /// <summary>
        /// The seven-string curried function. Its type is what makes the chain demand exactly seven
        /// arguments before a string is returned.
        /// </summary>
        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<
                    string,
                    Microsoft.FSharp.Core.FSharpFunc<
                        string,
                        Microsoft.FSharp.Core.FSharpFunc<
                            string,
                            Microsoft.FSharp.Core.FSharpFunc<
                                string,
                                Microsoft.FSharp.Core.FSharpFunc<string, string>
                            >
                        >
                    >
                >
            >
        > Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeStep19(Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<
                string,
                Microsoft.FSharp.Core.FSharpFunc<
                    string,
                    Microsoft.FSharp.Core.FSharpFunc<
                        string,
                        Microsoft.FSharp.Core.FSharpFunc<
                            string,
                            Microsoft.FSharp.Core.FSharpFunc<
                                string,
                                Microsoft.FSharp.Core.FSharpFunc<string, string>
                            >
                        >
                    >
                >
            >
        > inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Final link of the int-then-string chain built by IntStringPipeStep; it returns the text for
    /// the string argument.
    /// </summary>
    [System.Serializable]
    internal sealed class StringPipeStep20 : Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        /// <summary>
        /// Returns Inner's text unchanged.
        /// </summary>
        public override string Invoke(string value) {
            return Inner.Invoke(value);
        }

        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal StringPipeStep20(Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
            this.Inner = inner;
        }
    }

    /// <summary>
    /// Two-argument link that takes an int and then a string. The int is passed to Inner unchanged,
    /// and the remainder is wrapped in a StringPipeStep20.
    /// </summary>
    [System.Serializable]
    internal sealed class IntStringPipeStep : Microsoft.FSharp.Core.FSharpFunc<
        int,
        Microsoft.FSharp.Core.FSharpFunc<string, string>
    >
    {
        public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int value) {
            // No range check is made on the int; zero or negative values go straight to Inner.
            Microsoft.FSharp.Core.FSharpFunc<string, string> next = Inner.Invoke(value);
            return new Melronor.Host.HostStateModule.StringPipeStep20(next);
        }

        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<
            int,
            Microsoft.FSharp.Core.FSharpFunc<string, string>
        > Inner;

        [System.Diagnostics.DebuggerNonUserCode]
        internal IntStringPipeStep(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
            this.Inner = inner;
        }
    }

    [System.Serializable]
    internal sealed partial class IntStringPipeStep2 : Microsoft.FSharp.Core.FSharpFunc<
        string,
        Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>
    >
    {
        /// <summary>
        /// Curried function that takes a string, an int and a string, in that order. Once the first
        /// string is applied, the remainder has the type the IntStringPipeStep constructor accepts.
        /// </summary>
        [
            System.Diagnostics.DebuggerBrowsable(
                System.Diagnostics.DebuggerBrowsableState.Never
            )
        ]
        public Microsoft.FSharp.Core.FSharpFunc<
            string,
            Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>
        > Inner;
    }
}
