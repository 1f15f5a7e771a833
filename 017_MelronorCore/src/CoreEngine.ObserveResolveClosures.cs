/*
 * Closure objects that the core engine hands to F# list functions while it resolves observe
 * references inside parsed systems and works out the types of guard operands.
 * ResolveSystemObservesClosure is mapped with an index over the systems. For each system it builds
 * a ResolveObserveClosure, which is mapped with an index over that system's observes and looks up
 * each observe's origin tokens by the (system index, observe index) pair. Both closures receive
 * the same normalizedSystems cell, origin map and diagnostic list instances, so every call further
 * down sees the same shared objects. The remaining classes are small predicates, projections and
 * curried wrappers passed to ListModule and similar helpers.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class CoreEngine
{
    /// <summary>
    /// Last stage of a three-argument curried string function: it forwards the final string to the
    /// wrapped function and returns that result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class Format3AltThird : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> inner;

        internal Format3AltThird(FSharpFunc<string, string> inner)
        {
            this.inner = inner;
        }

        public override string Invoke(string arg)
        {
            return inner.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class Format3AltSecond : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> inner;

        internal Format3AltSecond(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            // Applies the second argument and wraps the returned one-argument function in
            // Format3AltThird, so every stage of the chain is one of these serializable closure
            // types.
            FSharpFunc<string, string> next = inner.Invoke(arg);
            return new Format3AltThird(next);
        }
    }

    /// <summary>
    /// Entry of the three-stage wrapper: calling it with a, then b, then c passes through
    /// Format3AltSecond and Format3AltThird and yields inner(a)(b)(c).
    /// </summary>
    [Serializable]
    internal sealed class Format3AltFirst : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner;

        internal Format3AltFirst(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            this.inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = inner.Invoke(arg);
            return new Format3AltSecond(next);
        }
    }

    /// <summary>
    /// Last stage of the two-argument wrapper, forwarding its string to the wrapped function.
    /// </summary>
    [Serializable]
    internal sealed class Format2Second : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> inner;

        internal Format2Second(FSharpFunc<string, string> inner)
        {
            this.inner = inner;
        }

        public override string Invoke(string arg)
        {
            return inner.Invoke(arg);
        }
    }

    [Serializable]
    internal sealed class Format2First : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> inner;

        internal Format2First(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            // Applies the first argument and wraps the returned function in Format2Second, so
            // calling with a and then b yields inner(a)(b).
            FSharpFunc<string, string> next = inner.Invoke(arg);
            return new Format2Second(next);
        }
    }

    /// <summary>
    /// Resolver for the observes of one system, built by ResolveSystemObservesClosure with that
    /// system's index, declaration and bound names. The constructor sets every field once.
    /// </summary>
    [Serializable]
    internal sealed class ResolveObserveClosure : OptimizedClosures.FSharpFunc<int, ObserveDecl, ObserveDecl>
    {
        public bool recoverOnError;
        public List<Diagnostic> syntaxDiags;
        public string projName;
        /// <summary>
        /// Read through .contents inside Invoke, so the system list used is whatever the cell holds
        /// when each observe is resolved, not when the closure was built.
        /// </summary>
        public FSharpRef<FSharpList<SystemDecl>> normalizedSystems;
        public SdfDocument rawSdf;
        /// <summary>
        /// Keyed by (system index, observe index); each value pairs a flag with the observe's
        /// source tokens.
        /// </summary>
        public FSharpMap<Tuple<int, int>, Tuple<bool, Tok[]>> observeOrigins;
        public int systemIndex;
        public SystemDecl system;
        public FSharpList<string> sysBoundNames;

        internal ResolveObserveClosure(bool recoverOnError, List<Diagnostic> syntaxDiags, string projName, FSharpRef<FSharpList<SystemDecl>> normalizedSystems, SdfDocument rawSdf, FSharpMap<Tuple<int, int>, Tuple<bool, Tok[]>> observeOrigins, int systemIndex, SystemDecl system, FSharpList<string> sysBoundNames)
        {
            this.recoverOnError = recoverOnError;
            this.syntaxDiags = syntaxDiags;
            this.projName = projName;
            this.normalizedSystems = normalizedSystems;
            this.rawSdf = rawSdf;
            this.observeOrigins = observeOrigins;
            this.systemIndex = systemIndex;
            this.system = system;
            this.sysBoundNames = sysBoundNames;
        }

        /// <summary>
        /// True for a token whose value is the word variable and whose kind is not STR, so a quoted
        /// "variable" counts as an ordinary name segment.
        /// </summary>
        private static bool isVariableKeyword(Tok token)
        {
            return !string.Equals(token.Kind, "STR") && string.Equals(token.Val, "variable");
        }

        public override ObserveDecl Invoke(int observeIndex, ObserveDecl observe)
        {
            // An observe with no recorded origin is returned as it is, and nothing is resolved or
            // reported for it.
            FSharpOption<Tuple<bool, Tok[]>> origin = MapModule.TryFind(new Tuple<int, int>(systemIndex, observeIndex), observeOrigins);
            if (origin == null)
            {
                return observe;
            }

            Tok[] tokens = origin.Value.Item2;
            bool fromOrigin = origin.Value.Item1;

            FSharpOption<Tuple<FSharpList<SystemDecl>, Tok>> target = null;
            // A null result from the segment split leaves target unset, which sends the observe
            // down the diq path.
            FSharpOption<FSharpList<Tok>> segments = observeReferenceSegments(tokens);
            if (segments != null)
            {
                FSharpList<Tok> parts = segments.Value;
                int count = parts.Length;
                // Two segments with the keyword first, such as variable Speed, target only the
                // current system, paired with the name token.
                if (count == 2 && isVariableKeyword(parts[0]))
                {
                    target = FSharpOption<Tuple<FSharpList<SystemDecl>, Tok>>.Some(
                        new Tuple<FSharpList<SystemDecl>, Tok>(FSharpList<SystemDecl>.Cons(system, FSharpList<SystemDecl>.Empty), parts[1]));
                }
                else if (count == 3 && !isVariableKeyword(parts[1]))
                {
                    // Three segments whose middle one is not the keyword, such as A B C, search
                    // all normalized systems for those named by the first segment. The filtered
                    // list may be empty or may hold several systems, and the third token is the
                    // member looked up.
                    target = FSharpOption<Tuple<FSharpList<SystemDecl>, Tok>>.Some(
                        new Tuple<FSharpList<SystemDecl>, Tok>(ListModule.Filter(new SystemHasName(observeSegmentName(parts[0])), normalizedSystems.contents), parts[2]));
                }
            }

            // Any other segment count, or a shape that fits neither rule, goes to diq with the raw
            // document and bound names. Only an observe with a built target goes to diu.
            if (target == null)
            {
                return diq(recoverOnError, syntaxDiags, projName, rawSdf, systemIndex, system, sysBoundNames, observe, tokens, fromOrigin, null);
            }
            return diu(recoverOnError, syntaxDiags, projName, system, observe, tokens, fromOrigin, target, null);
        }
    }

    /// <summary>
    /// Maps each system by index to a new SystemDecl whose Observes list has been run through
    /// ResolveObserveClosure. Every other field is carried over as it is.
    /// </summary>
    [Serializable]
    internal sealed class ResolveSystemObservesClosure : OptimizedClosures.FSharpFunc<int, SystemDecl, SystemDecl>
    {
        public bool recoverOnError;
        public List<Diagnostic> syntaxDiags;
        /// <summary>
        /// Read by system index. The second item of each entry is the list that is filtered into
        /// the bound names.
        /// </summary>
        public List<Tuple<string, FSharpList<string>>> systemIndexNames;
        public string projName;
        public FSharpRef<FSharpList<SystemDecl>> normalizedSystems;
        public SdfDocument rawSdf;
        public FSharpMap<Tuple<int, int>, Tuple<bool, Tok[]>> observeOrigins;

        internal ResolveSystemObservesClosure(bool recoverOnError, List<Diagnostic> syntaxDiags, List<Tuple<string, FSharpList<string>>> systemIndexNames, string projName, FSharpRef<FSharpList<SystemDecl>> normalizedSystems, SdfDocument rawSdf, FSharpMap<Tuple<int, int>, Tuple<bool, Tok[]>> observeOrigins)
        {
            this.recoverOnError = recoverOnError;
            this.syntaxDiags = syntaxDiags;
            this.systemIndexNames = systemIndexNames;
            this.projName = projName;
            this.normalizedSystems = normalizedSystems;
            this.rawSdf = rawSdf;
            this.observeOrigins = observeOrigins;
        }

        public override SystemDecl Invoke(int systemIndex, SystemDecl system)
        {
            // A system index past the end of the list, such as index 5 when there are 3 entries,
            // gets an empty bound-name list instead of an out-of-range read.
            FSharpList<string> boundNames = systemIndex < systemIndexNames.Count
                ? ListModule.Filter(ForAllSelector.Instance, systemIndexNames[systemIndex].Item2)
                : FSharpList<string>.Empty;

            // A new declaration is built, and the given one is not changed.
            return new SystemDecl(
                system.Uid,
                system.Name,
                system.Kind,
                system.Dimensions,
                system.Variables,
                ListModule.MapIndexed(new ResolveObserveClosure(recoverOnError, syntaxDiags, projName, normalizedSystems, rawSdf, observeOrigins, systemIndex, system, boundNames), system.Observes),
                system.Apis,
                system.Works,
                system.UnrolledWorks,
                system.Flows,
                system.Links,
                system.Mutexes,
                system.ZoneMutexes);
        }
    }

    /// <summary>
    /// Accepts a pair whose first item is 2 or lower: (2, 7) passes and (3, 0) does not.
    /// </summary>
    [Serializable]
    internal sealed class IsPreferredPriority : FSharpFunc<Tuple<int, int>, bool>
    {
        internal IsPreferredPriority()
        {
        }

        public override bool Invoke(Tuple<int, int> candidate)
        {
            return candidate.Item1 <= 2;
        }

        internal static readonly IsPreferredPriority Instance = new IsPreferredPriority();
    }

    [Serializable]
    internal sealed class CandidatePriority : FSharpFunc<Tuple<int, int>, int>
    {
        internal CandidatePriority()
        {
        }

        /// <summary>
        /// Returns the first item of the pair as its key.
        /// </summary>
        public override int Invoke(Tuple<int, int> candidate)
        {
            return candidate.Item1;
        }

        internal static readonly CandidatePriority Instance = new CandidatePriority();
    }

    /// <summary>
    /// Matches pairs whose first item equals the captured number exactly.
    /// </summary>
    [Serializable]
    internal sealed class HasPriority : FSharpFunc<Tuple<int, int>, bool>
    {
        public int priority;

        internal HasPriority(int priority)
        {
            this.priority = priority;
        }

        public override bool Invoke(Tuple<int, int> candidate)
        {
            return candidate.Item1 == priority;
        }
    }

    /// <summary>
    /// Projects a token to its full range as one tuple of (line, column, end line, end column).
    /// </summary>
    [Serializable]
    internal sealed class TokenRangeA : FSharpFunc<Tok, Tuple<int, int, int, int>>
    {
        internal TokenRangeA()
        {
        }

        public override Tuple<int, int, int, int> Invoke(Tok token)
        {
            return new Tuple<int, int, int, int>(token.Line, token.Column, token.EndLine, token.EndColumn);
        }

        internal static readonly TokenRangeA Instance = new TokenRangeA();
    }

    /// <summary>
    /// Case-sensitive ordinal match of a variable's name against the captured name.
    /// </summary>
    [Serializable]
    internal sealed class VariableHasNameAlt : FSharpFunc<VariableDecl, bool>
    {
        public string name;

        internal VariableHasNameAlt(string name)
        {
            this.name = name;
        }

        public override bool Invoke(VariableDecl variable)
        {
            return string.Equals(variable.Name, name);
        }
    }

    /// <summary>
    /// Tests only the system half of an (index, system) pair, so a search over such pairs keeps the
    /// index next to the match.
    /// </summary>
    [Serializable]
    internal sealed class IndexedSystemHasName : FSharpFunc<Tuple<int, SystemDecl>, bool>
    {
        public string name;

        internal IndexedSystemHasName(string name)
        {
            this.name = name;
        }

        public override bool Invoke(Tuple<int, SystemDecl> indexedSystem)
        {
            SystemDecl owner = indexedSystem.Item2;
            return string.Equals(owner.Name, name);
        }
    }

    /// <summary>
    /// Builds (index, system) pairs of the shape that IndexedSystemHasName reads.
    /// </summary>
    [Serializable]
    internal sealed class PairSystemWithIndex : OptimizedClosures.FSharpFunc<int, SystemDecl, Tuple<int, SystemDecl>>
    {
        internal PairSystemWithIndex()
        {
        }

        public override Tuple<int, SystemDecl> Invoke(int index, SystemDecl owner)
        {
            return new Tuple<int, SystemDecl>(index, owner);
        }

        internal static readonly PairSystemWithIndex Instance = new PairSystemWithIndex();
    }

    /// <summary>
    /// Tests only the observe half of an (index, observe) pair, matched case-sensitively by name.
    /// </summary>
    [Serializable]
    internal sealed class IndexedObserveHasName : FSharpFunc<Tuple<int, ObserveDecl>, bool>
    {
        public string name;

        internal IndexedObserveHasName(string name)
        {
            this.name = name;
        }

        public override bool Invoke(Tuple<int, ObserveDecl> indexedObserve)
        {
            ObserveDecl observe = indexedObserve.Item2;
            return string.Equals(observe.Name, name);
        }
    }

    /// <summary>
    /// Builds (index, observe) pairs of the shape that IndexedObserveHasName reads.
    /// </summary>
    [Serializable]
    internal sealed class PairObserveWithIndex : OptimizedClosures.FSharpFunc<int, ObserveDecl, Tuple<int, ObserveDecl>>
    {
        internal PairObserveWithIndex()
        {
        }

        public override Tuple<int, ObserveDecl> Invoke(int index, ObserveDecl observe)
        {
            return new Tuple<int, ObserveDecl>(index, observe);
        }

        internal static readonly PairObserveWithIndex Instance = new PairObserveWithIndex();
    }

    /// <summary>
    /// Takes the segments of a guard operand and returns its arithmetic type paired with a
    /// qualified flag. It returns null when the shape is not recognized or no type is found.
    /// </summary>
    [Serializable]
    internal sealed class GuardOperandType : FSharpFunc<FSharpList<Tok>, FSharpOption<Tuple<GuardArithmeticType, bool>>>
    {
        public FSharpMap<Tuple<int, int>, Tuple<bool, Tok[]>> observeOrigins;
        public SdfDocument rawSdf;
        public int systemIndex;
        public SystemDecl system;
        public FSharpList<string> boundNames;

        internal GuardOperandType(FSharpMap<Tuple<int, int>, Tuple<bool, Tok[]>> observeOrigins, SdfDocument rawSdf, int systemIndex, SystemDecl system, FSharpList<string> boundNames)
        {
            this.observeOrigins = observeOrigins;
            this.rawSdf = rawSdf;
            this.systemIndex = systemIndex;
            this.system = system;
            this.boundNames = boundNames;
        }

        /// <summary>
        /// Returns null for a missing type and otherwise attaches the qualified flag.
        /// </summary>
        private static FSharpOption<Tuple<GuardArithmeticType, bool>> withQualifier(FSharpOption<GuardArithmeticType> type, bool qualified)
        {
            if (type == null)
            {
                return null;
            }
            return FSharpOption<Tuple<GuardArithmeticType, bool>>.Some(new Tuple<GuardArithmeticType, bool>(type.Value, qualified));
        }

        public override FSharpOption<Tuple<GuardArithmeticType, bool>> Invoke(FSharpList<Tok> parts)
        {
            int count = parts.Length;
            // A single IDENT segment that is one of the bound names is typed IntOperand straight
            // away with the flag set, before any lookup runs.
            if (count == 1)
            {
                Tok single = parts[0];
                bool isName = string.Equals(single.Kind, "IDENT") && isKnownNameToken(single);
                if (isName && listContains<string>(single.Val, single.Val, boundNames))
                {
                    return FSharpOption<Tuple<GuardArithmeticType, bool>>.Some(new Tuple<GuardArithmeticType, bool>(GuardArithmeticType.IntOperand, true));
                }
                if (isName)
                {
                    // Any other single known name is looked up through djr with this system's
                    // index, and the flag is false.
                    return withQualifier(djr(observeOrigins, rawSdf, systemIndex, system, single.Val), false);
                }
                return null;
            }

            if (count == 2)
            {
                Tok first = parts[0];
                Tok second = parts[1];
                // The form "variable <name>" takes the variable's type from the current system.
                // The keyword check here uses Kind IDENT, unlike the STR check used for observe
                // rvelteria.
                if (string.Equals(first.Kind, "IDENT") && string.Equals(first.Val, "variable") && isKnownNameToken(second))
                {
                    // For example, variable Level gives the type that djo returns for Level on the
                    // current system, with the flag true.
                    return withQualifier(djo(system, observeSegmentName(second)), true);
                }
                // Two plain name segments, such as Tank Level: the first segment names a system
                // looked up in the raw document, and the second names the member.
                if (isKnownNameToken(first) && isKnownNameToken(second))
                {
                    FSharpOption<GuardArithmeticType> type = null;
                    FSharpOption<Tuple<int, SystemDecl>> found = djp(rawSdf, observeSegmentName(first));
                    if (found != null)
                    {
                        int ownerIndex = found.Value.Item1;
                        SystemDecl owner = found.Value.Item2;
                        // Only a system with no dimensions is looked into. A dimensioned owner, or
                        // no owner at all, leaves the type null, and withQualifier then returns
                        // null.
                        if (owner.Dimensions.IsEmpty)
                        {
                            type = djr(observeOrigins, rawSdf, ownerIndex, owner, observeSegmentName(second));
                        }
                    }
                    return withQualifier(type, true);
                }
            }

            // Any count other than one or two, including an empty list, gives null. So does a
            // two-segment shape that fits neither rule.
            return null;
        }
    }

    /// <summary>
    /// Projects a token to its start position as (line, column).
    /// </summary>
    [Serializable]
    internal sealed class TokenStartA : FSharpFunc<Tok, Tuple<int, int>>
    {
        internal TokenStartA()
        {
        }

        public override Tuple<int, int> Invoke(Tok token)
        {
            return new Tuple<int, int>(token.Line, token.Column);
        }

        internal static readonly TokenStartA Instance = new TokenStartA();
    }

    /// <summary>
    /// Same full-range projection as TokenRangeA: (line, column, end line, end column).
    /// </summary>
    [Serializable]
    internal sealed class TokenRangeB : FSharpFunc<Tok, Tuple<int, int, int, int>>
    {
        internal TokenRangeB()
        {
        }

        public override Tuple<int, int, int, int> Invoke(Tok token)
        {
            return new Tuple<int, int, int, int>(token.Line, token.Column, token.EndLine, token.EndColumn);
        }

        internal static readonly TokenRangeB Instance = new TokenRangeB();
    }

    /// <summary>
    /// Start position of a token as (line, column).
    /// </summary>
    [Serializable]
    internal sealed class TokenStartB : FSharpFunc<Tok, Tuple<int, int>>
    {
        internal TokenStartB()
        {
        }

        public override Tuple<int, int> Invoke(Tok token)
        {
            return new Tuple<int, int>(token.Line, token.Column);
        }

        internal static readonly TokenStartB Instance = new TokenStartB();
    }

    /// <summary>
    /// Full range of a token as (line, column, end line, end column).
    /// </summary>
    [Serializable]
    internal sealed class TokenRangeC : FSharpFunc<Tok, Tuple<int, int, int, int>>
    {
        internal TokenRangeC()
        {
        }

        public override Tuple<int, int, int, int> Invoke(Tok token)
        {
            return new Tuple<int, int, int, int>(token.Line, token.Column, token.EndLine, token.EndColumn);
        }

        internal static readonly TokenRangeC Instance = new TokenRangeC();
    }

    /// <summary>
    /// Exact, case-sensitive match of a flow's name against the captured string.
    /// </summary>
    [Serializable]
    internal sealed class FlowHasName : FSharpFunc<FlowDecl, bool>
    {
        public string fn;

        internal FlowHasName(string fn)
        {
            this.fn = fn;
        }

        public override bool Invoke(FlowDecl f)
        {
            return string.Equals(f.Name, fn);
        }
    }

    /// <summary>
    /// Exact, case-sensitive match of a work's name against the captured leaf.
    /// </summary>
    [Serializable]
    internal sealed class WorkHasName : FSharpFunc<WorkDecl, bool>
    {
        public string leaf;

        internal WorkHasName(string leaf)
        {
            this.leaf = leaf;
        }

        public override bool Invoke(WorkDecl w)
        {
            return string.Equals(w.Name, leaf);
        }
    }

    [Serializable]
    internal sealed partial class ObserveMatchesTarget : FSharpFunc<ObserveDecl, bool>
    {
        /// <summary>
        /// Target system, leaf name, optional string and flow path, all set by the constructor for
        /// this predicate over observes.
        /// </summary>
        public SystemDecl target;
        public string leaf;
        public FSharpOption<string> fOpt;
        public string flowPath;

        internal ObserveMatchesTarget(SystemDecl target, string leaf, FSharpOption<string> fOpt, string flowPath)
        {
            this.target = target;
            this.leaf = leaf;
            this.fOpt = fOpt;
            this.flowPath = flowPath;
        }
    }
}
