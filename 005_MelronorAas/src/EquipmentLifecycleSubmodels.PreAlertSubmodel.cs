/*
 * Turns each pre-alert tuple into a JSON submodel element collection. The tuple holds a culprit
 * work rank, four doubles, an optional double and a severity string. The collection carries an
 * English and Korean alert message, a pre-alert value, the target work ID and the dominant entropy
 * component. The message text comes from F# printf formats, whose curried continuations are
 * wrapped one level at a time by the small FSharpFunc subclasses here, so each applied argument
 * returns the next wrapper until the final string is produced. Two stateless predicate singletons
 * accept a tuple only when its severity is WARNING or CRITICAL.
 */
using System;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using CulpritWorkRank = Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank;
using PreAlertItem = System.Tuple<Melronor.Codegen.QualityDppCorrelation.CulpritWorkRank, double, double, double, double, Microsoft.FSharp.Core.FSharpOption<double>, string>;
using AlertFormatFiveStrings = Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>>;
using AlertFormatFourStrings = Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>;
using AlertFormatThreeStrings = Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>;

namespace Melronor.Aas
{
    public static partial class EquipmentLifecycleSubmodels
    {
        internal sealed partial class CurriedAlertFormatterFourArgs : AlertFormatFourStrings
        {
            /// <summary>
            /// Applies the first of the remaining four strings to Inner, then wraps the resulting
            /// three-string function in AlertMessageFormatterCurried, so the next argument also
            /// passes through a wrapper instead of reaching the printf continuation directly.
            /// </summary>
            public override AlertFormatThreeStrings Invoke(string arg)
            {
                AlertFormatThreeStrings next = Inner.Invoke(arg);
                return new AlertMessageFormatterCurried(next);
            }
        }

        /// <summary>
        /// Entry level of the alert formatter chain, whose full signature is five strings then two
        /// ints. One Invoke returns CurriedAlertFormatterFourArgs, and a second hands off to
        /// AlertMessageFormatterCurried for the rest.
        /// </summary>
        [Serializable]
        internal sealed class CurriedAlertFormatterFiveArgs : FSharpFunc<string, AlertFormatFourStrings>
        {
            public AlertFormatFiveStrings Inner;

            internal CurriedAlertFormatterFiveArgs(AlertFormatFiveStrings inner)
            {
                Inner = inner;
            }

            /// <summary>
            /// Each call peels off exactly one string, so a caller that supplies arguments one by
            /// one builds a fresh wrapper per step rather than mutating this one.
            /// </summary>
            public override AlertFormatFourStrings Invoke(string arg)
            {
                AlertFormatFourStrings next = Inner.Invoke(arg);
                return new CurriedAlertFormatterFourArgs(next);
            }
        }

        /// <summary>
        /// Maps one pre-alert tuple to a submodel element collection; opts is read only for Step,
        /// the fallback pre-alert value.
        /// </summary>
        [Serializable]
        internal sealed class PreAlertSubmodelBuilder : FSharpFunc<PreAlertItem, JsonObject>
        {
            public PredictiveMaintenanceOptions opts;

            internal PreAlertSubmodelBuilder(PredictiveMaintenanceOptions opts)
            {
                this.opts = opts;
            }

