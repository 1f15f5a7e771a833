/*
 * Small predicates and projections over token fields, assignments, errors, edge groups and
 * reachability sets, written as standalone functions so they can be passed to list and set
 * operations. Field values resolve from the current map, then from the environment's initial token
 * map. Reachability collects ids into an ordinal hash set filled by markReachable, then copies
 * them into an F# set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    public static partial class ClosedInitialGuard
    {
        /// <summary>
        /// Only counts above one qualify, so a single occurrence is not repeated.
        /// </summary>
        internal static bool isRepeated(Tuple<string, int> entry)
        {
            return entry.Item2 > 1;
        }

        internal static bool isAssignedField(TokenAssignOp operation, IrScalarField field)
        {
            return string.Equals(field.Name, operation.Field);
        }

        internal static bool hasSteps(IrWork work)
        {
            return !work.TokenOps.IsEmpty;
        }

        /// <summary>
        /// The current map wins over GuardTokenInitial; a field absent from both yields
        /// UnmeasuredValue. For a field named speed, both maps are searched under the key
        /// "token.speed".
        /// </summary>
        internal static Tuple<string, ScalarValue> currentFieldValue(GuardEnvironment env, FSharpMap<string, ScalarValue> current, IrScalarField field)
        {
            string key = "token." + field.Name;
            FSharpOption<ScalarValue> found = MapModule.TryFind(key, current) ?? MapModule.TryFind(key, env.GuardTokenInitial);
            ScalarValue value = found != null ? found.Value : ScalarValue.UnmeasuredValue;
            return Tuple.Create(field.Name, value);
        }

        /// <summary>
        /// An error reference may name the field bare or with the "token." prefix, so both
        /// spellings match.
        /// </summary>
        internal static bool errorTouchesOperation(TypedInputError error, TokenAssignOp operation)
        {
            if (string.Equals(operation.Field, error.Reference))
            {
                return true;
            }
            return string.Equals("token." + operation.Field, error.Reference);
        }

        internal static string extentName(Tuple<string, ScalarKind, ScalarValue> extent)
        {
            return extent.Item1;
        }

        /// <summary>
        /// A field with no kind yields None rather than a pair.
        /// </summary>
        internal static FSharpOption<Tuple<string, ScalarKind>> typedField(IrScalarField field)
        {
            if (field.Kind == null)
            {
                return null;
            }
            return FSharpOption<Tuple<string, ScalarKind>>.Some(Tuple.Create(field.Name, field.Kind.Value));
        }

        internal static string pairValue(Tuple<string, string> pair)
        {
            return pair.Item2;
        }

        internal static string pairKey(Tuple<string, string> pair)
        {
            return pair.Item1;
        }

        /// <summary>
        /// Drops each pair's key, keeping the values in their original order under the group key.
        /// </summary>
        internal static Tuple<string, FSharpList<string>> groupValues(Tuple<string, FSharpList<Tuple<string, string>>> group)
        {
            return Tuple.Create(group.Item1, ListModule.OfSeq(group.Item2.Select(pairValue)));
        }

        internal static bool isSingleOpenBranch(IrEdgeGroup edge)
        {
            return !edge.IsExplicitReset && edge.Sources.Length == 1;
        }

        internal static FSharpSet<string> reachableFrom(FSharpMap<string, FSharpList<string>> successors, string start)
        {
            var reached = new HashSet<string>(StringComparer.Ordinal);
            // The search is seeded with a one-element list holding start.
            ClosedInitialGuard.markReachable(successors, reached, FSharpList<string>.Cons(start, FSharpList<string>.Empty));
            return new FSharpSet<string>(reached);
        }

        internal static string endpointRef(EndpointItem target)
        {
            return target.Ref;
        }

        /// <summary>
        /// Keeps ids of branch found in no other reached set. For example, reached [{a,b},{b,c}]
        /// with i 0 and branch {a,b} gives {a}.
        /// </summary>
        internal static FSharpSet<string> exclusiveMembers(FSharpList<FSharpSet<string>> reached, int i, FSharpSet<string> branch)
        {
            return new FSharpSet<string>(branch.Where(id =>
                reached.Select((other, j) => Tuple.Create(j, other)).All(entry => entry.Item1 == i || !entry.Item2.Contains(id))));
        }
    }
}
