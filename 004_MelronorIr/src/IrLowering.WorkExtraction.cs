/*
 * Lowers a parsed SDF document's works into IR works with per-call specifications, and derives the
 * lists built beside them: cross-system call pairs, IO binding metadata, product schemas,
 * system-scoped variables and observes, and typing errors. lowerWorks first orders works by
 * dependency, then for each work picks or synthesizes its call bindings, attaches static
 * virtual-call metadata and any conflict-dispatch capability, and links each call to its
 * predecessors by id. The other methods each read either the SDF document or already-lowered
 * works; extractStructuralErrors reruns the schema, variable and observe extractors and gathers
 * their field errors. The "ds2/v2" language version gates expression conversion for call guards
 * and IO metadata.
 */
#nullable enable
using System;
using Melronor.Core;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Ir
{
    public static partial class IrLowering
    {
        /// <summary>
        /// Output works keep the order returned by sortWorksByDependency, and each work's call
        /// specs keep the order of its raw bindings.
        /// </summary>
        public static FSharpList<IrWork> lowerWorks(SdfDocument sdf)
        {
            var baseSortedWorks = CallBindingPlan.sortWorksByDependency(sdf.Works);
            var declByWorkId = CoreEngine.workDeclMap(sdf);
            // Computed once for the whole document and keyed by (caller work id, call index), so
            // each call below finds its conflict-dispatch key with one lookup.
            FSharpRef<FSharpMap<Tuple<string, int>, string>> virtualConflictByCallerCall =
                new FSharpRef<FSharpMap<Tuple<string, int>, string>>(
                    ExplicitCallLowering.StaticVirtualConflictByCallerCall(sdf, baseSortedWorks));
            return ListModule.Map(FuncConvert.FromFunc<IrWork, IrWork>(w =>
            {
                FSharpOption<WorkDecl> declOpt = MapModule.TryFind(w.Id, declByWorkId);
                // Declared bindings win when present and non-empty; otherwise each string in
                // w.CallBindings becomes a bare binding whose call index is its position, e.g.
                // ["A"; "B"] gives indices 0 and 1, with no predecessors, interlocks or IO specs.
                FSharpList<CallBindingDecl> rawBindings = (declOpt != null && !ListModule.IsEmpty(declOpt.Value.CallBindings))
                    ? declOpt.Value.CallBindings
                    : ListModule.MapIndexed(FuncConvert.FromFunc<int, string, CallBindingDecl>((ix, cb) => new CallBindingDecl(ix, cb, ListModule.Empty<int>(), false, null, null, ListModule.Empty<InterlockDecl>(), null, null, null, ListModule.Empty<IoSpec>())), w.CallBindings);
                // Builds a map from call index to the binding plus six items of static
                // virtual-call metadata, so the spec-building pass below can fetch them by index;
                // if two bindings share an index, the later one overwrites the earlier in the map.
                var resolvedTargetsAndSys = MapModule.OfList(ListModule.Map(FuncConvert.FromFunc<CallBindingDecl, Tuple<int, Tuple<CallBindingDecl, string, string, FSharpOption<string>, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>>>(cb =>
                    {
                        Tuple<string, string, FSharpOption<string>, FSharpOption<string>, FSharpOption<string>, FSharpList<string>> staticMeta =
                            ExplicitCallLowering.StaticVirtualCallMetadata(sdf, cb, w.TargetSysKey);
                        return new Tuple<int, Tuple<CallBindingDecl, string, string, FSharpOption<string>, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>>(
                            cb.CallIndex,
                            new Tuple<CallBindingDecl, string, string, FSharpOption<string>, FSharpOption<string>, FSharpOption<string>, FSharpList<string>>(
                                cb,
                                staticMeta.Item1,
                                staticMeta.Item2,
                                staticMeta.Item3,
                                staticMeta.Item4,
                                staticMeta.Item5,
                                staticMeta.Item6));
                    }), rawBindings));
                return new IrWork(w.YieldTarget, w.Id, w.Id, w.TargetSysKey, w.ProductId, w.SystemId, w.OperationId, w.ChannelId, w.ReplyChannelOpt, w.ReplyTypeOpt, w.BusRoutes, w.Sends, w.Receives, w.Replies, w.Events, w.Effects, w.ChannelOperations, w.BusOperations, w.ConfigOperations, w.IoRoles, w.ExecutionInterface, w.States, w.CallBindings,
                    ListModule.Map(FuncConvert.FromFunc<CallBindingDecl, IrCallSpec>(cb =>
                        {
                            // Every binding in rawBindings was put into this map under its own
                            // index, so the lookup finds an entry.
                            System.Tuple<CallBindingDecl, string, string, FSharpOption<string>, FSharpOption<string>, FSharpOption<string>, FSharpList<string>> infoTuple = resolvedTargetsAndSys[cb.CallIndex];
                            string resolvedTargetSysIdForCall = infoTuple.Item2;
                            string resolvedSysInternalIdForCall = infoTuple.Item3;
                            // The tuple order differs from the use order: Item4 is the promoted
                            // key head, Item5 the receiver type name, Item6 the receiver system id
                            // and Item7 the capability list.
                            FSharpOption<string> receiverSysId = infoTuple.Item6;
                            FSharpOption<string> receiverTypeName = infoTuple.Item5;
                            FSharpList<string> receiverCapabilities = infoTuple.Item7;
                            FSharpOption<string> promotedKeyHeadForCall = infoTuple.Item4;
                            
                            // Augment capabilities with virtual conflict dispatch if needed
                            FSharpList<string> finalCapabilities = receiverCapabilities;
                            // A conflict-dispatch key exists only for calls that
                            // StaticVirtualConflictByCallerCall reported for this work and call
                            // index.
                            FSharpOption<string> virtualConflictDispatchOpt = MapModule.TryFind(new Tuple<string, int>(w.Id, cb.CallIndex), virtualConflictByCallerCall.contents);
                            if (virtualConflictDispatchOpt != null)
                            {
                                var vcKey = virtualConflictDispatchOpt.Value;
                                // The key is appended at the end only when absent, so the
                                // capability list never gets it twice.
                                if (!ListModule.Contains(vcKey, receiverCapabilities))
                                {
                                    finalCapabilities = ListModule.Append(receiverCapabilities, FSharpList<string>.Cons(vcKey, FSharpList<string>.Empty));
                                }
                            }
                            
                            FSharpList<int> preds = cb.PredecessorCallIndices;
                            // Call spec ids take the form "{workId}#call{index}:{targetRef}", e.g.
                            // work "W1", call 2, target "Sys.Op" gives "W1#call2:Sys.Op";
                            // predecessor ids below use the same form so they match these ids.
                            // When and While guards are converted only under "ds2/v2" and are null
                            // otherwise, while interlock expressions are always converted.
                            return new IrCallSpec(
                                $"{w.Id}#call{cb.CallIndex}:{cb.TargetRef}",
                                cb.CallIndex,
                                w.Id,
                                cb.TargetRef,
                                resolvedTargetSysIdForCall,
                                resolvedSysInternalIdForCall,
                                promotedKeyHeadForCall,
                                receiverTypeName,
                                receiverSysId,
                                finalCapabilities,
                                ListModule.Map(FuncConvert.FromFunc<int, string>(pIdx =>
                                {
                                    // Gathers every binding of this work that carries the
                                    // predecessor's index, to check that the index names exactly
                                    // one call.
                                    FSharpList<CallBindingDecl> matchingCalls = ListModule.Filter(FuncConvert.FromFunc<CallBindingDecl, bool>(c => c.CallIndex == pIdx), rawBindings);
                                    // The two tail checks mean the list has exactly one element.
                                    // The predecessor must also have a lower index, so call 3 with
                                    // predecessor 1 resolves, while predecessor 3 or 5, a missing
                                    // index or a duplicated one throws; this blocks
                                    // self-references and cycles.
                                    if (matchingCalls.TailOrNull != null && matchingCalls.TailOrNull.TailOrNull == null && pIdx < cb.CallIndex)
                                    {
                                        var predCb = matchingCalls.HeadOrDefault;
                                        return $"{w.Id}#call{predCb.CallIndex}:{predCb.TargetRef}";
                                    }
                                    throw new CallBindingUnsupportedException("CALL-E422_UNSUPPORTED", "Unresolved or cyclic explicit Call predecessor");
                                }), preds),
                                preds,
                                cb.ReuseCompleted,
                                sdf.LanguageVersion != "ds2/v2" ? null : CoreEngine.expressionForExecution(sdf.LanguageVersion, cb.WhenExpr),
                                sdf.LanguageVersion != "ds2/v2" ? null : CoreEngine.expressionForExecution(sdf.LanguageVersion, cb.WhileExpr),
                                ListModule.Map(FuncConvert.FromFunc<InterlockDecl, IrInterlockSpec>(ilk => new IrInterlockSpec(CoreEngine.expressionForExecution(sdf.LanguageVersion, ilk.Expr), ilk.Expr, ilk.ReasonOpt)), cb.Interlocks),
                                cb.ActionOpt,
                                cb.SensingOpt,
                                cb.ContactOpt,
                                cb.IoSpecs,
                                TypedInput.metadataForCategory("input", cb.IoSpecs),
                                TypedInput.metadataForCategory("output", cb.IoSpecs));
                        }), rawBindings),
                    w.IoSpecs, w.ForkJoin);
            }), baseSortedWorks);
        }

        /// <summary>
        /// Yields one (caller system, target system) pair per call spec whose resolved target
        /// system differs from the work's system, in call-spec order; same-system calls are dropped
        /// and repeated pairs are kept.
        /// </summary>
        public static FSharpList<Tuple<string, string>> extractRemoteWorkRefs(IrWork w)
        {
            return ListModule.Choose(FuncConvert.FromFunc<IrCallSpec, FSharpOption<Tuple<string, string>>>(cb => {
                if (!string.Equals(w.SystemId, cb.ResolvedTargetSystemId))
                    return FSharpOption<Tuple<string, string>>.Some(new Tuple<string, string>(w.SystemId, cb.ResolvedTargetSystemId));
                return null;
            }), w.CallSpecs);
        }

        /// <summary>
        /// Produces one entry per work, in input order; the last three string fields are always
        /// empty.
        /// </summary>
        public static FSharpList<IoBindingEntry> extractIoBindings(SdfDocument sdf, ProjectDecl proj, FSharpMap<string, SystemDecl> declBySysId, FSharpSet<string> activeSet, FSharpList<IrWork> works)
        {
            return ListModule.Map(FuncConvert.FromFunc<IrWork, IoBindingEntry>(w => {
                // Short-circuits, so the project-role check runs only for "ds2/v2" documents; any
                // other version always uses the hardcoded metadata path.
                bool useHardcoded = !string.Equals(sdf.LanguageVersion, "ds2/v2") || TypedInput.resolveProjectIoRolesForRecipientForHardcodedCompatOnly(sdf, proj, activeSet, w.SystemId);
                FSharpOption<string> inputMeta = useHardcoded ? TypedInput.metadataForCategory("input", w.IoSpecs) : null;
                FSharpOption<string> outputMeta = useHardcoded ? TypedInput.metadataForCategory("output", w.IoSpecs) : null;
                // A missing metadata option becomes an empty string, so a "ds2/v2" work that fails
                // the compat check gets empty input and output metadata.
                return new IoBindingEntry(w.Id, w.TargetSysKey, inputMeta != null ? inputMeta.Value : "", outputMeta != null ? outputMeta.Value : "", "", "", "");
            }), works);
        }

        /// <summary>
        /// One schema per product, in declaration order, each field's metadata and errors coming
        /// from fieldMetadata.
        /// </summary>
        public static FSharpList<IrProductSchema> extractProductSchemas(SdfDocument sdf)
        {
            return ListModule.Map(FuncConvert.FromFunc<ProductDecl, IrProductSchema>(product => {
                var fields = ListModule.Map(FuncConvert.FromFunc<ProductField, IrScalarField>(field => TypedInput.fieldMetadata(field.Name, field.TypeName)), product.Fields);
                return new IrProductSchema(product.Name, fields);
            }), sdf.Products);
        }

        /// <summary>
        /// Flattens variables from all systems into one list, with systems in order and each
        /// system's variables in order inside it.
        /// </summary>
        public static FSharpList<IrScopedVariable> extractScopedVariables(SdfDocument sdf)
        {
            return ListModule.Collect(FuncConvert.FromFunc<SystemDecl, FSharpList<IrScopedVariable>>(system => ListModule.Map(FuncConvert.FromFunc<VariableDecl, IrScopedVariable>(variable => {
                string scopeSysId = system.Name;
                // For example, system "Tank" and variable "level" give the key
                // "Tank.variable.level".
                string stateScopeKey = system.Name + ".variable." + variable.Name;
                // An initial value is folded into the type string, so type "int" with initial
                // value "0" is passed as "int = 0".
                string initSuffix = variable.InitialValueOpt != null ? (" = " + variable.InitialValueOpt.Value) : "";
                return new IrScopedVariable(scopeSysId, stateScopeKey, variable, TypedInput.variableFieldMetadata(variable.Name, variable.TypeName + initSuffix));
            }), system.Variables)), sdf.Systems);
        }

        public static FSharpList<IrScopedObserve> extractScopedObserves(SdfDocument sdf)
        {
            // Mirrors extractScopedVariables for observes, using the ".observe." key segment and
            // no initial-value suffix.
            return ListModule.Collect(FuncConvert.FromFunc<SystemDecl, FSharpList<IrScopedObserve>>(system => ListModule.Map(FuncConvert.FromFunc<ObserveDecl, IrScopedObserve>(observe => {
                string scopeSysId = system.Name;
                string stateScopeKey = system.Name + ".observe." + observe.Name;
                return new IrScopedObserve(scopeSysId, stateScopeKey, observe, TypedInput.fieldMetadata(observe.Name, observe.TypeName));
            }), system.Observes)), sdf.Systems);
        }

        /// <summary>
        /// Rebuilds the product, variable and observe fields from the document and returns their
        /// errors in that order: product fields first, then variables, then observes.
        /// </summary>
        public static FSharpList<TypedInputError> extractStructuralErrors(SdfDocument sdf, ProjectDecl proj, FSharpMap<string, SystemDecl> declBySysId, FSharpSet<string> activeSet, FSharpList<IrWork> works)
        {
             FSharpList<IrScalarField> productFields = ListModule.Collect(FuncConvert.FromFunc<IrProductSchema, FSharpList<IrScalarField>>(product => product.Fields), extractProductSchemas(sdf));
             FSharpList<IrScalarField> variableFields = ListModule.Map(FuncConvert.FromFunc<IrScopedVariable, IrScalarField>(variable => variable.Field), extractScopedVariables(sdf));
             FSharpList<IrScalarField> observeFields = ListModule.Map(FuncConvert.FromFunc<IrScopedObserve, IrScalarField>(observe => observe.Field), extractScopedObserves(sdf));
             FSharpList<IrScalarField> allFields = ListModule.Concat(new[] { productFields, variableFields, observeFields });
             return ListModule.Collect(FuncConvert.FromFunc<IrScalarField, FSharpList<TypedInputError>>(field => field.Errors), allFields);
        }
    }
}
