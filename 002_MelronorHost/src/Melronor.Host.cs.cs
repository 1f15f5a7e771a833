/*
 * Small function objects that the HostIntake intake logic passes around as F# functions. Each type
 * stores the values it needs in public fields set by its constructor and answers one question in
 * Invoke. They fall into a few groups: inclusive span tests over (start, end) pairs; matchers that
 * compare authoring works, calls, endpoints, edge groups and sheet rows against IR values;
 * predicates that ask whether a line carries a nearby rule comment; and a two-stage recorder that
 * appends line facts to a shared list. Many of them hand the real work to HostIntake static
 * helpers such as MatchesEdgeGroup, TryGetWorkById, HasNearbyRuleComment, AddLineFact, ReadString
 * and ResolveAlias, so their results follow those helpers. Captured lists, arrays and dictionaries
 * are held by reference, so every object built from the same collection sees the same data.
 */
using System;
using System.Collections.Generic;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.HttpOverrides;
using Microsoft.AspNetCore.ResponseCompression;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.Extensions.Primitives;
using System.Collections.Concurrent;
using System.Text.RegularExpressions;
using Melronor.Core;
using Melronor.Codegen;
using Melronor.Runtime;
using System.Text.Json;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;
using Microsoft.FSharp.Control;

namespace Melronor.Host;

public static partial class HostIntake
{
    /// <summary>
    /// Equality comparer for three-string tuple keys. Items are compared with ordinal,
    /// case-sensitive string.Equals, and a null item equals only another null item. Equal triples
    /// always produce equal hashes, so the comparer can key a Dictionary or HashSet. Both methods
    /// read Item1 to Item3 directly, so a null tuple argument throws NullReferenceException instead
    /// of comparing.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Closure)]
    [global::System.Serializable]
    [global::System.Runtime.CompilerServices.SpecialName]
    [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
    internal sealed class TripleKeyComparer : global::System.Collections.Generic.IEqualityComparer<global::System.Tuple<string, string, string>>
    {
        /// <summary>
        /// Folds the three item hashes with hash * 33 XOR next, written as (hash &lt;&lt; 5) +
        /// hash. A null item contributes 0. For example, item hashes 1, 2 and 3 give 1, then 33 ^ 2
        /// = 35, then 1155 ^ 3 = 1152. Shifts and additions wrap silently on overflow in the
        /// default unchecked context, which is harmless for a hash.
        /// </summary>
        int global::System.Collections.Generic.IEqualityComparer<global::System.Tuple<string, string, string>>.GetHashCode(global::System.Tuple<string, string, string> x)
        {
            var first = x.Item1;
            var second = x.Item2;
            var third = x.Item3;
            var hash = first == null ? 0 : first.GetHashCode();
            hash = ((hash << 5) + hash) ^ (second == null ? 0 : second.GetHashCode());
            return ((hash << 5) + hash) ^ (third == null ? 0 : third.GetHashCode());
        }

        /// <summary>
        /// Compares position by position and stops at the first differing item. Swapping two items
        /// therefore makes the triples unequal, which matches the hash, since the hash also depends
        /// on item order.
        /// </summary>
        bool global::System.Collections.Generic.IEqualityComparer<global::System.Tuple<string, string, string>>.Equals(global::System.Tuple<string, string, string> x, global::System.Tuple<string, string, string> y)
        {
            var firstX = x.Item1;
            var secondX = x.Item2;
            var thirdX = x.Item3;
            var firstY = y.Item1;
            var secondY = y.Item2;
            return string.Equals(firstX, firstY)!=false && string.Equals(secondX, secondY)!=false && string.Equals(thirdX, y.Item3)!=false;
        }
    }

    /// <summary>
    /// Inclusive containment test for a (start, end) pair against the captured Target. With Target
    /// 5, the pair (5, 9) matches and (6, 9) does not. A pair whose start is greater than its end
    /// never matches.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ApiSpanMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<int, int>, bool>
    {
        public int Target;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ApiSpanMatcher(int target)
        {
            this.Target = target;
        }

        public override bool Invoke(global::System.Tuple<int, int> tupledArg)
        {
            var start = tupledArg.Item1;
            var end = tupledArg.Item2;
            return start <= Target && Target <= end;
        }
    }

    /// <summary>
    /// Selects authoring works whose system name equals the captured IR work's SystemName and whose
    /// name equals its SourceName. Both comparisons are ordinal, and both must hold.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AuthoringWorkFilter : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.AuthoringWork, bool>
    {
        public global::Melronor.Ir.IrWork Work;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal AuthoringWorkFilter(global::Melronor.Ir.IrWork work)
        {
            this.Work = work;
        }

        public override bool Invoke(global::Melronor.Core.AuthoringWork a)
        {
            return string.Equals(a.systemName, Work.SystemName)!=false && string.Equals(a.name, Work.SourceName)!=false;
        }
    }

    /// <summary>
    /// Looser than AuthoringWorkFilter: only the flow name is compared. Works from different
    /// systems or with different names all match if they share the IR work's FlowName.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AuthoringWorkFinder : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.AuthoringWork, bool>
    {
        public global::Melronor.Ir.IrWork Work;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal AuthoringWorkFinder(global::Melronor.Ir.IrWork work)
        {
            this.Work = work;
        }

        public override bool Invoke(global::Melronor.Core.AuthoringWork a)
        {
            return string.Equals(a.flowName, Work.FlowName);
        }
    }

    /// <summary>
    /// Maps an authoring call to an optional pair of offsets. It passes the call's sourceRange and
    /// the two captured dictionaries to HostIntake.FindSpanOffsets and returns that Option
    /// unchanged. The dictionaries are shared by reference with whoever built them, so any later
    /// changes to them affect every lookup through this object.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallSpanMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.AuthoringCall, global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<int, int>>>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.Dictionary<global::System.Tuple<int, int>, int> startAt;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.Dictionary<global::System.Tuple<int, int>, int> endAt;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal CallSpanMapper(global::System.Collections.Generic.Dictionary<global::System.Tuple<int, int>, int> startAt, global::System.Collections.Generic.Dictionary<global::System.Tuple<int, int>, int> endAt)
        {
            this.startAt = startAt;
            this.endAt = endAt;
        }

        public override global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<int, int>> Invoke(global::Melronor.Core.AuthoringCall c)
        {
            var range = c.sourceRange;
            return HostIntake.FindSpanOffsets(startAt, endAt, range);
        }
    }

