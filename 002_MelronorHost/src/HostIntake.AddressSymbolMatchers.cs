/*
 * Adapts curried F# string functions so they can be applied one string at a time, and supplies the
 * predicates, selectors, comparer and mappers used to match intake entries by address or by line
 * and symbol. Each Curry step class keeps a Target function. Its Invoke applies one string to
 * Target and wraps the partial result in the next smaller adapter, until a leaf applies the last
 * string and returns Target's result unchanged. The matcher classes capture their settings, such
 * as IntakeRules, an address, a line and symbol, or a SystemDecl, in fields at construction and
 * read them on every Invoke.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Host
{
    public static partial class HostIntake
    {
        /// <summary>
        /// Top of a three-argument chain: applying the first string yields a CurryStepMid around
        /// Target's partial result, which takes the remaining two strings.
        /// </summary>
        internal sealed class CurryRoot3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            /// <summary>
            /// Public and mutable, and read on each Invoke, so reassigning it changes what later
            /// calls apply, but not adapters already returned.
            /// </summary>
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Target;

            internal CurryRoot3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> target)
            {
                Target = target;
            }

            /// <summary>
            /// Calls Target right away with the first argument, so work Target does on partial
            /// application happens here and not at the final call.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string first) =>
                new CurryStepMid(Target.Invoke(first));
        }

        /// <summary>
        /// Final stage of the CurryStep2A chain: it forwards the last string to the fully applied
        /// function and returns its string as is.
        /// </summary>
        internal sealed class CurryLeaf1A : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Target;

            internal CurryLeaf1A(FSharpFunc<string, string> target)
            {
                Target = target;
            }

            public override string Invoke(string value) => Target.Invoke(value);
        }

        /// <summary>
        /// Two-argument adapter: Invoke("a") returns a CurryLeaf1A holding Target("a"), and that
        /// leaf's Invoke("b") returns Target("a")("b").
        /// </summary>
        internal sealed class CurryStep2A : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Target;

            internal CurryStep2A(FSharpFunc<string, FSharpFunc<string, string>> target)
            {
                Target = target;
            }

            public override FSharpFunc<string, string> Invoke(string first) =>
                new CurryLeaf1A(Target.Invoke(first));
        }

        /// <summary>
        /// Leaf for the CurryStep2B chain, with the same forwarding behaviour as CurryLeaf1A.
        /// </summary>
        internal sealed class CurryLeaf1B : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Target;

            internal CurryLeaf1B(FSharpFunc<string, string> target)
            {
                Target = target;
            }

            public override string Invoke(string value) => Target.Invoke(value);
        }

        /// <summary>
        /// Same two-step pattern as CurryStep2A, but it ends in CurryLeaf1B.
        /// </summary>
        internal sealed class CurryStep2B : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Target;

            internal CurryStep2B(FSharpFunc<string, FSharpFunc<string, string>> target)
            {
                Target = target;
            }

            public override FSharpFunc<string, string> Invoke(string first) =>
                new CurryLeaf1B(Target.Invoke(first));
        }

        /// <summary>
        /// Last stage of the three-argument chain that starts at CurryStep3A and goes through
        /// CurryStep2C.
        /// </summary>
        internal sealed class CurryLeaf1C : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Target;

            internal CurryLeaf1C(FSharpFunc<string, string> target)
            {
                Target = target;
            }

            public override string Invoke(string value) => Target.Invoke(value);
        }

        /// <summary>
        /// Middle stage of the CurryStep3A chain; its parameter is the second argument of the full
        /// function.
        /// </summary>
        internal sealed class CurryStep2C : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Target;

            internal CurryStep2C(FSharpFunc<string, FSharpFunc<string, string>> target)
            {
                Target = target;
            }

            public override FSharpFunc<string, string> Invoke(string second) =>
                new CurryLeaf1C(Target.Invoke(second));
        }

        /// <summary>
        /// Three-argument adapter: Invoke("a") gives CurryStep2C(Target("a")), then "b" gives
        /// CurryLeaf1C(Target("a")("b")), and "c" returns Target("a")("b")("c").
        /// </summary>
        internal sealed class CurryStep3A : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Target;

            internal CurryStep3A(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> target)
            {
                Target = target;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string first) =>
                new CurryStep2C(Target.Invoke(first));
        }

        /// <summary>
        /// Leaf of the CurryStep2D chain; it returns whatever Target returns, including null.
        /// </summary>
        internal sealed class CurryLeaf1D : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Target;

            internal CurryLeaf1D(FSharpFunc<string, string> target)
            {
                Target = target;
            }

            public override string Invoke(string value) => Target.Invoke(value);
        }

        /// <summary>
        /// Two-argument adapter that ends in CurryLeaf1D.
        /// </summary>
        internal sealed class CurryStep2D : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Target;

            internal CurryStep2D(FSharpFunc<string, FSharpFunc<string, string>> target)
            {
                Target = target;
            }

            public override FSharpFunc<string, string> Invoke(string first) =>
                new CurryLeaf1D(Target.Invoke(first));
        }

        /// <summary>
        /// Leaf of the CurryStep2E chain.
        /// </summary>
        internal sealed class CurryLeaf1E : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Target;

            internal CurryLeaf1E(FSharpFunc<string, string> target)
            {
                Target = target;
            }

            public override string Invoke(string value) => Target.Invoke(value);
        }

        /// <summary>
        /// Two-argument adapter that ends in CurryLeaf1E.
        /// </summary>
        internal sealed class CurryStep2E : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Target;

            internal CurryStep2E(FSharpFunc<string, FSharpFunc<string, string>> target)
            {
                Target = target;
            }

            public override FSharpFunc<string, string> Invoke(string first) =>
                new CurryLeaf1E(Target.Invoke(first));
        }

        /// <summary>
        /// Equality comparer for (string, int, string) keys that compares the strings ordinally and
        /// the int exactly, so it suits dictionaries or sets keyed by such tuples.
        /// </summary>
        internal sealed class TupleKeyComparer : IEqualityComparer<Tuple<string, int, string>>
        {
            /// <summary>
            /// Mixes the three fields with a multiply-by-33 and xor scheme; null strings count as
            /// hash 0, and tuples equal under Equals give equal hashes because both read the same
            /// fields.
            /// </summary>
            int IEqualityComparer<Tuple<string, int, string>>.GetHashCode(Tuple<string, int, string> x)
            {
                string first = x.Item1;
                int second = x.Item2;
                string third = x.Item3;
                int firstHash = first == null ? 0 : first.GetHashCode();
                // (h << 5) + h is h * 33 and wraps on overflow in the default unchecked context.
                // Example: firstHash 1 and second 2 give 33 ^ 2 = 35.
                int combined = ((firstHash << 5) + firstHash) ^ second;
                // Multiplies again by 33 so the third field mixes in apart from the first two;
                // continuing the example, 35 gives 1155 before the xor with thirdHash.
                int shifted = (combined << 5) + combined;
                int thirdHash = third == null ? 0 : third.GetHashCode();
                return shifted ^ thirdHash;
            }

            /// <summary>
            /// Both tuples must be non-null because their items are read directly; two null strings
            /// in the same position count as equal.
            /// </summary>
            bool IEqualityComparer<Tuple<string, int, string>>.Equals(Tuple<string, int, string> x, Tuple<string, int, string> y)
            {
                return string.Equals(x.Item1, y.Item1)
                    && x.Item2 == y.Item2
                    && string.Equals(x.Item3, y.Item3);
            }
        }

        /// <summary>
        /// Predicate over (work, call spec, address) entries that is true when the entry's address
        /// and the captured address are the same after both go through HostIntake.fold with the
        /// same rules.
        /// </summary>
        internal sealed class AddressMatchPredicate : FSharpFunc<Tuple<IrWork, IrCallSpec, string>, bool>
        {
            public IntakeRules Rules;
            /// <summary>
            /// The address to look for; it is passed through fold on every Invoke and is not
            /// pre-folded.
            /// </summary>
            public string addr;

            internal AddressMatchPredicate(IntakeRules rules, string addr)
            {
                Rules = rules;
                this.addr = addr;
            }

            public override bool Invoke(Tuple<IrWork, IrCallSpec, string> entry)
            {
                string address = entry.Item3;
                // Both sides use the same Rules so the comparison is made on folded forms; the
                // string comparison after folding is ordinal.
                return string.Equals(HostIntake.fold(Rules, address), HostIntake.fold(Rules, addr));
            }
        }

        /// <summary>
        /// Leaf of the three-argument chain CurryStep3B, then CurryStep2F.
        /// </summary>
        internal sealed class CurryLeaf1F : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Target;

            internal CurryLeaf1F(FSharpFunc<string, string> target)
            {
                Target = target;
            }

            public override string Invoke(string value) => Target.Invoke(value);
        }

        /// <summary>
        /// Middle stage of the CurryStep3B chain; it receives the second argument.
        /// </summary>
        internal sealed class CurryStep2F : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Target;

            internal CurryStep2F(FSharpFunc<string, FSharpFunc<string, string>> target)
            {
                Target = target;
            }

            public override FSharpFunc<string, string> Invoke(string second) =>
                new CurryLeaf1F(Target.Invoke(second));
        }

        /// <summary>
        /// Three-argument adapter whose chain is CurryStep3B, then CurryStep2F, then CurryLeaf1F.
        /// </summary>
        internal sealed class CurryStep3B : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Target;

            internal CurryStep3B(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> target)
            {
                Target = target;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string first) =>
                new CurryStep2F(Target.Invoke(first));
        }

        /// <summary>
        /// Final stage of the four-argument chain that starts at CurryStep4A.
        /// </summary>
        internal sealed class CurryLeaf1G : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Target;

            internal CurryLeaf1G(FSharpFunc<string, string> target)
            {
                Target = target;
            }

            public override string Invoke(string value) => Target.Invoke(value);
        }

        /// <summary>
        /// Third stage of the four-argument chain: it takes the third string and returns a
        /// CurryLeaf1G for the fourth.
        /// </summary>
        internal sealed class CurryStep3C : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Target;

            internal CurryStep3C(FSharpFunc<string, FSharpFunc<string, string>> target)
            {
                Target = target;
            }

            public override FSharpFunc<string, string> Invoke(string third) =>
                new CurryLeaf1G(Target.Invoke(third));
        }

        /// <summary>
        /// Second stage of the four-argument chain; it takes the second string and hands on a
        /// CurryStep3C.
        /// </summary>
        internal sealed class CurryStep3D : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Target;

            internal CurryStep3D(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> target)
            {
                Target = target;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string second) =>
                new CurryStep3C(Target.Invoke(second));
        }

        /// <summary>
        /// Four-argument adapter: strings a, b, c and d pass through CurryStep3D, CurryStep3C and
        /// CurryLeaf1G, and the result is Target(a)(b)(c)(d).
        /// </summary>
        internal sealed class CurryStep4A : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Target;

            internal CurryStep4A(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> target)
            {
                Target = target;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string first) =>
                new CurryStep3D(Target.Invoke(first));
        }

        /// <summary>
        /// Leaf of the chain that starts at CurryStep2H.
        /// </summary>
        internal sealed class CurryLeaf1H : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Target;

            internal CurryLeaf1H(FSharpFunc<string, string> target)
            {
                Target = target;
            }

            public override string Invoke(string value) => Target.Invoke(value);
        }

        /// <summary>
        /// Second stage of the CurryStep2H chain; it takes the second string and returns a
        /// CurryLeaf1H for the third.
        /// </summary>
        internal sealed class CurryStep2G : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Target;

            internal CurryStep2G(FSharpFunc<string, FSharpFunc<string, string>> target)
            {
                Target = target;
            }

            public override FSharpFunc<string, string> Invoke(string second) =>
                new CurryLeaf1H(Target.Invoke(second));
        }

        /// <summary>
        /// Despite the 2 in its name, this adapter takes three strings: CurryStep2H, then
        /// CurryStep2G, then CurryLeaf1H.
        /// </summary>
        internal sealed class CurryStep2H : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Target;

            internal CurryStep2H(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> target)
            {
                Target = target;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string first) =>
                new CurryStep2G(Target.Invoke(first));
        }

        /// <summary>
        /// Predicate over (line, symbol, extra) entries that is true only when the line is equal
        /// and the symbol matches ordinally; the third item is ignored.
        /// </summary>
        internal sealed class LineSymbolPredicate : FSharpFunc<Tuple<int, string, string>, bool>
        {
            public string Symbol;
            public int line;

            internal LineSymbolPredicate(string symbol, int line)
            {
                Symbol = symbol;
                this.line = line;
            }

            public override bool Invoke(Tuple<int, string, string> entry)
            {
                // The line is compared first, so the string comparison runs only for entries on
                // the same line.
                return entry.Item1 == line && string.Equals(entry.Item2, Symbol);
            }
        }

        /// <summary>
        /// Projects an entry to its line number; it has no state, so the one shared Instance serves
        /// every caller.
        /// </summary>
        internal sealed class LineNumberSelector : FSharpFunc<Tuple<int, string, string>, int>
        {
            internal LineNumberSelector()
            {
            }

            public override int Invoke(Tuple<int, string, string> entry) => entry.Item1;

            /// <summary>
            /// Created once when the type is initialised and reused, so calls that need this
            /// selector allocate nothing new.
            /// </summary>
            internal static readonly LineNumberSelector Instance = new LineNumberSelector();
        }

        /// <summary>
        /// Projects an entry to its symbol; like LineNumberSelector, it has no state and is shared
        /// through Instance.
        /// </summary>
        internal sealed class SymbolSelector : FSharpFunc<Tuple<int, string, string>, string>
        {
            internal SymbolSelector()
            {
            }

            public override string Invoke(Tuple<int, string, string> entry) => entry.Item2;

            internal static readonly SymbolSelector Instance = new SymbolSelector();
        }

        /// <summary>
        /// Wraps the result of HostIntake.echo for a symbol in single quotes, using the captured
        /// rules.
        /// </summary>
        internal sealed class QuotedEchoFunc : FSharpFunc<string, string>
        {
            public IntakeRules Rules;

            internal QuotedEchoFunc(IntakeRules rules)
            {
                Rules = rules;
            }

            /// <summary>
            /// If echo returns abc the result is 'abc'; if it returns null, string concatenation
            /// treats it as empty and the result is ''.
            /// </summary>
            public override string Invoke(string sym) => "'" + HostIntake.echo(Rules, sym) + "'";
        }

        /// <summary>
        /// Leaf of the CurryStep2I chain.
        /// </summary>
        internal sealed class CurryLeaf1I : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Target;

            internal CurryLeaf1I(FSharpFunc<string, string> target)
            {
                Target = target;
            }

            public override string Invoke(string value) => Target.Invoke(value);
        }

        /// <summary>
        /// Two-argument adapter that ends in CurryLeaf1I.
        /// </summary>
        internal sealed class CurryStep2I : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Target;

            internal CurryStep2I(FSharpFunc<string, FSharpFunc<string, string>> target)
            {
                Target = target;
            }

            public override FSharpFunc<string, string> Invoke(string first) =>
                new CurryLeaf1I(Target.Invoke(first));
        }

        /// <summary>
        /// Pairs each ApiDecl with the name of the captured system, so entries from several systems
        /// stay tagged by their owner.
        /// </summary>
        internal sealed class ApiSystemPairer : FSharpFunc<ApiDecl, Tuple<string, ApiDecl>>
        {
            public SystemDecl SystemInfo;

            internal ApiSystemPairer(SystemDecl systemInfo)
            {
                SystemInfo = systemInfo;
            }

            /// <summary>
            /// Reads SystemInfo.Name on every call, not at construction, so the pair uses the name
            /// the system has at that time.
            /// </summary>
            public override Tuple<string, ApiDecl> Invoke(ApiDecl api) =>
                new Tuple<string, ApiDecl>(SystemInfo.Name, api);
        }

        internal sealed partial class ApiPairListMapper : FSharpFunc<SystemDecl, FSharpList<Tuple<string, ApiDecl>>>
        {
            /// <summary>
            /// Carries no captured state; as an FSharpFunc from SystemDecl to a list of (name,
            /// ApiDecl) pairs, one instance can be used for any number of systems.
            /// </summary>
            internal ApiPairListMapper()
            {
            }
        }
    }
}
