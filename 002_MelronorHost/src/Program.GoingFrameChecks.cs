/*
 * Supplies the function objects the host self-test uses to inspect scan traces. A trace is an F#
 * list of ScanSnapshot frames, and each frame carries a Scan number and a Phases lookup indexed by
 * a string key. FirstGoingFrameFinder is an indexed chooser that yields a frame's Scan where the
 * keyed phase turns to "Going". The two Finish matchers are per-frame predicates. Most other
 * classes wrap a curried F# function: each Invoke passes its argument to Inner and wraps the
 * partial result in the wrapper for the next argument, so the last stage returns whatever the
 * innermost function returns.
 */
using System;
using System.Collections.Generic;
using Melronor.Runtime;

namespace Melronor.Host
{
    public static partial class HostSelfTest
    {
        internal sealed partial class CurriedIntUnitFactory : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit>>
        {
            /// <summary>
            /// Takes the string argument of a two-step curried call. It applies Inner to it and
            /// returns the resulting int-taking stage, wrapped in IntUnitAdapter.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit> Invoke(string arg)
            {
                // This is the partial application; the string is captured inside the stage that
                // Inner returns, not inside this object.
                Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit> next = Inner.Invoke(arg);
                // A new adapter is allocated on every call, so two calls with different strings
                // give two independent stages.
                return new IntUnitAdapter(next);
            }
        }

        /// <summary>
        /// Serializable lets the closure be serialized along with its fields, so whatever is stored
        /// in Inner has to be serializable as well.
        /// </summary>
        [Serializable]
        internal sealed class StringUnitForwarder : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>
        {
            /// <summary>
            /// Hides the wrapped function from debugger variable views; it has no effect at run
            /// time.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit> Inner;

            /// <summary>
            /// DebuggerNonUserCode makes the debugger treat this constructor as non-user code, so
            /// Just My Code stepping passes over it.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode]
            internal StringUnitForwarder(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit> inner)
            {
                // No null check is made here; a null inner only surfaces as a
                // NullReferenceException at the first Invoke.
                this.Inner = inner;
            }

            /// <summary>
            /// This is the final stage of its chain. The result is exactly what Inner returns for
            /// the string, with nothing added.
            /// </summary>
            public override Microsoft.FSharp.Core.Unit Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Middle stage of a string, int, string curried function. It receives the int and hands
        /// back a StringUnitForwarder for the last string.
        /// </summary>
        [Serializable]
        internal sealed class IntStringCurryWrapper : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>>
        {
            /// <summary>
            /// Public and mutable. Replacing it affects only later Invoke calls; stages already
            /// returned keep the value Inner produced when they were made.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal IntStringCurryWrapper(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Takes the int argument, for example 3, and returns a stage that still waits for the
            /// final string.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit> Invoke(int arg)
            {
                // Inner(3) yields a function over the remaining string.
                Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit> next = Inner.Invoke(arg);
                // Wrapping keeps the returned stage a concrete forwarder type instead of whatever
                // type Inner produced.
                return new StringUnitForwarder(next);
            }
        }

        /// <summary>
        /// Outer stage of the string, int, string chain. Calling Invoke("a"), then Invoke(3), then
        /// Invoke("b") ends in Inner("a")(3)("b") after passing through IntStringCurryWrapper and
        /// StringUnitForwarder.
        /// </summary>
        [Serializable]
        internal sealed class StringIntStringCurryWrapper : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>>>
        {
            /// <summary>
            /// Holds the full three-argument curried function; each stage below it holds only what
            /// remains after the arguments already supplied.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringIntStringCurryWrapper(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies the first string and returns the int-taking middle stage.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>> Invoke(string arg)
            {
                // The string is now bound inside next; this object keeps no record of it.
                Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>> next = Inner.Invoke(arg);
                // Each call returns a fresh IntStringCurryWrapper around its own partial result.
                return new IntStringCurryWrapper(next);
            }
        }

        [Serializable]
        internal sealed partial class LabelledTraceClosure : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, IEnumerable<string>, Microsoft.FSharp.Collections.FSharpList<ScanSnapshot>, Microsoft.FSharp.Core.Unit>
        {
            /// <summary>
            /// Label captured when the closure is created. It is a public mutable field, so writes
            /// made after construction are what the closure sees.
            /// </summary>
            public string label;

            /// <summary>
            /// Stores the label only; the behaviour over the string, sequence and snapshot-list
            /// arguments lives in the closure's Invoke.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode]
            internal LabelledTraceClosure(string label)
            {
                this.label = label;
            }
        }

