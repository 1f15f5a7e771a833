/*
 * Function objects, each an FSharpFunc subclass that captures its inputs in fields set by its
 * constructor, that the code generator passes to F# list, set and regex helpers while it resolves
 * references. The curry-stage pairs take a two-argument function and wrap the one-argument
 * function it returns, so the result is still applied one argument at a time. The IrWork
 * predicates pick works by round, API boundary, system-local name or lookup key, and the selectors
 * give projection and sort keys. For symbols, RefCandidateBuilder turns a raw reference and a
 * context into candidate strings. EntryLookup, FallbackEntryLookup and WorkForRefLookup then try
 * each candidate against symbol entries or ordered works and return the first hit as an option.
 * Captured fields are public and read on every Invoke, so changing one after construction changes
 * later results.
 */
namespace Melronor.Codegen;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;

public static partial class TypedPlcIr
{
    internal sealed partial class CurryStageOneOuter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        internal CurryStageOneOuter(FSharpFunc<string, FSharpFunc<string, string>> outerFunction)
        {
            this.OuterFunction = outerFunction;
        }

        /// <summary>
        /// Applies OuterFunction to the first argument and wraps the returned one-argument function
        /// in ComposedStringFunc, so the caller still gets a function waiting for its second
        /// string.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> partial = OuterFunction.Invoke(arg10);
            return new ComposedStringFunc(partial);
        }
    }

    /// <summary>
    /// Inner half of stage two: passes the second string to Target2 unchanged and adds no behaviour
    /// of its own.
    /// </summary>
    internal sealed class CurryStageTwoInner : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Target2;

        internal CurryStageTwoInner(FSharpFunc<string, string> target2)
        {
            this.Target2 = target2;
        }

        public override string Invoke(string arg20)
        {
            return Target2.Invoke(arg20);
        }
    }

    internal sealed class CurryStageTwoOuter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Partial;

        internal CurryStageTwoOuter(FSharpFunc<string, FSharpFunc<string, string>> partial)
        {
            this.Partial = partial;
        }

        /// <summary>
        /// Calling f.Invoke(a).Invoke(b) on this wrapper gives the same string as
        /// Partial.Invoke(a).Invoke(b); the first step is evaluated here, at the first call, not
        /// deferred until the second.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Partial.Invoke(arg10);
            return new CurryStageTwoInner(applied);
        }
    }

    /// <summary>
    /// Same forwarding inner half as stage two, paired with CurryStageThreeOuter.
    /// </summary>
    internal sealed class CurryStageThreeInner : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Target3;

        internal CurryStageThreeInner(FSharpFunc<string, string> target3)
        {
            this.Target3 = target3;
        }

        public override string Invoke(string arg20)
        {
            return Target3.Invoke(arg20);
        }
    }

    internal sealed class CurryStageThreeOuter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Partial;

        internal CurryStageThreeOuter(FSharpFunc<string, FSharpFunc<string, string>> partial)
        {
            this.Partial = partial;
        }

        /// <summary>
        /// Evaluates Partial on the first argument immediately and keeps the result for the second
        /// call.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Partial.Invoke(arg10);
            return new CurryStageThreeInner(applied);
        }
    }

    /// <summary>
    /// Forwarding inner half paired with CurryStageFourOuter.
    /// </summary>
    internal sealed class CurryStageFourInner : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Target4;

        internal CurryStageFourInner(FSharpFunc<string, string> target4)
        {
            this.Target4 = target4;
        }

        public override string Invoke(string arg20)
        {
            return Target4.Invoke(arg20);
        }
    }

    internal sealed class CurryStageFourOuter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Partial;

        internal CurryStageFourOuter(FSharpFunc<string, FSharpFunc<string, string>> partial)
        {
            this.Partial = partial;
        }

        /// <summary>
        /// Same two-step rewrap as the earlier stages: the first argument is applied now and the
        /// second goes to CurryStageFourInner.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Partial.Invoke(arg10);
            return new CurryStageFourInner(applied);
        }
    }

    /// <summary>
    /// Forwarding inner half paired with CurryStageFiveOuter.
    /// </summary>
    internal sealed class CurryStageFiveInner : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Target5;

        internal CurryStageFiveInner(FSharpFunc<string, string> target5)
        {
            this.Target5 = target5;
        }

        public override string Invoke(string arg20)
        {
            return Target5.Invoke(arg20);
        }
    }

    internal sealed class CurryStageFiveOuter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Partial;

        internal CurryStageFiveOuter(FSharpFunc<string, FSharpFunc<string, string>> partial)
        {
            this.Partial = partial;
        }

        /// <summary>
        /// Applies Partial to the first string and returns the wrapper that takes the second.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Partial.Invoke(arg10);
            return new CurryStageFiveInner(applied);
        }
    }

    /// <summary>
    /// Forwarding inner half paired with CurryStageSixOuter.
    /// </summary>
    internal sealed class CurryStageSixInner : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Target6;

        internal CurryStageSixInner(FSharpFunc<string, string> target6)
        {
            this.Target6 = target6;
        }

        public override string Invoke(string arg20)
        {
            return Target6.Invoke(arg20);
        }
    }

    internal sealed class CurryStageSixOuter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Partial;

        internal CurryStageSixOuter(FSharpFunc<string, FSharpFunc<string, string>> partial)
        {
            this.Partial = partial;
        }

        /// <summary>
        /// Applies Partial to the first string and returns the wrapper that takes the second.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Partial.Invoke(arg10);
            return new CurryStageSixInner(applied);
        }
    }

    /// <summary>
    /// Forwarding inner half paired with CurryStageSevenOuter.
    /// </summary>
    internal sealed class CurryStageSevenInner : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Target7;

        internal CurryStageSevenInner(FSharpFunc<string, string> target7)
        {
            this.Target7 = target7;
        }

        public override string Invoke(string arg20)
        {
            return Target7.Invoke(arg20);
        }
    }

    internal sealed class CurryStageSevenOuter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Partial;

        internal CurryStageSevenOuter(FSharpFunc<string, FSharpFunc<string, string>> partial)
        {
            this.Partial = partial;
        }

        /// <summary>
        /// Applies Partial to the first string and returns the wrapper that takes the second.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Partial.Invoke(arg10);
            return new CurryStageSevenInner(applied);
        }
    }

    /// <summary>
    /// Forwarding inner half paired with CurryStageEightOuter.
    /// </summary>
    internal sealed class CurryStageEightInner : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Target8;

        internal CurryStageEightInner(FSharpFunc<string, string> target8)
        {
            this.Target8 = target8;
        }

        public override string Invoke(string arg20)
        {
            return Target8.Invoke(arg20);
        }
    }

    internal sealed class CurryStageEightOuter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Partial;

        internal CurryStageEightOuter(FSharpFunc<string, FSharpFunc<string, string>> partial)
        {
            this.Partial = partial;
        }

        /// <summary>
        /// Applies Partial to the first string and returns the wrapper that takes the second.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> applied = Partial.Invoke(arg10);
            return new CurryStageEightInner(applied);
        }
    }

    /// <summary>
    /// Predicate selecting the work whose Id is the round's command work.
    /// </summary>
    internal sealed class RoundCommandMatcher : FSharpFunc<IrWork, bool>
    {
        public IrApiRound Round;

        internal RoundCommandMatcher(IrApiRound round)
        {
            this.Round = round;
        }

        public override bool Invoke(IrWork w)
        {
            // The static string.Equals compares ordinally and treats two nulls as equal, so a null
            // Id matches a null CommandWorkId.
            return string.Equals(w.Id, Round.CommandWorkId);
        }
    }

    /// <summary>
    /// Predicate selecting the work whose Id is the round's observe work, compared the same ordinal
    /// way as the command matcher.
    /// </summary>
    internal sealed class RoundObserveMatcher : FSharpFunc<IrWork, bool>
    {
        public IrApiRound Round;

        internal RoundObserveMatcher(IrApiRound round)
        {
            this.Round = round;
        }

        public override bool Invoke(IrWork w)
        {
            return string.Equals(w.Id, Round.ObserveWorkId);
        }
    }

    /// <summary>
    /// Stateless projection from a work to its SystemName.
    /// </summary>
    internal sealed class SystemNameSelector : FSharpFunc<IrWork, string>
    {
        internal SystemNameSelector()
        {
        }

        public override string Invoke(IrWork w)
        {
            return w.SystemName;
        }

        /// <summary>
        /// One shared instance is enough because the selector holds no state, so callers can reuse
        /// it instead of allocating a new one.
        /// </summary>
        internal static readonly SystemNameSelector SharedInstance = new SystemNameSelector();
    }

    /// <summary>
    /// Keeps only the system declarations whose Name is in the captured set; names are compared
    /// exactly, with no normalisation.
    /// </summary>
    internal sealed class KeptSystemFilter : FSharpFunc<SystemDecl, bool>
    {
        public FSharpSet<string> keptSystemNames;

        internal KeptSystemFilter(FSharpSet<string> keptSystemNames)
        {
            this.keptSystemNames = keptSystemNames;
        }

        public override bool Invoke(SystemDecl s)
        {
            return SetModule.Contains<string>(s.Name, keptSystemNames);
        }
    }

    /// <summary>
    /// Matches the boundary work that stands for one API of one system.
    /// </summary>
    internal sealed class ApiBoundaryMatcher : FSharpFunc<IrWork, bool>
    {
        public SystemDecl sys;
        public ApiDecl api;

        internal ApiBoundaryMatcher(SystemDecl sys, ApiDecl api)
        {
            this.sys = sys;
            this.api = api;
        }

        public override bool Invoke(IrWork w)
        {
            // All three checks must hold: same system name, a flow name that starts with
            // "__api_boundary__" (ordinal and case-sensitive), and a SourceName equal to the API
            // name. For example, system "S", flow "__api_boundary__1" and source "Start" matches
            // the API "Start" of "S", but the same source in an ordinary flow does not.
            if (string.Equals(w.SystemName, sys.Name) && w.FlowName.StartsWith("__api_boundary__", System.StringComparison.Ordinal))
            {
                return string.Equals(w.SourceName, api.Name);
            }
            return false;
        }
    }

    /// <summary>
    /// Resolves a textual reference to a work, but only among works of the captured system.
    /// </summary>
    internal sealed class SystemReferenceMatcher : FSharpFunc<IrWork, bool>
    {
        public SystemDecl sys;
        public string tref;

        internal SystemReferenceMatcher(SystemDecl sys, string tref)
        {
            this.sys = sys;
            this.tref = tref;
        }

        public override bool Invoke(IrWork w)
        {
            if (string.Equals(w.SystemName, sys.Name))
            {
                // Two accepted forms here: the bare source name, or flow and source joined by a
                // dot. For work flow "Main", source "Push" in system "Line1", both "Push" and
                // "Main.Push" match.
                if (string.Equals(w.SourceName, tref) || string.Equals(string.Concat(w.FlowName, ".", w.SourceName), tref))
                {
                    return true;
                }
                // Last form: the reference with the system name prepended must equal QualifiedId,
                // e.g. "Line1." + "Main.Push" against a QualifiedId of "Line1.Main.Push".
                return string.Equals(w.QualifiedId, string.Concat(sys.Name, ".", tref));
            }
            // A work from any other system never matches, whatever its names.
            return false;
        }
    }

    /// <summary>
    /// Int-argument counterpart of the forwarding inner stages: passes the second int to Target9.
    /// </summary>
    internal sealed class IntStringStageInner : FSharpFunc<int, string>
    {
        public FSharpFunc<int, string> Target9;

        internal IntStringStageInner(FSharpFunc<int, string> target9)
        {
            this.Target9 = target9;
        }

        public override string Invoke(int arg20)
        {
            return Target9.Invoke(arg20);
        }
    }

    internal sealed class IntStringStageOuter : FSharpFunc<int, FSharpFunc<int, string>>
    {
        public FSharpFunc<int, FSharpFunc<int, string>> Partial;

        internal IntStringStageOuter(FSharpFunc<int, FSharpFunc<int, string>> partial)
        {
            this.Partial = partial;
        }

        /// <summary>
        /// Applies Partial to the first int now and returns the wrapper that takes the second int.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(int arg10)
        {
            FSharpFunc<int, string> applied = Partial.Invoke(arg10);
            return new IntStringStageInner(applied);
        }
    }

    /// <summary>
    /// Has a Match-to-string shape, suitable for use as a regex match evaluator.
    /// </summary>
    internal static class WhitespaceStripper
    {
        internal static string Invoke(System.Text.RegularExpressions.Match m)
        {
            // Removes every whitespace run inside the matched text, so a match of "Main . Push"
            // becomes "Main.Push"; text outside the match is untouched.
            return System.Text.RegularExpressions.Regex.Replace(m.Value, "\\s+", "");
        }
    }

    /// <summary>
    /// Key selector pairing DeclarationOrder with Id; as a sort key the tuple orders by declaration
    /// order first and falls back to Id only on ties.
    /// </summary>
    internal sealed class OrderAndIdSelector : FSharpFunc<IrWork, System.Tuple<int, string>>
    {
        internal OrderAndIdSelector()
        {
        }

        public override System.Tuple<int, string> Invoke(IrWork w)
        {
            return new System.Tuple<int, string>(w.DeclarationOrder, w.Id);
        }

        internal static readonly OrderAndIdSelector SharedInstance = new OrderAndIdSelector();
    }

    /// <summary>
    /// Builds the candidate names tried for one raw reference within one context.
    /// </summary>
    internal sealed class RefCandidateBuilder : FSharpFunc<string, FSharpList<string>>
    {
        public string rawRef;

        internal RefCandidateBuilder(string rawRef)
        {
            this.rawRef = rawRef;
        }

        public override FSharpList<string> Invoke(string ctx)
        {
            // An empty context means the reference is used as written; otherwise the context is
            // joined in front with a dot, e.g. context "Main" and reference "Push" give
            // "Main.Push".
            string candidate = string.Equals(ctx, "") ? rawRef : ctx + "." + rawRef;
            string normalized = NormalizeReference(candidate);
            // The normalised form is added only when it differs, so the list holds one or two
            // entries with the exact spelling first and therefore tried first.
            if (!string.Equals(normalized, candidate))
            {
                return FSharpList<string>.Cons(candidate, FSharpList<string>.Cons(normalized, FSharpList<string>.Empty));
            }
            return FSharpList<string>.Cons(candidate, FSharpList<string>.Empty);
        }
    }

    /// <summary>
    /// Filters symbol entries to those in the wanted category and one of the given scopes, then
    /// defers the name comparison to SymEntryMatches with both the raw and normalised reference.
    /// </summary>
    internal sealed class SymEntryMatcher : FSharpFunc<SymEntry, bool>
    {
        public string rawRef;
        public string normRaw;
        public string cat;
        public FSharpList<string> scopes;

        internal SymEntryMatcher(string rawRef, string normRaw, string cat, FSharpList<string> scopes)
        {
            this.rawRef = rawRef;
            this.normRaw = normRaw;
            this.cat = cat;
            this.scopes = scopes;
        }

        public override bool Invoke(SymEntry e)
        {
            if (string.Equals(e.category, cat))
            {
                string scope = e.scope2;
                if (ListContainsValue<string>(scope, scope, scopes))
                {
                    return SymEntryMatches(rawRef, normRaw, e);
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Accepts an entry when the candidate equals its qualified name, its scope.category.name form,
    /// or, for non-variables only, its scope.name form.
    /// </summary>
    internal sealed class CandidateSymbolMatcher : FSharpFunc<SymEntry, bool>
    {
        public string cand;

        internal CandidateSymbolMatcher(string cand)
        {
            this.cand = cand;
        }

        public override bool Invoke(SymEntry e)
        {
            if (string.Equals(e.qualifiedName, cand))
            {
                return true;
            }
            // For an entry with scope "Main", category "timer" and name "T1", both "Main.timer.T1"
            // and "Main.T1" match. An entry with an empty scope can match only through
            // qualifiedName.
            if (!string.Equals(e.scope2, "") && string.Equals(string.Concat(new string[] { e.scope2, ".", e.category, ".", e.name }), cand))
            {
                return true;
            }
            // Scoped variables are kept out of the short scope.name form here; that form is
            // handled by VariableSymbolMatcher in FallbackEntryLookup.
            if (!string.Equals(e.scope2, "") && !string.Equals(e.category, "variable"))
            {
                return string.Equals(e.scope2 + "." + e.name, cand);
            }
            return false;
        }
    }

    internal sealed class EntryLookup : FSharpFunc<string, FSharpOption<SymEntry>>
    {
        public FSharpList<SymEntry> allEntries;

        internal EntryLookup(FSharpList<SymEntry> allEntries)
        {
            this.allEntries = allEntries;
        }

        /// <summary>
        /// Filters the whole list and takes the head, so the earliest matching entry in list order
        /// wins, and the result is None when nothing matches.
        /// </summary>
        public override FSharpOption<SymEntry> Invoke(string cand)
        {
            FSharpList<SymEntry> matches = ListModule.Filter<SymEntry>(new CandidateSymbolMatcher(cand), allEntries);
            if (matches.IsEmpty)
            {
                return FSharpOption<SymEntry>.None;
            }
            return FSharpOption<SymEntry>.Some(matches.Head);
        }
    }

    /// <summary>
    /// Matches only scoped variables, by the scope.name form that CandidateSymbolMatcher refuses
    /// for variables.
    /// </summary>
    internal sealed class VariableSymbolMatcher : FSharpFunc<SymEntry, bool>
    {
        public string cand;

        internal VariableSymbolMatcher(string cand)
        {
            this.cand = cand;
        }

        public override bool Invoke(SymEntry e)
        {
            if (string.Equals(e.category, "variable") && !string.Equals(e.scope2, ""))
            {
                return string.Equals(e.scope2 + "." + e.name, cand);
            }
            return false;
        }
    }

    internal sealed class FallbackEntryLookup : FSharpFunc<string, FSharpOption<SymEntry>>
    {
        public FSharpList<SymEntry> allEntries;

        internal FallbackEntryLookup(FSharpList<SymEntry> allEntries)
        {
            this.allEntries = allEntries;
        }

        /// <summary>
        /// Returns the first matching variable in list order, or None.
        /// </summary>
        public override FSharpOption<SymEntry> Invoke(string cand)
        {
            return ListModule.TryFind<SymEntry>(new VariableSymbolMatcher(cand), allEntries);
        }
    }

    /// <summary>
    /// A key matches when it equals the candidate either as written or after NormalizeReference.
    /// Only the key is normalised, so the candidate must already be in the form to compare.
    /// </summary>
    internal sealed class CandidateKeyMatcher : FSharpFunc<string, bool>
    {
        public string cand;

        internal CandidateKeyMatcher(string cand)
        {
            this.cand = cand;
        }

        public override bool Invoke(string k)
        {
            if (string.Equals(k, cand))
            {
                return true;
            }
            return string.Equals(NormalizeReference(k), cand);
        }
    }

    internal sealed class WorkReferenceMatcher : FSharpFunc<IrWork, bool>
    {
        public ControlProjectIr ir;
        public string cand;

        internal WorkReferenceMatcher(ControlProjectIr ir, string cand)
        {
            this.ir = ir;
            this.cand = cand;
        }

        /// <summary>
        /// True when any of the keys WorkLookupKeys produces for this work matches the candidate.
        /// </summary>
        public override bool Invoke(IrWork w)
        {
            return ListModule.Exists<string>(new CandidateKeyMatcher(cand), WorkLookupKeys(ir, w));
        }
    }

    internal sealed class WorkForRefLookup : FSharpFunc<string, FSharpOption<IrWork>>
    {
        public ControlProjectIr ir;
        public FSharpList<IrWork> orderedWorksForRef;

        internal WorkForRefLookup(ControlProjectIr ir, FSharpList<IrWork> orderedWorksForRef)
        {
            this.ir = ir;
            this.orderedWorksForRef = orderedWorksForRef;
        }

        /// <summary>
        /// Scans the works in the order given, so when a candidate fits several works the one
        /// earliest in orderedWorksForRef is returned.
        /// </summary>
        public override FSharpOption<IrWork> Invoke(string cand)
        {
            return ListModule.TryFind<IrWork>(new WorkReferenceMatcher(ir, cand), orderedWorksForRef);
        }
    }

    /// <summary>
    /// Same raw-or-normalised key rule as CandidateKeyMatcher, used for flow-less aliases.
    /// </summary>
    internal sealed class CandidateNameMatcher : FSharpFunc<string, bool>
    {
        public string cand;

        internal CandidateNameMatcher(string cand)
        {
            this.cand = cand;
        }

        public override bool Invoke(string k)
        {
            if (string.Equals(k, cand))
            {
                return true;
            }
            return string.Equals(NormalizeReference(k), cand);
        }
    }

    internal sealed class WorkNameMatcher : FSharpFunc<IrWork, bool>
    {
        public string cand;

        internal WorkNameMatcher(string cand)
        {
            this.cand = cand;
        }

        /// <summary>
        /// True when any alias from WorkFlowlessAliases matches the candidate as written or after
        /// normalisation.
        /// </summary>
        public override bool Invoke(IrWork w)
        {
            return ListModule.Exists<string>(new CandidateNameMatcher(cand), WorkFlowlessAliases(w));
        }
    }
}
