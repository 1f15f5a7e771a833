/*
 * Function objects that the guard analysis hands to F# list, map and set functions: tuple
 * projections, predicates, and index pickers that return an option. The stateless ones expose a
 * single shared Instance. The ones that need context (a work, an adjacency map, a set of written
 * fields, a name or the guard environment) take it through their constructor and must be built for
 * each use. Index pickers take (item, index) pairs and return Some(index) on a match, or null,
 * which F# reads as None. DescribeName is the richest of them: it sorts a guard name into a (name,
 * source, value) triple by checking the environment in a fixed order.
 */
using System;
using System.Text.Json;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;

namespace Melronor.Ir
{
    public static partial class ClosedInitialGuard
    {
        internal sealed partial class EdgeSource : FSharpFunc<Tuple<string, string>, string>
        {
            /// <summary>
            /// Projects an edge pair to its first element, so a list of pairs can be mapped to
            /// their first names.
            /// </summary>
            public override string Invoke(Tuple<string, string> edge)
            {
                return edge.Item1;
            }

            /// <summary>
            /// Holds no state, so one shared instance serves every call.
            /// </summary>
            internal static readonly EdgeSource Instance = new EdgeSource();
        }

        [Serializable]
        internal sealed partial class EdgeGroupPairs : FSharpFunc<IrEdgeGroup, FSharpList<Tuple<string, string>>>
        {
            internal EdgeGroupPairs()
            {
            }

            internal static readonly EdgeGroupPairs Instance = new EdgeGroupPairs();
        }

        [Serializable]
        internal sealed class IsActiveEdge : FSharpFunc<IrEdgeGroup, bool>
        {
            internal IsActiveEdge()
            {
            }

            /// <summary>
            /// Returns true only when the group is a transfer and not a reset. A reset transfer
            /// group therefore yields false.
            /// </summary>
            public override bool Invoke(IrEdgeGroup edge)
            {
                // A reset edge is never active here, whatever its transfer flag says, so cycles
                // cannot feed the forward ordering.
                if (edge.IsReset)
                {
                    return false;
                }
                return edge.IsTransfer;
            }

            internal static readonly IsActiveEdge Instance = new IsActiveEdge();
        }

        [Serializable]
        internal sealed class SameNameIndex : FSharpFunc<Tuple<IrWork, int>, FSharpOption<int>>
        {
            private readonly IrWork work;

            internal SameNameIndex(IrWork work)
            {
                this.work = work;
            }

