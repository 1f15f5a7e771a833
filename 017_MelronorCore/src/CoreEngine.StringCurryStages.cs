/*
 * Wraps curried F# functions over strings in layered pass-through closures, and adds one closure
 * that resolves a Reference against an SdfDocument. Each multi-argument wrapper holds the function
 * it was built from. Its Invoke applies that function to one string and wraps the partial result
 * in the next stage's class, so bms leads through bmr and bmq to bmp, while bnd, bni and bnl each
 * lead through two more stages. The last stage of every chain forwards its string to the innermost
 * function and returns that string unchanged. bmo captures a document, system index, optional flow
 * index and bound names once, then resolves each reference it is given in that context.
 */
using System;
using System.Diagnostics;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Core.GuardExpressions;
namespace Melronor.Core;

public static partial class CoreEngine
{
    /// <summary>
    /// Two-argument stage. Applying it to a first string yields a bmm holding the partially applied
    /// function, and applying that to a second string yields clo1(first)(second).
    /// </summary>
    [Serializable]
    internal sealed class bmn : FSharpFunc<string, FSharpFunc<string, string>>
    {
        /// <summary>
        /// The debugger attribute hides this field from variable views. The field is public and
        /// mutable, so replacing it after construction changes what later Invoke calls apply.
        /// </summary>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, FSharpFunc<string, string>>

        clo1;

        /// <summary>
        /// The DebuggerNonUserCode attribute makes debuggers step over this constructor.
        /// </summary>
        [DebuggerNonUserCode]

        internal bmn(FSharpFunc<string, FSharpFunc<string, string>> clo1)
        {
            // No null check is made here. A null function only fails later, with a
            // NullReferenceException, when Invoke calls it.
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            // The captured function runs now on the first argument, so any work or exception it
            // has for that argument happens at this step rather than when the second string
            // arrives.
            FSharpFunc<string, string> a = this.clo1.Invoke(arg10);
            // Every call builds a fresh bmm, so two different first arguments give two independent
            // partial functions. For example, applying to "a" and then to "b" returns
            // clo1("a")("b").
            return new bmm(a);
        }
    }
    internal sealed partial class bmm : FSharpFunc<string, string>
    {
        [DebuggerNonUserCode]
        internal bmm(FSharpFunc<string, string> clo2)
        {
            // Stores the partially applied function that bmn.Invoke produced for its first
            // argument.
            this.clo2 = clo2;
        }

        public override string Invoke(string arg20)
        {
            // The wrapper neither checks nor alters arg20 or the returned string.
            return this.clo2.Invoke(arg20);
        }
    }
    /// <summary>
    /// Third stage of the bms chain. bmr builds it around a two-argument remainder, and given the
    /// third string it returns a bmp around the last one-argument remainder.
    /// </summary>
    [Serializable]
    internal sealed class bmq : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, FSharpFunc<string, string>>

        clo3;

        [DebuggerNonUserCode]

        internal bmq(FSharpFunc<string, FSharpFunc<string, string>> clo3)
        {
            this.clo3 = clo3;
        }