        /// <summary>
        /// Last stage of the string, int chain built by StringIntCurryForwarder. It just hands the
        /// int to Inner.
        /// </summary>
        [Serializable]
        internal sealed class IntUnitForwarder : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal IntUnitForwarder(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Returns Inner's result for the int unchanged.
            /// </summary>
            public override Microsoft.FSharp.Core.Unit Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Outer stage of a string-then-int curried function. It hands back IntUnitForwarder as its
        /// second stage.
        /// </summary>
        [Serializable]
        internal sealed class StringIntCurryForwarder : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringIntCurryForwarder(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies the string and returns the stage that waits for the int.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit> Invoke(string arg)
            {
                Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit> next = Inner.Invoke(arg);
                // The returned forwarder holds next, so later changes to this object's Inner do
                // not reach it.
                return new IntUnitForwarder(next);
            }
        }

        /// <summary>
        /// Identity over an optional int. Some 5 comes back as the same Some 5, and None, which F#
        /// represents as null, comes back as null.
        /// </summary>
        [Serializable]
        internal sealed class IdentityOptionFunc : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Core.FSharpOption<int>, Microsoft.FSharp.Core.FSharpOption<int>>
        {
            [System.Diagnostics.DebuggerNonUserCode]
            internal IdentityOptionFunc()
            {
            }

            /// <summary>
            /// Returns the argument reference itself, so no new option is allocated.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpOption<int> Invoke(Microsoft.FSharp.Core.FSharpOption<int> x)
            {
                return x;
            }

            /// <summary>
            /// Shared instance. The type holds no state, so one object can serve every caller that
            /// uses this field.
            /// </summary>
            internal static readonly IdentityOptionFunc Identity = new IdentityOptionFunc();
        }

        /// <summary>
        /// Indexed chooser over a trace. Given a frame and its index, it returns Some(frame.Scan)
        /// when that frame opens a run of frames whose target phase is "Going", and None otherwise.
        /// </summary>
        [Serializable]
        internal sealed class FirstGoingFrameFinder : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, ScanSnapshot, Microsoft.FSharp.Core.FSharpOption<int>>
        {
            /// <summary>
            /// The same trace the caller is iterating over. It is needed to look back at the
            /// preceding frame by index.
            /// </summary>
            public Microsoft.FSharp.Collections.FSharpList<ScanSnapshot> trace;

            /// <summary>
            /// The Phases key that is tested, read from each frame.
            /// </summary>
            public string target;

            [System.Diagnostics.DebuggerNonUserCode]
            internal FirstGoingFrameFinder(Microsoft.FSharp.Collections.FSharpList<ScanSnapshot> trace, string target)
            {
                this.trace = trace;
                this.target = target;
            }

            /// <summary>
            /// Worked example with the target phase at indexes 0 to 4 being Start, Going, Going,
            /// Finish, Going and Scans 10 to 14. It yields None, Some 11, None, None, Some 14:
            /// every frame that starts a Going run gives a result, and only these.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpOption<int> Invoke(int index, ScanSnapshot frame)
            {
                // Uses the static string.Equals, which compares ordinally and returns false rather
                // than throwing when the looked-up phase is null.
                if (string.Equals(frame.Phases[target], "Going"))
                {
                    bool flag;
                    // Index 0 has no preceding frame, so a Going phase there always opens a run.
                    if (index == 0)
                    {
                        flag = true;
                    }
                    else
                    {
                        // The index passed in has to match this frame's position in the trace, or
                        // the look-back reads the wrong frame. Indexing an F# list walks from the
                        // head, so this lookup costs time proportional to index.
                        flag = !string.Equals(trace[index - 1].Phases[target], "Going");
                    }

                    // Only frames where the phase changes into Going pass this point; frames that
                    // continue an existing run fall through to None.
                    if (flag)
                    {
                        // Returns the frame's own Scan number rather than its list index. In the
                        // example above, index 1 yields 11.
                        return Microsoft.FSharp.Core.FSharpOption<int>.Some(frame.Scan);
                    }
                }

                // Null is F#'s representation of None for options, so a chooser such as
                // List.tryPick or List.choose skips this frame.
                return null;
            }
        }

        /// <summary>
        /// Last stage of the five-argument chain that starts at StringStringScanListCurry. It
        /// receives the second int list.
        /// </summary>
        [Serializable]
        internal sealed class ScanListUnitForwarder : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal ScanListUnitForwarder(Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Passes the int list to Inner and returns its result.
            /// </summary>
            public override Microsoft.FSharp.Core.Unit Invoke(Microsoft.FSharp.Collections.FSharpList<int> arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Fourth stage of the five-argument chain: it takes the second string and leaves one int
        /// list still to be supplied.
        /// </summary>
        [Serializable]
        internal sealed class StringScanListUnitForwarder : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringScanListUnitForwarder(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies the string; the earlier arguments are already bound inside Inner.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit> Invoke(string arg)
            {
                Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit> next = Inner.Invoke(arg);
                // Wraps the remaining int-list stage so that the last call goes through
                // ScanListUnitForwarder.
                return new ScanListUnitForwarder(next);
            }
        }

        /// <summary>
        /// Third stage of the five-argument chain: it takes the first int list, and two more
        /// arguments remain.
        /// </summary>
        [Serializable]
        internal sealed class ScanListStringCurry : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal ScanListStringCurry(Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// For example Invoke([1; 2]) returns a stage waiting for a string and then another int
            /// list.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>> Invoke(Microsoft.FSharp.Collections.FSharpList<int> arg)
            {
                Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>> next = Inner.Invoke(arg);
                // Each partial result gets its own forwarder; nothing is cached between calls.
                return new StringScanListUnitForwarder(next);
            }
        }

        /// <summary>
        /// Second stage of the five-argument chain: it takes the second string and returns
        /// ScanListStringCurry.
        /// </summary>
        [Serializable]
        internal sealed class StringScanListStringCurry : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>>>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringScanListStringCurry(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>>>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies the string and returns a stage expecting an int list.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>>> Invoke(string arg)
            {
                Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>>> next = Inner.Invoke(arg);
                // Both wrapper and partial result are created per call, so repeating a call with
                // the same string gives distinct objects.
                return new ScanListStringCurry(next);
            }
        }

        /// <summary>
        /// Outer stage of a string, string, int list, string, int list curried function. Five
        /// successive Invoke calls with "a", "b", [1], "c", [2] end in
        /// Inner("a")("b")([1])("c")([2]), via four further wrappers.
        /// </summary>
        [Serializable]
        internal sealed class StringStringScanListCurry : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>>>>>
        {
            /// <summary>
            /// The whole five-argument function. Only this outermost wrapper sees it directly; each
            /// later stage sees just the part returned to it.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>>>>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringStringScanListCurry(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>>>>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies the first string and returns the second stage.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>>>> Invoke(string arg)
            {
                Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<int>, Microsoft.FSharp.Core.Unit>>>> next = Inner.Invoke(arg);
                // Replacing this object's Inner later does not affect the stage returned here.
                return new StringScanListStringCurry(next);
            }
        }

        /// <summary>
        /// Frame predicate that is true when the phase stored under the ref cell's current key is
        /// "Finish".
        /// </summary>
        [Serializable]
        internal sealed class FinishPhaseByRefMatcher : Microsoft.FSharp.Core.FSharpFunc<ScanSnapshot, bool>
        {
            /// <summary>
            /// The key is read through this ref cell at every call instead of being copied.
            /// Assigning a new value to its contents after construction changes which phase later
            /// calls test.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpRef<string> first;

            [System.Diagnostics.DebuggerNonUserCode]
            internal FinishPhaseByRefMatcher(Microsoft.FSharp.Core.FSharpRef<string> first)
            {
                this.first = first;
            }

            /// <summary>
            /// A null ref cell makes this throw NullReferenceException on the first call.
            /// </summary>
            public override bool Invoke(ScanSnapshot frame)
            {
                // Ordinal comparison: a phase spelled "finish" in lower case does not match.
                return string.Equals(frame.Phases[first.contents], "Finish");
            }
        }

        /// <summary>
        /// Frame predicate like FinishPhaseByRefMatcher, but the key is a plain string fixed when
        /// the object is made.
        /// </summary>
        [Serializable]
        internal sealed class FinishPhaseMatcher : Microsoft.FSharp.Core.FSharpFunc<ScanSnapshot, bool>
        {
            /// <summary>
            /// Public field. Reassigning it changes the key for later calls on this same instance.
            /// </summary>
            public string target;

            [System.Diagnostics.DebuggerNonUserCode]
            internal FinishPhaseMatcher(string target)
            {
                this.target = target;
            }

            /// <summary>
            /// Example: with target "X" and frame.Phases["X"] being "Finish" it returns true; any
            /// other value, including null, gives false.
            /// </summary>
            public override bool Invoke(ScanSnapshot frame)
            {
                // The static string.Equals treats a null phase as unequal to "Finish" instead of
                // throwing.
                return string.Equals(frame.Phases[target], "Finish");
            }
        }

        /// <summary>
        /// Final stage of the string, string chain built by StringStringCurry.
        /// </summary>
        [Serializable]
        internal sealed class StringActionForwarder : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringActionForwarder(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Returns Inner's result for the second string unchanged.
            /// </summary>
            public override Microsoft.FSharp.Core.Unit Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Outer stage of a two-string curried function. Invoke("a") followed by Invoke("b") runs
        /// Inner("a")("b").
        /// </summary>
        [Serializable]
        internal sealed class StringStringCurry : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringStringCurry(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies the first string and returns the stage waiting for the second one.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit> Invoke(string arg)
            {
                Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit> next = Inner.Invoke(arg);
                // The forwarder holds next, which is Inner's own partial result and not this
                // wrapper.
                return new StringActionForwarder(next);
            }
        }

        /// <summary>
        /// Final stage of the chain built by StringIntCurryPartial; it receives the int.
        /// </summary>
        [Serializable]
        internal sealed class IntActionForwarder : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal IntActionForwarder(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Returns Inner's result for the int unchanged.
            /// </summary>
            public override Microsoft.FSharp.Core.Unit Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Outer stage of a string-then-int curried function. Its second stage is
        /// IntActionForwarder.
        /// </summary>
        [Serializable]
        internal sealed class StringIntCurryPartial : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringIntCurryPartial(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies the string and returns a stage waiting for the int.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit> Invoke(string arg)
            {
                Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit> next = Inner.Invoke(arg);
                // A fresh forwarder is made on each call.
                return new IntActionForwarder(next);
            }
        }

        /// <summary>
        /// Final stage of the chain built by StringIntCurryBinder; it receives the int.
        /// </summary>
        [Serializable]
        internal sealed class IntActionWrapper : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal IntActionWrapper(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Returns Inner's result for the int unchanged.
            /// </summary>
            public override Microsoft.FSharp.Core.Unit Invoke(int arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Outer stage of a string-then-int curried function. Its second stage is IntActionWrapper.
        /// </summary>
        [Serializable]
        internal sealed class StringIntCurryBinder : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringIntCurryBinder(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies the string and returns a stage waiting for the int.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit> Invoke(string arg)
            {
                Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.Unit> next = Inner.Invoke(arg);
                // The returned wrapper keeps next, so later writes to this object's Inner do not
                // reach it.
                return new IntActionWrapper(next);
            }
        }

        /// <summary>
        /// Final stage of the string, int, string chain built by StringIntStringCurry.
        /// </summary>
        [Serializable]
        internal sealed class StringActionWrapper : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringActionWrapper(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Returns Inner's result for the last string unchanged.
            /// </summary>
            public override Microsoft.FSharp.Core.Unit Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Middle stage of the StringIntStringCurry chain: it takes the int and leaves the last
        /// string to be supplied.
        /// </summary>
        [Serializable]
        internal sealed class IntStringCurry : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal IntStringCurry(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// For example Invoke(7) applies Inner to 7 and returns the stage that waits for the
            /// string.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit> Invoke(int arg)
            {
                Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit> next = Inner.Invoke(arg);
                // The result is wrapped so that the last call goes through StringActionWrapper.
                return new StringActionWrapper(next);
            }
        }

        /// <summary>
        /// Outer stage of a string, int, string curried function. Invoke("a"), then Invoke(7), then
        /// Invoke("b") runs Inner("a")(7)("b").
        /// </summary>
        [Serializable]
        internal sealed class StringIntStringCurry : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>>>
        {
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>>> Inner;

            [System.Diagnostics.DebuggerNonUserCode]
            internal StringIntStringCurry(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies the first string and returns the int-taking middle stage.
            /// </summary>
            public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>> Invoke(string arg)
            {
                Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.Unit>> next = Inner.Invoke(arg);
                // Each call makes a new IntStringCurry around its own partial result.
                return new IntStringCurry(next);
            }
        }

        [Serializable]
        internal sealed partial class ScanListActionForwarder : Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<ScanSnapshot>, Microsoft.FSharp.Core.Unit>
        {
            /// <summary>
            /// The function over a whole list of scan snapshots that this wrapper forwards to. It
            /// is hidden from debugger views and is public, so it can be replaced.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<ScanSnapshot>, Microsoft.FSharp.Core.Unit> Inner;

            /// <summary>
            /// Stores the function as it is given; a null value is not rejected here.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCode]
            internal ScanListActionForwarder(Microsoft.FSharp.Core.FSharpFunc<Microsoft.FSharp.Collections.FSharpList<ScanSnapshot>, Microsoft.FSharp.Core.Unit> inner)
            {
                this.Inner = inner;
            }
        }
    }
}
