/*
 * Small predicates and lookups that ask questions of a ControlProjectIr: they match products,
 * works and calls by name or id, pair works with their token assignments and read snapshot values
 * that count as measured. Most return F# options or lists, with null standing for None, so they
 * can be passed as functions to ListModule and MapModule. Several of them build on one another:
 * callDrivesWork and callObservesWork combine the per-call checks, and workDrivesTarget and
 * workObservesTarget extend those across a calling work's call bindings. The string and bit index
 * recorders write into dictionaries that the caller supplies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Melronor.Core;

namespace Melronor.Ir
{
    public static partial class ClosedInitialGuard
    {
        public static bool productHasName(string name, IrProductSchema product) => string.Equals(product.Name, name);

        /// <summary>
        /// Names are compared ordinally and exactly. An empty product list gives false.
        /// </summary>
        public static bool productExists(string name, ControlProjectIr ir) => ListModule.Exists(FuncConvert.FromFunc<IrProductSchema, bool>(product => string.Equals(product.Name, name)), ir.Products);

        /// <summary>
        /// A reset API reports no type name, even when TypeNameOpt is set.
        /// </summary>
        public static FSharpOption<string> apiTypeName(ApiDecl api) => api.IsReset ? null : api.TypeNameOpt;

        public static bool productIsBound(FSharpList<string> bound, IrProductSchema product)
        {
            var name = product.Name;
            return containsName<string>(name, name, bound);
        }

        public static Tuple<IrWork, TokenAssignOp> pairWithWork(IrWork work, TokenAssignOp op) => new Tuple<IrWork, TokenAssignOp>(work, op);

        /// <summary>
        /// Pairs each token op with the same work and keeps the ops in order. A work with no ops
        /// yields an empty list.
        /// </summary>
        public static FSharpList<Tuple<IrWork, TokenAssignOp>> workAssignments(IrWork work) => ListModule.Map(FuncConvert.FromFunc<TokenAssignOp, Tuple<IrWork, TokenAssignOp>>(op => new Tuple<IrWork, TokenAssignOp>(work, op)), work.TokenOps);

        public static FSharpOption<ScalarKind> fieldKind(IrScalarField field) => field.Kind;

        /// <summary>
        /// Returns the first hit only when all hits share one distinct Kind, and None counts as a
        /// kind. For kinds [Some A; Some A] the result is hits[0], and for [Some A; None] it is
        /// None. Empty hits give zero distinct kinds, and so None. The tuple's string part is
        /// ignored.
        /// </summary>
        public static FSharpOption<IrScalarField> uniformKindField(Tuple<string, FSharpList<IrScalarField>> tupledArg)
        {
            var hits = tupledArg.Item2;
            var kinds = ListModule.Distinct(ListModule.Map(FuncConvert.FromFunc<IrScalarField, FSharpOption<ScalarKind>>(field => field.Kind), hits));
            if (kinds.Length == 1) return FSharpOption<IrScalarField>.Some(hits[0]);
            return null;
        }

        public static string fieldName(IrScalarField field) => field.Name;

        public static FSharpList<IrScalarField> productFields(IrProductSchema product) => product.Fields;

        public static void collectName(ControlProjectIr ir, FSharpList<ScalarBinding> bindings, HashSet<string> names, string scope, string text)
        {
            // The names an expression of this project's language refers to.
            foreach (string name in guardExprRefs(!string.Equals(ir.LanguageVersion, "ds2/v2"), text))
                names.Add(name);
        }

        public static bool literalMatches(ScalarValue value, string dt, FSharpOption<double> valueAsFloatOpt, string rawLit)
        {
            // The literal is read in the declared type; numbers compare by value, others structurally.
            FSharpOption<ScalarValue> parsed = IoBindingBuilderV2.tryParseScalarLiteral(IoBindingBuilderV2.scalarKindOfTypeName(dt), rawLit);
            // A literal that cannot be parsed in the declared type never matches, even if its text
            // looks equal.
            if (parsed == null)
                return false;
            FSharpOption<double> literal = scalarNumber(parsed.Value);
            // Numeric comparison needs both a caller-supplied float and a numeric parsed literal,
            // so 1 and 1.0 match. If either is missing, the values are compared with Equals.
            return valueAsFloatOpt != null && literal != null ? valueAsFloatOpt.Value == literal.Value : value.Equals(parsed.Value);
        }

        public static FSharpOption<ScalarValue> tryFindMeasured(string k, ControlProjectIr ir)
        {
            var f0 = MapModule.TryFind(k, ir.InputSnapshot);
            // A key that is missing or holds UnmeasuredValue or NotApplicableValue gives None, so
            // only real readings pass.
            if (f0 != null && !f0.Value.Equals(ScalarValue.UnmeasuredValue, LanguagePrimitives.GenericEqualityComparer) && !f0.Value.Equals(ScalarValue.NotApplicableValue, LanguagePrimitives.GenericEqualityComparer))
                return f0;
            return null;
        }

        /// <summary>
        /// Keys are passed in this order: for qualified id "A.B", first "A.B.input", then "A.B",
        /// then the input's channel keys.
        /// </summary>
        public static FSharpOption<ScalarValue> lookupWorkInput(ControlProjectIr ir, IrWork work, AstInputSpec inp) => lookupSnapshotKeys(ir, ListModule.Append(FSharpList<string>.Cons(string.Concat(work.QualifiedId, ".input"), FSharpList<string>.Cons(work.QualifiedId, FSharpList<string>.Empty)), channelLookupKeys(inp)));

        /// <summary>
        /// Same key order as lookupWorkInput, but built from the call id.
        /// </summary>
        public static FSharpOption<ScalarValue> lookupCallInput(ControlProjectIr ir, IrCallSpec cb, AstInputSpec inp) => lookupSnapshotKeys(ir, ListModule.Append(FSharpList<string>.Cons(string.Concat(cb.CallId, ".input"), FSharpList<string>.Cons(cb.CallId, FSharpList<string>.Empty)), channelLookupKeys(inp)));

        public static bool hasChannel(AstOutputSpec output) => output.ChannelOpt != null;

        public static bool hasChannel(AstInputSpec input) => input.ChannelOpt != null;

        public static bool workHasId(string oid, IrWork w)
        {
            // A work matches by its short Id or by its QualifiedId.
            if (string.Equals(w.Id, oid)) return true;
            return string.Equals(w.QualifiedId, oid);
        }

        public static bool callDrivesWork(IrWork work, IrCallSpec cb) => callMatchesTargetWork(work, cb) && callHasActuatorOutput(cb);

        /// <summary>
        /// The lift check between cw.SystemName and work.SystemName runs first, so calls are scanned only when it
        /// passes.
        /// </summary>
        public static bool workDrivesTarget(ControlProjectIr ir, IrWork work, IrWork cw) => IrCutRoles.canCallLiftToTargetWork(ir, cw.SystemName, work.SystemName) && ListModule.Exists(FuncConvert.FromFunc<IrCallSpec, bool>(cb => callDrivesWork(work, cb)), cw.CallBindings);

        public static bool callObservesWork(ControlProjectIr ir, IrWork work, IrCallSpec cb)
        {
            // The target-work check runs first, and the observed-work check runs only if it fails.
            // Either one is enough, but the call must also have a sensor input.
            if (!callMatchesTargetWork(work, cb) && !callMatchesObservedWork(ir, work, cb))
                return false;
            return callHasSensorInput(cb);
        }

        /// <summary>
        /// As with workDrivesTarget, the lift check guards the scan of cw's call bindings.
        /// </summary>
        public static bool workObservesTarget(ControlProjectIr ir, IrWork work, IrWork cw) => IrCutRoles.canCallLiftToTargetWork(ir, cw.SystemName, work.SystemName) && ListModule.Exists(FuncConvert.FromFunc<IrCallSpec, bool>(cb => callObservesWork(ir, work, cb)), cw.CallBindings);

        /// <summary>
        /// Counts only transfer edges that are not self-cycles and not explicit resets, with at
        /// least two sources. A single-source transfer is not a fan edge.
        /// </summary>
        public static bool isPlainFanEdge(IrEdgeGroup edge) => edge.IsTransfer && !edge.IsSelfCycle && !edge.IsExplicitReset && (edge.Sources.Length >= 2);

        public static bool sameFieldName(IrScalarField field, IrScalarField pf) => string.Equals(pf.Name, field.Name);

        /// <summary>
        /// Names are matched ordinally, so a product with duplicate field names returns all of
        /// them.
        /// </summary>
        public static FSharpList<IrScalarField> fieldsNamedLike(IrScalarField field, IrProductSchema product) => ListModule.Filter(FuncConvert.FromFunc<IrScalarField, bool>(pf => sameFieldName(field, pf)), product.Fields);

        public static bool isUnflagged(IrScalarField pf) => !pf.ExcludedFromMatch;

        /// <summary>
        /// Stores the index plus one, so index 0 is recorded as 1. A repeated string keeps the last
        /// index written.
        /// </summary>
        public static void recordStringIndex(Dictionary<string, int> strMap, int idx, string s) => strMap[s] = idx + 1;

        /// <summary>
        /// Ordinal comparison is culture-independent, so "B" sorts before "a".
        /// </summary>
        public static int compareOrdinal(string a, string b) => StringComparer.Ordinal.Compare(a, b);

        /// <summary>
        /// Uses the same plus-one rule as recordStringIndex, keyed by the bit pattern.
        /// </summary>
        public static void recordBitsIndex(Dictionary<long, int> lrMap, int idx, long bits) => lrMap[bits] = idx + 1;

        public static string assignedField(TokenAssignOp operation) => operation.Field;

        public static FSharpList<string> assignedFields(IrWork work) => ListModule.Map(FuncConvert.FromFunc<TokenAssignOp, string>(assignedField), work.TokenOps);

        public static FSharpOption<ScalarValue> tryFixedValue(IrScalarField f)
        {
            var valueOpt = f.DefaultValue;
            // A default counts as fixed only if the field has no errors and the value is neither
            // Unmeasured nor NotApplicable.
            if (valueOpt != null && f.Errors.IsEmpty && !valueOpt.Value.Equals(ScalarValue.UnmeasuredValue, LanguagePrimitives.GenericEqualityComparer) && !valueOpt.Value.Equals(ScalarValue.NotApplicableValue, LanguagePrimitives.GenericEqualityComparer))
                return valueOpt;
            return null;
        }

        public static FSharpOption<string> untrackedTokenIfFirstTwoSet(FSharpMap<string, ScalarValue> snapshot, Tuple<string, Tuple<bool, bool, bool>> tupledArg)
        {
            var name = tupledArg.Item1;
            var flags = tupledArg.Item2;
            // For the name "x", the snapshot key checked is "token.x". The name is returned only
            // when the first two flags are both set and that key is absent.
            if (flags.Item1 && flags.Item2 && !MapModule.ContainsKey(string.Concat("token.", name), snapshot))
                return FSharpOption<string>.Some(name);
            return null;
        }

        public static FSharpOption<string> untrackedTokenIfThirdSet(FSharpMap<string, ScalarValue> snapshot, Tuple<string, Tuple<bool, bool, bool>> tupledArg)
        {
            var name = tupledArg.Item1;
            var flags = tupledArg.Item2;
            // Like untrackedTokenIfFirstTwoSet, but only the third flag decides.
            if (flags.Item3 && !MapModule.ContainsKey(string.Concat("token.", name), snapshot))
                return FSharpOption<string>.Some(name);
            return null;
        }

        public static Tuple<string, TValue> pairToTuple<TValue>(KeyValuePair<string, TValue> pair) => new Tuple<string, TValue>(pair.Key, pair.Value);
    }
}
