/*
 * Builds F# function objects that the IR code generator passes to F# list and set operations to
 * pick out interlocks, calls and edge groups tied to global token references or to a given work.
 * Each class stores the state it needs in public fields set by its constructor, and Invoke applies
 * the test to one element. Every expression test goes through ReferencesAnyTarget with the
 * captured globalTokRefs set. EdgeGroupSourceSorter combines EndpointNotOriginFilter and
 * EndpointRefSelector2 to keep and order an edge group's sources, while TransferEdgeMatcher uses
 * WorkTargetMatcher to test an edge group's targets.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Melronor.Core;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
namespace Melronor.Codegen;

public static partial class TypedPlcIr
{
    /// <summary>
    /// Predicate over interlock pairs; only the expression in Item2 decides, and the interlock spec
    /// in Item1 is ignored.
    /// </summary>
    [Serializable]
    internal sealed class GlobalTokenRefFilter : FSharpFunc<Tuple<IrInterlockSpec, ScalarExpression>, bool>
    {
        public FSharpSet<string> globalTokRefs;

        internal GlobalTokenRefFilter(FSharpSet<string> globalTokRefs)
        {
            this.globalTokRefs = globalTokRefs;
        }

        public override bool Invoke(Tuple<IrInterlockSpec, ScalarExpression> tupledArg)
        {
            ScalarExpression expression = tupledArg.Item2;
            return ReferencesAnyTarget(globalTokRefs, expression);
        }
    }

    [Serializable]
    internal sealed class CompiledCallMatcher : FSharpFunc<IrCallSpec, bool>
    {
        public Dictionary<string, ScalarExpression> compiledCallWhenMap;
        public Dictionary<string, ScalarExpression> compiledCallWhileMap;
        public Dictionary<string, ScalarExpression> compiledCallIlkMap;
        public FSharpSet<string> globalTokRefs;

        internal CompiledCallMatcher(
            Dictionary<string, ScalarExpression> compiledCallWhenMap,
            Dictionary<string, ScalarExpression> compiledCallWhileMap,
            Dictionary<string, ScalarExpression> compiledCallIlkMap,
            FSharpSet<string> globalTokRefs)
        {
            this.compiledCallWhenMap = compiledCallWhenMap;
            this.compiledCallWhileMap = compiledCallWhileMap;
            this.compiledCallIlkMap = compiledCallIlkMap;
            this.globalTokRefs = globalTokRefs;
        }

        public override bool Invoke(IrCallSpec cb)
        {
            ScalarExpression expression;
            // The when, while and interlock maps are checked in that order, all keyed by CallId,
            // and the first expression that matches ends the search; a call id missing from all
            // three maps gives false.
            if (compiledCallWhenMap.TryGetValue(cb.CallId, out expression) && ReferencesAnyTarget(globalTokRefs, expression))
            {
                return true;
            }
            if (compiledCallWhileMap.TryGetValue(cb.CallId, out expression) && ReferencesAnyTarget(globalTokRefs, expression))
            {
                return true;
            }
            return compiledCallIlkMap.TryGetValue(cb.CallId, out expression) && ReferencesAnyTarget(globalTokRefs, expression);
        }
    }

    [Serializable]
    internal sealed class TokenPrefixMatcher : FSharpFunc<string, bool>
    {
        internal static readonly TokenPrefixMatcher Instance = new TokenPrefixMatcher();

        internal TokenPrefixMatcher()
        {
        }

        public override bool Invoke(string s)
        {
            // Matches "token." only when the character before it is not an ASCII letter, digit,
            // underscore or any character from U+0080 up, so "token.a" and "(token.a" match but
            // "mytoken.a" does not.
            return Regex.IsMatch(s, "(?<![A-Za-z0-9_\\u0080-\\uFFFF])token\\.");
        }
    }

    [Serializable]
    internal sealed class EndpointRefSelector2 : FSharpFunc<EndpointItem, string>
    {
        internal static readonly EndpointRefSelector2 Instance = new EndpointRefSelector2();

        internal EndpointRefSelector2()
        {
        }

        public override string Invoke(EndpointItem s)
        {
            return s.Ref;
        }
    }

    [Serializable]
    internal sealed class EndpointNotOriginFilter : FSharpFunc<EndpointItem, bool>
    {
        public Dictionary<string, string> wTokenRoot;
        public FSharpMap<string, IrWork> byWorkId;
        public IrWork w;

        internal EndpointNotOriginFilter(Dictionary<string, string> wTokenRoot, FSharpMap<string, IrWork> byWorkId, IrWork w)
        {
            this.wTokenRoot = wTokenRoot;
            this.byWorkId = byWorkId;
            this.w = w;
        }

        /// <summary>
        /// Keeps a source only when all hold: its role is not DropRole, it is not the work w
        /// itself, it has an entry in wTokenRoot, and the work it names is not an origin work.
        /// </summary>
        public override bool Invoke(EndpointItem s)
        {
            EndpointRole role = s.Role;
            if (!role.Equals(EndpointRole.DropRole, LanguagePrimitives.GenericEqualityComparer)
                && !string.Equals(s.Ref, w.Id)
                && wTokenRoot.ContainsKey(s.Ref))
            {
                // The FSharpMap indexer throws KeyNotFoundException if a Ref found in wTokenRoot
                // has no entry in byWorkId.
                return !byWorkId[s.Ref].IsOriginWork;
            }
            return false;
        }
    }

    [Serializable]
    internal sealed class EdgeGroupSourceSorter : FSharpFunc<IrEdgeGroup, FSharpOption<Tuple<IrEdgeGroup, FSharpList<EndpointItem>>>>
    {
        public Dictionary<string, string> wTokenRoot;
        public FSharpMap<string, IrWork> byWorkId;
        public IrWork w;

        internal EdgeGroupSourceSorter(Dictionary<string, string> wTokenRoot, FSharpMap<string, IrWork> byWorkId, IrWork w)
        {
            this.wTokenRoot = wTokenRoot;
            this.byWorkId = byWorkId;
            this.w = w;
        }

        public override FSharpOption<Tuple<IrEdgeGroup, FSharpList<EndpointItem>>> Invoke(IrEdgeGroup ed)
        {
            // Filtering runs first, then the surviving sources are ordered by Ref; SortBy is
            // stable, so sources with equal Ref keep their order.
            FSharpList<EndpointItem> sources = ListModule.SortBy<EndpointItem, string>(
                EndpointRefSelector2.Instance,
                ListModule.Filter<EndpointItem>(new EndpointNotOriginFilter(wTokenRoot, byWorkId, w), ed.Sources));
            if (sources.IsEmpty)
            {
                // A null FSharpOption is None, so an edge group whose sources were all filtered
                // out yields no result.
                return null;
            }
            return FSharpOption<Tuple<IrEdgeGroup, FSharpList<EndpointItem>>>.Some(
                new Tuple<IrEdgeGroup, FSharpList<EndpointItem>>(ed, sources));
        }
    }

    [Serializable]
    internal sealed class WorkTargetMatcher : FSharpFunc<EndpointItem, bool>
    {
        public IrWork w;

        internal WorkTargetMatcher(IrWork w)
        {
            this.w = w;
        }

        public override bool Invoke(EndpointItem t)
        {
            // string.Equals is ordinal and case-sensitive, so a target matches only when its Ref
            // equals the work id exactly.
            return string.Equals(t.Ref, w.Id);
        }
    }

    [Serializable]
    internal sealed class TransferEdgeMatcher : FSharpFunc<IrEdgeGroup, bool>
    {
        public IrWork w;

        internal TransferEdgeMatcher(IrWork w)
        {
            this.w = w;
        }

        public override bool Invoke(IrEdgeGroup ed)
        {
            // A group counts only if it is a transfer, is not a self cycle, and at least one of
            // its targets names w.
            if (ed.IsTransfer && !ed.IsSelfCycle)
            {
                return ListModule.Exists<EndpointItem>(new WorkTargetMatcher(w), ed.Targets);
            }
            return false;
        }
    }
}