            public override JsonObject Invoke(PreAlertItem tupledArg)
            {
                CulpritWorkRank rank = tupledArg.Item1;
                double minSoftOmega = tupledArg.Item4;
                FSharpOption<double> preAlertValueOverride = tupledArg.Item6;
                string severity = tupledArg.Item7;
                // DefaultArg takes the tuple's optional value when present and Step otherwise:
                // with None and Step 0.5 the value is 0.5, with Some 0.8 it is 0.8.
                double preAlertValue = Operators.DefaultArg(preAlertValueOverride, opts.Step);

                // The placeholders are five %s followed by two %d, in the same order as the
                // AlertFormatFiveStrings type (five strings, then two ints); the text and the
                // alias must change together.
                var englishFormat = new PrintfFormat<AlertFormatFiveStrings, Unit, string, string>(
                    "[%s] Work '%s' shows %s degradation (MinSoftOmega=%s, ImpactIndex=%s, MicroStops=%d, Faults=%d).");
                AlertFormatFiveStrings englishFormatter =
                    new AlertMessageFormatter(PrintfModule.PrintFormatToStringThen<AlertFormatFiveStrings>(englishFormat));
                // The inner InvokeFast applies all five strings in one call and yields an
                // int-to-int-to-string function; the outer InvokeFast then supplies the micro-stop
                // and fault counts. The two doubles are pre-formatted by fmtDouble so they fill %s
                // slots, giving the message the same number text as the PreAlertValue property.
                string englishText = FSharpFunc<int, int>.InvokeFast<string>(
                    FSharpFunc<string, string>.InvokeFast<string, string, string, FSharpFunc<int, FSharpFunc<int, string>>>(
                        englishFormatter,
                        severity,
                        rank.WorkId,
                        rank.DominantEntropyComponent,
                        fmtDouble(minSoftOmega),
                        fmtDouble(rank.StratifiedQualityNgImpactIndex)),
                    rank.MicroStopCount,
                    rank.FaultCount);

                // Uses the same placeholder order and arguments as the English format, so both
                // texts state identical values for severity, work, component, omega, impact index
                // and counts.
                var koreanFormat = new PrintfFormat<AlertFormatFiveStrings, Unit, string, string>(
                    "[%s] 공정 '%s'에서 %s 열화 징후가 관측되었습니다 (최소 소프트 오메가=%s, 품질영향지수=%s, 미세재시도=%d, 고장=%d).");
                AlertFormatFiveStrings koreanFormatter =
                    new CurriedAlertFormatterFiveArgs(PrintfModule.PrintFormatToStringThen<AlertFormatFiveStrings>(koreanFormat));
                // Applied exactly like the English text, but through the
                // CurriedAlertFormatterFiveArgs chain.
                string koreanText = FSharpFunc<int, int>.InvokeFast<string>(
                    FSharpFunc<string, string>.InvokeFast<string, string, string, FSharpFunc<int, FSharpFunc<int, string>>>(
                        koreanFormatter,
                        severity,
                        rank.WorkId,
                        rank.DominantEntropyComponent,
                        fmtDouble(minSoftOmega),
                        fmtDouble(rank.StratifiedQualityNgImpactIndex)),
                    rank.MicroStopCount,
                    rank.FaultCount);

                // Language-tagged pairs, English first then Korean, which become the entries of
                // the multi-language message property.
                FSharpList<Tuple<string, string>> messageTexts = ListModule.OfArray(new[]
                {
                    new Tuple<string, string>("en", englishText),
                    new Tuple<string, string>("ko", koreanText),
                });

                // Four elements in fixed order: the message, the pre-alert value typed xs:double,
                // then the work ID and dominant entropy component as xs:string properties.
                FSharpList<JsonObject> elements = ListModule.OfArray(new[]
                {
                    rawMlp("PreAlertMessage", FSharpOption<string>.Some("Pre-Alert Message"),
                        "https://admin-shell.io/idta/PredictiveMaintenance/PreAlertMessage/1/0", messageTexts),
                    rawProp("PreAlertValue", FSharpOption<string>.Some("Pre-Alert Value"),
                        "https://admin-shell.io/idta/PredictiveMaintenance/PreAlertValue/1/0", "xs:double", fmtDouble(preAlertValue)),
                    arbProp("TargetWorkId", "xs:string", rank.WorkId),
                    arbProp("DominantEntropyComponent", "xs:string", rank.DominantEntropyComponent),
                });

                // The collection is built with an empty string and null as its first two
                // arguments, the pre-alert semantic ID, and the four elements above.
                return rawSmc("", null, "https://admin-shell.io/idta/PredictiveMaintenance/PreAlert/1/0", elements);
            }
        }

        /// <summary>
        /// Accepts a tuple only when its severity is exactly WARNING or CRITICAL; string.Equals is
        /// ordinal and case-sensitive, so "warning" or a null severity returns false.
        /// </summary>
        [Serializable]
        internal sealed class WarningOrCriticalPredicate : FSharpFunc<PreAlertItem, bool>
        {
            internal WarningOrCriticalPredicate()
            {
            }

