/*
 * Wraps F# curried string-formatting functions in adapter closures, projects fields out of tuples,
 * and builds dotted lookup keys for work declarations. Each adapter applies the argument it
 * receives to its Inner function and wraps the partial result in the next adapter, ending in a
 * single-string passthrough, so the finished string always comes from the wrapped function. The
 * WorkDecl updaters format "system.work" or "system.flow.work" keys with sprintf-style formats.
 * They pass that key, their captured map and the WorkDecl to mej and return what it gives back.
 * The selectors and the set predicate keep no state beyond what is passed to their constructors.
 */
namespace Melronor.Host
{
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using System;
    using System.Diagnostics;

    public static partial class HostProposeEngine
    {
        internal sealed partial class CurriedStringAdapter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            /// <summary>
            /// Only stores the wrapped two-argument function; this adapter does no formatting of
            /// its own, so the output is exactly what Inner produces.
            /// </summary>
            [DebuggerNonUserCode]
            internal CurriedStringAdapter(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies the first string to Inner and wraps the one-argument remainder in
            /// StringFuncForward5, so calling the adapter with "a" and then "b" yields
            /// Inner("a")("b").
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = this.Inner.Invoke(value);
                return new HostProposeEngine.StringFuncForward5(next);
            }
        }

        /// <summary>
        /// Outer stage of a three-string curried chain: AmbiguousWorkMessage wraps
        /// CurriedStringAdapter, which wraps StringFuncForward5. Calling it with x, y and z in turn
        /// gives Inner(x)(y)(z) unchanged.
        /// </summary>
        [Serializable]
        internal sealed class AmbiguousWorkMessage : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            /// <summary>
            /// Holds the F# curried function that receives each argument; the attribute hides it
            /// from debugger variable views.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal AmbiguousWorkMessage(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Consumes only the first string and defers the remaining two to CurriedStringAdapter,
            /// so nothing is evaluated until all three arguments have been supplied.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(value);
                return new HostProposeEngine.CurriedStringAdapter(next);
            }
        }

        /// <summary>
        /// Last layer of the ConflictingDurationMessage chain. It takes the final string argument
        /// and returns Inner's result unchanged.
        /// </summary>
        [Serializable]
        internal sealed class StringPassthroughA : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringPassthroughA(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Direct forwarding; an exception thrown by Inner surfaces here with no handling.
            /// </summary>
            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Third stage of the ConflictingDurationMessage chain, between CurriedIntAdapter and
        /// StringPassthroughA.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringMiddleAdapter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal CurriedStringMiddleAdapter(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies the first of the two remaining strings and hands the last step to
            /// StringPassthroughA.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = this.Inner.Invoke(value);
                return new HostProposeEngine.StringPassthroughA(next);
            }
        }

        /// <summary>
        /// Second stage of the ConflictingDurationMessage chain; it accepts the second int and
        /// leaves two strings still to supply.
        /// </summary>
        [Serializable]
        internal sealed class CurriedIntAdapter : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal CurriedIntAdapter(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// After this call only the two string arguments are outstanding, wrapped in
            /// CurriedStringMiddleAdapter.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(int value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(value);
                return new HostProposeEngine.CurriedStringMiddleAdapter(next);
            }
        }

        /// <summary>
        /// Entry stage for a message built from two ints and then two strings. For example, calling
        /// it with 3, 5, "a" and "b" in turn runs ConflictingDurationMessage, CurriedIntAdapter,
        /// CurriedStringMiddleAdapter and StringPassthroughA, and returns Inner(3)(5)("a")("b").
        /// </summary>
        [Serializable]
        internal sealed class ConflictingDurationMessage : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            [DebuggerNonUserCode]
            internal ConflictingDurationMessage(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies the first int and passes the remaining int-string-string function to
            /// CurriedIntAdapter.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(int value)
            {
                FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> next = this.Inner.Invoke(value);
                return new HostProposeEngine.CurriedIntAdapter(next);
            }
        }

        /// <summary>
        /// Projects the first string out of a (string, string, int, int) tuple and ignores the
        /// other three items.
        /// </summary>
        [Serializable]
        internal sealed class FirstItemSelector2 : FSharpFunc<Tuple<string, string, int, int>, string>
        {
            [DebuggerNonUserCode]
            internal FirstItemSelector2()
            {
            }

            /// <summary>
            /// For ("Press", "x", 2, 7) this returns "Press"; a null Item1 is returned as null.
            /// </summary>
            public override string Invoke(Tuple<string, string, int, int> tupledArg)
            {
                string name = tupledArg.Item1;
                return name;
            }

            /// <summary>
            /// The selector has no fields, so one shared instance is reused instead of allocating a
            /// new one per call.
            /// </summary>
            internal static readonly HostProposeEngine.FirstItemSelector2 Instance = new HostProposeEngine.FirstItemSelector2();
        }

        /// <summary>
        /// Predicate over a six-item tuple that tests only the fourth string against the captured
        /// set. The other five items, including the WorkDecl and the optional string, play no part
        /// in the result.
        /// </summary>
        [Serializable]
        internal sealed class AllWorksInSet : FSharpFunc<Tuple<string, FSharpOption<string>, Melronor.Core.WorkDecl, string, string, string>, bool>
        {
            /// <summary>
            /// Set of keys captured at construction; Invoke only reads it, so the same predicate
            /// gives the same answer for a given tuple.
            /// </summary>
            public FSharpSet<string> updatedSet;

            [DebuggerNonUserCode]
            internal AllWorksInSet(FSharpSet<string> updatedSet)
            {
                this.updatedSet = updatedSet;
            }

            /// <summary>
            /// If the set holds "Line1.Press", a tuple whose Item4 is "Line1.Press" gives true and
            /// one whose Item4 is "Line1.Drill" gives false. FSharpSet lookup is by ordered
            /// comparison, not by reference.
            /// </summary>
            public override bool Invoke(Tuple<string, FSharpOption<string>, Melronor.Core.WorkDecl, string, string, string> tupledArg)
            {
                string path = tupledArg.Item4;
                return SetModule.Contains<string>(path, this.updatedSet);
            }
        }

        /// <summary>
        /// Final passthrough stage used under CurriedStringAdapterB; it returns Inner's result for
        /// the last string.
        /// </summary>
        [Serializable]
        internal sealed class StringPassthroughB : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringPassthroughB(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Two-string adapter that applies the first string to Inner and wraps the rest in
        /// StringPassthroughB.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringAdapterB : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal CurriedStringAdapterB(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = this.Inner.Invoke(value);
                return new HostProposeEngine.StringPassthroughB(next);
            }
        }

        /// <summary>
        /// Same projection as FirstItemSelector2: it returns Item1 of a (string, string, int, int)
        /// tuple.
        /// </summary>
        [Serializable]
        internal sealed class FirstStringSelector : FSharpFunc<Tuple<string, string, int, int>, string>
        {
            [DebuggerNonUserCode]
            internal FirstStringSelector()
            {
            }

            /// <summary>
            /// Item2, Item3 and Item4 are read by nothing here, so tuples that differ only in those
            /// fields map to the same string.
            /// </summary>
            public override string Invoke(Tuple<string, string, int, int> tupledArg)
            {
                string name = tupledArg.Item1;
                return name;
            }

            internal static readonly HostProposeEngine.FirstStringSelector Instance = new HostProposeEngine.FirstStringSelector();
        }

        /// <summary>
        /// Reduces a (string, string, int, int) tuple to a (string, int) pair of its first and
        /// fourth items.
        /// </summary>
        [Serializable]
        internal sealed class NameDurationPairMapper : FSharpFunc<Tuple<string, string, int, int>, Tuple<string, int>>
        {
            [DebuggerNonUserCode]
            internal NameDurationPairMapper()
            {
            }

            /// <summary>
            /// For ("Press", "x", 2, 7) this yields ("Press", 7); the second string and the first
            /// int are dropped.
            /// </summary>
            public override Tuple<string, int> Invoke(Tuple<string, string, int, int> tupledArg)
            {
                string name = tupledArg.Item1;
                int duration = tupledArg.Item4;
                return new Tuple<string, int>(name, duration);
            }

            /// <summary>
            /// Stateless, so one shared instance serves every mapping.
            /// </summary>
            internal static readonly HostProposeEngine.NameDurationPairMapper Instance = new HostProposeEngine.NameDurationPairMapper();
        }

        /// <summary>
        /// Passthrough stage reached through CurriedStringAdapterC when WorkDeclPathUpdater formats
        /// its two-part key.
        /// </summary>
        [Serializable]
        internal sealed class StringPassthroughC : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringPassthroughC(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Wraps the curried "%s.%s" formatter used by WorkDeclPathUpdater so that each applied
        /// name goes through Inner in turn.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringAdapterC : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal CurriedStringAdapterC(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = this.Inner.Invoke(value);
                return new HostProposeEngine.StringPassthroughC(next);
            }
        }

        /// <summary>
        /// Maps a WorkDecl to the WorkDecl that mej returns for it. The key is the system name and
        /// the work name joined by a dot.
        /// </summary>
        [Serializable]
        internal sealed class WorkDeclPathUpdater : FSharpFunc<Melronor.Core.WorkDecl, Melronor.Core.WorkDecl>
        {
            /// <summary>
            /// Map from dotted keys to ints, passed unchanged to mej on every Invoke.
            /// </summary>
            public FSharpMap<string, int> updateMap;

            /// <summary>
            /// System whose Name is the first part of every key this updater builds.
            /// </summary>
            public Melronor.Core.SystemDecl SystemRef;

            [DebuggerNonUserCode]
            internal WorkDeclPathUpdater(FSharpMap<string, int> updateMap, Melronor.Core.SystemDecl systemRef)
            {
                this.updateMap = updateMap;
                this.SystemRef = systemRef;
            }

            /// <summary>
            /// For SystemRef.Name "Line1" and w.Name "Press", the key is "Line1.Press". mej then
            /// receives the map, "Line1.Press" and the original w.
            /// </summary>
            public override Melronor.Core.WorkDecl Invoke(Melronor.Core.WorkDecl w)
            {
                FSharpMap<string, int> updateMap = this.updateMap;
                // A new formatter is built on each call from the "%s.%s" format; it needs exactly
                // two string arguments.
                FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
                // InvokeFast supplies both names at once. The adapter is an ordinary one-argument
                // closure, so this amounts to applying the system name and then the work name. The
                // formatted key is the second argument to mej.
                return HostProposeEngine.mej(updateMap, FSharpFunc<string, string>.InvokeFast<string>(new HostProposeEngine.CurriedStringAdapterC(format), this.SystemRef.Name, w.Name), w);
            }
        }

        /// <summary>
        /// Passthrough stage used under CurriedStringAdapterD by WorkDeclPathUpdaterAlt.
        /// </summary>
        [Serializable]
        internal sealed class StringPassthroughD : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringPassthroughD(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Two-string adapter for WorkDeclPathUpdaterAlt. It applies the first string and wraps the
        /// remainder in StringPassthroughD.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringAdapterD : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal CurriedStringAdapterD(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = this.Inner.Invoke(value);
                return new HostProposeEngine.StringPassthroughD(next);
            }
        }

        /// <summary>
        /// Builds the same "system.work" key as WorkDeclPathUpdater and differs only in routing the
        /// formatter through CurriedStringAdapterD.
        /// </summary>
        [Serializable]
        internal sealed class WorkDeclPathUpdaterAlt : FSharpFunc<Melronor.Core.WorkDecl, Melronor.Core.WorkDecl>
        {
            /// <summary>
            /// Map handed to mej together with the formatted key.
            /// </summary>
            public FSharpMap<string, int> updateMap;

            public Melronor.Core.SystemDecl SystemRef;

            [DebuggerNonUserCode]
            internal WorkDeclPathUpdaterAlt(FSharpMap<string, int> updateMap, Melronor.Core.SystemDecl systemRef)
            {
                this.updateMap = updateMap;
                this.SystemRef = systemRef;
            }

            /// <summary>
            /// For system "Line2" and work "Weld", the key is "Line2.Weld". A null name is
            /// formatted by %s as an empty string, so a null work name gives "Line2.".
            /// </summary>
            public override Melronor.Core.WorkDecl Invoke(Melronor.Core.WorkDecl w)
            {
                FSharpMap<string, int> updateMap = this.updateMap;
                FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s.%s"));
                return HostProposeEngine.mej(updateMap, FSharpFunc<string, string>.InvokeFast<string>(new HostProposeEngine.CurriedStringAdapterD(format), this.SystemRef.Name, w.Name), w);
            }
        }

        /// <summary>
        /// Innermost passthrough of the three-string chain used by WorkDeclFlowPathUpdater.
        /// </summary>
        [Serializable]
        internal sealed class StringPassthroughE : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringPassthroughE(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Middle stage of that chain: it applies the flow-name position and hands the last string
        /// to StringPassthroughE.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringAdapterE : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal CurriedStringAdapterE(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = this.Inner.Invoke(value);
                return new HostProposeEngine.StringPassthroughE(next);
            }
        }

        /// <summary>
        /// Entry stage for three curried strings. It applies the first and passes the two-string
        /// remainder to CurriedStringAdapterE.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringPairAdapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal CurriedStringPairAdapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(value);
                return new HostProposeEngine.CurriedStringAdapterE(next);
            }
        }

        /// <summary>
        /// Like WorkDeclPathUpdater, but the key includes the flow name between the system and work
        /// names.
        /// </summary>
        [Serializable]
        internal sealed class WorkDeclFlowPathUpdater : FSharpFunc<Melronor.Core.WorkDecl, Melronor.Core.WorkDecl>
        {
            public FSharpMap<string, int> updateMap;

            public Melronor.Core.SystemDecl SystemRef;

            /// <summary>
            /// Flow whose Name becomes the middle part of the key, so works with the same name in
            /// different flows produce different keys.
            /// </summary>
            public Melronor.Core.FlowDecl FlowRef;

            [DebuggerNonUserCode]
            internal WorkDeclFlowPathUpdater(FSharpMap<string, int> updateMap, Melronor.Core.SystemDecl systemRef, Melronor.Core.FlowDecl flowRef)
            {
                this.updateMap = updateMap;
                this.SystemRef = systemRef;
                this.FlowRef = flowRef;
            }

            /// <summary>
            /// For system "Line1", flow "Main" and work "Press", the key is "Line1.Main.Press". mej
            /// receives that key, the captured map and w.
            /// </summary>
            public override Melronor.Core.WorkDecl Invoke(Melronor.Core.WorkDecl w)
            {
                FSharpMap<string, int> updateMap = this.updateMap;
                // The "%s.%s.%s" format expects exactly three strings; each call builds a new
                // formatter.
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s.%s.%s"));
                // InvokeFast with two type arguments supplies all three names through the
                // CurriedStringPairAdapter chain in system, flow, work order. Swapping the order
                // would change the key that reaches mej.
                return HostProposeEngine.mej(updateMap, FSharpFunc<string, string>.InvokeFast<string, string>(new HostProposeEngine.CurriedStringPairAdapter(format), this.SystemRef.Name, this.FlowRef.Name, w.Name), w);
            }
        }

        /// <summary>
        /// Passthrough stage reached through CurriedStringAdapterF for WorkDeclFlowPathUpdaterAlt.
        /// </summary>
        [Serializable]
        internal sealed class StringPassthroughF : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringPassthroughF(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return this.Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Two-string adapter between CurriedStringPairAdapterB and StringPassthroughF.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringAdapterF : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal CurriedStringAdapterF(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = this.Inner.Invoke(value);
                return new HostProposeEngine.StringPassthroughF(next);
            }
        }

        /// <summary>
        /// Three-string entry adapter for WorkDeclFlowPathUpdaterAlt; it applies the system name
        /// first.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringPairAdapterB : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal CurriedStringPairAdapterB(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(value);
                return new HostProposeEngine.CurriedStringAdapterF(next);
            }
        }

        /// <summary>
        /// Builds the same three-part key as WorkDeclFlowPathUpdater and differs only in using the
        /// B/F adapter chain.
        /// </summary>
        [Serializable]
        internal sealed class WorkDeclFlowPathUpdaterAlt : FSharpFunc<Melronor.Core.WorkDecl, Melronor.Core.WorkDecl>
        {
            public FSharpMap<string, int> updateMap;

            public Melronor.Core.SystemDecl SystemRef;

            public Melronor.Core.FlowDecl FlowRef;

            [DebuggerNonUserCode]
            internal WorkDeclFlowPathUpdaterAlt(FSharpMap<string, int> updateMap, Melronor.Core.SystemDecl systemRef, Melronor.Core.FlowDecl flowRef)
            {
                this.updateMap = updateMap;
                this.SystemRef = systemRef;
                this.FlowRef = flowRef;
            }

            /// <summary>
            /// For system "Line2", flow "Aux" and work "Weld", mej receives "Line2.Aux.Weld"
            /// together with the captured map and w.
            /// </summary>
            public override Melronor.Core.WorkDecl Invoke(Melronor.Core.WorkDecl w)
            {
                FSharpMap<string, int> updateMap = this.updateMap;
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("%s.%s.%s"));
                // The system name, flow name and work name are read on each call, so the key
                // reflects the names of the captured SystemDecl and FlowDecl at that moment.
                return HostProposeEngine.mej(updateMap, FSharpFunc<string, string>.InvokeFast<string, string>(new HostProposeEngine.CurriedStringPairAdapterB(format), this.SystemRef.Name, this.FlowRef.Name, w.Name), w);
            }
        }
    }
}
