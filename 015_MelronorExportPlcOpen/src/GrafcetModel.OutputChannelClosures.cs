/*
 * Turns the parsed output specs of a work into triples of resolved channel name, the spec's own
 * channel option and an optional limits text, using F# function objects from FSharp.Core.
 * OutputChannelMapper takes an output's index and spec, keeps an explicit channel or falls back to
 * a name built from the work's source name and the one-based index, and formats release and safe
 * values into one text when either is present. ValidChannelSelector builds the same kind of triple
 * but only for specs whose channel is set and not blank. Singleton selectors project fields out of
 * a ParsedIoSummary or a triple. Most remaining classes split a two-argument F# function into two
 * single-argument calls: each curry class applies its first argument to the stored function and
 * wraps the partial result in a forwarder that passes the second argument straight through.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.PlcOpen;

using Melronor.Core;
using Melronor.Ir;

public static partial class GrafcetModel
{
    internal sealed partial class OutputChannelMapper : OptimizedClosures.FSharpFunc<int, AstOutputSpec, Tuple<string, FSharpOption<string>, FSharpOption<string>>>
    {
        /// <summary>
        /// Source of the SourceName prefix for fallback channel names; assigned once by the
        /// constructor and read on every Invoke.
        /// </summary>
        public IrWork Work;

        internal OutputChannelMapper(IrWork work)
        {
            Work = work;
        }

        /// <summary>
        /// Takes both arguments in one call; oi is treated as a zero-based position, so the
        /// fallback name uses oi + 1. Example: SourceName "Press", oi 0, no channel gives
        /// "Press_out1"; oi 2 gives "Press_out3".
        /// </summary>
        public override Tuple<string, FSharpOption<string>, FSharpOption<string>> Invoke(int oi, AstOutputSpec o)
        {
            FSharpOption<string> channelOpt = o.ChannelOpt;
            // The "%s_out%d" format becomes a curried function that takes the source name and then
            // the index.
            FSharpFunc<string, FSharpFunc<int, string>> nameFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(
                new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s_out%d"));
            // DefaultArg keeps the spec's channel when it is Some and uses the formatted name only
            // when it is None. Because this is C#, the fallback name is built before the call,
            // even when the spec already names a channel. Any Some value is kept, including a
            // blank string.
            string channelName = Operators.DefaultArg<string>(channelOpt, FSharpFunc<string, int>.InvokeFast<string>(new StringIndexNameCurry(nameFormat), Work.SourceName, oi + 1));

            FSharpOption<string> release = o.ReleaseValueOpt;
            FSharpOption<string> safe = o.SafeValueOpt;
            FSharpOption<string> limits;
            // FSharp.Core represents None as null, so this checks that both options are None; in
            // that case no limits text is produced.
            if (release is null && safe is null)
            {
                limits = null;
            }
            else
            {
                FSharpFunc<string, FSharpFunc<string, string>> limitsFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("release=%s safe=%s"));
                // A missing side is written as "false". Example: release Some "1" and safe None
                // give "release=1 safe=false"; release None and safe Some "0" give "release=false
                // safe=0".
                limits = FSharpOption<string>.Some(FSharpFunc<string, string>.InvokeFast<string>(new StringCurryForwarder(limitsFormat), Operators.DefaultArg<string>(release, "false"), Operators.DefaultArg<string>(safe, "false")));
            }
            // Item1 is the resolved name and Item2 the untouched option, so a reader of the triple
            // can tell an explicit channel (Some) from a generated one (None). Item3 holds the
            // limits text or None.
            return new Tuple<string, FSharpOption<string>, FSharpOption<string>>(channelName, o.ChannelOpt, limits);
        }
    }

    /// <summary>
    /// Projects the resolved channel name (Item1) out of the triples built above.
    /// </summary>
    internal sealed class ChannelNameSelector : FSharpFunc<Tuple<string, FSharpOption<string>, FSharpOption<string>>, string>
    {
        internal ChannelNameSelector()
        {
        }

        public override string Invoke(Tuple<string, FSharpOption<string>, FSharpOption<string>> tupledArg)
        {
            return tupledArg.Item1;
        }

        /// <summary>
        /// Holds no state, so one shared instance serves every call.
        /// </summary>
        internal static readonly ChannelNameSelector Instance = new ChannelNameSelector();
    }

    /// <summary>
    /// Second stage of StringCurryForwarder: receives the already partly applied function and
    /// passes the final string argument to it.
    /// </summary>
    internal sealed class StringFuncForwarder : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunc;

        internal StringFuncForwarder(FSharpFunc<string, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override string Invoke(string value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// Lets InvokeFast apply the two-string limits formatter to release and then safe, one argument
    /// at a time.
    /// </summary>
    internal sealed class StringCurryForwarder : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

        internal StringCurryForwarder(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
        {
            OuterFunc = outerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            // Applies the first argument now and defers the second to the returned forwarder.
            return new StringFuncForwarder(OuterFunc.Invoke(value));
        }
    }

    /// <summary>
    /// Returns Some triple only for a spec with a usable channel and None otherwise, so outputs
    /// without a channel produce nothing here instead of getting a generated name.
    /// </summary>
    internal sealed class ValidChannelSelector : FSharpFunc<AstOutputSpec, FSharpOption<Tuple<string, FSharpOption<string>, FSharpOption<string>>>>
    {
        internal ValidChannelSelector()
        {
        }

        public override FSharpOption<Tuple<string, FSharpOption<string>, FSharpOption<string>>> Invoke(AstOutputSpec o)
        {
            FSharpOption<string> channelOpt = o.ChannelOpt;
            // Null here means the channel option is None; such specs go to the None result.
            if (channelOpt is not null)
            {
                string channel = channelOpt.Value;
                // A channel that is empty or only whitespace is rejected just like a missing one,
                // unlike OutputChannelMapper, which keeps any Some value.
                if (!string.IsNullOrWhiteSpace(channel))
                {
                    FSharpOption<string> release = o.ReleaseValueOpt;
                    FSharpOption<string> safe = o.SafeValueOpt;
                    FSharpOption<string> limits;
                    // Same limits rule as in OutputChannelMapper: None when both options are None,
                    // otherwise missing sides become "false".
                    if (release is null && safe is null)
                    {
                        limits = null;
                    }
                    else
                    {
                        FSharpFunc<string, FSharpFunc<string, string>> limitsFormat = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(
                            new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("release=%s safe=%s"));
                        limits = FSharpOption<string>.Some(FSharpFunc<string, string>.InvokeFast<string>(new StringCurryForwarder(limitsFormat), Operators.DefaultArg<string>(release, "false"), Operators.DefaultArg<string>(safe, "false")));
                    }
                    // Both Item1 and Item2 carry the channel text, so Item2 is always Some in
                    // results from this selector.
                    return FSharpOption<Tuple<string, FSharpOption<string>, FSharpOption<string>>>.Some(
                        new Tuple<string, FSharpOption<string>, FSharpOption<string>>(channel, FSharpOption<string>.Some(channel), limits));
                }
            }
            // Reached for a None channel and for a blank one.
            return null;
        }

        internal static readonly ValidChannelSelector Instance = new ValidChannelSelector();
    }

    /// <summary>
    /// Extracts the Outputs list from a parsed IO summary.
    /// </summary>
    internal sealed class OutputListSelector : FSharpFunc<ParsedIoSummary, FSharpList<AstOutputSpec>>
    {
        internal OutputListSelector()
        {
        }

        public override FSharpList<AstOutputSpec> Invoke(ParsedIoSummary pio)
        {
            return pio.Outputs;
        }

        internal static readonly OutputListSelector Instance = new OutputListSelector();
    }

    /// <summary>
    /// Final stage of StringIndexNameCurry: forwards the index to the function that already holds
    /// the source name.
    /// </summary>
    internal sealed class IndexNameForwarder : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> InnerFunc;

        internal IndexNameForwarder(FSharpFunc<int, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override string Invoke(int value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    internal sealed class StringIndexNameCurry : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;

        internal StringIndexNameCurry(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
        {
            OuterFunc = outerFunc;
        }

        public override FSharpFunc<int, string> Invoke(string value)
        {
            return new IndexNameForwarder(OuterFunc.Invoke(value));
        }
    }

    /// <summary>
    /// Same pass-through role as IndexNameForwarder, paired with StringIndexNameWrapper.
    /// </summary>
    internal sealed class IndexNameWrapper : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> InnerFunc;

        internal IndexNameWrapper(FSharpFunc<int, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override string Invoke(int value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// Same string-then-int split as StringIndexNameCurry, producing an IndexNameWrapper.
    /// </summary>
    internal sealed class StringIndexNameWrapper : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;

        internal StringIndexNameWrapper(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
        {
            OuterFunc = outerFunc;
        }

        public override FSharpFunc<int, string> Invoke(string value)
        {
            return new IndexNameWrapper(OuterFunc.Invoke(value));
        }
    }

    /// <summary>
    /// Projects Item2, the spec's original channel option, so a None result marks a channel name
    /// that was generated.
    /// </summary>
    internal sealed class ChannelOptSelector : FSharpFunc<Tuple<string, FSharpOption<string>, FSharpOption<string>>, FSharpOption<string>>
    {
        internal ChannelOptSelector()
        {
        }

        public override FSharpOption<string> Invoke(Tuple<string, FSharpOption<string>, FSharpOption<string>> tupledArg)
        {
            return tupledArg.Item2;
        }

        internal static readonly ChannelOptSelector Instance = new ChannelOptSelector();
    }

    /// <summary>
    /// Pass-through for the second string argument of NameTransformCurry.
    /// </summary>
    internal sealed class NameTransformForwarder : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunc;

        internal NameTransformForwarder(FSharpFunc<string, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override string Invoke(string value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// Splits a string-to-string-to-string function: the first string is applied here, the second
    /// by the returned forwarder.
    /// </summary>
    internal sealed class NameTransformCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

        internal NameTransformCurry(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
        {
            OuterFunc = outerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            return new NameTransformForwarder(OuterFunc.Invoke(value));
        }
    }

    /// <summary>
    /// Pass-through for the index argument of IndexLabelCurry.
    /// </summary>
    internal sealed class IndexLabelForwarder : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> InnerFunc;

        internal IndexLabelForwarder(FSharpFunc<int, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override string Invoke(int value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// String-then-int split: applies the string and leaves the int to the returned forwarder.
    /// </summary>
    internal sealed class IndexLabelCurry : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;

        internal IndexLabelCurry(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
        {
            OuterFunc = outerFunc;
        }

        public override FSharpFunc<int, string> Invoke(string value)
        {
            return new IndexLabelForwarder(OuterFunc.Invoke(value));
        }
    }

    /// <summary>
    /// Pass-through for the second string of TextTransformCurry.
    /// </summary>
    internal sealed class TextTransformForwarder : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunc;

        internal TextTransformForwarder(FSharpFunc<string, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override string Invoke(string value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// Two-string split of the same shape as StringCurryForwarder, wrapping the partial result in a
    /// TextTransformForwarder.
    /// </summary>
    internal sealed class TextTransformCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

        internal TextTransformCurry(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
        {
            OuterFunc = outerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            return new TextTransformForwarder(OuterFunc.Invoke(value));
        }
    }

    /// <summary>
    /// Pass-through for the string argument of IndexTextCurry.
    /// </summary>
    internal sealed class TextFuncForwarder : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunc;

        internal TextFuncForwarder(FSharpFunc<string, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override string Invoke(string value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// Reverses the usual order: the int is applied first and the string second.
    /// </summary>
    internal sealed class IndexTextCurry : FSharpFunc<int, FSharpFunc<string, string>>
    {
        public FSharpFunc<int, FSharpFunc<string, string>> OuterFunc;

        internal IndexTextCurry(FSharpFunc<int, FSharpFunc<string, string>> outerFunc)
        {
            OuterFunc = outerFunc;
        }

        public override FSharpFunc<string, string> Invoke(int value)
        {
            return new TextFuncForwarder(OuterFunc.Invoke(value));
        }
    }

    /// <summary>
    /// Pass-through for the index argument of StringIndexTextCurry.
    /// </summary>
    internal sealed class IndexTextForwarder : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> InnerFunc;

        internal IndexTextForwarder(FSharpFunc<int, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override string Invoke(int value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// String-then-int split that wraps the partial result in an IndexTextForwarder.
    /// </summary>
    internal sealed class StringIndexTextCurry : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;

        internal StringIndexTextCurry(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
        {
            OuterFunc = outerFunc;
        }

        public override FSharpFunc<int, string> Invoke(string value)
        {
            return new IndexTextForwarder(OuterFunc.Invoke(value));
        }
    }

    /// <summary>
    /// Pass-through for the second string of TextValueCurry.
    /// </summary>
    internal sealed class TextValueForwarder : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunc;

        internal TextValueForwarder(FSharpFunc<string, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override string Invoke(string value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// Two-string split that wraps the partial result in a TextValueForwarder.
    /// </summary>
    internal sealed class TextValueCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

        internal TextValueCurry(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
        {
            OuterFunc = outerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            return new TextValueForwarder(OuterFunc.Invoke(value));
        }
    }

    /// <summary>
    /// Pass-through for the index argument of StringIndexValueCurry.
    /// </summary>
    internal sealed class IndexValueForwarder : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> InnerFunc;

        internal IndexValueForwarder(FSharpFunc<int, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override string Invoke(int value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// String-then-int split that wraps the partial result in an IndexValueForwarder.
    /// </summary>
    internal sealed class StringIndexValueCurry : FSharpFunc<string, FSharpFunc<int, string>>
    {
        public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;

        internal StringIndexValueCurry(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
        {
            OuterFunc = outerFunc;
        }

        public override FSharpFunc<int, string> Invoke(string value)
        {
            return new IndexValueForwarder(OuterFunc.Invoke(value));
        }
    }

    /// <summary>
    /// Pass-through for the second string of ValueCurry.
    /// </summary>
    internal sealed class ValueForwarder : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunc;

        internal ValueForwarder(FSharpFunc<string, string> innerFunc)
        {
            InnerFunc = innerFunc;
        }

        public override string Invoke(string value)
        {
            return InnerFunc.Invoke(value);
        }
    }

    /// <summary>
    /// Two-string split that wraps the partial result in a ValueForwarder.
    /// </summary>
    internal sealed class ValueCurry : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

        internal ValueCurry(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
        {
            OuterFunc = outerFunc;
        }

        public override FSharpFunc<string, string> Invoke(string value)
        {
            return new ValueForwarder(OuterFunc.Invoke(value));
        }
    }

    internal sealed partial class IndexValueHolder : FSharpFunc<int, string>
    {
        /// <summary>
        /// Stores an int-to-string function; this field is the only member the class declares here.
        /// </summary>
        public FSharpFunc<int, string> Inner;
    }
}
