/*
 * Supports the AAS export by working out, per system, which edge groups, IO bindings and physical
 * IO belong to it, and by sorting IO data into kinds. Several operations come in pairs. The
 * indexed form reads per-system lists from the dictionaries in IrSystemIndex. The plain form
 * filters the full ControlProjectIr lists on each call. When a SystemDecl is supplied, its own
 * variables and observes take precedence over both sources. Type names and addresses are reduced
 * to number, integer, string or boolean, ResolveTypeFromPairs picks one kind from several by fixed
 * priority, and two JSON helpers test whether a key holds a non-empty array or a non-blank string.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using Melronor.Core;
using Melronor.Ir;

namespace Melronor.Aas {

    /// <summary>
    /// Maps the control project IR used by the AAS export into the AAS V3.0 export graph.
    /// </summary>
    public static partial class AasType2Model {

        /// <summary>
        /// <para>Stable merge of two edge lists by logical order.</para>
        /// </summary>
        internal static Microsoft.FSharp.Collections.FSharpList<IrEdgeGroup> MergeEdgeGroupsByIndex(Microsoft.FSharp.Collections.FSharpList<System.Tuple<int, IrEdgeGroup>> a, Microsoft.FSharp.Collections.FSharpList<System.Tuple<int, IrEdgeGroup>> b, Microsoft.FSharp.Collections.FSharpList<IrEdgeGroup> acc) {
            // Each pass moves the smaller-keyed head onto acc by consing, so acc is built in
            // reverse. The loop runs in constant stack however long the input lists are.
            while (true) {
                if (a.TailOrNull == null) {
                    // Once a is exhausted, acc is reversed back into merge order and the rest of
                    // b, mapped to edge groups, is appended in its given order. Two empty inputs
                    // also end here and return just the reversed acc.
                    return Microsoft.FSharp.Core.Operators.op_Append<IrEdgeGroup>(Microsoft.FSharp.Collections.ListModule.Reverse<IrEdgeGroup>(acc), Microsoft.FSharp.Collections.ListModule.Map<System.Tuple<int, IrEdgeGroup>, IrEdgeGroup>(AasType2Model.EdgeGroupFromPairSecondE.Instance, b));
                }

                // This is the mirror case: b is exhausted, so the remainder of a follows the
                // reversed accumulator unchanged.
                if (b.TailOrNull == null) {
                    return Microsoft.FSharp.Core.Operators.op_Append<IrEdgeGroup>(Microsoft.FSharp.Collections.ListModule.Reverse<IrEdgeGroup>(acc), Microsoft.FSharp.Collections.ListModule.Map<System.Tuple<int, IrEdgeGroup>, IrEdgeGroup>(AasType2Model.EdgeGroupFromPairSecondF.Instance, a));
                }

                System.Tuple<int, IrEdgeGroup> left = a.HeadOrDefault;
                System.Tuple<int, IrEdgeGroup> right = b.HeadOrDefault;
                // Ties go to a (<=), which keeps the merge stable. With a = [(1,A),(4,B)] and b =
                // [(2,C),(4,D)] the passes take A, then C, then B on the tie at 4. The emptied a
                // then leaves D appended, giving [A; C; B; D].
                if (left.Item1 <= right.Item1) {
                    acc = Microsoft.FSharp.Collections.FSharpList<IrEdgeGroup>.Cons(left.Item2, acc);
                    a = a.TailOrNull;
                } else {
                    acc = Microsoft.FSharp.Collections.FSharpList<IrEdgeGroup>.Cons(right.Item2, acc);
                    b = b.TailOrNull;
                }
            }
        }

        /// <summary>
        /// <para>Indexed version of getSysEdges.</para>
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]{1, 1, 1})]
        internal static Microsoft.FSharp.Collections.FSharpList<IrEdgeGroup> getSysEdgesIndexed(IrSystemIndex idx, string sysName, Microsoft.FSharp.Collections.FSharpSet<string> sysAllowedScopes) {
            Microsoft.FSharp.Collections.FSharpList<System.Tuple<int, IrEdgeGroup>> a;
            Microsoft.FSharp.Collections.FSharpList<System.Tuple<int, IrEdgeGroup>> b = Microsoft.FSharp.Collections.FSharpList<System.Tuple<int, IrEdgeGroup>>.Empty; Microsoft.FSharp.Collections.FSharpList<System.Tuple<int, IrEdgeGroup>> c;
            // Edges owned by sysName are looked up first. A system absent from EdgeOwnerIndex
            // simply has no owned edges rather than failing.
            if (idx.EdgeOwnerIndex.TryGetValue(sysName, out b)) {
            c = b; } else {
            c = Microsoft.FSharp.Collections.FSharpList<System.Tuple<int, IrEdgeGroup>>.Empty; }
            a = c;
            // Fast path: with no unowned edges at all, the owned list is returned as edge groups
            // without building a scope filter.
            if (idx.UnownedEdgeList.TailOrNull == null) {
            return Microsoft.FSharp.Collections.ListModule.Map<System.Tuple<int, IrEdgeGroup>, IrEdgeGroup>((Microsoft.FSharp.Core.FSharpFunc<System.Tuple<int, IrEdgeGroup>, IrEdgeGroup>)AasType2Model.EdgeGroupFromPairSecondA.SharedEdgeSelector, a); }
            // Unowned edges are shared candidates. Only those accepted by an EdgeGroupScopeFilter
            // built from sysAllowedScopes join this system's list.
            b = Microsoft.FSharp.Collections.ListModule.Filter<System.Tuple<int, IrEdgeGroup>>((Microsoft.FSharp.Core.FSharpFunc<System.Tuple<int, IrEdgeGroup>, bool>)(new AasType2Model.EdgeGroupScopeFilter(sysAllowedScopes)), idx.UnownedEdgeList);
            // When one side is empty the other is returned directly and the merge is skipped, so a
            // system with only shared edges or only owned edges costs a single map.
            if (b.TailOrNull == null) {
            return Microsoft.FSharp.Collections.ListModule.Map<System.Tuple<int, IrEdgeGroup>, IrEdgeGroup>((Microsoft.FSharp.Core.FSharpFunc<System.Tuple<int, IrEdgeGroup>, IrEdgeGroup>)AasType2Model.EdgeGroupFromPairSecondC.Instance, a); }
            if (a.TailOrNull == null) {
            return Microsoft.FSharp.Collections.ListModule.Map<System.Tuple<int, IrEdgeGroup>, IrEdgeGroup>((Microsoft.FSharp.Core.FSharpFunc<System.Tuple<int, IrEdgeGroup>, IrEdgeGroup>)AasType2Model.EdgeGroupFromPairSecondD.Instance, b); }
            // Both sides are present here, so owned and shared edges are interleaved by their
            // integer index into one list. The result is in ascending index order when each input
            // list already is.
            return MergeEdgeGroupsByIndex(a, b, Microsoft.FSharp.Collections.FSharpList<IrEdgeGroup>.Empty);
        }

        /// <summary>
        /// <para>Resolves an IoBindingEntry to its owning System name: prefers the producing work's SystemName,
        /// then falls back to the structural owner encoded in QualifiedId, then to the first active system,
        /// then to the first known system, then to the project name or Main.</para>
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]{1, 1, 1, 1, 1})]
        internal static string resolveIoBindingOwnerFast(Microsoft.FSharp.Collections.FSharpList<string> allSysNames, System.Collections.Generic.HashSet<string> allSysSet, IrSystemIndex idx, ControlProjectIr ir, IoBindingEntry b) {
            // Owner rvelteria falls through in a fixed order. The producing work is used only
            // when its SystemName is a known system, so a stale name is skipped.
            IrWork a = null;
            if (idx.WorkIndex.TryGetValue(b.WorkId, out a) && allSysSet.Contains(a.SystemName)) {
                return a.SystemName;
            }

            // Second choice: tryExtractOwnerPrefix is given the known names and the QualifiedId. A
            // null option means no known owner could be read from it.
            Microsoft.FSharp.Core.FSharpOption<string> c = tryExtractOwnerPrefix(allSysSet, allSysNames, b.QualifiedId);
            if (!(c == null)) {
                return c.Value;
            }

            // Third choice: the first entry of ir.ActiveSystems accepted by SysNameInSet over
            // allSysSet. The order of ActiveSystems decides between several candidates.
            Microsoft.FSharp.Core.FSharpOption<string> d = Microsoft.FSharp.Collections.ListModule.TryFind<string>((Microsoft.FSharp.Core.FSharpFunc<string, bool>)(new AasType2Model.SysNameInSet(allSysSet)), ir.ActiveSystems);
            if (!(d == null)) {
                return d.Value;
            }

            // Fourth choice: the head of allSysNames, so that list's order decides the owner when
            // nothing more specific matched.
            if (!(allSysNames.TailOrNull == null)) {
                return allSysNames.HeadOrDefault;
            }

            // Last resort when there are no systems at all: a null, empty or whitespace project
            // name becomes Main. Otherwise ProjectName is returned as stored, without trimming, so
            // this step never yields a blank name.
            if (string.IsNullOrWhiteSpace(ir.ProjectName)) {
                return "Main";
            }

            return ir.ProjectName;
        }

        /// <summary>
        /// <para>Indexed variant of hasPhysicalIoForSystem.</para>
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]{1, 1, 1})]
        internal static bool hasPhysicalIoForSystemIndexed(IrSystemIndex idx, string sysName, Microsoft.FSharp.Core.FSharpOption<SystemDecl> sysOpt) {
            Microsoft.FSharp.Collections.FSharpList<IrWork> a; Microsoft.FSharp.Collections.FSharpList<IrWork> b = Microsoft.FSharp.Collections.FSharpList<IrWork>.Empty; Microsoft.FSharp.Collections.FSharpList<IrWork> k;
            // Works registered for the system in WorkBySysIndex are read here; a missing key
            // counts as no works.
            if (idx.WorkBySysIndex.TryGetValue(sysName, out b)) {
            k = b; } else {
            k = Microsoft.FSharp.Collections.FSharpList<IrWork>.Empty; }
            a = k;
            // WorkExistsPredicate decides which of these works count as carrying physical IO.
            bool c = Microsoft.FSharp.Collections.ListModule.Exists<IrWork>((Microsoft.FSharp.Core.FSharpFunc<IrWork, bool>)AasType2Model.WorkExistsPredicate.Instance, a);
            Microsoft.FSharp.Collections.FSharpList<VariableDecl> d;
            // Variables and observes come from the SystemDecl when one is given. The index lookups
            // are only the fallback for a system without a declaration, and a missing key again
            // means an empty list.
            if (sysOpt == null) {
            Microsoft.FSharp.Collections.FSharpList<VariableDecl> f = Microsoft.FSharp.Collections.FSharpList<VariableDecl>.Empty;
            if (idx.VarBySysIndex.TryGetValue(sysName, out f)) {
            d = f; } else {
            d = Microsoft.FSharp.Collections.FSharpList<VariableDecl>.Empty; }
            } else {
            d = sysOpt.Value.Variables; }
            Microsoft.FSharp.Collections.FSharpList<ObserveDecl> m;
            if (sysOpt == null) {
            Microsoft.FSharp.Collections.FSharpList<ObserveDecl> h = Microsoft.FSharp.Collections.FSharpList<ObserveDecl>.Empty;
            if (idx.ObssBySysIndex.TryGetValue(sysName, out h)) {
            m = h; } else {
            m = Microsoft.FSharp.Collections.FSharpList<ObserveDecl>.Empty; }
            } else {
            m = sysOpt.Value.Observes; }
            // All three checks are computed before they are combined, so every list is scanned
            // even when the works alone already answer true. The result is works OR variables OR
            // observes.
            bool i = Microsoft.FSharp.Collections.ListModule.Exists<VariableDecl>((Microsoft.FSharp.Core.FSharpFunc<VariableDecl, bool>)AasType2Model.VariableDeclPredicate.Instance, d);
            bool j = Microsoft.FSharp.Collections.ListModule.Exists<ObserveDecl>((Microsoft.FSharp.Core.FSharpFunc<ObserveDecl, bool>)AasType2Model.ObserveDeclPredicate.Instance, m);
            if (c || i) {
                return true;
            }

            return j;
        }

        /// <summary>
        /// True if any work of the system, or any of its variables or observes, carries physical IO.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]{1, 1, 1})]
        internal static bool hasPhysicalIoForSystem(string sysName, Microsoft.FSharp.Core.FSharpOption<SystemDecl> sysOpt, ControlProjectIr ir) {
            // Unlike the indexed variant, this scans all of ir.Works with a predicate given
            // sysName, so each call costs a pass over the whole project.
            bool a = Microsoft.FSharp.Collections.ListModule.Exists<IrWork>((Microsoft.FSharp.Core.FSharpFunc<IrWork, bool>)(new AasType2Model.WorkMatchesSystemWithIo(sysName)), ir.Works);
            Microsoft.FSharp.Collections.FSharpList<VariableDecl> b;

            if (sysOpt == null) {
            // Without a declaration, variables are rebuilt from the project-wide scoped list:
            // first filtered to this system, then mapped to their declarations.
            b = Microsoft.FSharp.Collections.ListModule.Map<IrScopedVariable, VariableDecl>((Microsoft.FSharp.Core.FSharpFunc<IrScopedVariable, VariableDecl>)AasType2Model.ScopedVariableDeclarationSelector.Instance, Microsoft.FSharp.Collections.ListModule.Filter<IrScopedVariable>((Microsoft.FSharp.Core.FSharpFunc<IrScopedVariable, bool>)(new AasType2Model.ScopedVariableSystemFilter(sysName)), ir.Variables)); } else {
            b = sysOpt.Value.Variables; }

            Microsoft.FSharp.Collections.FSharpList<ObserveDecl> d;
            if (sysOpt == null) {
            // Observes follow the same rule: the declaration's list when present, else the
            // project-wide scoped observes filtered to sysName and mapped to declarations.
            d = Microsoft.FSharp.Collections.ListModule.Map<IrScopedObserve, ObserveDecl>((Microsoft.FSharp.Core.FSharpFunc<IrScopedObserve, ObserveDecl>)AasType2Model.ScopedObserveDeclarationSelector.Instance, Microsoft.FSharp.Collections.ListModule.Filter<IrScopedObserve>((Microsoft.FSharp.Core.FSharpFunc<IrScopedObserve, bool>)(new AasType2Model.ScopedObserveSystemFilter(sysName)), ir.Observes)); } else {
            d = sysOpt.Value.Observes; }
            // As in the indexed variant, both predicates run before the OR below, so there is no
            // early exit.
            bool e = Microsoft.FSharp.Collections.ListModule.Exists<VariableDecl>((Microsoft.FSharp.Core.FSharpFunc<VariableDecl, bool>)AasType2Model.VariableDeclExistsPredicate.Instance, b);
            bool f = Microsoft.FSharp.Collections.ListModule.Exists<ObserveDecl>((Microsoft.FSharp.Core.FSharpFunc<ObserveDecl, bool>)AasType2Model.ObserveDeclExistsPredicate.Instance, d);
            if (a || e) {
                return true;
            }

            return f;
        }

        /// <summary>
        /// <para>Indexed variant of filterRealIoBindingsForPool.</para>
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]{1, 1})]
        internal static Microsoft.FSharp.Collections.FSharpList<IoBindingEntry> filterRealIoBindingsForPoolIndexed(IrSystemIndex idx, Microsoft.FSharp.Collections.FSharpList<IoBindingEntry> candidateBindings) {
            // List.Filter keeps the candidates' order, and an empty input gives an empty result.
            // Each binding is tested by a BindingWorkHasRealIo built over the index.
            return Microsoft.FSharp.Collections.ListModule.Filter<IoBindingEntry>((Microsoft.FSharp.Core.FSharpFunc<IoBindingEntry, bool>)(new AasType2Model.BindingWorkHasRealIo(idx)), candidateBindings);
        }

        /// <summary>
        /// Keeps the candidate IO bindings that map to real IO of the project.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]{1, 1})]
        internal static Microsoft.FSharp.Collections.FSharpList<IoBindingEntry> filterRealIoBindingsForPool(ControlProjectIr ir, Microsoft.FSharp.Collections.FSharpList<IoBindingEntry> candidateBindings) {
            // This does the same filtering, but the per-binding test is built from the whole IR
            // instead of the index; order is kept.
            return Microsoft.FSharp.Collections.ListModule.Filter<IoBindingEntry>((Microsoft.FSharp.Core.FSharpFunc<IoBindingEntry, bool>)(new AasType2Model.BindingHasRealIo(ir)), candidateBindings);
        }

        /// <summary>
        /// <c>SystemName.DeclName</c>, or <c>PName.SystemName.DeclName</c> when <paramref name="pName"/> is not blank.
        /// </summary>
        internal static string BuildQualifiedDeclName(string sysName, string pName, string declName) {
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>> a;
            // Only IsNullOrWhiteSpace decides the shape. A non-blank pName is used untrimmed, so "
            // Plant" keeps its leading space in the result.
            if (string.IsNullOrWhiteSpace(pName)) {
                // Example: sysName Conveyor and declName Speed give Conveyor.Speed.
                a = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string>)(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string>>("%s.%s")));
                return Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string>((Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>)(new AasType2Model.CurriedStringFunc(a)), sysName, declName);
            }

            // With pName Plant the same inputs give Plant.Conveyor.Speed. The arguments are passed
            // as pName, sysName, declName to match the three placeholders.
            Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>> b = Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>>((Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>, Microsoft.FSharp.Core.Unit, string, string>)(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>, Microsoft.FSharp.Core.Unit, string, string, System.Tuple<string, string, string>>("%s.%s.%s")));
            return Microsoft.FSharp.Core.FSharpFunc<string, string>.InvokeFast<string, string>((Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, string>>>)(new AasType2Model.CurriedStringFuncOuter(b)), pName, sysName, declName);
        }

        /// <summary>
        /// IO binding entries declared by a system's observes and variables, taken from the system declaration,
        /// else from the index, else from the project IR.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[]{1, 1, 1, 1})]
        internal static Microsoft.FSharp.Collections.FSharpList<IoBindingEntry> buildSystemDeclaredVarAndObserveIoEntries(Microsoft.FSharp.Core.FSharpOption<IrSystemIndex> idxOpt, string sysName, Microsoft.FSharp.Core.FSharpOption<SystemDecl> sysOpt, ControlProjectIr ir) {
            string a;
            // ProjectName is trimmed once, and a null name becomes the empty string. That value is
            // what both converters below receive as the project part.
            string b = ir.ProjectName; int j;
            if (b == null) {
            j = 1; } else {
            j = 0; }
            string k;
            if (j != 0) {
            k = ""; } else {
            k = ir.ProjectName.Trim(); }
            a = k;
            Microsoft.FSharp.Collections.FSharpList<ObserveDecl> c; Microsoft.FSharp.Core.FSharpOption<SystemDecl> d;
            // Observes are sourced in priority order: the SystemDecl first, then ObssBySysIndex (a
            // missing key means none), then a filter over all of ir.Observes.
            if (sysOpt == null) {
            Microsoft.FSharp.Collections.FSharpList<ObserveDecl> l; Microsoft.FSharp.Core.FSharpOption<IrSystemIndex> e;
            if (idxOpt == null) {
            l = Microsoft.FSharp.Collections.ListModule.Map<IrScopedObserve, ObserveDecl>((Microsoft.FSharp.Core.FSharpFunc<IrScopedObserve, ObserveDecl>)AasType2Model.ScopedObserveDeclarationGetter.Instance, Microsoft.FSharp.Collections.ListModule.Filter<IrScopedObserve>((Microsoft.FSharp.Core.FSharpFunc<IrScopedObserve, bool>)(new AasType2Model.ScopedObserveSystemFilterForBuild(sysName)), ir.Observes)); } else {
            e = idxOpt; IrSystemIndex f = e.Value; Microsoft.FSharp.Collections.FSharpList<ObserveDecl> g = Microsoft.FSharp.Collections.FSharpList<ObserveDecl>.Empty;
            if (f.ObssBySysIndex.TryGetValue(sysName, out g)) {
            l = g; } else {
            l = Microsoft.FSharp.Collections.FSharpList<ObserveDecl>.Empty; }
            }
            c = l; } else {
            d = sysOpt; c = d.Value.Observes; }
            Microsoft.FSharp.Collections.FSharpList<VariableDecl> m;
            // Variables use the same three-level source order as observes, reading VarBySysIndex
            // or ir.Variables when there is no declaration.
            if (sysOpt == null) {
            Microsoft.FSharp.Collections.FSharpList<VariableDecl> h; Microsoft.FSharp.Core.FSharpOption<IrSystemIndex> e;
            if (idxOpt == null) {
            h = Microsoft.FSharp.Collections.ListModule.Map<IrScopedVariable, VariableDecl>((Microsoft.FSharp.Core.FSharpFunc<IrScopedVariable, VariableDecl>)AasType2Model.ScopedVariableDeclarationGetter.Instance, Microsoft.FSharp.Collections.ListModule.Filter<IrScopedVariable>((Microsoft.FSharp.Core.FSharpFunc<IrScopedVariable, bool>)(new AasType2Model.ScopedVariableSystemFilterForBuild(sysName)), ir.Variables)); } else {
            e = idxOpt; IrSystemIndex f = e.Value; Microsoft.FSharp.Collections.FSharpList<VariableDecl> i = Microsoft.FSharp.Collections.FSharpList<VariableDecl>.Empty;
            if (f.VarBySysIndex.TryGetValue(sysName, out i)) {
            h = i; } else {
            h = Microsoft.FSharp.Collections.FSharpList<VariableDecl>.Empty; }
            }
            m = h; } else {
            d = sysOpt; m = d.Value.Variables; }
            // Choose drops any declaration whose converter yields no entry. Observe entries come
            // first, followed by variable entries, each group in the order of its source list.
            return Microsoft.FSharp.Core.Operators.op_Append<IoBindingEntry>(Microsoft.FSharp.Collections.ListModule.Choose<ObserveDecl, IoBindingEntry>((Microsoft.FSharp.Core.FSharpFunc<ObserveDecl, Microsoft.FSharp.Core.FSharpOption<IoBindingEntry>>)(new AasType2Model.ObserveDeclToIoBinding(sysName, a)), c), Microsoft.FSharp.Collections.ListModule.Choose<VariableDecl, IoBindingEntry>((Microsoft.FSharp.Core.FSharpFunc<VariableDecl, Microsoft.FSharp.Core.FSharpOption<IoBindingEntry>>)(new AasType2Model.VariableDeclToIoBinding(sysName, a)), m));
        }

        /// <summary>
        /// Maps a type name, or else an address prefix, to a data kind. Returns null if neither is recognised.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpOption<string> MapAddressOrTypeToKind(string addr, string t, Microsoft.FSharp.Core.Unit unitVar) {
            // Type names are compared exactly and case-sensitively, so a raw REAL would not match
            // here. A recognised type wins over the address: t bool with address %IW0 gives
            // boolean.
            if (((string.Equals(t, "float32") || (string.Equals(t, "float64") || (string.Equals(t, "real") || (string.Equals(t, "lreal") || (string.Equals(t, "double") || (string.Equals(t, "float") || string.Equals(t, "number"))))))))) {
                return Microsoft.FSharp.Core.FSharpOption<string>.Some("number");
            }

            if (((string.Equals(t, "string") || string.Equals(t, "wstring")))) {
                return Microsoft.FSharp.Core.FSharpOption<string>.Some("string");
            }

            if (((string.Equals(t, "bool") || string.Equals(t, "boolean")))) {
                return Microsoft.FSharp.Core.FSharpOption<string>.Some("boolean");
            }

            // The address is consulted only when the type name matched nothing. A null address
            // becomes empty and then matches no marker.
            string b; if (addr == null)
            {
               b = ""; }
            else
            {
               b = addr.Trim().ToUpperInvariant();
            }

            string a = b;
            // Contains is used rather than StartsWith, so a marker may appear anywhere in the
            // address. " %iw10 " normalises to %IW10 and gives integer, while %IX0.0 matches no
            // marker and yields null.
            if ((a.Contains("%IW") || (a.Contains("%QW") || (a.Contains("%MW") || (a.Contains("%ID") || (a.Contains("%QD") || a.Contains("%MD"))))))) {
                return Microsoft.FSharp.Core.FSharpOption<string>.Some("integer");
            }

            return null;
        }

        /// <summary>
        /// Maps a raw type name, or else an address prefix, to a data kind. Returns <c>null</c> when neither is recognised.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpOption<string> MapRawTypeToKind(string rawType, string addr) {
            // The raw type is trimmed and lowercased first, so " DINT " becomes dint and " LREAL "
            // becomes lreal.
            string b; if (rawType == null)
            {
               b = ""; }
            else
            {
               b = rawType.Trim().ToLowerInvariant();
            }

            string a = b;
            // Integer type names are recognised here rather than in MapAddressOrTypeToKind, so
            // dint returns integer at once and the address is never read.
            if ((string.Equals(a, "int32") || (string.Equals(a, "int") || (string.Equals(a, "dint") || (string.Equals(a, "int16") || (string.Equals(a, "uint16") || (string.Equals(a, "uint32") || (string.Equals(a, "sint") || (string.Equals(a, "usint") || (string.Equals(a, "byte") || (string.Equals(a, "word") || (string.Equals(a, "dword") || (string.Equals(a, "lint") || string.Equals(a, "ulint")))))))))))))) {
                return Microsoft.FSharp.Core.FSharpOption<string>.Some("integer");
            }

            // Every other name, already normalised, goes through the shared mapping: lreal gives
            // number, and an unknown type falls back to the address markers.
            return MapAddressOrTypeToKind(addr, a, null);
        }

        /// <summary>
        /// True if the list contains the "number" kind.
        /// </summary>
        internal static bool ContainsNumberType<a>(a e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
            // Walks the list from the head with an ordinal comparison. It returns true at the
            // first exact "number" and false at the end of the list, so an empty list gives false.
            while (true) { if (xs1.TailOrNull != null) {} else { return false; }
                Microsoft.FSharp.Collections.FSharpList<string> b = xs1;
                Microsoft.FSharp.Collections.FSharpList<string> c = b.TailOrNull; string d = b.HeadOrDefault;
                if (string.Equals("number", d)) { return true; }
                var f = e;
                xs1 = c;
                e = f;
            }
        }

        /// <summary>
        /// This is the same walk as ContainsNumberType, stopping at the first exact "integer"; an
        /// empty list gives false.
        /// </summary>
        internal static bool ContainsIntegerType<a>(a e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
            while (true) { if (xs1.TailOrNull != null) {} else { return false; }
                Microsoft.FSharp.Collections.FSharpList<string> b = xs1;
                Microsoft.FSharp.Collections.FSharpList<string> c = b.TailOrNull; string d = b.HeadOrDefault;
                if (string.Equals("integer", d)) { return true; }
                var f = e;
                xs1 = c;
                e = f;
            }
        }

        /// <summary>
        /// This is the same walk, stopping at the first exact "string"; case matters, so "String"
        /// does not count.
        /// </summary>
        internal static bool ContainsStringType<a>(a e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
            while (true) { if (xs1.TailOrNull != null) {} else { return false; }
                Microsoft.FSharp.Collections.FSharpList<string> b = xs1;
                Microsoft.FSharp.Collections.FSharpList<string> c = b.TailOrNull; string d = b.HeadOrDefault;
                if (string.Equals("string", d)) { return true; }
                var f = e;
                xs1 = c;
                e = f;
            }
        }

        /// <summary>
        /// This is the same walk, stopping at the first exact "boolean"; an empty list gives false.
        /// </summary>
        internal static bool ContainsBooleanType<a>(a e, Microsoft.FSharp.Collections.FSharpList<string> xs1) {
            while (true) { if (xs1.TailOrNull != null) {} else { return false; }
                Microsoft.FSharp.Collections.FSharpList<string> b = xs1;
                Microsoft.FSharp.Collections.FSharpList<string> c = b.TailOrNull; string d = b.HeadOrDefault;
                if (string.Equals("boolean", d)) { return true; }
                var f = e;
                xs1 = c;
                e = f;
            }
        }

        /// <summary>
        /// Picks the first data kind found among the pairs, in the order number, integer, string, boolean.
        /// </summary>
        internal static Microsoft.FSharp.Core.FSharpOption<string> ResolveTypeFromPairs(Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, string>> pairs) {
            // PairToOptionalString turns each pair into an optional kind, and pairs it rejects are
            // dropped before the checks below.
            Microsoft.FSharp.Collections.FSharpList<string> a = Microsoft.FSharp.Collections.ListModule.Choose<System.Tuple<string, string>, string>((Microsoft.FSharp.Core.FSharpFunc<System.Tuple<string, string>, Microsoft.FSharp.Core.FSharpOption<string>>)AasType2Model.PairToOptionalString.Instance, pairs);
            // Priority is fixed, not positional: kinds [boolean; integer] give integer, and a
            // number anywhere in the list wins over all the others.
            if (ContainsNumberType<string>("number", a)) {
                return Microsoft.FSharp.Core.FSharpOption<string>.Some("number");
            }

            if (ContainsIntegerType<string>("integer", a)) {
                return Microsoft.FSharp.Core.FSharpOption<string>.Some("integer");
            }

            if (ContainsStringType<string>("string", a)) {
                return Microsoft.FSharp.Core.FSharpOption<string>.Some("string");
            }

            if (ContainsBooleanType<string>("boolean", a)) {
                return Microsoft.FSharp.Core.FSharpOption<string>.Some("boolean");
            }

            // No pair produced any of the four kinds, so None is returned. Any other string the
            // converter produced is ignored.
            return null;
        }

        /// <summary>
        /// True only when k exists, is not a JSON null, is an array and holds at least one element.
        /// {"k":[]} and {"k":"x"} both give false, while {"k":[1]} gives true.
        /// </summary>
        internal static bool HasNonEmptyArray(System.Text.Json.Nodes.JsonObject jo, string k) {
            if (jo.ContainsKey(k)) {
                System.Text.Json.Nodes.JsonNode a = jo[k]; int c;
                // A JSON null is stored as a null JsonNode, so this check keeps the type test and
                // AsArray from ever seeing it.
                if (a == null) {
                c = 1; } else {
                c = 0; }
                if (c == 0) {
                object b = jo[k];
                if ((b is System.Text.Json.Nodes.JsonArray)) {
                    return (jo[k].AsArray().Count > 0);
                }
                }
            }

            return false;
        }

        /// <summary>
        /// Requires k to be present, non-null, a JsonValue readable as a string, and not empty or
        /// whitespace. {"k":"  "} gives false, and so does {"k":[]}.
        /// </summary>
        internal static bool HasNonBlankStringValue(System.Text.Json.Nodes.JsonObject jo, string k) {
            if (jo.ContainsKey(k)) {
                System.Text.Json.Nodes.JsonNode a = jo[k]; int d;
                if (a == null) {
                d = 1; } else {
                d = 0; }
                if (d == 0) {
                object b = jo[k];
                if ((b is System.Text.Json.Nodes.JsonValue)) {
                    string c;

                    // If TryGetValue cannot read the value as a string, the result is false rather
                    // than an exception.
                    if (jo[k].AsValue().TryGetValue(out c)) {
                        return !string.IsNullOrWhiteSpace(c);
                    } else {
                        return false;
                    }
                } else {
                    return false;
                }
                } else {
                return false;
                }
            } else {
                return false;
            }
        }
    }
}