            /// <summary>
            /// Matches on Id alone; other fields of the candidate are ignored. Returning null
            /// rather than an explicit None object is how FSharpOption encodes None.
            /// </summary>
            public override FSharpOption<int> Invoke(Tuple<IrWork, int> indexed)
            {
                IrWork candidate = indexed.Item1;
                int index = indexed.Item2;
                if (string.Equals(candidate.Id, work.Id))
                {
                    return FSharpOption<int>.Some(index);
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class DescendantIndex : FSharpFunc<Tuple<IrWork, int>, FSharpOption<int>>
        {
            /// <summary>
            /// Captured adjacency map, passed unchanged with work.Id as the start and the
            /// candidate's Id as the target to the reaches helper.
            /// </summary>
            private readonly FSharpMap<string, FSharpList<string>> forwardAdj;
            private readonly IrWork work;

            internal DescendantIndex(FSharpMap<string, FSharpList<string>> forwardAdj, IrWork work)
            {
                this.forwardAdj = forwardAdj;
                this.work = work;
            }

            /// <summary>
            /// The test runs from the captured work toward the candidate, not the other way.
            /// Swapping the arguments would pick different indices whenever the adjacency map is
            /// not symmetric.
            /// </summary>
            public override FSharpOption<int> Invoke(Tuple<IrWork, int> indexed)
            {
                IrWork candidate = indexed.Item1;
                int index = indexed.Item2;
                if (reaches(forwardAdj, work.Id, candidate.Id))
                {
                    return FSharpOption<int>.Some(index);
                }
                return null;
            }
        }

        /// <summary>
        /// Unlike SameNameIndex, this compares the pair (SystemInstanceId, SourceName), so works
        /// with different Ids can still match when both fields agree.
        /// </summary>
        [Serializable]
        internal sealed class SameTargetIndex : FSharpFunc<Tuple<IrWork, int>, FSharpOption<int>>
        {
            private readonly IrWork work;

            internal SameTargetIndex(IrWork work)
            {
                this.work = work;
            }

            public override FSharpOption<int> Invoke(Tuple<IrWork, int> indexed)
            {
                IrWork candidate = indexed.Item1;
                int index = indexed.Item2;
                // Both the system instance and the work name must match; two works of one system
                // instance with different names do not count as the same target.
                if (string.Equals(candidate.SystemInstanceId, work.SystemInstanceId) && string.Equals(candidate.SourceName, work.SourceName))
                {
                    return FSharpOption<int>.Some(index);
                }
                return null;
            }
        }

        [Serializable]
        internal sealed class AliasName : FSharpFunc<Tuple<string, int>, string>
        {
            internal AliasName()
            {
            }

            /// <summary>
            /// Projects an alias pair to its name, dropping the count.
            /// </summary>
            public override string Invoke(Tuple<string, int> alias)
            {
                return alias.Item1;
            }

            internal static readonly AliasName Instance = new AliasName();
        }

        [Serializable]
        internal sealed class HasPositiveCount : FSharpFunc<Tuple<string, int>, bool>
        {
            internal HasPositiveCount()
            {
            }

            /// <summary>
            /// Keeps pairs whose count is at least 1. Zero and negative counts are both rejected.
            /// </summary>
            public override bool Invoke(Tuple<string, int> alias)
            {
                int count = alias.Item2;
                return count > 0;
            }

            internal static readonly HasPositiveCount Instance = new HasPositiveCount();
        }

        [Serializable]
        internal sealed class UnnamedIndex : FSharpFunc<Tuple<string, int>, FSharpOption<int>>
        {
            internal UnnamedIndex()
            {
            }

            /// <summary>
            /// Picks the index of a pair whose name equals the empty string, using ordinal
            /// equality.
            /// </summary>
            public override FSharpOption<int> Invoke(Tuple<string, int> alias)
            {
                string name = alias.Item1;
                int index = alias.Item2;
                if (string.Equals(name, ""))
                {
                    return FSharpOption<int>.Some(index);
                }
                return null;
            }

            internal static readonly UnnamedIndex Instance = new UnnamedIndex();
        }

        [Serializable]
        internal sealed class IsNamed : FSharpFunc<Tuple<string, int>, bool>
        {
            internal IsNamed()
            {
            }

            /// <summary>
            /// The complement of UnnamedIndex's test: true for every name except the empty string.
            /// </summary>
            public override bool Invoke(Tuple<string, int> alias)
            {
                string name = alias.Item1;
                return !string.Equals(name, "");
            }

            internal static readonly IsNamed Instance = new IsNamed();
        }

        [Serializable]
        internal sealed class HasAssigns : FSharpFunc<IrWork, bool>
        {
            internal HasAssigns()
            {
            }

            /// <summary>
            /// An F# list's TailOrNull is null only for the empty list, so this is true exactly
            /// when the work has at least one token op.
            /// </summary>
            public override bool Invoke(IrWork work)
            {
                return work.TokenOps.TailOrNull != null;
            }

            internal static readonly HasAssigns Instance = new HasAssigns();
        }

        [Serializable]
        internal sealed class AssignField : FSharpFunc<TokenAssignOp, string>
        {
            internal AssignField()
            {
            }

            public override string Invoke(TokenAssignOp op)
            {
                return op.Field;
            }

            internal static readonly AssignField Instance = new AssignField();
        }

        [Serializable]
        internal sealed class AssignedFields : FSharpFunc<IrWork, FSharpList<string>>
        {
            internal AssignedFields()
            {
            }

            /// <summary>
            /// Maps each token op to its Field in order, so a field written by two ops appears
            /// twice in the result.
            /// </summary>
            public override FSharpList<string> Invoke(IrWork work)
            {
                return ListModule.Map<TokenAssignOp, string>(AssignField.Instance, work.TokenOps);
            }

            internal static readonly AssignedFields Instance = new AssignedFields();
        }

        [Serializable]
        internal sealed class IsWritten : FSharpFunc<string, bool>
        {
            /// <summary>
            /// Set captured at construction. Later changes to whatever built it cannot affect it,
            /// since FSharpSet is immutable.
            /// </summary>
            private readonly FSharpSet<string> written;

            internal IsWritten(FSharpSet<string> written)
            {
                this.written = written;
            }

            public override bool Invoke(string value)
            {
                return written.Contains(value);
            }
        }

        [Serializable]
        internal sealed class InitName : FSharpFunc<Tuple<string, ScalarKind, ScalarValue>, string>
        {
            internal InitName()
            {
            }

            /// <summary>
            /// Takes the name from a (name, kind, value) initializer triple, ignoring kind and
            /// value.
            /// </summary>
            public override string Invoke(Tuple<string, ScalarKind, ScalarValue> init)
            {
                return init.Item1;
            }

            internal static readonly InitName Instance = new InitName();
        }

        [Serializable]
        internal sealed class TokenName : FSharpFunc<string, string>
        {
            internal TokenName()
            {
            }

            /// <summary>
            /// Prefixes the lowercase token. form. For example, speed becomes token.speed, which
            /// IsTokenName accepts.
            /// </summary>
            public override string Invoke(string name)
            {
                return "token." + name;
            }

            internal static readonly TokenName Instance = new TokenName();
        }

        [Serializable]
        internal sealed class QuoteName : FSharpFunc<string, string>
        {
            internal QuoteName()
            {
            }

            /// <summary>
            /// JSON-encodes the name with the shared readableJson options, giving a quoted, escaped
            /// literal. For example, speed becomes "speed" with the quotes included.
            /// </summary>
            public override string Invoke(string name)
            {
                return JsonSerializer.Serialize<string>(name, readableJson);
            }

            internal static readonly QuoteName Instance = new QuoteName();
        }

        [Serializable]
        internal sealed class RecordNamed : FSharpFunc<GuardInputRecord, bool>
        {
            private readonly string name;

            internal RecordNamed(string name)
            {
                this.name = name;
            }

            /// <summary>
            /// Ordinal, case-sensitive match against the captured guard name.
            /// </summary>
            public override bool Invoke(GuardInputRecord input)
            {
                return string.Equals(input.GuardName, name);
            }
        }

        [Serializable]
        internal sealed class WorkFinishing : FSharpFunc<IrWork, bool>
        {
            private readonly string name;

            internal WorkFinishing(string name)
            {
                this.name = name;
            }

            /// <summary>
            /// Compares against QualifiedId, not Id. The caller then reports the matched work's
            /// plain Id.
            /// </summary>
            public override bool Invoke(IrWork candidate)
            {
                return string.Equals(candidate.QualifiedId, name);
            }
        }

        [Serializable]
        internal sealed class DescribeName : FSharpFunc<string, Tuple<string, string, string>>
        {
            private readonly GuardEnvironment env;

            internal DescribeName(GuardEnvironment env)
            {
                this.env = env;
            }

            /// <summary>
            /// Checks in a fixed order and the first hit wins: guard statics, then work aliases,
            /// then works by QualifiedId, then dynamic token fields. A name that is both a static
            /// and an alias is therefore reported as a static.
            /// </summary>
            public override Tuple<string, string, string> Invoke(string name)
            {
                FSharpOption<ScalarValue> scalar = MapModule.TryFind<string, ScalarValue>(name, env.GuardStatics);
                if (scalar != null)
                {
                    // A static value alone does not fix the source label; the matching input
                    // record, if any, decides it.
                    FSharpOption<GuardInputRecord> record = ListModule.TryFind<GuardInputRecord>(new RecordNamed(name), env.GuardInputs);
                    string source;
                    if (record == null)
                    {
                        // A static with no input record of the same name is labelled STATIC.
                        source = "STATIC";
                    }
                    else if (record.Value.GuardAssumed)
                    {
                        // An assumed input appends _ASSUMED to its source. For example, a source X
                        // yields X_ASSUMED.
                        source = string.Concat(record.Value.GuardSource, "_ASSUMED");
                    }
                    else
                    {
                        source = record.Value.GuardSource;
                    }
                    // The value slot holds the scalar rendered by scalarJson.
                    return new Tuple<string, string, string>(name, source, scalarJson(scalar.Value));
                }

                FSharpOption<string> finish = MapModule.TryFind<string, string>(name, env.GuardWorkAliases);
                if (finish != null)
                {
                    // For an alias, the value slot holds the alias's mapped string rather than a
                    // work Id.
                    return new Tuple<string, string, string>(name, "WORK_FINISH", finish.Value);
                }

                FSharpOption<IrWork> work = ListModule.TryFind<IrWork>(new WorkFinishing(name), env.GuardIr.Works);
                if (work != null)
                {
                    return new Tuple<string, string, string>(name, "WORK_FINISH", work.Value.Id);
                }

                // Substring(6) strips the six-character token. prefix, so token.speed is looked up
                // as speed. The prefix test is case-sensitive, so TOKEN.speed falls through to
                // UNMEASURED.
                bool isTokenField = name.StartsWith("token.", StringComparison.Ordinal) && env.GuardDynamicTokenFields.Contains(name.Substring(6));
                if (isTokenField)
                {
                    return new Tuple<string, string, string>(name, "TOKEN_FIELD", "");
                }
                // Anything not matched above is labelled UNMEASURED with an empty value.
                return new Tuple<string, string, string>(name, "UNMEASURED", "");
            }
        }

        [Serializable]
        internal sealed class IsNotTokenFieldRef : FSharpFunc<Tuple<string, GuardDynamicRef>, bool>
        {
            internal IsNotTokenFieldRef()
            {
            }

            /// <summary>
            /// Keeps every reference whose case is not TokenFieldRef, so any other reference kind
            /// passes through.
            /// </summary>
            public override bool Invoke(Tuple<string, GuardDynamicRef> dynamicRef)
            {
                GuardDynamicRef reference = dynamicRef.Item2;
                if (reference is GuardDynamicRef.TokenFieldRef)
                {
                    return false;
                }
                return true;
            }

            internal static readonly IsNotTokenFieldRef Instance = new IsNotTokenFieldRef();
        }

        [Serializable]
        internal sealed class Never : FSharpFunc<string, bool>
        {
            internal Never()
            {
            }

            /// <summary>
            /// A predicate that rejects every string.
            /// </summary>
            public override bool Invoke(string value)
            {
                return false;
            }

            internal static readonly Never Instance = new Never();
        }

        [Serializable]
        internal sealed class IsTokenNameIgnoreCase : FSharpFunc<string, bool>
        {
            internal IsTokenNameIgnoreCase()
            {
            }

            /// <summary>
            /// Accepts the token. prefix in any casing, so TOKEN.x passes here but not in
            /// IsTokenName.
            /// </summary>
            public override bool Invoke(string s)
            {
                return s.StartsWith("token.", StringComparison.OrdinalIgnoreCase);
            }

            internal static readonly IsTokenNameIgnoreCase Instance = new IsTokenNameIgnoreCase();
        }

        [Serializable]
        internal sealed class IsTokenName : FSharpFunc<string, bool>
        {
            internal IsTokenName()
            {
            }

            /// <summary>
            /// Ordinal, case-sensitive prefix check, the same test DescribeName applies before its
            /// token-field lookup.
            /// </summary>
            public override bool Invoke(string s)
            {
                return s.StartsWith("token.", StringComparison.Ordinal);
            }

            internal static readonly IsTokenName Instance = new IsTokenName();
        }
    }
}