    /// <summary>
    /// Same inclusive test as ApiSpanMatcher: the pair (sl, el) matches when sl &lt;= Target &lt;=
    /// el. Both ends count as inside.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallSpanContains : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<int, int>, bool>
    {
        public int Target;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal CallSpanContains(int target)
        {
            this.Target = target;
        }

        public override bool Invoke(global::System.Tuple<int, int> tupledArg)
        {
            var sl = tupledArg.Item1;
            var el = tupledArg.Item2;
            return sl <= Target && Target <= el;
        }
    }

    /// <summary>
    /// Matches an authoring call to an IR call binding when the call's order equals the binding's
    /// CallIndex. This is a plain equality test, so duplicate orders would all match.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CallBindingMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.AuthoringCall, bool>
    {
        public global::Melronor.Ir.IrCallSpec binding;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal CallBindingMatcher(global::Melronor.Ir.IrCallSpec binding)
        {
            this.binding = binding;
        }

        public override bool Invoke(global::Melronor.Core.AuthoringCall c)
        {
            return c.order == binding.CallIndex;
        }
    }

    /// <summary>
    /// Gives the display source name for an endpoint. Exit-role endpoints are named by the literal
    /// "exit" and skip the work lookup entirely. Any other endpoint is resolved through its Ref in
    /// workById.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EndpointSourceNameMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, global::Microsoft.FSharp.Core.FSharpOption<string>>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.IrWork> workById;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal EndpointSourceNameMapper(global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.IrWork> workById)
        {
            this.workById = workById;
        }