        public override FSharpFunc<string, string> Invoke(string arg30)
        {
            // Applies the remainder to the third string, leaving a function that still needs the
            // fourth.
            FSharpFunc<string, string> a = this.clo3.Invoke(arg30);
            return new bmp(a);
        }
    }

    /// <summary>
    /// Last stage of the bms chain. After bms, bmr and bmq have each consumed one string, Invoke
    /// here supplies the fourth and yields the string result.
    /// </summary>
    [Serializable]
    internal sealed class bmp : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, string>

        clo4;

        [DebuggerNonUserCode]

        internal bmp(FSharpFunc<string, string> clo4)
        {
            this.clo4 = clo4;
        }

        public override string Invoke(string arg40)
        {
            // Returns exactly what the wrapped function gives for arg40, with nothing added.
            return this.clo4.Invoke(arg40);
        }
    }

    /// <summary>
    /// Second stage of the four-argument chain. It holds clo1 of bms already applied to the first
    /// string and consumes the second.
    /// </summary>
    [Serializable]
    internal sealed class bmr : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>

        clo2;

        [DebuggerNonUserCode]

        internal bmr(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2)
        {
            this.clo2 = clo2;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
        {
            // Applying the second string shortens the remaining arity from three strings to two.
            FSharpFunc<string, FSharpFunc<string, string>> a = this.clo2.Invoke(arg20);
            return new bmq(a);
        }
    }
    /// <summary>
    /// Entry of the longest chain here. Applying it to strings s1, s2, s3 and s4 in turn gives
    /// clo1(s1)(s2)(s3)(s4), passing through bmr, bmq and bmp and creating one new object per
    /// argument.
    /// </summary>
    [Serializable]
    internal sealed class bms : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>

        clo1;

        [DebuggerNonUserCode]

        internal bms(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
        {
            // Only the first string is consumed here. The returned bmr still needs three more
            // before any final string exists.
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> a = this.clo1.Invoke(arg10);
            return new bmr(a);
        }
    }

    /// <summary>
    /// Final stage paired with bmu. It returns the held function's result for the second string.
    /// </summary>
    [Serializable]
    internal sealed class bmt : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, string>

        clo2;

        [DebuggerNonUserCode]

        internal bmt(FSharpFunc<string, string> clo2)
        {
            this.clo2 = clo2;
        }

        public override string Invoke(string arg20)
        {
            return this.clo2.Invoke(arg20);
        }
    }
    /// <summary>
    /// Two-argument entry whose partial results are wrapped in bmt.
    /// </summary>
    [Serializable]
    internal sealed class bmu : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, FSharpFunc<string, string>>

        clo1;

        [DebuggerNonUserCode]

        internal bmu(FSharpFunc<string, FSharpFunc<string, string>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            // Runs the held function on the first string straight away, so later bmt calls reuse
            // this partial function without re-running that step.
            FSharpFunc<string, string> a = this.clo1.Invoke(arg10);
            return new bmt(a);
        }
    }

    /// <summary>
    /// Final stage paired with bmw. It forwards one string and returns the result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class bmv : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, string>

        clo2;

        [DebuggerNonUserCode]

        internal bmv(FSharpFunc<string, string> clo2)
        {
            this.clo2 = clo2;
        }

        public override string Invoke(string arg20)
        {
            return this.clo2.Invoke(arg20);
        }
    }
    /// <summary>
    /// Two-argument entry that produces bmv stages. The shape matches bmn, bmu, bmy, bna, bnf, bnn
    /// and bnp, and only the wrapper type produced differs.
    /// </summary>
    [Serializable]
    internal sealed class bmw : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, FSharpFunc<string, string>>

        clo1;

        [DebuggerNonUserCode]

        internal bmw(FSharpFunc<string, FSharpFunc<string, string>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            // A null clo1 throws here, on the first argument, before any bmv exists.
            FSharpFunc<string, string> a = this.clo1.Invoke(arg10);
            return new bmv(a);
        }
    }

    /// <summary>
    /// Final stage paired with bmy.
    /// </summary>
    [Serializable]
    internal sealed class bmx : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, string>

        clo2;

        [DebuggerNonUserCode]

        internal bmx(FSharpFunc<string, string> clo2)
        {
            this.clo2 = clo2;
        }

        public override string Invoke(string arg20)
        {
            return this.clo2.Invoke(arg20);
        }
    }
    /// <summary>
    /// Two-argument entry that produces bmx stages, one per first argument it receives.
    /// </summary>
    [Serializable]
    internal sealed class bmy : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, FSharpFunc<string, string>>

        clo1;

        [DebuggerNonUserCode]

        internal bmy(FSharpFunc<string, FSharpFunc<string, string>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> a = this.clo1.Invoke(arg10);
            return new bmx(a);
        }
    }
    /// <summary>
    /// Final stage paired with bna. It has the same forwarding body as the other one-argument
    /// wrappers.
    /// </summary>
    [Serializable]
    internal sealed class bmz : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string>

        clo2;

        [DebuggerNonUserCode]
        internal bmz(FSharpFunc<string, string> clo2)
        {
            this.clo2 = clo2;
        }

        public override string Invoke(string arg20)
        {
            return this.clo2.Invoke(arg20);
        }
    }
    /// <summary>
    /// Two-argument entry that produces bmz stages.
    /// </summary>
    [Serializable]
    internal sealed class bna : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, FSharpFunc<string, string>>

        clo1;

        [DebuggerNonUserCode]

        internal bna(FSharpFunc<string, FSharpFunc<string, string>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> a = this.clo1.Invoke(arg10);
            return new bmz(a);
        }
    }
    /// <summary>
    /// Last stage of the bnd chain, reached after bnd and bnc have each consumed one string.
    /// </summary>
    [Serializable]
    internal sealed class bnb : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, string>

        clo3;

        [DebuggerNonUserCode]

        internal bnb(FSharpFunc<string, string> clo3)
        {
            this.clo3 = clo3;
        }

        public override string Invoke(string arg30)
        {
            return this.clo3.Invoke(arg30);
        }
    }
    /// <summary>
    /// Middle stage of the bnd chain. It turns a two-argument remainder into a bnb once the second
    /// string is applied.
    /// </summary>
    [Serializable]
    internal sealed class bnc : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, FSharpFunc<string, string>>

        clo2;

        [DebuggerNonUserCode]

        internal bnc(FSharpFunc<string, FSharpFunc<string, string>> clo2)
        {
            this.clo2 = clo2;
        }

        public override FSharpFunc<string, string> Invoke(string arg20)
        {
            FSharpFunc<string, string> a = this.clo2.Invoke(arg20);
            return new bnb(a);
        }
    }

    /// <summary>
    /// Three-argument entry. Applying it to s1, s2 and s3 in turn gives clo1(s1)(s2)(s3) through
    /// bnc and bnb.
    /// </summary>
    [Serializable]
    internal sealed class bnd : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>

        clo1;

        [DebuggerNonUserCode]

        internal bnd(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
            // Only the first string is used here. The other two arrive through later Invoke calls
            // on the returned objects.
            FSharpFunc<string, FSharpFunc<string, string>> a = this.clo1.Invoke(arg10);
            return new bnc(a);
        }
    }

    /// <summary>
    /// Final stage paired with bnf.
    /// </summary>
    [Serializable]
    internal sealed class bne : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, string>

        clo2;

        [DebuggerNonUserCode]

        internal bne(FSharpFunc<string, string> clo2)
        {
            this.clo2 = clo2;
        }

        public override string Invoke(string arg20)
        {
            return this.clo2.Invoke(arg20);
        }
    }

    /// <summary>
    /// Two-argument entry that produces bne stages.
    /// </summary>
    [Serializable]
    internal sealed class bnf : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, FSharpFunc<string, string>>

        clo1;

        [DebuggerNonUserCode]

        internal bnf(FSharpFunc<string, FSharpFunc<string, string>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> a = this.clo1.Invoke(arg10);
            return new bne(a);
        }
    }

    /// <summary>
    /// Last stage of the bni chain. It forwards the third string.
    /// </summary>
    [Serializable]
    internal sealed class bng : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, string>

        clo3;

        [DebuggerNonUserCode]

        internal bng(FSharpFunc<string, string> clo3)
        {
            this.clo3 = clo3;
        }

        public override string Invoke(string arg30)
        {
            return this.clo3.Invoke(arg30);
        }
    }

    /// <summary>
    /// Middle stage of the bni chain. It consumes the second string and hands the remainder to bng.
    /// </summary>
    [Serializable]
    internal sealed class bnh : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, FSharpFunc<string, string>>

        clo2;

        [DebuggerNonUserCode]

        internal bnh(FSharpFunc<string, FSharpFunc<string, string>> clo2)
        {
            this.clo2 = clo2;
        }

        public override FSharpFunc<string, string> Invoke(string arg20)
        {
            FSharpFunc<string, string> a = this.clo2.Invoke(arg20);
            return new bng(a);
        }
    }

    /// <summary>
    /// Three-argument entry whose stages are bnh and then bng.
    /// </summary>
    [Serializable]
    internal sealed class bni : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>

        clo1;

        [DebuggerNonUserCode]

        internal bni(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
            FSharpFunc<string, FSharpFunc<string, string>> a = this.clo1.Invoke(arg10);
            return new bnh(a);
        }
    }

    /// <summary>
    /// Last stage of the bnl chain.
    /// </summary>
    [Serializable]
    internal sealed class bnj : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, string>

        clo3;

        [DebuggerNonUserCode]

        internal bnj(FSharpFunc<string, string> clo3)
        {
            this.clo3 = clo3;
        }

        public override string Invoke(string arg30)
        {
            return this.clo3.Invoke(arg30);
        }
    }

    /// <summary>
    /// Middle stage of the bnl chain. Its partial result is wrapped in bnj.
    /// </summary>
    [Serializable]
    internal sealed class bnk : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, FSharpFunc<string, string>>

        clo2;

        [DebuggerNonUserCode]

        internal bnk(FSharpFunc<string, FSharpFunc<string, string>> clo2)
        {
            this.clo2 = clo2;
        }

        public override FSharpFunc<string, string> Invoke(string arg20)
        {
            FSharpFunc<string, string> a = this.clo2.Invoke(arg20);
            return new bnj(a);
        }
    }

    /// <summary>
    /// Three-argument entry leading through bnk to bnj.
    /// </summary>
    [Serializable]
    internal sealed class bnl : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>

        clo1;

        [DebuggerNonUserCode]

        internal bnl(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
            FSharpFunc<string, FSharpFunc<string, string>> a = this.clo1.Invoke(arg10);
            return new bnk(a);
        }
    }

    /// <summary>
    /// Final stage paired with bnn.
    /// </summary>
    [Serializable]
    internal sealed class bnm : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, string>

        clo2;

        [DebuggerNonUserCode]

        internal bnm(FSharpFunc<string, string> clo2)
        {
            this.clo2 = clo2;
        }

        public override string Invoke(string arg20)
        {
            return this.clo2.Invoke(arg20);
        }
    }

    /// <summary>
    /// Two-argument entry that produces bnm stages.
    /// </summary>
    [Serializable]
    internal sealed class bnn : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, FSharpFunc<string, string>>

        clo1;

        [DebuggerNonUserCode]

        internal bnn(FSharpFunc<string, FSharpFunc<string, string>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> a = this.clo1.Invoke(arg10);
            return new bnm(a);
        }
    }

    /// <summary>
    /// Final stage paired with bnp.
    /// </summary>
    [Serializable]
    internal sealed class bno : FSharpFunc<string, string>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string>

        clo2;

        [DebuggerNonUserCode]
        internal bno(FSharpFunc<string, string> clo2)
        {
            this.clo2 = clo2;
        }

        public override string Invoke(string arg20)
        {
            return this.clo2.Invoke(arg20);
        }
    }

    /// <summary>
    /// Two-argument entry that produces bno stages.
    /// </summary>
    [Serializable]
    internal sealed class bnp : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]

        public FSharpFunc<string, FSharpFunc<string, string>>

        clo1;

        [DebuggerNonUserCode]

        internal bnp(FSharpFunc<string, FSharpFunc<string, string>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> a = this.clo1.Invoke(arg10);
            return new bno(a);
        }
    }

    /// <summary>
    /// Fixes one resolution context so that a single Reference is the only input still needed to
    /// get a ScalarType or a Problem.
    /// </summary>
    [Serializable]
    internal sealed class bmo : FSharpFunc<Reference, FSharpResult<ScalarType, Problem>>
    {
        /// <summary>
        /// Document whose Project is passed to expressionResolve. The whole document is also passed
        /// to the two-segment call.
        /// </summary>
        public SdfDocument

        sdf;

        /// <summary>
        /// System position used by every resolution this instance performs.
        /// </summary>
        public int

        systemIdx;

        /// <summary>
        /// Optional flow position, passed through as given. None is forwarded as-is, and this class
        /// does not choose a flow itself.
        /// </summary>
        public FSharpOption<int>

        flowIdxOpt;

        /// <summary>
        /// Names passed to expressionResolve with every reference.
        /// </summary>
        public FSharpList<string>

        boundNames;

        [DebuggerNonUserCode]
        internal bmo(SdfDocument sdf, int systemIdx, FSharpOption<int> flowIdxOpt, FSharpList<string> boundNames)
        {
            this.sdf = sdf;
            this.systemIdx = systemIdx;
            this.flowIdxOpt = flowIdxOpt;
            this.boundNames = boundNames;
        }

        /// <summary>
        /// Resolves one reference in the system and optional flow captured at construction. A
        /// reference of exactly two segments, whose second segment has an empty esz list, is also
        /// passed to dro. Every other shape returns the plain rvelteria unchanged.
        /// </summary>
        public override FSharpResult<ScalarType, Problem> Invoke(Reference reference)
        {
            // The plain rvelteria is always computed first, even for the two-segment case,
            // because dro receives it as an argument. An error here is therefore handed to dro
            // rather than returned directly.
            FSharpResult<ScalarType, Problem> fSharpResult = expressionResolve(sdf.Project, systemIdx, flowIdxOpt, boundNames, reference);
            // Segments is an F# list, and TailOrNull is null only on the empty list. The nested
            // checks below use that to test the list's length without counting it.
            FSharpList<Segment> fSharpList = reference.Segments;
            // A non-null tail means there is at least one segment.
            if (fSharpList.TailOrNull != null)
            {
                FSharpList<Segment> fSharpList2 = fSharpList;
                // The first tail is also non-empty, so there are at least two segments.
                if (fSharpList2.TailOrNull.TailOrNull != null)
                {
                    FSharpList<Segment> tailOrNull = fSharpList2.TailOrNull;
                    // Exactly two segments. For [first; second], the tail is [second], its tail is
                    // the empty list, and that empty list's tail is null. With three segments this
                    // value is non-null and the plain result is returned.
                    if (tailOrNull.TailOrNull.TailOrNull == null)
                    {
                        // This is the second segment. Its Indices list must be empty for the
                        // special case, so a second segment with any index falls back to the plain
                        // result.
                        Segment headOrDefault = tailOrNull.HeadOrDefault;
                        if (headOrDefault.Indices.TailOrNull is null)
                        {
                            headOrDefault = tailOrNull.HeadOrDefault;
                            // The second segment is passed before the first, and the final
                            // argument is null.
                            Segment headOrDefault2 = fSharpList2.HeadOrDefault;
                            return ds2v3FilterCheckTypeOutcomeToDominantSystemDeclaration(sdf, reference, fSharpResult, headOrDefault, headOrDefault2, null);
                        }
                    }
                }
            }
            // Reached for zero, one, three or more segments, or for two segments where the second
            // has a non-empty Indices list.
            return fSharpResult;
        }
    }
}
