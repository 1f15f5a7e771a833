/*
 * Holds the small F# function objects that CoreEngine's checks and name resolution pass to list
 * and map functions: severity filters for diagnostics, token predicates that accept known name
 * tokens whose observe segment name passes isQuotableName, a per-system and per-observe check, and
 * resolvers that rewrite dotted references through dsm. Function objects with no captured state
 * are created once as static singletons. Those that capture an SdfDocument, a system, a reference
 * string or a map are built per use, with their captured values set in the constructor. The
 * resolvers nest: bsz matches a system prefix, then tries a system API, the system's works and
 * finally its flows, which bsx handles with the flows sorted longest name first by bsy. bta gives
 * the same longest-first order for systems, and btb falls back to the unchanged reference when
 * tryResolveReference finds nothing.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class CoreEngine
{
    /// <summary>
    /// Curried wrapper over a three-argument string function. Supplying the first argument calls
    /// clo1 with it and wraps the resulting two-argument function in Format3AltSecond, so the
    /// remaining two arguments flow through that wrapper.
    /// </summary>
    [Serializable]
    internal sealed class brt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

        [DebuggerNonUserCode]
        internal brt(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
            FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc = clo1.Invoke(arg10);
            return new Format3AltSecond(fSharpFunc);
        }
    }

    /// <summary>
    /// Matches diagnostics whose Severity is exactly "error". The static string.Equals is ordinal
    /// and case-sensitive, so "Error" or a null Severity gives false.
    /// </summary>
    [Serializable]
    internal sealed class bru : FSharpFunc<Diagnostic, bool>
    {
        [DebuggerNonUserCode]
        internal bru()
        {
        }

        public override bool Invoke(Diagnostic d)
        {
            return string.Equals(d.Severity, "error");
        }

        /// <summary>
        /// Holds no state, so one shared instance serves every caller.
        /// </summary>
        internal static readonly bru ejv = new bru();
    }

    /// <summary>
    /// Projects a call node to its TargetRef, for mapping a list of nodes to their target
    /// references. The value is returned as stored, null included.
    /// </summary>
    [Serializable]
    internal sealed class brv : FSharpFunc<CallNodeSource, string>
    {
        [DebuggerNonUserCode]
        internal brv()
        {
        }

        public override string Invoke(CallNodeSource node)
        {
            return node.TargetRef;
        }

        internal static readonly brv ejw = new brv();
    }

    /// <summary>
    /// Same ordinal, case-sensitive test on Severity as bru, kept as its own shared instance ejx.
    /// </summary>
    [Serializable]
    internal sealed class brw : FSharpFunc<Diagnostic, bool>
    {
        [DebuggerNonUserCode]
        internal brw()
        {
        }

        public override bool Invoke(Diagnostic diagnostic)
        {
            return string.Equals(diagnostic.Severity, "error");
        }

        internal static readonly brw ejx = new brw();
    }

    /// <summary>
    /// Predicate for char.IsControl. It is true for Unicode control characters such as tab, newline
    /// or NUL, and false for printable characters and the space character.
    /// </summary>
    [Serializable]
    internal sealed class brx : FSharpFunc<char, bool>
    {
        [DebuggerNonUserCode]
        internal brx()
        {
        }

        public override bool Invoke(char c)
        {
            return char.IsControl(c);
        }

        internal static readonly brx ejy = new brx();
    }

    /// <summary>
    /// Same exact "error" test as bru and brw, exposed through the singleton ejz.
    /// </summary>
    [Serializable]
    internal sealed class bry : FSharpFunc<Diagnostic, bool>
    {
        [DebuggerNonUserCode]
        internal bry()
        {
        }

        public override bool Invoke(Diagnostic diagnostic)
        {
            return string.Equals(diagnostic.Severity, "error");
        }

        internal static readonly bry ejz = new bry();
    }

    /// <summary>
    /// Token predicate used as the shared singleton eka. bsa, bsb, bsc and bso apply the same
    /// two-step test through their own instances.
    /// </summary>
    [Serializable]
    internal sealed class brz : FSharpFunc<Tok, bool>
    {
        [DebuggerNonUserCode]
        internal brz()
        {
        }

        /// <summary>
        /// isQuotableName is called only after isKnownNameToken accepts the token, so observeSegmentName gets
        /// only known name tokens.
        /// </summary>
        public override bool Invoke(Tok name)
        {
            if (isKnownNameToken(name))
            {
                return isQuotableName(observeSegmentName(name));
            }
            return false;
        }

        internal static readonly brz eka = new brz();
    }

    [Serializable]
    internal sealed class bsa : FSharpFunc<Tok, bool>
    {
        [DebuggerNonUserCode]
        internal bsa()
        {
        }

        /// <summary>
        /// False for any token that isKnownNameToken rejects, without computing a segment name.
        /// Otherwise the verdict is isQuotableName applied to the token's observe segment name.
        /// </summary>
        public override bool Invoke(Tok name)
        {
            if (isKnownNameToken(name))
            {
                return isQuotableName(observeSegmentName(name));
            }
            return false;
        }

        internal static readonly bsa ekb = new bsa();
    }

    [Serializable]
    internal sealed class bsb : FSharpFunc<Tok, bool>
    {
        [DebuggerNonUserCode]
        internal bsb()
        {
        }

        public override bool Invoke(Tok name)
        {
            if (isKnownNameToken(name))
            {
                return isQuotableName(observeSegmentName(name));
            }
            return false;
        }

        internal static readonly bsb ekc = new bsb();
    }

    [Serializable]
    internal sealed class bsc : FSharpFunc<Tok, bool>
    {
        [DebuggerNonUserCode]
        internal bsc()
        {
        }

        public override bool Invoke(Tok name)
        {
            if (isKnownNameToken(name))
            {
                return isQuotableName(observeSegmentName(name));
            }
            return false;
        }

        internal static readonly bsc ekd = new bsc();
    }

    /// <summary>
    /// Builds a GuardExpressions.Segment from one token: its name from observeSegmentName, the
    /// token's dup value, an empty string list, and the expression produced by expressionToken.
    /// Unlike the predicates above, it does not check isKnownNameToken first.
    /// </summary>
    [Serializable]
    internal sealed class bsd : FSharpFunc<Tok, GuardExpressions.Segment>
    {
        [DebuggerNonUserCode]
        internal bsd()
        {
        }

        public override GuardExpressions.Segment Invoke(Tok token)
        {
            return new GuardExpressions.Segment(observeSegmentName(token), token.dup, FSharpList<string>.Empty, expressionToken(token));
        }

        internal static readonly bsd eke = new bsd();
    }

    /// <summary>
    /// Identity on bool, for use as the predicate of ListModule.ForAll over a list of flags that
    /// has already been computed.
    /// </summary>
    [Serializable]
    internal sealed class bse : FSharpFunc<bool, bool>
    {
        [DebuggerNonUserCode]
        internal bse()
        {
        }

        public override bool Invoke(bool x)
        {
            return x;
        }

        internal static readonly bse ekf = new bse();
    }

    /// <summary>
    /// Same identity as bse. bsh passes its instance ekg to ListModule.ForAll.
    /// </summary>
    [Serializable]
    internal sealed class bsf : FSharpFunc<bool, bool>
    {
        [DebuggerNonUserCode]
        internal bsf()
        {
        }

        public override bool Invoke(bool x)
        {
            return x;
        }

        internal static readonly bsf ekg = new bsf();
    }

    /// <summary>
    /// Per-observe check for one system. It is built with the system's position so that
    /// observeAliasSources can be looked up by the pair (system index, observe index).
    /// </summary>
    [Serializable]
    internal sealed class bsg : OptimizedClosures.FSharpFunc<int, ObserveDecl, bool>
    {
        /// <summary>
        /// Keyed by zero-based (system index, observe index) positions, the same ones that bsh and
        /// ListModule.MapIndexed supply. Only the presence of a key is read, never the stored
        /// string.
        /// </summary>
        public FSharpMap<Tuple<int, int>, string> observeAliasSources;

        public int systemIndex;

        [DebuggerNonUserCode]
        internal bsg(FSharpMap<Tuple<int, int>, string> observeAliasSources, int systemIndex)
        {
            this.observeAliasSources = observeAliasSources;
            this.systemIndex = systemIndex;
        }

        /// <summary>
        /// An observe passes when isQuotableName accepts its cig and then either an alias source is recorded
        /// for this (system, observe) pair, or it has no cii, type "bool" and a source text written
        /// as a brace block.
        /// </summary>
        public override bool Invoke(int observeIndex, ObserveDecl observe)
        {
            if (isQuotableName(observe.Name))
            {
                // Both indexes are positions, not names. A lookup hits only when the map was keyed
                // with the same ordering of systems and observes that is iterated here.
                var key = new Tuple<int, int>(systemIndex, observeIndex);
                if (MapModule.ContainsKey(key, observeAliasSources))
                {
                    // A recorded alias settles the observe as passing; the address, type and
                    // source are not examined.
                    return true;
                }

                // Without an alias, the observe needs AddressOpt to be None (null) and TypeName to
                // be exactly "bool". Any other type name, including one in different casing,
                // fails.
                if (observe.AddressOpt == null &&
                    string.Equals(observe.TypeName, "bool"))
                {
                    var source = observe.SourceExprOpt;
                    // A missing source expression fails the check.
                    if (source == null) return false;
                    var value = source.Value;
                    // Leading whitespace is not trimmed, so " {a}" fails here. Trailing whitespace
                    // is trimmed before the closing-brace test, so "{ a && b }  " passes.
                    if (!value.StartsWith("{", comparisonType: StringComparison.Ordinal))
                    {
                        return false;
                    }

                    return value.TrimEnd().EndsWith("}",
                        comparisonType: StringComparison.Ordinal);
                }

                return false;
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class bsh : OptimizedClosures.FSharpFunc<int, SystemDecl, bool>
    {
        public FSharpMap<Tuple<int, int>, string> observeAliasSources;

        [DebuggerNonUserCode]
        internal bsh(FSharpMap<Tuple<int, int>, string> observeAliasSources)
        {
            this.observeAliasSources = observeAliasSources;
        }

        /// <summary>
        /// True only when isQuotableName accepts the system name and every observe passes bsg. A system with
        /// no observes passes as long as its name passes.
        /// </summary>
        public override bool Invoke(int systemIndex, SystemDecl system)
        {
            if (isQuotableName(system.Name))
            {
                // ListModule.MapIndexed is eager: bsg runs for every observe and the whole flag
                // list is built before ForAll reads it. The first failing observe therefore does
                // not stop the remaining ones from being evaluated.
                return ListModule.ForAll(
                    bsf.ekg,
                    ListModule.MapIndexed(
                        new bsg(observeAliasSources, systemIndex),
                        system.Observes));
            }
            return false;
        }
    }

    /// <summary>
    /// Binds sdf so that dsm can be mapped over plain names as a one-argument function.
    /// </summary>
    [Serializable]
    internal sealed class bsi : FSharpFunc<string, string>
    {
        public SdfDocument sdf;

        [DebuggerNonUserCode]
        internal bsi(SdfDocument sdf)
        {
            this.sdf = sdf;
        }

        public override string Invoke(string name)
        {
            return dsm(sdf, name);
        }
    }

    /// <summary>
    /// Like bsi, but only the text before the first '[' goes through dsm and the bracketed rest is
    /// appended unchanged. For "Valve[2]" it returns dsm(sdf, "Valve") + "[2]", and a segment
    /// without '[' is passed whole.
    /// </summary>
    [Serializable]
    internal sealed class bsj : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public SdfDocument sdf;

        [DebuggerNonUserCode]
        internal bsj(SdfDocument sdf)
        {
            this.sdf = sdf;
        }

        public override string Invoke(string seg)
        {
            int index;
            if ((index = seg.IndexOf('[')) >= 0)
            {
                string seg2 = seg.Substring(0, index);
                string suffix = seg.Substring(index);
                return dsm(sdf, seg2) + suffix;
            }

            return dsm(sdf, seg);
        }
    }

    /// <summary>
    /// Identifies the same system by both Name and Uid. Names are compared first, so Uid is read
    /// only when the names match, and two null values count as equal under string.Equals.
    /// </summary>
    [Serializable]
    internal sealed class bsk : FSharpFunc<SystemDecl, bool>
    {
        public SystemDecl system;

        [DebuggerNonUserCode]
        internal bsk(SystemDecl system)
        {
            this.system = system;
        }

        public override bool Invoke(SystemDecl owner)
        {
            if (string.Equals(owner.Name, system.Name))
            {
                return string.Equals(owner.Uid, system.Uid);
            }
            return false;
        }
    }

    /// <summary>
    /// Matches API declarations by Name alone, using an ordinal, case-sensitive comparison.
    /// </summary>
    [Serializable]
    internal sealed class bsl : FSharpFunc<ApiDecl, bool>
    {
        public ApiDecl api;

        [DebuggerNonUserCode]
        internal bsl(ApiDecl api)
        {
            this.api = api;
        }

        public override bool Invoke(ApiDecl declared)
        {
            return string.Equals(declared.Name, api.Name);
        }
    }

    /// <summary>
    /// Selects the origin recorded for a declaration owned by the system itself. The owner's first
    /// part must equal system.Name, its second part (Item2) must be null, and the Declaration must
    /// equal declared.
    /// </summary>
    [Serializable]
    internal sealed class bsm : FSharpFunc<ApiDeclarationOrigin, bool>
    {
        public SystemDecl system;
        public ApiDecl declared;

        [DebuggerNonUserCode]
        internal bsm(SystemDecl system, ApiDecl declared)
        {
            this.system = system;
            this.declared = declared;
        }

        public override bool Invoke(ApiDeclarationOrigin origin)
        {
            // GenericEqualityComparer compares through F# generic equality, which is structural
            // for F# records and unions. In that case an equal copy of declared matches, not only
            // the same instance.
            return string.Equals(origin.Owner.Item1, system.Name)
                && origin.Owner.Item2 == null
                && origin.Declaration.Equals(declared, LanguagePrimitives.GenericEqualityComparer);
        }
    }

    /// <summary>
    /// Matches a reference origin by role, through F# generic equality, and by exact reference
    /// text.
    /// </summary>
    [Serializable]
    internal sealed class bsn : FSharpFunc<ApiReferenceOrigin, bool>
    {
        public ApiReferenceRole role;
        public string reference;

        [DebuggerNonUserCode]
        internal bsn(ApiReferenceRole role, string reference)
        {
            this.role = role;
            this.reference = reference;
        }

        public override bool Invoke(ApiReferenceOrigin origin)
        {
            return origin.Role.Equals(role, LanguagePrimitives.GenericEqualityComparer) && string.Equals(
                origin.Reference,
                reference);
        }
    }

    /// <summary>
    /// Same known-token-then-quotable-name test as brz, under its own singleton ekh.
    /// </summary>
    [Serializable]
    internal sealed class bso : FSharpFunc<Tok, bool>
    {
        [DebuggerNonUserCode]
        internal bso()
        {
        }

        public override bool Invoke(Tok token)
        {
            if (isKnownNameToken(token))
            {
                return isQuotableName(observeSegmentName(token));
            }
            return false;
        }

        internal static readonly bso ekh = new bso();
    }

    /// <summary>
    /// Maps a token to its observe segment name with no isKnownNameToken check first, unlike bso.
    /// </summary>
    [Serializable]
    internal sealed class bsp : FSharpFunc<Tok, string>
    {
        [DebuggerNonUserCode]
        internal bsp()
        {
        }

        public override string Invoke(Tok token)
        {
            return observeSegmentName(token);
        }

        internal static readonly bsp eki = new bsp();
    }

    /// <summary>
    /// Four-argument resolver that forwards to tryApiReferenceOrigin. It places the captured
    /// profile flag and source context ahead of system, api, role and reference.
    /// </summary>
    [Serializable]
    internal sealed class bsq : OptimizedClosures.FSharpFunc<SystemDecl, ApiDecl, ApiReferenceRole, string, FSharpOption<Tuple<string, FSharpList<string>>>>
    {
        /// <summary>
        /// The ref cell itself is passed on, so tryApiReferenceOrigin sees any change made to its
        /// contents after this function object was built.
        /// </summary>
        public FSharpRef<SdfSourceContext> sourceContext;
        public bool sourceBackedObserveProfile;

        [DebuggerNonUserCode]
        internal bsq(FSharpRef<SdfSourceContext> sourceContext, bool sourceBackedObserveProfile)
        {
            this.sourceContext = sourceContext;
            this.sourceBackedObserveProfile = sourceBackedObserveProfile;
        }

        public override FSharpOption<Tuple<string, FSharpList<string>>> Invoke(SystemDecl system, ApiDecl api, ApiReferenceRole role, string reference)
        {
            return tryApiReferenceOrigin(
                sourceBackedObserveProfile,
                sourceContext,
                system,
                api,
                role,
                reference);
        }
    }

    /// <summary>
    /// Finds a work whose Name equals the candidate string exactly.
    /// </summary>
    [Serializable]
    internal sealed class bsr : FSharpFunc<WorkDecl, bool>
    {
        public string cand;

        [DebuggerNonUserCode]
        internal bsr(string cand)
        {
            this.cand = cand;
        }

        public override bool Invoke(WorkDecl w)
        {
            return string.Equals(
                w.Name,
                cand);
        }
    }

    /// <summary>
    /// Matches a work against the first capture group of a regex match taken from outside, so the
    /// comparison text is fixed when the function object is built.
    /// </summary>
    [Serializable]
    internal sealed class bss : FSharpFunc<WorkDecl, bool>
    {
        public Match m;

        [DebuggerNonUserCode]
        internal bss(Match m)
        {
            this.m = m;
        }

        public override bool Invoke(WorkDecl w)
        {
            return string.Equals(w.Name, m.Groups[1].Value);
        }
    }

    /// <summary>
    /// Matches an API whose Name equals the whole reference, not a part of it.
    /// </summary>
    [Serializable]
    internal sealed class bst : FSharpFunc<ApiDecl, bool>
    {
        public string reference;

        [DebuggerNonUserCode]
        internal bst(string reference)
        {
            this.reference = reference;
        }

        public override bool Invoke(ApiDecl a)
        {
            return string.Equals(a.Name, reference);
        }
    }

    /// <summary>
    /// Resolves a reference of the form flow.rest against one flow. If the reference begins with
    /// the flow name and a dot, the rest goes to tryResolveWorkName over that flow's works. On
    /// success the result is dsm of the flow name, a dot, then the resolved work name; otherwise it
    /// is None (null).
    /// </summary>
    [Serializable]
    internal sealed class bsu : FSharpFunc<FlowDecl, FSharpOption<string>>
    {
        public SdfDocument sdf;
        public string reference;

        [DebuggerNonUserCode]
        internal bsu(SdfDocument sdf, string reference)
        {
            this.sdf = sdf;
            this.reference = reference;
        }

        public override FSharpOption<string> Invoke(FlowDecl f)
        {
            string text = f.Name + ".";
            // The dot is part of the prefix, so flow "Fill" matches "Fill.x" but not "Filler.x".
            if (reference.StartsWith(text, comparisonType: StringComparison.Ordinal))
            {
                FSharpOption<string> text2;
                // A flow whose prefix matches but whose works do not resolve returns None. This
                // lets a TryPick caller move on to the next flow.
                if ((text2 = tryResolveWorkName(sdf, f.Works, reference.Substring(text.Length))) == null)
                {
                    return null;
                }

                string text3 = text2.Value;
                return FSharpOption<string>.Some(dsm(sdf, f.Name) + "." + text3);
            }

            return null;
        }
    }

    /// <summary>
    /// Comparator that orders flows by name length, longest first. With a named "Ab" and b named
    /// "Abcd" it returns 1 - 0 = 1, placing a after b. Equal lengths give 0, and
    /// ListModule.SortWith is stable, so such flows keep their list order.
    /// </summary>
    [Serializable]
    internal sealed class bsv : OptimizedClosures.FSharpFunc<FlowDecl, FlowDecl, int>
    {
        [DebuggerNonUserCode]
        internal bsv()
        {
        }

        public override int Invoke(FlowDecl a, FlowDecl b)
        {
            int num = b.Name.Length;
            int num2 = a.Name.Length;
            // Computes the sign of b's length minus a's length without subtracting, so the result
            // is always -1, 0 or 1.
            return (num > num2 ? 1 : 0) - ((num < num2) ? 1 : 0);
        }

        internal static readonly bsv ekj = new bsv();
    }

    /// <summary>
    /// Matches an API declared on a system whose Name equals the tail left after the system prefix.
    /// </summary>
    [Serializable]
    internal sealed class bsw : FSharpFunc<ApiDecl, bool>
    {
        public string tail;

        [DebuggerNonUserCode]
        internal bsw(string tail)
        {
            this.tail = tail;
        }

        public override bool Invoke(ApiDecl a)
        {
            return string.Equals(a.Name, tail);
        }
    }

    /// <summary>
    /// Same flow match as bsu, applied to the tail left after a system prefix. The result joins
    /// sysPart, the dsm form of the flow name and the resolved work with dots.
    /// </summary>
    [Serializable]
    internal sealed class bsx : FSharpFunc<FlowDecl, FSharpOption<string>>
    {
        public SdfDocument sdf;
        public string sysPart;
        public string tail;

        [DebuggerNonUserCode]
        internal bsx(SdfDocument sdf, string sysPart, string tail)
        {
            this.sdf = sdf;
            this.sysPart = sysPart;
            this.tail = tail;
        }

        public override FSharpOption<string> Invoke(FlowDecl f)
        {
            string text = f.Name + ".";
            if (tail.StartsWith(text, comparisonType: StringComparison.Ordinal))
            {
                FSharpOption<string> text2;
                if ((text2 = tryResolveWorkName(sdf, f.Works, tail.Substring(text.Length))) == null)
                {
                    return null;
                }

                string text3 = text2.Value;
                return FSharpOption<string>.Some(sysPart + "." + dsm(sdf, f.Name) + "." + text3);
            }

            return null;
        }
    }

    /// <summary>
    /// Same longest-name-first order as bsv. bsz sorts ts.Flows with it, so when flow names
    /// overlap, as "A" and "A.B" against tail "A.B.w", the longer one is tried first and TryPick
    /// keeps its result.
    /// </summary>
    [Serializable]
    internal sealed class bsy : OptimizedClosures.FSharpFunc<FlowDecl, FlowDecl, int>
    {
        [DebuggerNonUserCode]
        internal bsy()
        {
        }

        public override int Invoke(FlowDecl a, FlowDecl b)
        {
            int num = b.Name.Length;
            int num2 = a.Name.Length;
            return (num > num2 ? 1 : 0) - ((num < num2) ? 1 : 0);
        }

        internal static readonly bsy ekk = new bsy();
    }

    /// <summary>
    /// Resolves a reference against one system and returns an option. It first splits off a system
    /// prefix, then resolves the remaining tail inside that system.
    /// </summary>
    [Serializable]
    internal sealed class bsz : FSharpFunc<SystemDecl, FSharpOption<string>>
    {
        public SdfDocument sdf;
        public string reference;

        [DebuggerNonUserCode]
        internal bsz(SdfDocument sdf, string reference)
        {
            this.sdf = sdf;
            this.reference = reference;
        }

        public override FSharpOption<string> Invoke(SystemDecl ts)
        {
            // Strips every bracketed part from the declared name, so "Pump[1]" becomes "Pump" and
            // a reference with any index can match.
            string text = System.Text.RegularExpressions.Regex.Replace(ts.Name, "\\[[^\\]]*\\]", "");
            FSharpOption<Tuple<string, string>> result;
            // Indexed form: for reference "Pump[3].Start", IndexOf finds ']' at 6 and the
            // character at 7 is '.'. The prefix is then dsm(sdf, "Pump") + "[3]" and the tail is
            // "Start".
            if (reference.StartsWith(text + "[", comparisonType: StringComparison.Ordinal))
            {
                int num = reference.IndexOf(']', text.Length);
                // A missing ']' gives -1 and fails the first test. A ']' at the very end, or one
                // not followed by '.', also yields None.
                result = num > text.Length && num + 1 < reference.Length && reference[num + 1] == '.'
                    ? FSharpOption<Tuple<string, string>>.Some(Tuple.Create(
                        dsm(sdf, text) + reference.Substring(text.Length, num - text.Length + 1),
                        reference.Substring(num + 2)))
                    : null;
            }
            else
            {
                // Plain form: "Pump.Start" gives dsm(sdf, "Pump") and tail "Start". "PumpX.Start"
                // does not match, because the dot is required right after the stripped name.
                result = reference.StartsWith(text + ".", comparisonType: StringComparison.Ordinal)
                    ? FSharpOption<Tuple<string, string>>.Some(Tuple.Create(
                        dsm(sdf, text),
                        reference.Substring(text.Length + 1)))
                    : null;
            }

            FSharpOption<Tuple<string, string>> fSharpOption = result;
            if (fSharpOption == null)
            {
                return null;
            }

            var value = fSharpOption.Value;
            string text2 = value.Item1;
            string text3 = value.Item2;
            // Rvelteria order for the tail: an API declared directly on the system, then dsr over
            // ts.clm, then the flows. The first one that resolves wins.
            if (ListModule.Exists(new bsw(text3), ts.Apis))
            {
                // The API branch passes the raw tail through dsm, while the work branch below uses
                // tryResolveWorkName's result as returned.
                return FSharpOption<string>.Some(text2 + "." + dsm(sdf, text3));
            }

            FSharpOption<string> fSharpOption2;
            if ((fSharpOption2 = tryResolveWorkName(sdf, ts.Works, text3)) != null)
            {
                string text4 = fSharpOption2.Value;
                return FSharpOption<string>.Some(text2 + "." + text4);
            }

            // Flows are tried longest name first. If none of them resolves the tail, the whole
            // result is None.
            return ListModule.TryPick(
                new bsx(sdf, text2, text3),
                ListModule.SortWith(bsy.ekk, ts.Flows));
        }
    }

    /// <summary>
    /// Orders systems by the length of their names with bracketed parts removed, longest first.
    /// "Pump[10]" and "Pump" tie at 4, and a system "PumpStation" comes before both.
    /// </summary>
    [Serializable]
    internal sealed class bta : OptimizedClosures.FSharpFunc<SystemDecl, SystemDecl, int>
    {
        [DebuggerNonUserCode]
        internal bta()
        {
        }

        public override int Invoke(SystemDecl a, SystemDecl b)
        {
            string text = System.Text.RegularExpressions.Regex.Replace(b.Name, "\\[[^\\]]*\\]", "");
            string text2 = System.Text.RegularExpressions.Regex.Replace(a.Name, "\\[[^\\]]*\\]", "");
            int num = text.Length;
            int num2 = text2.Length;
            return (num > num2 ? 1 : 0) - ((num < num2) ? 1 : 0);
        }

        internal static readonly bta ekl = new bta();
    }

    /// <summary>
    /// Resolves a reference in the context of a system and its local names. When
    /// tryResolveReference gives None, the reference passes through exactly as written.
    /// </summary>
    [Serializable]
    internal sealed class btb : OptimizedClosures.FSharpFunc<SystemDecl, FSharpSet<string>, string, string>
    {
        public SdfDocument sdf;

        [DebuggerNonUserCode]
        internal btb(SdfDocument sdf)
        {
            this.sdf = sdf;
        }

        public override string Invoke(SystemDecl sys, FSharpSet<string> localNames, string reference)
        {
            return Operators.DefaultArg(tryResolveReference(sdf, sys, localNames, reference), reference);
        }
    }

    /// <summary>
    /// Last stage of the bte chain: applies the stored one-argument function to the third string.
    /// </summary>
    [Serializable]
    internal sealed class btc : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> clo3;

        [DebuggerNonUserCode]
        internal btc(FSharpFunc<string, string> clo3)
        {
            this.clo3 = clo3;
        }

        public override string Invoke(string arg30)
        {
            return clo3.Invoke(arg30);
        }
    }

    /// <summary>
    /// Middle stage of the bte chain: applies clo2 to the second string and wraps the result in
    /// btc.
    /// </summary>
    [Serializable]
    internal sealed class btd : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> clo2;

        [DebuggerNonUserCode]
        internal btd(FSharpFunc<string, FSharpFunc<string, string>> clo2)
        {
            this.clo2 = clo2;
        }

        public override FSharpFunc<string, string> Invoke(string arg20)
        {
            FSharpFunc<string, string> fSharpFunc = clo2.Invoke(arg20);
            return new btc(fSharpFunc);
        }
    }

    /// <summary>
    /// Curried view of a three-string function built from plain wrappers. Each Invoke applies one
    /// argument and wraps the remainder, so bte(f) applied to x, y and z returns what f returns for
    /// the same three arguments.
    /// </summary>
    [Serializable]
    internal sealed class bte : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

        [DebuggerNonUserCode]
        internal bte(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo1)
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
        {
            FSharpFunc<string, FSharpFunc<string, string>> fSharpFunc = clo1.Invoke(arg10);
            return new btd(fSharpFunc);
        }
    }
}
