using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;

namespace Melronor.Ir
{
    public static class IrInputBindings
    {
        public static string workScope(IrWork work)
        {
            // A scope of exactly "root" (ordinal, case-sensitive) means the work sits at the
            // system itself, so the label gets no suffix.
            if (string.Equals(work.FlowName, "root", StringComparison.Ordinal))
            {
                return work.SystemName;
            }
            else
            {
                return work.SystemName + "." + work.FlowName;
            }
        }

        // "system[2,3]" -> ([2;3], "system[2,3]"). Non-coordinate ids key on the whole id so
        // examples that produce both system[2,3] and a plain "system" order sanely.
        internal static Tuple<FSharpList<int>, string> instanceCoordKey(string instId)
        {
            int idx = instId.LastIndexOf('[');
            if (idx >= 0 && instId.EndsWith("]", StringComparison.Ordinal))
            {
                // Takes the text between the last '[' and the closing ']'. For "s[2,3]", idx is 1
                // and the length is 6 - 1 - 2 = 3, giving "2,3".
                string inner = instId.Substring(idx + 1, instId.Length - idx - 2);
                var coords = new List<int>();
                foreach (string part in inner.Split(new[] { ',' }, StringSplitOptions.None))
                {
                    // Parts that do not parse are dropped rather than failing, so "s[1,x]" keys as
                    // [1].
                    if (int.TryParse(part.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int n))
                    {
                        coords.Add(n);
                    }
                }
                // The whole id is the tiebreak, so ids with equal parsed coordinates still get a
                // fixed order.
                return Tuple.Create(ListModule.OfSeq(coords), instId);
            }
            else
            {
                return Tuple.Create(FSharpList<int>.Empty, instId);
            }
        }

        // Distinct instances of the system that carry per-instance compute work (systemName[k,...]); plain
        // "systemName" non-instance work is excluded. Coordinate order sorted numerically
        // (observe1,...,observe9,observe_t) not lexically.
        public static FSharpList<string> systemInstancesOf(ControlProjectIr ir, string sysName)
        {
            // The null/whitespace check runs before StartsWith, so a missing SystemInstanceId is skipped.
            // Distinct collapses the many work items that share one instance.
            var instances = ir.Works
                .Where(work =>
                    string.Equals(work.SystemName, sysName, StringComparison.Ordinal)
                    && !string.IsNullOrWhiteSpace(work.SystemInstanceId)
                    && !string.Equals(work.SystemInstanceId, sysName, StringComparison.Ordinal)
                    && work.SystemInstanceId.StartsWith(sysName + "[", StringComparison.Ordinal))
                .Select(work => work.SystemInstanceId)
                .Distinct();
            // F# lists compare element by element, so [2;10] sorts after [2;9], and an empty list
            // comes before any list of coordinates.
            return ListModule.SortBy(
                FuncConvert.FromFunc<string, Tuple<FSharpList<int>, string>>(instanceCoordKey),
                ListModule.OfSeq(instances));
        }

        public static FSharpList<IrScopedObserve> instanceObservesFor(ControlProjectIr ir, IrScopedObserve observe)
        {
            // For example, "s[2,3].observe.temp". An observe whose system has no indexed instances
            // yields no copies.
            return ListModule.OfSeq(
                systemInstancesOf(ir, observe.SystemName)
                    .Select(instSysId => new IrScopedObserve(
                        instSysId,
                        instSysId + ".observe." + observe.Declaration.Name,
                        observe.Declaration,
                        observe.Field)));
        }

        public static FSharpList<IrScopedObserve> instanceObserves(ControlProjectIr ir)
        {
            return ListModule.OfSeq(
                ir.Observes
                    .SelectMany(observe => instanceObservesFor(ir, observe)));
        }

        /// <summary>
        /// The scalars a guard of the project can name: variables, observes, Works (their Finish,
        /// as bool) and the token fields of the given product. A declaration without a known type
        /// is left unbound.
        /// </summary>
        public static FSharpResult<FSharpList<ScalarBinding>, TypedInputError> create(ControlProjectIr ir, FSharpOption<string> productOpt) =>
            bindingsWith(ir, productOpt == null
                ? FSharpList<IrScalarField>.Empty
                : ListModule.Collect(FuncConvert.FromFunc<IrProductSchema, FSharpList<IrScalarField>>(p => p.Fields),
                    ListModule.Filter(FuncConvert.FromFunc<IrProductSchema, bool>(p => string.Equals(p.Name, productOpt.Value)), ir.Products)));

        /// <summary>
        /// As create, with the token fields of every product; a field name that the products
        /// declare with different types is left unbound.
        /// </summary>
        public static FSharpResult<FSharpList<ScalarBinding>, TypedInputError> createWithAllProducts(ControlProjectIr ir) =>
            bindingsWith(ir, ListModule.Choose(FuncConvert.FromFunc<Tuple<string, FSharpList<IrScalarField>>, FSharpOption<IrScalarField>>(ClosedInitialGuard.uniformKindField),
                ListModule.GroupBy(FuncConvert.FromFunc<IrScalarField, string>(ClosedInitialGuard.fieldName),
                    ListModule.Collect(FuncConvert.FromFunc<IrProductSchema, FSharpList<IrScalarField>>(p => p.Fields), ir.Products))));

        internal static FSharpResult<FSharpList<ScalarBinding>, TypedInputError> bindingsWith(ControlProjectIr ir, FSharpList<IrScalarField> tokenFields)
        {
            var bindings = new List<ScalarBinding>();
            foreach (IrScopedVariable variable in ir.Variables)
                if (variable.Field.Kind != null)
                    bindings.Add(new ScalarBinding(variable.QualifiedName, variable.SystemName, variable.Declaration.Name, "variable", variable.Field.Kind.Value, variable.Declaration.TypeName));
            foreach (IrScopedObserve observe in ir.Observes)
                if (observe.Field.Kind != null)
                    bindings.Add(new ScalarBinding(observe.QualifiedName, observe.SystemName, observe.Declaration.Name, "observe", observe.Field.Kind.Value, observe.Declaration.TypeName));
            foreach (IrWork work in ir.Works)
                bindings.Add(new ScalarBinding(work.QualifiedId, workScope(work), work.SourceName, "work", ScalarKind.BooleanKind, "bool"));
            foreach (IrScalarField field in tokenFields)
                if (field.Kind != null)
                    bindings.Add(new ScalarBinding("token." + field.Name, "token", field.Name, "token", field.Kind.Value, field.RawTypeName));
            return FSharpResult<FSharpList<ScalarBinding>, TypedInputError>.NewOk(ListModule.OfSeq(bindings.Distinct()));
        }
    }
}
