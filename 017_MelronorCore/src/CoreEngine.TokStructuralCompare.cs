/*
 * Defines chains of curried string-function wrappers and the ordering and hashing of the Tok
 * record. Each wrapper holds one inner FSharpFunc. Its Invoke applies that function to one string
 * and returns the next wrapper around the partial result. So ct → cs → cr → cq, da → cz → cy → cx,
 * de → dd → dc → db and di → dh → dg → df each take four strings one at a time, and cw → cv → cu
 * take three, ending in a plain string-to-string call. Tok holds a kind, a value and start and end
 * positions. Its CompareTo orders by Kind, then Val, then cxz, and GetHashCode folds all six
 * fields into one int.
 */
namespace Melronor.Core
{
    using Microsoft.FSharp.Core;

    public static partial class CoreEngine
    {
        internal sealed partial class cp : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
        {
            /// <summary>
            /// Applies clo1, which is declared in another part of cp, to the first string and
            /// passes the resulting three-argument function to co. Each call allocates a fresh co,
            /// so partial applications from different first arguments do not share state.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,global::Microsoft.FSharp.Core.FSharpFunc<string,string>>> _arg20 = clo1.Invoke(arg10);
                return new CoreEngine.co(_arg20);
            }
        }
        /// <summary>
        /// Last link of the ct chain: a one-argument function that only forwards to the function it
        /// wraps. By this point the first three strings have already been applied, so the string
        /// passed here is the fourth and final argument.
        /// </summary>
        [global::System.Serializable]
        internal sealed class cq : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            /// <summary>
            /// The partly applied function received from cr. It is never null-checked, so a null
            /// here surfaces as a NullReferenceException on the first Invoke rather than at
            /// construction.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo4;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal cq(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo4) {
                this.clo4 = clo4;
            }
            /// <summary>
            /// Returns the inner function's result unchanged. Calling cq with "d" after ct, cs and
            /// cr took "a", "b" and "c" gives the same string as invoking the original function
            /// with "a", "b", "c", "d" in that order.
            /// </summary>
            public override string Invoke(string arg40) { return this.clo4.Invoke(arg40); }
        }
        /// <summary>
        /// Third link of the ct chain. It holds a two-argument function and turns each application
        /// into a cq.
        /// </summary>
        [global::System.Serializable]
        internal sealed class cr : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo3;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal cr(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo3) {
                this.clo3 = clo3;
            }
            /// <summary>
            /// Applies the third string, then wraps the remaining one-argument function in a cq.
            /// Nothing is evaluated beyond what clo3 itself does when given one argument.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg30) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> _arg40 = clo3.Invoke(arg30);
                return new CoreEngine.cq(_arg40);
            }
        }
        /// <summary>
        /// Second link of the ct chain, holding a three-argument function.
        /// </summary>
        [global::System.Serializable]
        internal sealed class cs : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo2;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal cs(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo2) {
                this.clo2 = clo2;
            }
            /// <summary>
            /// Applies the second string and wraps the two-argument remainder in a cr. The wrapper
            /// never caches, so invoking the same cs twice calls clo2 twice.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> _arg30 = clo2.Invoke(arg20);
                return new CoreEngine.cr(_arg30);
            }
        }
        /// <summary>
        /// Entry point of a four-argument curried chain. Building a ct around a function f and
        /// feeding strings one at a time through ct, cs, cr and cq yields f applied to all four
        /// strings in the same order.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ct : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> clo1;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ct(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> clo1) {
                this.clo1 = clo1;
            }
            /// <summary>
            /// Applies the first string and hands the three-argument remainder to cs. The order of
            /// argument application is fixed: clo1 sees the first argument before any later one is
            /// supplied.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> _arg20 = clo1.Invoke(arg10);
                return new CoreEngine.cs(_arg20);
            }
        }
        /// <summary>
        /// Final link of the three-step chain started by cw. It forwards its single string to the
        /// wrapped function and returns that result.
        /// </summary>
        [global::System.Serializable]
        internal sealed class cu : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo3;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal cu(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo3) {
                this.clo3 = clo3;
            }
            /// <summary>
            /// The result is whatever clo3 returns, including null, since nothing here inspects it.
            /// </summary>
            public override string Invoke(string arg30) { return this.clo3.Invoke(arg30); }
        }
        /// <summary>
        /// Middle link of the cw chain, holding a two-argument function.
        /// </summary>
        [global::System.Serializable]
        internal sealed class cv : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo2;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal cv(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo2) {
                this.clo2 = clo2;
            }
            /// <summary>
            /// Applies the second string and wraps the remaining one-argument function in a cu.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg20) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> _arg30 = clo2.Invoke(arg20);
                return new CoreEngine.cu(_arg30);
            }
        }
        /// <summary>
        /// Entry point of a three-argument curried chain ending in cu. Unlike ct, da, de and di, it
        /// stops after three applications, so its last stage returns a string directly.
        /// </summary>
        [global::System.Serializable]
        internal sealed class cw : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo1;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal cw(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo1) {
                this.clo1 = clo1;
            }
            /// <summary>
            /// Applies the first string and wraps the two-argument remainder in cv. Feeding "x",
            /// "y" and "z" through cw, cv and cu gives the same result as calling the inner
            /// function with "x", "y", "z".
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> _arg20 = clo1.Invoke(arg10);
                return new CoreEngine.cv(_arg20);
            }
        }
        /// <summary>
        /// Last link of the da chain; it forwards the fourth string to the wrapped function.
        /// </summary>
        [global::System.Serializable]
        internal sealed class cx : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo4;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal cx(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo4) {
                this.clo4 = clo4;
            }
            /// <summary>
            /// Returns the wrapped function's result for the final argument without changing it.
            /// </summary>
            public override string Invoke(string arg40) { return this.clo4.Invoke(arg40); }
        }
        /// <summary>
        /// Third link of the da chain; it applies the third string and produces a cx.
        /// </summary>
        [global::System.Serializable]
        internal sealed class cy : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo3;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal cy(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo3) {
                this.clo3 = clo3;
            }
            /// <summary>
            /// Wraps the one-argument remainder of clo3 in a cx.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg30) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> _arg40 = clo3.Invoke(arg30);
                return new CoreEngine.cx(_arg40);
            }
        }
        /// <summary>
        /// Second link of the da chain, holding a three-argument function.
        /// </summary>
        [global::System.Serializable]
        internal sealed class cz : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo2;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal cz(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo2) {
                this.clo2 = clo2;
            }
            /// <summary>
            /// Applies the second string and wraps the two-argument remainder in a cy.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> _arg30 = clo2.Invoke(arg20);
                return new CoreEngine.cy(_arg30);
            }
        }
        /// <summary>
        /// Entry point of the da → cz → cy → cx chain. It has the same shape and argument order as
        /// the ct chain but ends in cx instead of cq.
        /// </summary>
        [global::System.Serializable]
        internal sealed class da : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> clo1;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal da(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> clo1) {
                this.clo1 = clo1;
            }
            /// <summary>
            /// Applies the first string and hands the three-argument remainder to cz.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> _arg20 = clo1.Invoke(arg10);
                return new CoreEngine.cz(_arg20);
            }
        }
        /// <summary>
        /// Last link of the de chain; it applies the fourth string through the wrapped function.
        /// </summary>
        [global::System.Serializable]
        internal sealed class db : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo4;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal db(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo4) {
                this.clo4 = clo4;
            }
            /// <summary>
            /// Passes the final string straight through and returns its result.
            /// </summary>
            public override string Invoke(string arg40) { return this.clo4.Invoke(arg40); }
        }
        /// <summary>
        /// Third link of the de chain; each Invoke builds a new db.
        /// </summary>
        [global::System.Serializable]
        internal sealed class dc : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo3;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal dc(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo3) {
                this.clo3 = clo3;
            }
            /// <summary>
            /// Applies the third string and wraps the remaining one-argument function in a db.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg30) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> _arg40 = clo3.Invoke(arg30);
                return new CoreEngine.db(_arg40);
            }
        }
        /// <summary>
        /// Second link of the de chain.
        /// </summary>
        [global::System.Serializable]
        internal sealed class dd : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo2;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal dd(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo2) {
                this.clo2 = clo2;
            }
            /// <summary>
            /// Applies the second string and wraps the two-argument remainder in a dc.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> _arg30 = clo2.Invoke(arg20);
                return new CoreEngine.dc(_arg30);
            }
        }
        /// <summary>
        /// Entry point of the de → dd → dc → db chain, with the same four-step shape as ct.
        /// </summary>
        [global::System.Serializable]
        internal sealed class de : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> clo1;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal de(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> clo1) {
                this.clo1 = clo1;
            }
            /// <summary>
            /// Applies the first string and passes the three-argument remainder to dd.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> _arg20 = clo1.Invoke(arg10);
                return new CoreEngine.dd(_arg20);
            }
        }
        /// <summary>
        /// Last link of the di chain, forwarding the fourth string.
        /// </summary>
        [global::System.Serializable]
        internal sealed class df : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo4;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal df(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo4) {
                this.clo4 = clo4;
            }
            /// <summary>
            /// Returns the inner result unchanged.
            /// </summary>
            public override string Invoke(string arg40) { return this.clo4.Invoke(arg40); }
        }
        /// <summary>
        /// Third link of the di chain; it produces a df.
        /// </summary>
        [global::System.Serializable]
        internal sealed class dg : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo3;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal dg(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo3) {
                this.clo3 = clo3;
            }
            /// <summary>
            /// Applies the third string and wraps the one-argument remainder in a df.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg30) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> _arg40 = clo3.Invoke(arg30);
                return new CoreEngine.df(_arg40);
            }
        }
        /// <summary>
        /// Second link of the di chain.
        /// </summary>
        [global::System.Serializable]
        internal sealed class dh : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo2;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal dh(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> clo2) {
                this.clo2 = clo2;
            }
            /// <summary>
            /// Applies the second string and wraps the two-argument remainder in a dg.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> _arg30 = clo2.Invoke(arg20);
                return new CoreEngine.dg(_arg30);
            }
        }
        /// <summary>
        /// Entry point of the di → dh → dg → df chain, with the same four-step shape as ct.
        /// </summary>
        [global::System.Serializable]
        internal sealed class di : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>>
        {
            [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> clo1;
            [global::System.Diagnostics.DebuggerNonUserCode]
            internal di(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>> clo1) {
                this.clo1 = clo1;
            }
            /// <summary>
            /// Applies the first string and hands the three-argument remainder to dh.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10) {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> _arg20 = clo1.Invoke(arg10);
                return new CoreEngine.dh(_arg20);
            }
        }
        [global::System.Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType | global::Microsoft.FSharp.Core.SourceConstructFlags.NonPublicRepresentation)]
        internal sealed partial class Tok : global::System.IEquatable<CoreEngine.Tok>, global::System.Collections.IStructuralEquatable, global::System.IComparable<CoreEngine.Tok>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
          /// <summary>
          /// Backing fields for the six Tok values, in declaration order: duo is Kind, dup is Val,
          /// duq is Line, dur is Column, dus is EndLine and dut is EndColumn. They are only set in
          /// the constructor, so a Tok does not change after it is built. That matters because both
          /// ordering and hashing read them directly.
          /// </summary>
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          internal string duo;
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          internal string dup;
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          internal int duq;
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          internal int dur;
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          internal int dus;
          [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
          internal int dut;
          /// <summary>
          /// The index in each CompilationMapping attribute matches the constructor parameter
          /// position, from 0 for Kind to 5 for EndColumn. F# reflection uses that index to list
          /// the record fields in order.
          /// </summary>
          [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
          internal string Kind
          {
            [global::System.Diagnostics.DebuggerNonUserCode]
           get{ return this.duo; }
          }
          [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
          internal string Val
          {
            [global::System.Diagnostics.DebuggerNonUserCode]
           get{ return this.dup; }
          }
          [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
          internal int Line
          {
            [global::System.Diagnostics.DebuggerNonUserCode]
           get{ return this.duq; }
          }
          [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
          internal int Column
          {
            [global::System.Diagnostics.DebuggerNonUserCode]
           get{ return this.dur; }
          }
          [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
          internal int EndLine
          {
            [global::System.Diagnostics.DebuggerNonUserCode]
           get{ return this.dus; }
          }
          [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
          internal int EndColumn
          {
            [global::System.Diagnostics.DebuggerNonUserCode]
           get{ return this.dut; }
          }

            /// <summary>
            /// DynamicDependency keeps Tok's fields and properties when the assembly is trimmed.
            /// Without it, reflection over the record, as the %+A formatting in ToString relies on,
            /// could find its members removed.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Core.CoreEngine.Tok))]
            internal Tok(string kind, string val, int line, int column, int endLine, int endColumn) {
                // Stores the arguments without validation. Null strings are accepted and handled
                // later: they hash as 0 and compare through string.CompareOrdinal, which orders
                // null before any non-null string.
                this.duo = kind;
                this.dup = val;
                this.duq = line;
                this.dur = column;
                this.dus = endLine;
                this.dut = endColumn;
            }
            /// <summary>
            /// Formats the whole record with F#'s structured "%+A" printer. The format object is
            /// built on every call, so this is meant for display and debugging rather than hot
            /// paths.
            /// </summary>
            public override string ToString() {
              return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CoreEngine.Tok, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CoreEngine.Tok, string>,global::Microsoft.FSharp.Core.Unit,string,string,global::Melronor.Core.CoreEngine.Tok>("%+A")).Invoke(this);
            }
            /// <summary>
            /// Orders tokens first by Kind, then by Val, both with ordinal (char-code) comparison,
            /// so "B" sorts before "a" and the result does not depend on culture. Only when both
            /// strings are equal does cxz, called with a null third argument, decide the order. A
            /// null obj compares as smaller, so this returns 1.
            /// </summary>
            public int CompareTo(global::Melronor.Core.CoreEngine.Tok obj) {
              if (this != null) {
                if (obj != null) {
                  int num;
                  global::System.Collections.IComparer comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                  // The sign of this ordinal comparison decides the result outright unless the
                  // kinds are equal. For example, Kind "ident" against "num" gives a negative
                  // value because 'i' sorts before 'n'.
                  num = string.CompareOrdinal(this.duo, obj.duo);
                  if (num == 0)
                    {
                      comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                      int num2 = string.CompareOrdinal(this.dup, obj.dup);
                      // With equal Kind, an unequal Val settles the result, and the nested
                      // conditional returns num2 itself. Only a full tie on both strings reaches
                      // cxz.
                      return (num2 == 0) ? CoreEngine.cxz(this, obj, null) : ((num2 < 0) ? num2 : ((num2 > 0) ? num2 : 0));
                    }
                  // The conditional returns num unchanged in every branch, so callers should rely
                  // only on its sign, not its magnitude.
                  return (num < 0) ? num : ((num > 0) ? num : 0);
                }
                // A non-null token sorts after null.
                return 1;
              }
              if (obj != null)
                {
                  return -1;
                }
              return 0;
            }
            /// <summary>
            /// Casts and delegates to the typed overload. A non-null argument of another type makes
            /// the cast throw InvalidCastException, and null sorts this token after it.
            /// </summary>
            public int CompareTo(object obj) {
              return this.CompareTo((global::Melronor.Core.CoreEngine.Tok)obj);
            }
            /// <summary>
            /// Gives the same ordering as CompareTo(Tok). The comp argument is not used, and cxz
            /// still receives null rather than comp, so a caller-supplied comparer cannot change
            /// how ties on Kind and Val are broken.
            /// </summary>
            public int CompareTo(object obj, global::System.Collections.IComparer comp) {
              global::Melronor.Core.CoreEngine.Tok other = (global::Melronor.Core.CoreEngine.Tok)obj;
              if (this != null) {
                // A null obj casts to a null Tok and yields 1, matching the typed overload.
                if ((global::Melronor.Core.CoreEngine.Tok)obj != null) {
                  int num = string.CompareOrdinal(this.duo, other.duo);
                  if (num != 0)
                    {
                      return (num < 0) ? num : ((num > 0) ? num : 0);
                    }
                  // Reached only when the kinds are equal. The Val comparison then decides, and a
                  // tie on Val as well falls through to cxz.
                  int num2 = string.CompareOrdinal(this.dup, other.dup);
                  return (num2 == 0) ? CoreEngine.cxz(this, other, null) : ((num2 < 0) ? num2 : ((num2 > 0) ? num2 : 0));
                }
                return 1;
              }
              if ((global::Melronor.Core.CoreEngine.Tok)obj != null)
                {
                  return -1;
                }
              return 0;
            }
            /// <summary>
            /// Folds the six fields into one int in reverse declaration order: EndColumn, EndLine,
            /// Column, Line, Val, Kind. Each step computes -1640531527 + value + (h &lt;&lt; 6) +
            /// (h &gt;&gt; 2), where h is the running value. The comp argument is ignored.
            /// Arithmetic wraps on overflow in C#'s default unchecked context, and &gt;&gt; on int
            /// keeps the sign bit.
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
              if (this != null) {
                int num = 0;
                // Worked step from h = 0 with EndColumn 5: the shifts of 0 add nothing, so h
                // becomes -1640531527 + 5 = -1640531522. The next line shifts that value left by 6
                // and right by 2 before adding EndLine.
                num = (-1640531527 + (this.dut + ((num << 6) + (num >> 2))));
                num = (-1640531527 + (this.dus + ((num << 6) + (num >> 2))));
                num = (-1640531527 + (this.dur + ((num << 6) + (num >> 2))));
                num = (-1640531527 + (this.duq + ((num << 6) + (num >> 2))));
                // Null strings contribute 0 instead of throwing. Non-null ones use
                // string.GetHashCode, which on .NET can differ between process runs, so the final
                // hash should not be stored or sent elsewhere.
                int arg_99_0 = -1640531527;
                string text = this.dup;
                int num2;
                if (text == null)
                    {
                      num2 = 0;
                    }
                else
                    {
                      num2 = text.GetHashCode();
                    }
                num = (arg_99_0 + (num2 + ((num << 6) + (num >> 2))));
                int arg_C7_0 = -1640531527;
                // Kind is mixed in last. Its hash therefore passes through no further shifting,
                // and the result is returned directly.
                text = this.duo;
                int num3;
                if (text == null)
                    {
                      num3 = 0;
                    }
                else
                    {
                      num3 = text.GetHashCode();
                    }
                return arg_C7_0 + (num3 + ((num << 6) + (num >> 2)));
              }
              return 0;
            }
        }
    }
}