            public override bool Invoke(PreAlertItem tupledArg)
            {
                string severity = tupledArg.Item7;
                if (string.Equals(severity, "WARNING"))
                {
                    return true;
                }
                return string.Equals(severity, "CRITICAL");
            }

            /// <summary>
            /// One shared instance suffices because the predicate holds no state.
            /// </summary>
            internal static readonly WarningOrCriticalPredicate Instance = new WarningOrCriticalPredicate();
        }

        /// <summary>
        /// Accepts the same two severities as WarningOrCriticalPredicate, testing CRITICAL first;
        /// for every input both predicates give the same result.
        /// </summary>
        [Serializable]
        internal sealed class CriticalOrWarningPredicate : FSharpFunc<PreAlertItem, bool>
        {
            internal CriticalOrWarningPredicate()
            {
            }

            public override bool Invoke(PreAlertItem tupledArg)
            {
                string severity = tupledArg.Item7;
                if (string.Equals(severity, "CRITICAL"))
                {
                    return true;
                }
                return string.Equals(severity, "WARNING");
            }

            /// <summary>
            /// Shared stateless instance, as for the other predicate.
            /// </summary>
            internal static readonly CriticalOrWarningPredicate Instance = new CriticalOrWarningPredicate();
        }

        /// <summary>
        /// Last level of the wrapper chain started by StringStringIntWrapper: it passes the final
        /// int to Inner and returns the finished string.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringWrapper2 : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringWrapper2(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Middle level: takes the second string and wraps the remaining int function in
        /// IntToStringWrapper2.
        /// </summary>
        [Serializable]
        internal sealed class StringIntToStringWrapper : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal StringIntToStringWrapper(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
            {
                FSharpFunc<int, string> next = Inner.Invoke(arg);
                return new IntToStringWrapper2(next);
            }
        }

        /// <summary>
        /// First level of a string, string, int to string chain; each Invoke applies one argument
        /// to Inner and returns the next wrapper.
        /// </summary>
        [Serializable]
        internal sealed class StringStringIntWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

            internal StringStringIntWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<int, string>> next = Inner.Invoke(arg);
                return new StringIntToStringWrapper(next);
            }
        }

        /// <summary>
        /// Last level of the forwarder chain, with the same shape as IntToStringWrapper2 but a
        /// separate type, reached only from StringIntToStringForwarder.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringForwarder2 : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringForwarder2(FSharpFunc<int, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Takes the second string and wraps what remains in IntToStringForwarder2.
        /// </summary>
        [Serializable]
        internal sealed class StringIntToStringForwarder : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal StringIntToStringForwarder(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string arg)
            {
                FSharpFunc<int, string> next = Inner.Invoke(arg);
                return new IntToStringForwarder2(next);
            }
        }

        /// <summary>
        /// First level of the forwarder chain for string, string, int to string; it leads to
        /// StringIntToStringForwarder, then IntToStringForwarder2.
        /// </summary>
        [Serializable]
        internal sealed class StringStringIntForwarder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> Inner;

            internal StringStringIntForwarder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<int, string>> next = Inner.Invoke(arg);
                return new StringIntToStringForwarder(next);
            }
        }

        /// <summary>
        /// Last level of the three-string chain; it applies the third string and returns the text.
        /// </summary>
        [Serializable]
        internal sealed class StringToStringWrapper : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringToStringWrapper(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Applies the second string and wraps the remaining one-string function in
        /// StringToStringWrapper.
        /// </summary>
        [Serializable]
        internal sealed class StringStringToStringForwarder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal StringStringToStringForwarder(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringToStringWrapper(next);
            }
        }

        /// <summary>
        /// Entry level of a three-strings-to-string chain. MaintenanceTextFormatter leads to
        /// StringStringToStringForwarder, then StringToStringWrapper, then the text, and every
        /// level delegates to the Inner function it was given.
        /// </summary>
        [Serializable]
        internal sealed class MaintenanceTextFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal MaintenanceTextFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
                return new StringStringToStringForwarder(next);
            }
        }
    }
}