        public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::Melronor.Core.EndpointItem item)
        {
            var role = item.Role;
            // Role is compared with F# structural equality, so any ExitRole value counts
            // regardless of object identity.
            if (role.Equals(global::Melronor.Core.EndpointRole.ExitRole, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer))
            {
                return global::Microsoft.FSharp.Core.FSharpOption<string>.Some("exit");
            }
            // A Ref that is not in workById gives None here, so the endpoint maps to None instead
            // of throwing.
            var found = HostIntake.TryGetWorkById(workById, item.Ref);
            if (found != null)
            {
                var w = found.Value;
                return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(w.SourceName);
            }
            // A null FSharpOption is F#'s None, which collection functions such as choose treat as
            // "skip this item".
            return null;
        }
    }

    /// <summary>
    /// Resolves an endpoint's Ref to its IR work through TryGetWorkById. Unlike
    /// EndpointSourceNameMapper, there is no exit-role shortcut, so exit endpoints are looked up
    /// like any other.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EndpointWorkLookup : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.EndpointItem, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork>>
    {
        public global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.IrWork> workById;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal EndpointWorkLookup(global::System.Collections.Generic.Dictionary<string, global::Melronor.Ir.IrWork> workById)
        {
            this.workById = workById;
        }

        public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Ir.IrWork> Invoke(global::Melronor.Core.EndpointItem s)
        {
            return HostIntake.TryGetWorkById(workById, s.Ref);
        }
    }

    /// <summary>
    /// Tests one edge tuple (descriptor, source set, target set, line) against the captured edge
    /// group, system, sources and targets. It unpacks the tuple and passes an equivalent tuple to
    /// HostIntake.MatchesEdgeGroup, so its answer is exactly that helper's answer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SpanLineMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpSet<string>, global::Microsoft.FSharp.Collections.FSharpSet<string>, int>, bool>
    {
        public global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, int, int, int>> systemSpans;

        public global::Melronor.Ir.IrEdgeGroup edge;

        public global::Microsoft.FSharp.Collections.FSharpSet<string> sources;

        public global::Microsoft.FSharp.Collections.FSharpSet<string> targets;

        public string system;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal SpanLineMatcher(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, int, int, int>> systemSpans, global::Melronor.Ir.IrEdgeGroup edge, global::Microsoft.FSharp.Collections.FSharpSet<string> sources, global::Microsoft.FSharp.Collections.FSharpSet<string> targets, string system)
        {
            this.systemSpans = systemSpans;
            this.edge = edge;
            this.sources = sources;
            this.targets = targets;
            this.system = system;
        }

        public override bool Invoke(global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpSet<string>, global::Microsoft.FSharp.Collections.FSharpSet<string>, int> tupledArg)
        {
            var ed0 = tupledArg.Item1;
            var es0 = tupledArg.Item2;
            var et0 = tupledArg.Item3;
            var el0 = tupledArg.Item4;
            return HostIntake.MatchesEdgeGroup(systemSpans, edge, system, sources, targets, new global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpSet<string>, global::Microsoft.FSharp.Collections.FSharpSet<string>, int>(ed0, es0, et0, el0));
        }
    }

    /// <summary>
    /// Stricter form of SpanLineMatcher. The tuple must satisfy MatchesEdgeGroup, and its source
    /// and target sets must also equal the captured sets.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RelationOpMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpSet<string>, global::Microsoft.FSharp.Collections.FSharpSet<string>, int>, bool>
    {
        public global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, int, int, int>> systemSpans;

        public global::Melronor.Ir.IrEdgeGroup edge;

        public global::Microsoft.FSharp.Collections.FSharpSet<string> sources;

        public global::Microsoft.FSharp.Collections.FSharpSet<string> targets;

        public string system;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal RelationOpMatcher(global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, int, int, int>> systemSpans, global::Melronor.Ir.IrEdgeGroup edge, global::Microsoft.FSharp.Collections.FSharpSet<string> sources, global::Microsoft.FSharp.Collections.FSharpSet<string> targets, string system)
        {
            this.systemSpans = systemSpans;
            this.edge = edge;
            this.sources = sources;
            this.targets = targets;
            this.system = system;
        }

        public override bool Invoke(global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpSet<string>, global::Microsoft.FSharp.Collections.FSharpSet<string>, int> tupledArg)
        {
            var ed0 = tupledArg.Item1;
            var es0 = tupledArg.Item2;
            var et0 = tupledArg.Item3;
            var el0 = tupledArg.Item4;
            // F# set equality is structural, so sets match when they hold the same elements,
            // whatever order they were built in. The && chain calls MatchesEdgeGroup first and
            // compares sets only for tuples that pass it.
            return HostIntake.MatchesEdgeGroup(systemSpans, edge, system, sources, targets, new global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpSet<string>, global::Microsoft.FSharp.Collections.FSharpSet<string>, int>(ed0, es0, et0, el0)) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::Microsoft.FSharp.Collections.FSharpSet<string>>(es0, sources) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::Microsoft.FSharp.Collections.FSharpSet<string>>(et0, targets);
        }
    }

    /// <summary>
    /// Matches a (system, names, int) tuple against one mutual-exclusion pair. The tuple's int item
    /// is ignored.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MutexOpMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpSet<string>, int>, bool>
    {
        public string system;

        public string FirstEndpoint;

        public string SecondEndpoint;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal MutexOpMatcher(string system, string firstEndpoint, string secondEndpoint)
        {
            this.system = system;
            this.FirstEndpoint = firstEndpoint;
            this.SecondEndpoint = secondEndpoint;
        }

        public override bool Invoke(global::System.Tuple<string, global::Microsoft.FSharp.Collections.FSharpSet<string>, int> tupledArg)
        {
            var sys = tupledArg.Item1;
            var names = tupledArg.Item2;
            // An empty system string acts as a wildcard; any other system must equal the captured
            // one. The names set must then equal {FirstEndpoint, SecondEndpoint} exactly. With
            // system "A" and endpoints "x" and "y": ("", {y, x}) matches, ("A", {x}) does not, and
            // ("B", {x, y}) does not. If both endpoints are the same name, the expected set has
            // one element, so only a single-name set matches.
            return !string.Equals(sys, system) && !string.Equals(sys, "") ? false : global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityIntrinsic<global::Microsoft.FSharp.Collections.FSharpSet<string>>(names, new global::Microsoft.FSharp.Collections.FSharpSet<string>((global::System.Collections.Generic.IEnumerable<string>)(global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(FirstEndpoint, global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(SecondEndpoint, global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)))));
        }
    }

    /// <summary>
    /// Per-line predicate that asks HostIntake.HasNearbyRuleComment about one line. It passes the
    /// captured rules and the three arrays unchanged, so its answer depends only on that helper and
    /// on the line number.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CommentedLinePredicate : global::Microsoft.FSharp.Core.FSharpFunc<int, bool>
    {
        public HostIntake.IntakeRules Rules;

        public string[] lines;

        public string[] code;

        public FSharpOption<string>[] comment;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal CommentedLinePredicate(HostIntake.IntakeRules rules, string[] lines, string[] code, global::Microsoft.FSharp.Core.FSharpOption<string>[] comment)
        {
            this.Rules = rules;
            this.lines = lines;
            this.code = code;
            this.comment = comment;
        }

        public override bool Invoke(int line)
        {
            return HostIntake.HasNearbyRuleComment(Rules, lines, code, comment, line);
        }
    }

    /// <summary>
    /// Decides whether the captured line falls strictly inside a (start, end) block whose first
    /// line has a nearby rule comment. This lets a comment placed at a block's opening line cover
    /// the lines after it.
    /// </summary>
    [global::System.Serializable]
    internal sealed class BlockMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<int, int>, bool>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public HostIntake.IntakeRules Rules;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public string[] lines;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public string[] code;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpOption<string>[] comment;

        public int line;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal BlockMatcher(HostIntake.IntakeRules rules, string[] lines, string[] code, global::Microsoft.FSharp.Core.FSharpOption<string>[] comment, int line)
        {
            this.Rules = rules;
            this.lines = lines;
            this.code = code;
            this.comment = comment;
            this.line = line;
        }

        public override bool Invoke(global::System.Tuple<int, int> tupledArg)
        {
            var sl = tupledArg.Item1;
            var el = tupledArg.Item2;
            return sl <= line && line <= el && sl != line && HostIntake.HasNearbyRuleComment(Rules, lines, code, comment, sl);
        }
    }

    /// <summary>
    /// First stage of a curried six-argument fact recorder. Supplying kind, line, alt, status and
    /// what returns a LineFactWriter, and nothing is recorded until that writer receives the path.
    /// A partially applied recorder can therefore be stored and completed later without side
    /// effects.
    /// </summary>
    [global::System.Serializable]
    internal sealed class LineFactRecorder : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, int, global::Microsoft.FSharp.Collections.FSharpList<int>, global::Melronor.Host.HostIntake.FactStatus, string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>>
    {
        public global::System.Collections.Generic.List<HostIntake.LineFact> lineFacts;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal LineFactRecorder(global::System.Collections.Generic.List<HostIntake.LineFact> lineFacts)
        {
            this.lineFacts = lineFacts;
        }

        /// <summary>
        /// Each call allocates a new writer that holds the shared list and this recorder. Writers
        /// built from one recorder all append to the same list.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> Invoke(string kind, int line, global::Microsoft.FSharp.Collections.FSharpList<int> alt, HostIntake.FactStatus status, string what)
        {
            return new HostIntake.LineFactWriter(lineFacts, this, kind, line, alt, status, what);
        }
    }

    /// <summary>
    /// Second stage of the fact recorder. It holds the five earlier arguments and, when given a
    /// path, hands all six to HostIntake.AddLineFact.
    /// </summary>
    [global::System.Serializable]
    internal sealed class LineFactWriter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit>
    {
        public global::System.Collections.Generic.List<HostIntake.LineFact> lineFacts;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public HostIntake.LineFactRecorder Recorder;

        public string kind;

        public int line;

        public global::Microsoft.FSharp.Collections.FSharpList<int> alt;

        public HostIntake.FactStatus status;

        public string what;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal LineFactWriter(global::System.Collections.Generic.List<HostIntake.LineFact> lineFacts, HostIntake.LineFactRecorder recorder, string kind, int line, global::Microsoft.FSharp.Collections.FSharpList<int> alt, HostIntake.FactStatus status, string what)
        {
            this.lineFacts = lineFacts;
            this.Recorder = recorder;
            this.kind = kind;
            this.line = line;
            this.alt = alt;
            this.status = status;
            this.what = what;
        }

        public override global::Microsoft.FSharp.Core.Unit Invoke(string path)
        {
            HostIntake.LineFactRecorder recorder = Recorder;
            string factKind = kind;
            int factLine = line;
            global::Microsoft.FSharp.Collections.FSharpList<int> altLines = alt;
            global::Melronor.Host.HostIntake.FactStatus factStatus = status;
            // The list comes from Recorder.lineFacts, not from this object's own lineFacts field.
            // When the writer was built by LineFactRecorder.Invoke, both refer to the same list.
            // Each Invoke calls AddLineFact again, so applying one writer twice adds two facts.
            HostIntake.AddLineFact(recorder.lineFacts, factKind, factLine, altLines, factStatus, what, path);
            // Null is how F# represents the unit value in compiled code.
            return null;
        }
    }

    /// <summary>
    /// Selects rows whose "of" column equals the captured key by ordinal comparison. How a missing
    /// column reads depends on HostIntake.ReadString.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RowKeyMatcher : global::Microsoft.FSharp.Core.FSharpFunc<HostIntake.Row, bool>
    {
        public string key;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal RowKeyMatcher(string key)
        {
            this.key = key;
        }

        public override bool Invoke(HostIntake.Row a)
        {
            return string.Equals(HostIntake.ReadString(a, "of"), key);
        }
    }

    /// <summary>
    /// Same test as RowKeyMatcher: the row's "of" column must equal key.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RowExistsMatcher : global::Microsoft.FSharp.Core.FSharpFunc<HostIntake.Row, bool>
    {
        public string key;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal RowExistsMatcher(string key)
        {
            this.key = key;
        }

        public override bool Invoke(HostIntake.Row u)
        {
            return string.Equals(HostIntake.ReadString(u, "of"), key);
        }
    }

    /// <summary>
    /// Tests one regex against the captured body, so a list of patterns can be checked against a
    /// single text. IsMatch looks for a match anywhere in the body unless the pattern itself is
    /// anchored.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RegexBodyMatcher : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Text.RegularExpressions.Regex, bool>
    {
        public string body;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal RegexBodyMatcher(string body)
        {
            this.body = body;
        }

        public override bool Invoke(global::System.Text.RegularExpressions.Regex bad)
        {
            return bad.IsMatch(body);
        }
    }

    /// <summary>
    /// Forwards each string to the wrapped function and returns its result unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringFuncAdapter : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringFuncAdapter(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string text)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner = this.Inner;
            return inner.Invoke(text);
        }
    }

    /// <summary>
    /// Adapts a curried int-then-string function. Invoke applies Outer to the number and wraps the
    /// resulting function in a StringFuncAdapter. The wrapper behaves exactly like Outer(number),
    /// but a new wrapper is allocated on every call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IntToStringFuncAdapter : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Outer;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IntToStringFuncAdapter(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> outer)
        {
            this.Outer = outer;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int number)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> outer = this.Outer;
            var y = outer.Invoke(number);
            return new HostIntake.StringFuncAdapter(y);
        }
    }

    /// <summary>
    /// Projects a system declaration to its Name.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SystemNameSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.SystemDecl, string>
    {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal SystemNameSelector()
        {
        }

        public override string Invoke(global::Melronor.Core.SystemDecl s)
        {
            return s.Name;
        }

        /// <summary>
        /// The selector keeps no state, so one shared instance serves every caller.
        /// </summary>
        internal static readonly HostIntake.SystemNameSelector Instance = new HostIntake.SystemNameSelector();
    }

    /// <summary>
    /// Projects a system declaration to its Name, with the same behaviour as SystemNameSelector.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SystemNameProjector : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.SystemDecl, string>
    {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal SystemNameProjector()
        {
        }

        public override string Invoke(global::Melronor.Core.SystemDecl s)
        {
            return s.Name;
        }

        /// <summary>
        /// Stateless, so one shared instance serves every caller.
        /// </summary>
        internal static readonly HostIntake.SystemNameProjector Instance = new HostIntake.SystemNameProjector();
    }

    /// <summary>
    /// True for systems that ProjectDeclModule.isActiveSystem does not report as active in the
    /// captured document's project. This lets callers pick out declared but inactive systems.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InactiveSystemPredicate : global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.SystemDecl, bool>
    {
        public global::Melronor.Core.SdfDocument Document;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal InactiveSystemPredicate(global::Melronor.Core.SdfDocument document)
        {
            this.Document = document;
        }

        public override bool Invoke(global::Melronor.Core.SystemDecl s)
        {
            return !global::Melronor.Core.ProjectDeclModule.isActiveSystem(Document.Project, s.Name);
        }
    }

    /// <summary>
    /// True for sheet rows whose "name" column is not among the declared systems. The check goes
    /// through HostIntake.ContainsValue4, passing the row's name for both of its first two
    /// arguments.
    /// </summary>
    [global::System.Serializable]
    internal sealed class UndeclaredSystemRowPredicate : global::Microsoft.FSharp.Core.FSharpFunc<HostIntake.Row, bool>
    {
        public global::Microsoft.FSharp.Collections.FSharpList<string> declaredSystems;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal UndeclaredSystemRowPredicate(global::Microsoft.FSharp.Collections.FSharpList<string> declaredSystems)
        {
            this.declaredSystems = declaredSystems;
        }

        public override bool Invoke(HostIntake.Row s)
        {
            var name = HostIntake.ReadString(s, "name");
            return !HostIntake.ContainsValue4<string>(name, name, declaredSystems);
        }
    }

    /// <summary>
    /// Selects rows whose "name" column equals the captured Name by ordinal comparison.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RowNameMatcher2 : global::Microsoft.FSharp.Core.FSharpFunc<HostIntake.Row, bool>
    {
        public string Name;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal RowNameMatcher2(string name)
        {
            this.Name = name;
        }

        public override bool Invoke(HostIntake.Row s)
        {
            return string.Equals(HostIntake.ReadString(s, "name"), Name);
        }
    }

    /// <summary>
    /// True for a system name that no row in sheetSystems carries, which ListModule.Exists finds
    /// with a linear scan. With an empty sheet list, Exists returns false, so every name counts as
    /// unsheeted.
    /// </summary>
    [global::System.Serializable]
    internal sealed class UnsheetedSystemPredicate : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
    {
        public global::Microsoft.FSharp.Collections.FSharpList<HostIntake.Row> sheetSystems;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal UnsheetedSystemPredicate(global::Microsoft.FSharp.Collections.FSharpList<HostIntake.Row> sheetSystems)
        {
            this.sheetSystems = sheetSystems;
        }

        public override bool Invoke(string n)
        {
            return !global::Microsoft.FSharp.Collections.ListModule.Exists<HostIntake.Row>((global::Microsoft.FSharp.Core.FSharpFunc<HostIntake.Row, bool>)new HostIntake.RowNameMatcher2(n), sheetSystems);
        }
    }

    /// <summary>
    /// Turns a sheet row into a (system, name) pair. Only the "sys" column goes through the alias
    /// map via ResolveAlias; the "name" column is used as read.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RowSystemNamePairMapper : global::Microsoft.FSharp.Core.FSharpFunc<HostIntake.Row, global::System.Tuple<string, string>>
    {
        public global::Microsoft.FSharp.Collections.FSharpMap<string, string> @alias;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal RowSystemNamePairMapper(global::Microsoft.FSharp.Collections.FSharpMap<string, string> @alias)
        {
            this.@alias = @alias;
        }

        public override global::System.Tuple<string, string> Invoke(HostIntake.Row w)
        {
            return new global::System.Tuple<string, string>(HostIntake.ResolveAlias(@alias, HostIntake.ReadString(w, "sys")), HostIntake.ReadString(w, "name"));
        }
    }

    /// <summary>
    /// Forwards each string to the wrapped function, giving the same result as calling it directly.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringFuncAdapterAlt : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringFuncAdapterAlt(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string text)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner = this.Inner;
            return inner.Invoke(text);
        }
    }

    /// <summary>
    /// Adapts a curried string-then-string function. Applying Outer to the first string gives a
    /// function, which is wrapped in a StringFuncAdapterAlt before being returned.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurriedAdapter2 : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Outer;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringCurriedAdapter2(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> outer)
        {
            this.Outer = outer;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string text)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> outer = this.Outer;
            var y = outer.Invoke(text);
            return new HostIntake.StringFuncAdapterAlt(y);
        }
    }

    /// <summary>
    /// Pass-through wrapper: Invoke returns whatever Inner returns for the same text.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringFuncAdapterSecond : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringFuncAdapterSecond(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string text)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner = this.Inner;
            return inner.Invoke(text);
        }
    }

    /// <summary>
    /// Same shape as StringCurriedAdapter2. It applies Outer to the first argument and wraps the
    /// result in a StringFuncAdapterSecond, allocating a new wrapper on every call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringCurriedAdapterSecond : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Outer;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringCurriedAdapterSecond(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> outer)
        {
            this.Outer = outer;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string text)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> outer = this.Outer;
            var y = outer.Invoke(text);
            return new HostIntake.StringFuncAdapterSecond(y);
        }
    }

    /// <summary>
    /// Pass-through wrapper: Invoke returns whatever Inner returns for the same text.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringFuncAdapterThird : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal StringFuncAdapterThird(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string text)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner = this.Inner;
            return inner.Invoke(text);
        }
    }
}
