/*
 * Holds small function objects used by CoreEngine, each a subclass of an F# function type, so they
 * can be passed to the F# List, Set and Array helpers. Most are curried string-function wrappers:
 * each applies one argument to the function it holds and wraps the partial result in the next,
 * smaller wrapper until a plain string comes back. One group answers whether a work declaration's
 * process variables refer to some other system: awb calls awa on each variable, and awa falls back
 * to avz for each known system name. The other classes pick a flow's work list, test causal links
 * for exit targets or reset operations, and project fields out of (option, WorkDecl) pairs.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        internal sealed partial class avv : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            /// <summary>
            /// Applies the held three-stage function to the first argument and gives the two-stage
            /// remainder to avu, so the later arguments also pass through a wrapper object rather
            /// than through the raw function.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
            {
                // clo1 is called anew on every Invoke; no partial result is cached between calls.
                FSharpFunc<string, FSharpFunc<string, string>> res = this.clo1.Invoke(arg10);
                return new avu(res);
            }
        }

        /// <summary>
        /// Last stage of the avx chain: keeps a one-argument string function and forwards to it
        /// unchanged.
        /// </summary>
        [Serializable]
        internal sealed class avw : FSharpFunc<string, string>
        {
            /// <summary>
            /// Hidden from debugger variable windows; this has no effect on behaviour.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            /// <summary>
            /// The debugger steps over this constructor when only user code is debugged.
            /// </summary>
            [DebuggerNonUserCode]
            internal avw(FSharpFunc<string, string> fSharpFunc)
            {
                this.clo2 = fSharpFunc;
            }

            public override string Invoke(string arg20)
            {
                // Returns exactly what clo2 returns, null included, with no checks of its own.
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// Curried two-argument string function: Invoke(a) returns an avw around the remainder, so
        /// Invoke(a).Invoke(b) gives the same string as calling the held function with a and then
        /// b.
        /// </summary>
        [Serializable]
        internal sealed class avx : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            [DebuggerNonUserCode]
            internal avx(FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc)
            {
                this.clo1 = fSharpFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> res = this.clo1.Invoke(arg10);
                return new avw(res);
            }
        }

        /// <summary>
        /// Stateless predicate over flows, so one shared Instance serves every caller.
        /// </summary>
        [Serializable]
        internal sealed class avy : FSharpFunc<FlowDecl, bool>
        {
            [DebuggerNonUserCode]
            internal avy()
            {
            }

            public override bool Invoke(FlowDecl f)
            {
                // The answer is the flow's maybeProcessRef field as it stands; nothing else is
                // tested.
                return f.maybeProcessRef;
            }

            internal static readonly avy Instance = new avy();
        }

        /// <summary>
        /// Tests whether the candidate variable c is addressed through the system name sn, while
        /// never counting the declaration's own system.
        /// </summary>
        [Serializable]
        internal sealed class avz : FSharpFunc<string, bool>
        {
            /// <summary>
            /// s supplies the own system variable to exclude, and c is the full variable text being
            /// classified.
            /// </summary>
            public SystemDecl s;
            public string c;

            [DebuggerNonUserCode]
            internal avz(SystemDecl systemDecl, string str)
            {
                this.s = systemDecl;
                this.c = str;
            }

            public override bool Invoke(string sn)
            {
                // Bracket segments are stripped before the ordinal comparison, so an own name
                // "tank[2]" becomes "tank"; when sn is "tank" the result is false whatever c
                // holds.
                if (!String.Equals(sn, Regex.Replace(s.systemVar, "\\[[^\\]]*\\]", "")))
                {
                    // The separator is required: with sn "pump", the c value "pump.level" matches,
                    // but "pumpRoom.level" does not.
                    if (!c.StartsWith(sn + ".", StringComparison.Ordinal))
                    {
                        // Covers the indexed form, for example "pump[3]" or "pump[3].level" when
                        // sn is "pump".
                        return c.StartsWith(sn + "[", StringComparison.Ordinal);
                    }
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Decides whether one process variable reference names a system in allSystemNames other
        /// than the declaration's own.
        /// </summary>
        [Serializable]
        internal sealed class awa : FSharpFunc<string, bool>
        {
            /// <summary>
            /// Shared set of known system names, read both by the fast path and by the avz scan.
            /// </summary>
            public FSharpSet<string> allSystemNames;
            public SystemDecl s;

            [DebuggerNonUserCode]
            internal awa(FSharpSet<string> fSharpSet, SystemDecl systemDecl)
            {
                this.allSystemNames = fSharpSet;
                this.s = systemDecl;
            }

            public override bool Invoke(string c)
            {
                // String.Split always returns at least one element, so Head cannot fail:
                // "pump[1].flow" gives "pump", and an empty c gives "".
                string head = Regex.Replace(ArrayModule.Head(c.Split('.')), "\\[[^\\]]*\\]", "");
                // Fast path: with own system "tank" and names {pump, tank}, "pump[1].flow" has a
                // dot, a head of "pump" that differs from "tank", and a head found in the set, so
                // the result is true.
                if (c.Contains(".") && !String.Equals(head, Regex.Replace(s.systemVar, "\\[[^\\]]*\\]", "")) && SetModule.Contains(head, allSystemNames))
                {
                    return true;
                }
                // The fallback tries every system name through avz. It catches references with no
                // dot, such as "pump[1]", and names that contain dots: for a name "a.b" and c
                // "a.b.x", the head "a" is not in the set but the prefix "a.b." matches.
                return SetModule.Exists(new avz(s, c), allSystemNames);
            }
        }

        /// <summary>
        /// Lifts the awa test from single variables to a whole work declaration.
        /// </summary>
        [Serializable]
        internal sealed class awb : FSharpFunc<WorkDecl, bool>
        {
            public FSharpSet<string> allSystemNames;
            public SystemDecl s;

            [DebuggerNonUserCode]
            internal awb(FSharpSet<string> fSharpSet, SystemDecl systemDecl)
            {
                this.allSystemNames = fSharpSet;
                this.s = systemDecl;
            }

            public override bool Invoke(WorkDecl w)
            {
                // Stops at the first matching variable; an empty processVars list yields false.
                return ListModule.Exists(new awa(allSystemNames, s), w.processVars);
            }
        }

        /// <summary>
        /// Chooses which work list of a flow to use; it is stateless and shared through Instance.
        /// </summary>
        [Serializable]
        internal sealed class awc : FSharpFunc<FlowDecl, FSharpList<WorkDecl>>
        {
            [DebuggerNonUserCode]
            internal awc()
            {
            }

            public override FSharpList<WorkDecl> Invoke(FlowDecl f)
            {
                // An empty F# list has a null TailOrNull, so workDecls is used only when
                // altWorkDecls is empty; a non-empty alternative list replaces workDecls entirely
                // rather than being merged with it.
                if (f.altWorkDecls.TailOrNull == null)
                {
                    return f.workDecls;
                }
                return f.altWorkDecls;
            }

            internal static readonly awc Instance = new awc();
        }

        /// <summary>
        /// Last stage of the awe chain, forwarding a single string argument to the held function.
        /// </summary>
        [Serializable]
        internal sealed class awd : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            [DebuggerNonUserCode]
            internal awd(FSharpFunc<string, string> fSharpFunc)
            {
                this.clo2 = fSharpFunc;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// Two-argument string wrapper whose first application returns an awd around the remainder.
        /// </summary>
        [Serializable]
        internal sealed class awe : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            [DebuggerNonUserCode]
            internal awe(FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc)
            {
                this.clo1 = fSharpFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> res = this.clo1.Invoke(arg10);
                return new awd(res);
            }
        }

        /// <summary>
        /// Final forwarding stage created by awg.
        /// </summary>
        [Serializable]
        internal sealed class awf : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            [DebuggerNonUserCode]
            internal awf(FSharpFunc<string, string> fSharpFunc)
            {
                this.clo2 = fSharpFunc;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// Applies the first argument and wraps the resulting one-argument function in awf.
        /// </summary>
        [Serializable]
        internal sealed class awg : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            [DebuggerNonUserCode]
            internal awg(FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc)
            {
                this.clo1 = fSharpFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> res = this.clo1.Invoke(arg10);
                return new awf(res);
            }
        }

        /// <summary>
        /// Final forwarding stage created by awi.
        /// </summary>
        [Serializable]
        internal sealed class awh : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            [DebuggerNonUserCode]
            internal awh(FSharpFunc<string, string> fSharpFunc)
            {
                this.clo2 = fSharpFunc;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// Same two-step pattern as awg, but ending in awh.
        /// </summary>
        [Serializable]
        internal sealed class awi : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            [DebuggerNonUserCode]
            internal awi(FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc)
            {
                this.clo1 = fSharpFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> res = this.clo1.Invoke(arg10);
                return new awh(res);
            }
        }

        /// <summary>
        /// Innermost stage of a four-argument chain; after awm, awl and awk have each taken one
        /// argument, this stage takes the fourth and returns the string.
        /// </summary>
        [Serializable]
        internal sealed class awj : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo4;

            [DebuggerNonUserCode]
            internal awj(FSharpFunc<string, string> fSharpFunc)
            {
                this.clo4 = fSharpFunc;
            }

            public override string Invoke(string arg40)
            {
                return this.clo4.Invoke(arg40);
            }
        }

        /// <summary>
        /// Third stage: applies the third argument and wraps what remains in awj.
        /// </summary>
        [Serializable]
        internal sealed class awk : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo3;

            [DebuggerNonUserCode]
            internal awk(FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc)
            {
                this.clo3 = fSharpFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg30)
            {
                FSharpFunc<string, string> res = this.clo3.Invoke(arg30);
                return new awj(res);
            }
        }

        /// <summary>
        /// Second stage: applies the second argument and hands the two-stage remainder to awk.
        /// </summary>
        [Serializable]
        internal sealed class awl : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2;

            [DebuggerNonUserCode]
            internal awl(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> fSharpFunc)
            {
                this.clo2 = fSharpFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
            {
                FSharpFunc<string, FSharpFunc<string, string>> res = this.clo2.Invoke(arg20);
                return new awk(res);
            }
        }

        /// <summary>
        /// Entry point of the four-argument chain: awm, awl, awk and awj each take one argument,
        /// and each wraps the partial result of the held function.
        /// </summary>
        [Serializable]
        internal sealed class awm : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1;

            [DebuggerNonUserCode]
            internal awm(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> fSharpFunc)
            {
                this.clo1 = fSharpFunc;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> res = this.clo1.Invoke(arg10);
                return new awl(res);
            }
        }

        /// <summary>
        /// Final forwarding stage created by awo.
        /// </summary>
        [Serializable]
        internal sealed class awn : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            [DebuggerNonUserCode]
            internal awn(FSharpFunc<string, string> fSharpFunc)
            {
                this.clo2 = fSharpFunc;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// Two-argument wrapper ending in awn.
        /// </summary>
        [Serializable]
        internal sealed class awo : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            [DebuggerNonUserCode]
            internal awo(FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc)
            {
                this.clo1 = fSharpFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> res = this.clo1.Invoke(arg10);
                return new awn(res);
            }
        }

        /// <summary>
        /// Final forwarding stage created by awq.
        /// </summary>
        [Serializable]
        internal sealed class awp : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            [DebuggerNonUserCode]
            internal awp(FSharpFunc<string, string> fSharpFunc)
            {
                this.clo2 = fSharpFunc;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// Two-argument wrapper ending in awp.
        /// </summary>
        [Serializable]
        internal sealed class awq : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            [DebuggerNonUserCode]
            internal awq(FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc)
            {
                this.clo1 = fSharpFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> res = this.clo1.Invoke(arg10);
                return new awp(res);
            }
        }

        /// <summary>
        /// Final forwarding stage created by aws.
        /// </summary>
        [Serializable]
        internal sealed class awr : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            [DebuggerNonUserCode]
            internal awr(FSharpFunc<string, string> fSharpFunc)
            {
                this.clo2 = fSharpFunc;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// Two-argument wrapper ending in awr.
        /// </summary>
        [Serializable]
        internal sealed class aws : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            [DebuggerNonUserCode]
            internal aws(FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc)
            {
                this.clo1 = fSharpFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> res = this.clo1.Invoke(arg10);
                return new awr(res);
            }
        }

        /// <summary>
        /// Final forwarding stage created by awu.
        /// </summary>
        [Serializable]
        internal sealed class awt : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            [DebuggerNonUserCode]
            internal awt(FSharpFunc<string, string> fSharpFunc)
            {
                this.clo2 = fSharpFunc;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// Two-argument wrapper ending in awt.
        /// </summary>
        [Serializable]
        internal sealed class awu : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            [DebuggerNonUserCode]
            internal awu(FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc)
            {
                this.clo1 = fSharpFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> res = this.clo1.Invoke(arg10);
                return new awt(res);
            }
        }

        /// <summary>
        /// Tests whether an endpoint item plays the exit role.
        /// </summary>
        [Serializable]
        internal sealed class awv : FSharpFunc<EndpointItem, bool>
        {
            [DebuggerNonUserCode]
            internal awv()
            {
            }

            public override bool Invoke(EndpointItem it)
            {
                EndpointRole endpointRole = it.Role;
                // F# generic equality compares the union values by structure rather than by
                // reference.
                IEqualityComparer genericEqualityComparer = LanguagePrimitives.GenericEqualityComparer;
                return endpointRole.Equals(EndpointRole.ExitRole, genericEqualityComparer);
            }

            internal static readonly awv Instance = new awv();
        }

        /// <summary>
        /// Marks causal links whose target leads to the exit: either the exit endpoint itself or an
        /// endpoint carrying an exit-role item.
        /// </summary>
        [Serializable]
        internal sealed class aww : FSharpFunc<CausalLink, bool>
        {
            [DebuggerNonUserCode]
            internal aww()
            {
            }

            public override bool Invoke(CausalLink lnk)
            {
                Endpoint endpoint = lnk.target;
                IEqualityComparer genericEqualityComparer = LanguagePrimitives.GenericEqualityComparer;
                // The whole-endpoint test runs first, so Items is read only when the target is not
                // ExitEndpoint.
                if (endpoint.Equals(Endpoint.ExitEndpoint, genericEqualityComparer))
                {
                    return true;
                }
                // Otherwise true only if some item has ExitRole; an empty Items list gives false.
                return ListModule.Exists(awv.Instance, lnk.target.Items);
            }

            internal static readonly aww Instance = new aww();
        }

        /// <summary>
        /// Marks causal links whose operation is one of the two reset kinds.
        /// </summary>
        [Serializable]
        internal sealed class awx : FSharpFunc<CausalLink, bool>
        {
            [DebuggerNonUserCode]
            internal awx()
            {
            }

            public override bool Invoke(CausalLink lnk)
            {
                CausalOp causalOp = lnk.op;
                IEqualityComparer genericEqualityComparer = LanguagePrimitives.GenericEqualityComparer;
                if (causalOp.Equals(CausalOp.ExplicitReset, genericEqualityComparer))
                {
                    return true;
                }
                // The op and the comparer are fetched again for the second test; they are the same
                // values as for the first test.
                causalOp = lnk.op;
                genericEqualityComparer = LanguagePrimitives.GenericEqualityComparer;
                // Every operation other than ExplicitReset and TokenReset yields false.
                return causalOp.Equals(CausalOp.TokenReset, genericEqualityComparer);
            }

            internal static readonly awx Instance = new awx();
        }

        /// <summary>
        /// Final forwarding stage created by awz.
        /// </summary>
        [Serializable]
        internal sealed class awy : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            [DebuggerNonUserCode]
            internal awy(FSharpFunc<string, string> fSharpFunc)
            {
                this.clo2 = fSharpFunc;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        /// <summary>
        /// Two-argument wrapper ending in awy.
        /// </summary>
        [Serializable]
        internal sealed class awz : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;

            [DebuggerNonUserCode]
            internal awz(FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc)
            {
                this.clo1 = fSharpFunc;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> res = this.clo1.Invoke(arg10);
                return new awy(res);
            }
        }

        /// <summary>
        /// Maps an (option, work) pair to a string by passing the captured system and the work
        /// declaration to PrefixW.
        /// </summary>
        [Serializable]
        internal sealed class axa : FSharpFunc<Tuple<FSharpOption<string>, WorkDecl>, string>
        {
            public SystemDecl s;

            [DebuggerNonUserCode]
            internal axa(SystemDecl systemDecl)
            {
                this.s = systemDecl;
            }

            public override string Invoke(Tuple<FSharpOption<string>, WorkDecl> tupledArg)
            {
                // The option element is unpacked but never used, so pairs that differ only in it
                // map to the same string.
                FSharpOption<string> item = tupledArg.Item1;
                WorkDecl item2 = tupledArg.Item2;
                return CoreEngine.PrefixW(s, item2);
            }
        }

        [Serializable]
        internal sealed class axb : FSharpFunc<Tuple<FSharpOption<string>, WorkDecl>, bool>
        {
            [DebuggerNonUserCode]
            internal axb()
            {
            }

            public override bool Invoke(Tuple<FSharpOption<string>, WorkDecl> tupledArg)
            {
                FSharpOption<string> item = tupledArg.Item1;
                WorkDecl item2 = tupledArg.Item2;
                return item2.isShared;
            }

            internal static readonly axb Instance = new axb();
        }

        /// <summary>
        /// One-argument string forwarder with the same shape as avw.
        /// </summary>
        [Serializable]
        internal sealed class axc : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> clo2;

            [DebuggerNonUserCode]
            internal axc(FSharpFunc<string, string> fSharpFunc)
            {
                this.clo2 = fSharpFunc;
            }

            public override string Invoke(string arg20)
            {
                return this.clo2.Invoke(arg20);
            }
        }

        [Serializable]
        internal sealed partial class axd : FSharpFunc<string, FSharpFunc<string, string>>
        {
            /// <summary>
            /// Holds the two-argument string function that this wrapper stands for.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> clo1;
        }
    }
}
