/*
 * Holds the function objects behind the host state module's timeout handling and evidence hints.
 * TimeoutCanceller handles a timeout: it sets a flag cell it shares with its creator and then
 * cancels a token source. Most other classes form curried chains: each stage's Invoke applies one
 * argument to its inner function and wraps what comes back in the next stage. Where the last stage
 * simply forwards, feeding all arguments in order gives the inner function's own result.
 * RoundEvidenceFilter, ApiNameSelector and ReceiptBlockingPredicate test or project rounds and
 * admission receipts, and the first two of these read their state on every call.
 */
namespace Melronor.Host
{
    public static partial class HostStateModule
    {
        /// <summary>
        /// Timeout callback. Invoke marks the shared flag and then asks the token source to cancel.
        /// Code that watches either the flag or the token can then see that the wall-clock limit
        /// passed. Nothing here resets the flag or recreates the source, so one instance signals
        /// only once in effect.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        [global::System.Runtime.CompilerServices.SpecialName]
        internal sealed class TimeoutCanceller
        {
            /// <summary>
            /// The constructor takes this source from the caller, and this class never disposes it.
            /// Cancel can still throw if the source was disposed elsewhere or a registered callback
            /// throws, which is why Invoke guards the call.
            /// </summary>
            public global::System.Threading.CancellationTokenSource CancelSource;
            /// <summary>
            /// FSharpRef is a mutable box, so the write in Invoke is seen by every holder of the
            /// same cell. After cancellation, a holder reads true only if this timeout ran;
            /// otherwise the cell keeps whatever value its owner gave it.
            /// </summary>
            public global::Microsoft.FSharp.Core.FSharpRef<bool> wallClockExpired;
            /// <summary>
            /// Both arguments are stored as given, with no null checks. A null source or null cell
            /// only surfaces when Invoke runs.
            /// </summary>
            public TimeoutCanceller(global::System.Threading.CancellationTokenSource cancelSource, global::Microsoft.FSharp.Core.FSharpRef<bool> wallClockExpired)
            {
                this.CancelSource = cancelSource;
                this.wallClockExpired = wallClockExpired;
            }
            internal void Invoke()
            {
                // The flag is set before Cancel on purpose. CancellationTokenSource.Cancel runs
                // registered callbacks synchronously on this thread, so those callbacks already
                // read true. In the reverse order they could see the stale false value.
                this.wallClockExpired.contents = true;
                // Cancel throws ObjectDisposedException on a disposed source and
                // AggregateException when callbacks fail. Both are swallowed so that no exception
                // leaves Invoke. The flag is already true by this point, so the timeout is still
                // recorded.
                try { this.CancelSource.Cancel(); }
                catch (global::System.Exception) { }
            }
        }
        internal sealed partial class CurryTailHolder : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
        {
            /// <summary>
            /// Third stage of the chain that StringIntIntIntClosure starts. It is built by
            /// IntIntIntStringClosure after the first int has been applied, and it holds a function
            /// still waiting for two ints.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal CurryTailHolder(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Applies the second int right away, then hands the resulting one-int function to
            /// IntToStringQuaternaryRelay. The return type shows that this next stage takes the
            /// final int and yields the string.
            /// </summary>
            public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, string> tupledArg = this.Inner.Invoke(arg);
                return new HostStateModule.IntToStringQuaternaryRelay(tupledArg);
            }
        }
        /// <summary>
        /// Second stage of the string, int, int, int chain. It receives the first int and passes
        /// the function for the remaining two ints on to CurryTailHolder.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntIntIntStringClosure : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
        {
            /// <summary>
            /// This function still awaits three ints. The field is public and mutable, and Invoke
            /// reads it on each call, so replacing it changes what later calls apply.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntIntIntStringClosure(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Inner(arg) runs now, not when the last int arrives. For example, with an inner
            /// function of a, b and c, Invoke(1) does whatever work that function does on a = 1 at
            /// this moment.
            /// </summary>
            public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(int arg)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> tupledArg = this.Inner.Invoke(arg);
                return new HostStateModule.CurryTailHolder(tupledArg);
            }
        }
        /// <summary>
        /// Entry stage of a four-argument curried function from string, int, int and int to string.
        /// Each Invoke removes one argument and returns the next wrapper, in the order
        /// IntIntIntStringClosure, CurryTailHolder, IntToStringQuaternaryRelay.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringIntIntIntClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringIntIntIntClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Applies the string first, because the inner function's outermost parameter is a
            /// string. The three-int function that comes back then moves to the int stages.
            /// </summary>
            public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Invoke(string arg)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> tupledArg = this.Inner.Invoke(arg);
                return new HostStateModule.IntIntIntStringClosure(tupledArg);
            }
        }
        /// <summary>
        /// Last stage of the string, int, int chain. It returns the inner function's string for the
        /// final int without further wrapping, so the chain's result equals the original function
        /// applied to all three arguments.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntStringClosure : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntStringClosure(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Pure forwarding. Any exception from the inner function propagates unchanged to
            /// whoever supplied the last argument.
            /// </summary>
            public override string Invoke(int arg)
            {
                return this.Inner.Invoke(arg);
            }
        }
        /// <summary>
        /// Middle stage of the string, int, int chain. It takes the first int and returns
        /// IntStringClosure for the second.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntIntStringWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntIntStringWrapper(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }
            /// <summary>
            /// Calling Invoke twice with different ints gives two independent IntStringClosure
            /// stages. No state is shared between them except this Inner reference.
            /// </summary>
            public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, string> tupledArg = this.Inner.Invoke(arg);
                return new HostStateModule.IntStringClosure(tupledArg);
            }
        }
        /// <summary>
        /// Entry of a three-argument chain. Trace: Invoke("a") wraps Inner("a") as
        /// IntIntStringWrapper; Invoke(3) on that wraps the next result as IntStringClosure;
        /// Invoke(4) then returns what the original function gives for "a", 3 and 4.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringIntIntStringClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringIntIntStringClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner)
            {
                this.Inner = inner;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string arg)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> tupledArg = this.Inner.Invoke(arg);
                return new HostStateModule.IntIntStringWrapper(tupledArg);
            }
        }
        /// <summary>
        /// Final stage of the int, string chain begun by IntStringStringClosure. It returns the
        /// inner string result directly.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringStringClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringStringClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }
            public override string Invoke(string arg)
            {
                return this.Inner.Invoke(arg);
            }
        }
        /// <summary>
        /// Entry of a two-argument int then string chain. The int is applied at once, and the
        /// string function that comes back is wrapped in StringStringClosure.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntStringStringClosure : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntStringStringClosure(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int arg)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> tupledArg = this.Inner.Invoke(arg);
                return new HostStateModule.StringStringClosure(tupledArg);
            }
        }
        /// <summary>
        /// Final stage of the int, string, string chain. Invoke forwards the last string, so the
        /// chain's result is the inner function's result.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringStringWrapper2 : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringStringWrapper2(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }
            public override string Invoke(string arg)
            {
                return this.Inner.Invoke(arg);
            }
        }
        /// <summary>
        /// Middle stage of the int, string, string chain. It applies the first string and wraps the
        /// rest in StringStringWrapper2.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringStringStringClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringStringStringClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> tupledArg = this.Inner.Invoke(arg);
                return new HostStateModule.StringStringWrapper2(tupledArg);
            }
        }
        /// <summary>
        /// Entry of a three-argument chain taking an int and then two strings. Its stages run
        /// IntStringStringStringClosure, StringStringStringClosure, StringStringWrapper2.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntStringStringStringClosure : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntStringStringStringClosure(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(int arg)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> tupledArg = this.Inner.Invoke(arg);
                return new HostStateModule.StringStringStringClosure(tupledArg);
            }
        }
        /// <summary>
        /// Final stage for IncompleteEvidenceHint. It forwards the second string to the inner
        /// function and returns its text unchanged.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringStringApplier : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringStringApplier(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }
            public override string Invoke(string arg)
            {
                return this.Inner.Invoke(arg);
            }
        }
        /// <summary>
        /// Entry of a two-string curried function. This class adds no text of its own and only
        /// applies the first string, so any hint wording comes from the inner function it wraps.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IncompleteEvidenceHint : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IncompleteEvidenceHint(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> tupledArg = this.Inner.Invoke(arg);
                return new HostStateModule.StringStringApplier(tupledArg);
            }
        }
        /// <summary>
        /// Decides whether a round counts as evidence, taking a five-field tuple as input. Only
        /// Item1, the round, is read. The two ints and two bools are ignored, so tuples that differ
        /// only in those fields get the same answer.
        /// </summary>
        [global::System.Serializable]
        internal sealed class RoundEvidenceFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<global::Melronor.Ir.IrApiRound, int, int, bool, bool>, bool>
        {
            /// <summary>
            /// The summary is captured at construction, and its unreachedWorksValue list is read
            /// again on every Invoke.
            /// </summary>
            public HostStateModule.RoundEvidenceSummary roundInfo;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal RoundEvidenceFilter(HostStateModule.RoundEvidenceSummary roundInfo)
            {
                this.roundInfo = roundInfo;
            }
            /// <summary>
            /// A null tuple makes the Item1 access throw NullReferenceException before any other
            /// step runs.
            /// </summary>
            public override bool Invoke(global::System.Tuple<global::Melronor.Ir.IrApiRound, int, int, bool, bool> tupledArg)
            {
                global::Melronor.Ir.IrApiRound r = tupledArg.Item1;
                string cmdNorm = r.CommandWorkId;
                global::Microsoft.FSharp.Collections.FSharpList<string> tagsForCaller = this.roundInfo.unreachedWorksValue;
                // The same CommandWorkId is passed as both key arguments to ListContains2,
                // together with the unreached-works list. The filter returns whatever that call
                // gives, so a round's answer depends only on its command work id and the captured
                // list.
                string apiName = cmdNorm;
                return HostStateModule.ListContains2<string>(cmdNorm, apiName, tagsForCaller);
            }
        }
        /// <summary>
        /// Stateless projection from an admission receipt to its ApiName, for use wherever an F#
        /// function value is expected.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ApiNameSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.ApiAdmissionReceipt, string>
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ApiNameSelector()
            {
            }
            public override string Invoke(global::Melronor.Runtime.ApiAdmissionReceipt r)
            {
                return r.ApiName;
            }
            /// <summary>
            /// A single shared instance is enough because the selector holds no fields, so callers
            /// can reuse it instead of allocating a new one.
            /// </summary>
            internal static readonly HostStateModule.ApiNameSelector Instance = new HostStateModule.ApiNameSelector();
        }
        /// <summary>
        /// Tests whether an admission receipt counts as blocking. The status must be NOT_STARTED,
        /// DISCARDED or BUSY. When the captured flag is set, receipts marked FromInitDefault are
        /// always excluded.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ReceiptBlockingPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Runtime.ApiAdmissionReceipt, bool>
        {
            /// <summary>
            /// Captured at construction. When true, default-initialised receipts are rejected
            /// whatever their status; when false, only the status decides.
            /// </summary>
            public bool hasCallerNoZero;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ReceiptBlockingPredicate(bool hasCallerNoZero)
            {
                this.hasCallerNoZero = hasCallerNoZero;
            }
            public override bool Invoke(global::Melronor.Runtime.ApiAdmissionReceipt r)
            {
                // Worked cases. With the flag true and FromInitDefault true, the result is false
                // even for BUSY. With the flag false and status BUSY, it is true. With the flag
                // true, FromInitDefault false and status DONE, it is false because no status
                // matches.
                if (!this.hasCallerNoZero || !r.FromInitDefault)
                {
                    // The static String.Equals on two strings compares ordinally and is
                    // case-sensitive. So "not_started" does not match, and a null Status matches
                    // none of the three and gives false.
                    if (!global::System.String.Equals(r.Status, "NOT_STARTED"))
                    {
                        // Each status check runs only after the earlier ones fail, so at most
                        // three comparisons happen. Because these checks return booleans and
                        // nothing else, their order does not change the result.
                        if (!global::System.String.Equals(r.Status, "DISCARDED"))
                        {
                            return global::System.String.Equals(r.Status, "BUSY");
                        }
                        return true;
                    }
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// Final stage of the string, int chain. It forwards the int and returns the inner string.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntStringForwarder2 : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntStringForwarder2(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }
            public override string Invoke(int arg)
            {
                return this.Inner.Invoke(arg);
            }
        }
        /// <summary>
        /// Entry of a two-argument chain taking a string and then an int. The string is applied
        /// immediately, and the int function that comes back goes into IntStringForwarder2.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringIntStringClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringIntStringClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, string> tupledArg = this.Inner.Invoke(arg);
                return new HostStateModule.IntStringForwarder2(tupledArg);
            }
        }
        /// <summary>
        /// Last stage of the chain that StringCurriedClosure starts. Its plain forwarding makes the
        /// chain's output equal the wrapped four-argument function's result.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntStringAltForwarder : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntStringAltForwarder(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }
            public override string Invoke(int arg)
            {
                return this.Inner.Invoke(arg);
            }
        }
        /// <summary>
        /// Third stage of the StringCurriedClosure chain. It applies the second int and wraps the
        /// rest in IntStringAltForwarder.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntIntStringForwarder : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntIntStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, string> tupledArg = this.Inner.Invoke(arg);
                return new HostStateModule.IntStringAltForwarder(tupledArg);
            }
        }
        /// <summary>
        /// Second stage of the StringCurriedClosure chain. It applies the first int and hands the
        /// two-int remainder to IntIntStringForwarder.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntCurriedStringForwarder : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntCurriedStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner)
            {
                this.Inner = inner;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(int arg)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> tupledArg = this.Inner.Invoke(arg);
                return new HostStateModule.IntIntStringForwarder(tupledArg);
            }
        }
        /// <summary>
        /// Entry of a second string, int, int, int chain. It has the same shape as
        /// StringIntIntIntClosure, but all of its later stages here only forward, ending in
        /// IntStringAltForwarder.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringCurriedClosure : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringCurriedClosure(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> inner)
            {
                this.Inner = inner;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Invoke(string arg)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> tupledArg = this.Inner.Invoke(arg);
                return new HostStateModule.IntCurriedStringForwarder(tupledArg);
            }
        }
        /// <summary>
        /// Final stage of the StringIntIntStringForwarder chain. It returns the inner string for
        /// the last int.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntStringThirdForwarder : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntStringThirdForwarder(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }
            public override string Invoke(int arg)
            {
                return this.Inner.Invoke(arg);
            }
        }
        /// <summary>
        /// Middle stage of the StringIntIntStringForwarder chain. It takes the first int and
        /// returns IntStringThirdForwarder for the second.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntIntStringAltForwarder : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntIntStringAltForwarder(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(int arg)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, string> tupledArg = this.Inner.Invoke(arg);
                return new HostStateModule.IntStringThirdForwarder(tupledArg);
            }
        }
        /// <summary>
        /// Entry of another string, int, int chain that mirrors StringIntIntStringClosure through a
        /// separate set of stage classes. Results match the wrapped function applied to all three
        /// arguments.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringIntIntStringForwarder : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringIntIntStringForwarder(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner)
            {
                this.Inner = inner;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string arg)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> tupledArg = this.Inner.Invoke(arg);
                return new HostStateModule.IntIntStringAltForwarder(tupledArg);
            }
        }
        /// <summary>
        /// Final stage of the int, long, int chain. It returns the inner string once the trailing
        /// int is supplied.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntStringLastForwarder : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntStringLastForwarder(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }
            public override string Invoke(int arg)
            {
                return this.Inner.Invoke(arg);
            }
        }
        /// <summary>
        /// Middle stage taking a long. The full 64-bit value reaches the inner function as is, for
        /// example 5000000000L, which would not fit in an int.
        /// </summary>
        [global::System.Serializable]
        internal sealed class LongIntStringClosure : global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal LongIntStringClosure(global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(long arg)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, string> tupledArg = this.Inner.Invoke(arg);
                return new HostStateModule.IntStringLastForwarder(tupledArg);
            }
        }
        /// <summary>
        /// Entry of an int, long, int chain. Trace: Invoke(2) gives LongIntStringClosure;
        /// Invoke(5000000000L) on that gives IntStringLastForwarder; Invoke(7) then returns the
        /// original function's result for 2, 5000000000L and 7.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntLongIntStringClosure : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntLongIntStringClosure(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner)
            {
                this.Inner = inner;
            }
            public override global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(int arg)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<long, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> tupledArg = this.Inner.Invoke(arg);
                return new HostStateModule.LongIntStringClosure(tupledArg);
            }
        }
        [global::System.Serializable]
        internal sealed partial class IntStringTailWrapper : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
        {
            /// <summary>
            /// Invoke forwards straight to this field, so it must be set before the first call. If
            /// it is null, Invoke throws NullReferenceException.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;

            /// <summary>
            /// Returns the inner function's string for the int unchanged. Exceptions from the inner
            /// function propagate to the caller.
            /// </summary>
            public override string Invoke(int arg)
            {
                return this.Inner.Invoke(arg);
            }
        }
    }
}
