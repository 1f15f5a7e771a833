/*
 * Supplies small F# function objects that resolve a text command reference to work declarations.
 * Predicates test a WorkDecl name either exactly or after stripping bracketed index segments. Key
 * selectors turn each match into a (flow option, work name) key. FlowCommandWorkResolver combines
 * them for one flow: it filters that flow's works with FlowLeafWorkMatches and maps the hits
 * through FlowWorkKeySelector, while the root and unscoped selectors leave the flow part as None.
 * Closures that capture nothing expose a shared Instance, and the others hold the captured
 * reference parts in public fields.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        /// <summary>
        /// Matches a work whose name equals rawRef exactly, using an ordinal, case-sensitive
        /// comparison, so an indexed name such as Load[1] does not match a raw reference of Load.
        /// </summary>
        [Serializable]
        internal sealed class WorkNameMatches : FSharpFunc<WorkDecl, bool>
        {
            public string rawRef;

            internal WorkNameMatches(string rawRef)
            {
                this.rawRef = rawRef;
            }

            public override bool Invoke(WorkDecl w)
            {
                return string.Equals(w.Name, rawRef);
            }
        }

        /// <summary>
        /// Projects a work to its name; one Instance is reused because the closure captures
        /// nothing.
        /// </summary>
        [Serializable]
        internal sealed class WorkNameSelector : FSharpFunc<WorkDecl, string>
        {
            internal WorkNameSelector()
            {
            }

            public override string Invoke(WorkDecl w)
            {
                return w.Name;
            }

            internal static readonly WorkNameSelector Instance = new WorkNameSelector();
        }

        /// <summary>
        /// Strips every bracketed segment from the work name before comparing, so Load[1] and
        /// Load[2] both match a clean value of Load. The clean value itself is not stripped, so
        /// passing Load[1] as clean never matches.
        /// </summary>
        [Serializable]
        internal sealed class CleanWorkNameMatches : FSharpFunc<WorkDecl, bool>
        {
            public string clean;

            internal CleanWorkNameMatches(string clean)
            {
                this.clean = clean;
            }

            public override bool Invoke(WorkDecl w)
            {
                // The pattern removes each bracketed run, including empty brackets, so A[0]B[1]
                // becomes AB.
                return string.Equals(Regex.Replace(w.Name, "\\[[^\\]]*\\]", ""), clean);
            }
        }

        /// <summary>
        /// Builds a flow-qualified key (Some flow name, work name) and keeps any index in the work
        /// name.
        /// </summary>
        [Serializable]
        internal sealed class FlowWorkKeySelector : FSharpFunc<WorkDecl, Tuple<FSharpOption<string>, string>>
        {
            public FlowDecl f;

            internal FlowWorkKeySelector(FlowDecl f)
            {
                this.f = f;
            }

            public override Tuple<FSharpOption<string>, string> Invoke(WorkDecl w)
            {
                return new Tuple<FSharpOption<string>, string>(FSharpOption<string>.Some(f.Name), w.Name);
            }
        }

        /// <summary>
        /// Matches the leaf of a flow-qualified reference. If the reference has an index, only the
        /// exact indexed name counts; if not, a work matches by exact name or after its own
        /// brackets are stripped.
        /// </summary>
        [Serializable]
        internal sealed class FlowLeafWorkMatches : FSharpFunc<WorkDecl, bool>
        {
            public string leaf;
            public string wName;
            public bool hasIndex;

            internal FlowLeafWorkMatches(string leaf, string wName, bool hasIndex)
            {
                this.leaf = leaf;
                this.wName = wName;
                this.hasIndex = hasIndex;
            }

            public override bool Invoke(WorkDecl w)
            {
                if (hasIndex)
                {
                    return string.Equals(w.Name, leaf);
                }
                if (string.Equals(w.Name, wName))
                {
                    return true;
                }
                return string.Equals(Regex.Replace(w.Name, "\\[[^\\]]*\\]", ""), wName);
            }
        }

        /// <summary>
        /// Resolves a reference of the form flow.leaf against one flow. It returns None when the
        /// reference does not start with that flow's name and a dot, and also when no work matches.
        /// </summary>
        [Serializable]
        internal sealed class FlowCommandWorkResolver : FSharpFunc<FlowDecl, FSharpOption<FSharpList<Tuple<FSharpOption<string>, string>>>>
        {
            public string cmdRef;

            internal FlowCommandWorkResolver(string cmdRef)
            {
                this.cmdRef = cmdRef;
            }

            public override FSharpOption<FSharpList<Tuple<FSharpOption<string>, string>>> Invoke(FlowDecl f)
            {
                string prefix = string.Concat(f.Name, ".");
                if (cmdRef.StartsWith(prefix, StringComparison.Ordinal))
                {
                    // Example: for flow Main and cmdRef Main.Load[1], leaf is Load[1], wName is
                    // Load and hasIndex is true, so only a work named exactly Load[1] is picked.
                    // For Main.Load, Load, Load[0] and Load[1] all match.
                    string leaf = cmdRef.Substring(prefix.Length);
                    string wName = Regex.Replace(leaf, "\\[[^\\]]*\\]", "");
                    bool hasIndex = leaf.Contains("[");
                    // Unrolled works take precedence; Works is used only when UnrolledWorks is
                    // empty.
                    FSharpList<WorkDecl> works = f.UnrolledWorks.IsEmpty ? f.Works : f.UnrolledWorks;
                    FSharpList<Tuple<FSharpOption<string>, string>> matches = ListModule.Map<WorkDecl, Tuple<FSharpOption<string>, string>>(
                        new FlowWorkKeySelector(f),
                        ListModule.Filter<WorkDecl>(new FlowLeafWorkMatches(leaf, wName, hasIndex), works));
                    // No matches gives None rather than Some of an empty list, so Some always
                    // means at least one hit.
                    if (matches.IsEmpty)
                    {
                        return null;
                    }
                    return FSharpOption<FSharpList<Tuple<FSharpOption<string>, string>>>.Some(matches);
                }
                return null;
            }
        }

        /// <summary>
        /// A two-argument comparer that returns 1 when b's name is longer, -1 when a's name is
        /// longer and 0 when both are the same length. Sorting with it puts longer flow names
        /// first, so Pipeline comes before Pipe.
        /// </summary>
        [Serializable]
        internal sealed class FlowNameLengthDescending : OptimizedClosures.FSharpFunc<FlowDecl, FlowDecl, int>
        {
            internal FlowNameLengthDescending()
            {
            }

            public override int Invoke(FlowDecl a, FlowDecl b)
            {
                int lengthB = b.Name.Length;
                int lengthA = a.Name.Length;
                return (lengthB > lengthA ? 1 : 0) - (lengthB < lengthA ? 1 : 0);
            }

            internal static readonly FlowNameLengthDescending Instance = new FlowNameLengthDescending();
        }

        /// <summary>
        /// Key for a work outside any flow; the flow part is None, which is null at runtime.
        /// </summary>
        [Serializable]
        internal sealed class RootWorkKeySelector : FSharpFunc<WorkDecl, Tuple<FSharpOption<string>, string>>
        {
            internal RootWorkKeySelector()
            {
            }

            public override Tuple<FSharpOption<string>, string> Invoke(WorkDecl w)
            {
                return new Tuple<FSharpOption<string>, string>(null, w.Name);
            }

            internal static readonly RootWorkKeySelector Instance = new RootWorkKeySelector();
        }

        /// <summary>
        /// Root-level matcher. If the root reference has an index, the work name must equal the
        /// whole cmdRef; otherwise a work matches cleanRoot by exact name or once its brackets are
        /// removed.
        /// </summary>
        [Serializable]
        internal sealed class RootWorkMatches : FSharpFunc<WorkDecl, bool>
        {
            public string cmdRef;
            public string cleanRoot;
            public bool rootHasIndex;

            internal RootWorkMatches(string cmdRef, string cleanRoot, bool rootHasIndex)
            {
                this.cmdRef = cmdRef;
                this.cleanRoot = cleanRoot;
                this.rootHasIndex = rootHasIndex;
            }

            public override bool Invoke(WorkDecl w)
            {
                if (rootHasIndex)
                {
                    return string.Equals(w.Name, cmdRef);
                }
                if (string.Equals(w.Name, cleanRoot))
                {
                    return true;
                }
                return string.Equals(Regex.Replace(w.Name, "\\[[^\\]]*\\]", ""), cleanRoot);
            }
        }

        /// <summary>
        /// Produces the same flow-qualified key shape as FlowWorkKeySelector for the captured flow.
        /// </summary>
        [Serializable]
        internal sealed class FlowScopedWorkKeySelector : FSharpFunc<WorkDecl, Tuple<FSharpOption<string>, string>>
        {
            public FlowDecl f;

            internal FlowScopedWorkKeySelector(FlowDecl f)
            {
                this.f = f;
            }

            public override Tuple<FSharpOption<string>, string> Invoke(WorkDecl w)
            {
                return new Tuple<FSharpOption<string>, string>(FSharpOption<string>.Some(f.Name), w.Name);
            }
        }

        /// <summary>
        /// Follows the same rules as FlowLeafWorkMatches, but the constructor takes wName before
        /// leaf, so arguments must be passed in that order.
        /// </summary>
        [Serializable]
        internal sealed class FlowScopedLeafWorkMatches : FSharpFunc<WorkDecl, bool>
        {
            public string wName;
            public string leaf;
            public bool hasIndex;

            internal FlowScopedLeafWorkMatches(string wName, string leaf, bool hasIndex)
            {
                this.wName = wName;
                this.leaf = leaf;
                this.hasIndex = hasIndex;
            }

            public override bool Invoke(WorkDecl w)
            {
                if (hasIndex)
                {
                    return string.Equals(w.Name, leaf);
                }
                if (string.Equals(w.Name, wName))
                {
                    return true;
                }
                return string.Equals(Regex.Replace(w.Name, "\\[[^\\]]*\\]", ""), wName);
            }
        }

        /// <summary>
        /// Produces the same unscoped key as RootWorkKeySelector, with None as the flow.
        /// </summary>
        [Serializable]
        internal sealed class UnscopedWorkKeySelector : FSharpFunc<WorkDecl, Tuple<FSharpOption<string>, string>>
        {
            internal UnscopedWorkKeySelector()
            {
            }

            public override Tuple<FSharpOption<string>, string> Invoke(WorkDecl w)
            {
                return new Tuple<FSharpOption<string>, string>(null, w.Name);
            }

            internal static readonly UnscopedWorkKeySelector Instance = new UnscopedWorkKeySelector();
        }

        /// <summary>
        /// Uses the same argument order and rules as FlowScopedLeafWorkMatches: with an index only
        /// the exact leaf matches; otherwise the exact or bracket-stripped wName matches.
        /// </summary>
        [Serializable]
        internal sealed class LeafWorkMatches : FSharpFunc<WorkDecl, bool>
        {
            public string wName;
            public string leaf;
            public bool hasIndex;

            internal LeafWorkMatches(string wName, string leaf, bool hasIndex)
            {
                this.wName = wName;
                this.leaf = leaf;
                this.hasIndex = hasIndex;
            }

            public override bool Invoke(WorkDecl w)
            {
                if (hasIndex)
                {
                    return string.Equals(w.Name, leaf);
                }
                if (string.Equals(w.Name, wName))
                {
                    return true;
                }
                return string.Equals(Regex.Replace(w.Name, "\\[[^\\]]*\\]", ""), wName);
            }
        }

        /// <summary>
        /// Matches an API declaration whose name equals al exactly; no brackets are stripped.
        /// </summary>
        [Serializable]
        internal sealed class ApiAliasMatches : FSharpFunc<ApiDecl, bool>
        {
            public string al;

            internal ApiAliasMatches(string al)
            {
                this.al = al;
            }

            public override bool Invoke(ApiDecl a)
            {
                return string.Equals(a.Name, al);
            }
        }
    }
}
