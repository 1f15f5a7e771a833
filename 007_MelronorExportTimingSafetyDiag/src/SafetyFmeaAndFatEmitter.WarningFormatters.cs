/*
 * Turns safety model items into one-line report texts: a watchdog warning for a work, and
 * checklist lines for sensor force-ON, interlock injection, mutex pairs, zone capacity and jog
 * response time. Each formatter builds a curried F# printf format and applies its arguments in
 * order through InvokeFast. The wrapper classes sit between those steps and hand each remaining
 * stage on. Most formatters are stateless shared instances. WorkInterlockLister holds the project
 * and creates one InterlockReasonFormatter per work, while UnlockedWorkFilter holds a set of work
 * Ids to exclude.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Codegen;

namespace Melronor.Export.TimingSafetyDiag
{
    public static partial class SafetyFmeaAndFatEmitter
    {
        internal sealed partial class UnusedStringFormatterFactory : FSharpFunc<string, FSharpFunc<int, string>>
        {
            /// <summary>
            /// Stores the curried string-then-int formatter that Invoke applies.
            /// </summary>
            internal UnusedStringFormatterFactory(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies only the string argument, then hands the remaining int stage to
            /// PassthroughInt32Formatter, so callers still supply the int as a second step.
            /// </summary>
            public override FSharpFunc<int, string> Invoke(string first)
            {
                FSharpFunc<int, string> next = Inner.Invoke(first);
                return new PassthroughInt32Formatter(next);
            }
        }

        /// <summary>
        /// Keeps no state, so the single shared Instance can serve every work.
        /// </summary>
        internal sealed class WatchdogWarningFormatter : FSharpFunc<IrWork, string>
        {
            internal static readonly WatchdogWarningFormatter Instance = new WatchdogWarningFormatter();

            internal WatchdogWarningFormatter()
            {
            }

            public override string Invoke(IrWork w)
            {
                // The format has %s then %d, which fixes the curried type as string, then int,
                // then string. The arguments passed below must keep that order: the work Id first,
                // the watchdog milliseconds second.
                FSharpFunc<string, FSharpFunc<int, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("SAFE-W01: Work '%s' has no explicit <|> pair; relies on timer watchdog (%dms)."));
                // Example: Id "W1" with a watchdog of 500 gives "SAFE-W01: Work 'W1' has no
                // explicit <|> pair; relies on timer watchdog (500ms)." InvokeFast supplies both
                // arguments in one call.
                return FSharpFunc<string, int>.InvokeFast<string>(new UnusedStringFormatterFactory(format), w.Id, CodegenEngine.getWorkWatchdogMs(w));
            }
        }

        /// <summary>
        /// Predicate over works that keeps only works whose Id is absent from mtxSet. With an empty
        /// set, every work passes.
        /// </summary>
        internal sealed class UnlockedWorkFilter : FSharpFunc<IrWork, bool>
        {
            public FSharpSet<string> mtxSet;

            internal UnlockedWorkFilter(FSharpSet<string> mtxSet)
            {
                this.mtxSet = mtxSet;
            }

            public override bool Invoke(IrWork w)
            {
                // Membership is an exact string match on the Id, so Ids differing only in case
                // count as different works.
                return !SetModule.Contains<string>(w.Id, mtxSet);
            }
        }

        /// <summary>
        /// Forwards the final string argument unchanged to the stored function.
        /// </summary>
        internal sealed class ForwardedTextFunction : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal ForwardedTextFunction(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string second)
            {
                return Inner.Invoke(second);
            }
        }

        /// <summary>
        /// Applies the first string to the two-argument formatter and wraps the remaining
        /// one-argument stage in ForwardedTextFunction.
        /// </summary>
        internal sealed class TextPairClosure : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal TextPairClosure(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string first)
            {
                FSharpFunc<string, string> next = Inner.Invoke(first);
                return new ForwardedTextFunction(next);
            }
        }

        internal sealed class SensorForceOnCaseFormatter : FSharpFunc<IoBindingEntry, string>
        {
            /// <summary>
            /// The shared instance is usable by all callers because the formatter captures nothing.
            /// </summary>
            internal static readonly SensorForceOnCaseFormatter SensorForceOnEmitter = new SensorForceOnCaseFormatter();

            internal SensorForceOnCaseFormatter()
            {
            }

            public override string Invoke(IoBindingEntry b)
            {
                // The Korean text asks the tester to force the sensor input ON and check that the
                // PLC input LED matches the HMI status bit. The first %s takes the work Id and the
                // second takes the sensor address.
                FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("[%s] 센서 입력 %s 강제 ON 시 PLC 입력 LED 및 HMI 상태 비트 일치 확인"));
                // Example: WorkId "W3" and address "X0.1" give "[W3] 센서 입력 X0.1 강제 ON ...".
                return FSharpFunc<string, string>.InvokeFast<string>(new TextPairClosure(format), b.WorkId, b.SensorInputAddress);
            }
        }

        /// <summary>
        /// Final stage of the three-string chain; it passes the last argument straight through.
        /// </summary>
        internal sealed class ForwardedTextFunctionThird : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal ForwardedTextFunctionThird(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string third)
            {
                return Inner.Invoke(third);
            }
        }

        /// <summary>
        /// Middle stage of the three-string chain: it applies the second argument and wraps what
        /// remains.
        /// </summary>
        internal sealed class TextPairCurried : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal TextPairCurried(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string second)
            {
                FSharpFunc<string, string> next = Inner.Invoke(second);
                return new ForwardedTextFunctionThird(next);
            }
        }

        /// <summary>
        /// Outer stage of the three-string chain, used by InterlockReasonFormatter to apply three
        /// strings through InvokeFast.
        /// </summary>
        internal sealed class TextTripleCurried : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal TextTripleCurried(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string first)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(first);
                return new TextPairCurried(next);
            }
        }

        /// <summary>
        /// Captures one work and formats each of its interlocks. The Id in the text comes from the
        /// captured Work, not from the tuple's first item.
        /// </summary>
        internal sealed class InterlockReasonFormatter : FSharpFunc<Tuple<IrWork, IrInterlockSpec>, string>
        {
            public IrWork Work;

            internal InterlockReasonFormatter(IrWork work)
            {
                this.Work = work;
            }

            public override string Invoke(Tuple<IrWork, IrInterlockSpec> tupledArg)
            {
                IrInterlockSpec b = tupledArg.Item2;
                FSharpOption<string> reasonOpt = b.ReasonOpt;
                // The suffix stays empty unless a reason is present and non-empty. An F# None
                // option is a null reference here, so the null check must come before reading
                // Value.
                string arg00 = "";
                if (reasonOpt != null && !string.Equals(reasonOpt.Value, ""))
                {
                    // Example: reason "door open" gives " (door open)". The leading space
                    // separates it from the source expression.
                    arg00 = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(
                        new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>(" (%s)")).Invoke(reasonOpt.Value);
                }
                // The Korean text asks the tester to inject FALSE into the source expression and
                // check that auto and manual start are refused and the output is blocked within
                // zero scans. The second and third %s sit next to each other, so the reason suffix
                // follows the expression directly.
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("[interlock %s] %s%s FALSE 주입 시 자동/수동 기동 거부 및 0-스캔 출력 차단 확인"));
                // Example: Id "W1", SourceExpr "X10" and reason "door" give "[interlock W1] X10
                // (door) FALSE 주입 시 ...". With no reason, the text reads "[interlock W1] X10 FALSE
                // ...".
                return FSharpFunc<string, string>.InvokeFast<string, string>(new TextTripleCurried(format), Work.Id, b.SourceExpr, arg00);
            }
        }

        /// <summary>
        /// Maps each work to its interlock lines, using the project to find which interlocks apply
        /// to that work.
        /// </summary>
        internal sealed class WorkInterlockLister : FSharpFunc<IrWork, FSharpList<string>>
        {
            public ControlProjectIr Project;

            internal WorkInterlockLister(ControlProjectIr project)
            {
                this.Project = project;
            }

            public override FSharpList<string> Invoke(IrWork w)
            {
                // Gives one line per effective interlock, in the order effectiveWorkInterlocks
                // returns them. A work with no interlocks yields an empty list.
                return ListModule.Map<Tuple<IrWork, IrInterlockSpec>, string>(new InterlockReasonFormatter(w), IrSafetyInterlock.effectiveWorkInterlocks(Project, w));
            }
        }

        internal sealed class ForwardedTextFunctionFourth : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal ForwardedTextFunctionFourth(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string second)
            {
                return Inner.Invoke(second);
            }
        }

        /// <summary>
        /// Two-string chain that feeds MutexPairCheckFormatter, with the same apply-then-wrap
        /// pattern as TextPairClosure.
        /// </summary>
        internal sealed class TextPairClosureSecond : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal TextPairClosureSecond(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string first)
            {
                FSharpFunc<string, string> next = Inner.Invoke(first);
                return new ForwardedTextFunctionFourth(next);
            }
        }

        internal sealed class MutexPairCheckFormatter : FSharpFunc<IrMutex, string>
        {
            internal static readonly MutexPairCheckFormatter MutexPairCheckEmitter = new MutexPairCheckFormatter();

            internal MutexPairCheckFormatter()
            {
            }

            public override string Invoke(IrMutex m)
            {
                // The Korean text asks the tester to start both sides at once and check that only
                // the higher-priority side drives its output while the lower one is blocked. Left
                // fills the first slot and Right fills the second.
                FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("[%s <|> %s] 양방향 동시 기동 인가 시 선순위만 출력되고 후순위가 차단되는지 확인"));
                return FSharpFunc<string, string>.InvokeFast<string>(new TextPairClosureSecond(format), m.Left, m.Right);
            }
        }

        /// <summary>
        /// Int stage of the string-then-int chain used by ZoneMutexCapacityFormatter; it forwards
        /// the int unchanged.
        /// </summary>
        internal sealed class IntToTextWrapper : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToTextWrapper(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int second)
            {
                return Inner.Invoke(second);
            }
        }

        /// <summary>
        /// Applies the zone name and wraps the remaining int stage in IntToTextWrapper.
        /// </summary>
        internal sealed class TextIntClosure : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal TextIntClosure(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<int, string> Invoke(string first)
            {
                FSharpFunc<int, string> next = Inner.Invoke(first);
                return new IntToTextWrapper(next);
            }
        }

        internal sealed class ZoneMutexCapacityFormatter : FSharpFunc<IrZoneMutex, string>
        {
            internal static readonly ZoneMutexCapacityFormatter ZoneMutexCapacityEmitter = new ZoneMutexCapacityFormatter();

            internal ZoneMutexCapacityFormatter()
            {
            }

            public override string Invoke(IrZoneMutex z)
            {
                // The Korean text asks the tester to check that entry beyond capacity stays in a
                // waiting state. Example: zone "Z1" with capacity 2 gives "[zone_mutex Z1]
                // 정원(capacity=2) ...".
                FSharpFunc<string, FSharpFunc<int, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("[zone_mutex %s] 정원(capacity=%d) 초과 진입 시 대기 상태 유지 확인"));
                return FSharpFunc<string, int>.InvokeFast<string>(new TextIntClosure(format), z.Name, z.Capacity);
            }
        }

        internal sealed class ForwardedTextFunctionFifth : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal ForwardedTextFunctionFifth(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string third)
            {
                return Inner.Invoke(third);
            }
        }

        /// <summary>
        /// Middle stage of the second three-string chain, used for jog texts.
        /// </summary>
        internal sealed class TextPairWrapper : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal TextPairWrapper(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string second)
            {
                FSharpFunc<string, string> next = Inner.Invoke(second);
                return new ForwardedTextFunctionFifth(next);
            }
        }

        /// <summary>
        /// Outer stage that JogResponseTimeFormatter passes to InvokeFast.
        /// </summary>
        internal sealed class TextTripleWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal TextTripleWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string first)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(first);
                return new TextPairWrapper(next);
            }
        }

        internal sealed class JogResponseTimeFormatter : FSharpFunc<IoBindingEntry, string>
        {
            internal static readonly JogResponseTimeFormatter JogResponseTimeEmitter = new JogResponseTimeFormatter();

            internal JogResponseTimeFormatter()
            {
            }

            public override string Invoke(IoBindingEntry b)
            {
                // The Korean text asks the tester to drive the manual jog output and measure how
                // long the end sensor takes to respond. The slots are the work Id, then the
                // actuator output address, then the sensor input address.
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("[%s] 수동 조그 출력 %s 구동 후 종단 센서 %s 응답시간 측정"));
                // The argument order must match the format slots. Swapping the two addresses would
                // still produce a string, but it would name the wrong signals.
                return FSharpFunc<string, string>.InvokeFast<string, string>(new TextTripleWrapper(format), b.WorkId, b.ActuatorOutputAddress, b.SensorInputAddress);
            }
        }
    }
}
