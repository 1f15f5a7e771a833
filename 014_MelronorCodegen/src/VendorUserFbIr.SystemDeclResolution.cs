/*
 * Turns a ControlProjectIr into per-system declarations through F# function objects passed to
 * ListModule and MapModule helpers. Works are keyed by their own system name and kind, while
 * scoped variables and observes are always keyed as ActiveSystem. ApiSystemChooser pairs each API
 * with the system name that ResolveApiSystemName returns. SystemDeclBuilder then looks those pairs
 * up in a map keyed by system name to fill the API list of each SystemDecl. The rung-emission
 * closures at the end capture the same mutable name set, globals list and counter cells as their
 * callers, so every symbol they declare lands in that shared state.
 */
namespace Melronor.Codegen;

using System;
using System.Collections.Generic;

using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

using Melronor.Core;
using Melronor.Ir;

public static partial class VendorUserFbIr {

    internal sealed partial class SymRefEntry : IEquatable<SymRefEntry> {
        /// <summary>
        /// Compares all six members using ordinal string equality, with null strings equal only to
        /// null, and Kind through its own Equals; a null argument yields false.
        /// </summary>
        public bool Equals(SymRefEntry other) {
            if (this == default) return other == default;
            if (other == default) return false;
            return string.Equals(SymbolName, other.SymbolName) &&
                   string.Equals(ReferenceName, other.ReferenceName) &&
                   string.Equals(Path, other.Path) &&
                   string.Equals(Scope2, other.Scope2) &&
                   Kind.Equals(other.Kind) &&
                   string.Equals(Value, other.Value);
        }

        /// <summary>
        /// Any object that is not a SymRefEntry, including null, is unequal; otherwise the typed
        /// overload decides.
        /// </summary>
        public sealed override bool Equals(object obj) {
            if (obj is SymRefEntry other) return Equals(other);
            return false;
        }
    }

    /// <summary>
    /// Projects a (system name, kind) key down to its name and drops the kind, so ("S1",
    /// ActiveSystem) gives "S1".
    /// </summary>
    [Serializable]
    internal sealed class SystemNameSelector : FSharpFunc<Tuple<string, SystemKind>, string> {
        internal SystemNameSelector() {
        }

        public override string Invoke(Tuple<string, SystemKind> tupledArg) => tupledArg.Item1;

        internal static readonly SystemNameSelector Instance = new SystemNameSelector();
    }

    /// <summary>
    /// Keys a work by its own SystemName and SystemKind, so the same system name with two different
    /// kinds yields two distinct keys.
    /// </summary>
    [Serializable]
    internal sealed class WorkSystemKeyMapper : FSharpFunc<IrWork, Tuple<string, SystemKind>> {
        internal WorkSystemKeyMapper() {
        }

        public override Tuple<string, SystemKind> Invoke(IrWork w) =>
            new Tuple<string, SystemKind>(w.SystemName, w.SystemKind);

        internal static readonly WorkSystemKeyMapper Instance = new WorkSystemKeyMapper();
    }

    /// <summary>
    /// Variables carry no kind of their own, so each one is keyed as ActiveSystem under its
    /// SystemName.
    /// </summary>
    [Serializable]
    internal sealed class ScopedVariableSystemMapper : FSharpFunc<IrScopedVariable, Tuple<string, SystemKind>> {
        internal ScopedVariableSystemMapper() {
        }

        public override Tuple<string, SystemKind> Invoke(IrScopedVariable v) =>
            new Tuple<string, SystemKind>(v.SystemName, SystemKind.ActiveSystem);

        internal static readonly ScopedVariableSystemMapper Instance = new ScopedVariableSystemMapper();
    }

    /// <summary>
    /// Observes are likewise keyed as ActiveSystem, so they share keys with variables of the same
    /// system name.
    /// </summary>
    [Serializable]
    internal sealed class ObserveSystemKeyMapper : FSharpFunc<IrScopedObserve, Tuple<string, SystemKind>> {
        internal ObserveSystemKeyMapper() {
        }

        public override Tuple<string, SystemKind> Invoke(IrScopedObserve o) =>
            new Tuple<string, SystemKind>(o.SystemName, SystemKind.ActiveSystem);

        internal static readonly ObserveSystemKeyMapper Instance = new ObserveSystemKeyMapper();
    }

    /// <summary>
    /// Tests whether a work in system sName is the target named by tref; tref and sName are
    /// captured once per search.
    /// </summary>
    [Serializable]
    internal sealed class WorkReferenceMatcher : FSharpFunc<IrWork, bool> {
        public string tref;
        public string sName;

        internal WorkReferenceMatcher(string tref, string sName) {
            this.tref = tref;
            this.sName = sName;
        }

        /// <summary>
        /// The system name must match exactly first; then tref may be the bare SourceName,
        /// "Flow.Source", or the system-relative tail of QualifiedId. For sName "S1" and tref
        /// "F1.Move", a work with FlowName "F1" and SourceName "Move" matches, as does one whose
        /// QualifiedId is "S1.F1.Move".
        /// </summary>
        public override bool Invoke(IrWork w) {
            if (!string.Equals(w.SystemName, sName)) return false;
            if (string.Equals(w.SourceName, tref) || string.Equals(string.Concat(w.FlowName, ".", w.SourceName), tref)) {
                return true;
            }
            return string.Equals(w.QualifiedId, string.Concat(sName, ".", tref));
        }
    }

    [Serializable]
    internal sealed class ObserveReferenceMatcher : FSharpFunc<IrScopedObserve, bool> {
        public string tref;
        public string sName;

        internal ObserveReferenceMatcher(string tref, string sName) {
            this.tref = tref;
            this.sName = sName;
        }

        /// <summary>
        /// Within the matching system, tref may equal the declaration name or, prefixed with sName
        /// and a dot, the observe's QualifiedName.
        /// </summary>
        public override bool Invoke(IrScopedObserve o) {
            if (!string.Equals(o.SystemName, sName)) return false;
            if (string.Equals(o.Declaration.Name, tref)) return true;
            return string.Equals(o.QualifiedName, string.Concat(sName, ".", tref));
        }
    }

    [Serializable]
    internal sealed class SystemApiResolver : FSharpFunc<Tuple<string, SystemKind>, FSharpOption<string>> {
        public ControlProjectIr ProjectIr;
        public string tref;

        internal SystemApiResolver(ControlProjectIr projectIr, string tref) {
            this.ProjectIr = projectIr;
            this.tref = tref;
        }

        /// <summary>
        /// Only the name part of the key is used and the kind is ignored. Both Exists scans run
        /// before the test, so observes are scanned even when a work already matched.
        /// </summary>
        public override FSharpOption<string> Invoke(Tuple<string, SystemKind> tupledArg) {
            string systemName = tupledArg.Item1;
            bool inWorks = ListModule.Exists<IrWork>(new WorkReferenceMatcher(tref, systemName), ProjectIr.Works);
            bool inObserves = ListModule.Exists<IrScopedObserve>(new ObserveReferenceMatcher(tref, systemName), ProjectIr.Observes);
            if (inWorks || inObserves) {
                return FSharpOption<string>.Some(systemName);
            }
            // Null is the F# None here, meaning no work or observe of this system answers to tref.
            return null;
        }
    }

    /// <summary>
    /// Returns the system name from a (system name, API) pair, which serves as the grouping key.
    /// </summary>
    [Serializable]
    internal sealed class ApiDeclKeySelector : FSharpFunc<Tuple<string, ApiDecl>, string> {
        internal ApiDeclKeySelector() {
        }

        public override string Invoke(Tuple<string, ApiDecl> tupledArg) => tupledArg.Item1;

        internal static readonly ApiDeclKeySelector Instance = new ApiDeclKeySelector();
    }

    /// <summary>
    /// Despite its name, this also returns Item1, the system name of the pair, not the API's own
    /// name.
    /// </summary>
    [Serializable]
    internal sealed class ApiDeclNameSelector : FSharpFunc<Tuple<string, ApiDecl>, string> {
        internal ApiDeclNameSelector() {
        }

        public override string Invoke(Tuple<string, ApiDecl> tupledArg) => tupledArg.Item1;

        internal static readonly ApiDeclNameSelector Instance = new ApiDeclNameSelector();
    }

    /// <summary>
    /// Holds the project and the candidate system keys that ResolveApiSystemName receives for each
    /// API.
    /// </summary>
    [Serializable]
    internal sealed class ApiSystemChooser : FSharpFunc<ApiDecl, FSharpOption<Tuple<string, ApiDecl>>> {
        public ControlProjectIr ProjectIr;
        public FSharpList<Tuple<string, SystemKind>> sysNames;

        internal ApiSystemChooser(ControlProjectIr projectIr, FSharpList<Tuple<string, SystemKind>> sysNames) {
            this.ProjectIr = projectIr;
            this.sysNames = sysNames;
        }

        /// <summary>
        /// An unresolved API becomes None and is dropped by a choose-style caller; a resolved one
        /// becomes (systemName, api), the pair shape the grouping selectors above read.
        /// </summary>
        public override FSharpOption<Tuple<string, ApiDecl>> Invoke(ApiDecl a) {
            FSharpOption<string> systemName = ResolveApiSystemName(ProjectIr, sysNames, a);
            if (systemName == null) return null;
            return FSharpOption<Tuple<string, ApiDecl>>.Some(new Tuple<string, ApiDecl>(systemName.Value, a));
        }
    }

    /// <summary>
    /// Unwraps a scoped variable to the bare declaration stored in SystemDecl.
    /// </summary>
    [Serializable]
    internal sealed class VariableDeclSelector : FSharpFunc<IrScopedVariable, VariableDecl> {
        internal VariableDeclSelector() {
        }

        public override VariableDecl Invoke(IrScopedVariable v) => v.Declaration;

        internal static readonly VariableDeclSelector Instance = new VariableDeclSelector();
    }

    [Serializable]
    internal sealed class VariableSystemFilter : FSharpFunc<IrScopedVariable, bool> {
        public string sName;

        internal VariableSystemFilter(string sName) {
            this.sName = sName;
        }

        /// <summary>
        /// Uses an exact ordinal comparison, so a name that differs only in case belongs to another
        /// system.
        /// </summary>
        public override bool Invoke(IrScopedVariable v) => string.Equals(v.SystemName, sName);
    }

    [Serializable]
    internal sealed class ObserveDeclSelector : FSharpFunc<IrScopedObserve, ObserveDecl> {
        internal ObserveDeclSelector() {
        }

        public override ObserveDecl Invoke(IrScopedObserve o) => o.Declaration;

        internal static readonly ObserveDeclSelector Instance = new ObserveDeclSelector();
    }

    /// <summary>
    /// Keeps only observes whose SystemName equals sName exactly, with the same ordinal rule as the
    /// variable filter.
    /// </summary>
    [Serializable]
    internal sealed class ObserveSystemFilter : FSharpFunc<IrScopedObserve, bool> {
        public string sName;

        internal ObserveSystemFilter(string sName) {
            this.sName = sName;
        }

        public override bool Invoke(IrScopedObserve o) => string.Equals(o.SystemName, sName);
    }

    /// <summary>
    /// Unwraps the API from its pair once grouping no longer needs the system name.
    /// </summary>
    [Serializable]
    internal sealed class ApiDeclSelector : FSharpFunc<Tuple<string, ApiDecl>, ApiDecl> {
        internal ApiDeclSelector() {
        }

        public override ApiDecl Invoke(Tuple<string, ApiDecl> tupledArg) => tupledArg.Item2;

        internal static readonly ApiDeclSelector Instance = new ApiDeclSelector();
    }

    [Serializable]
    internal sealed class ApiDeclListMapper : FSharpFunc<FSharpList<Tuple<string, ApiDecl>>, FSharpList<ApiDecl>> {
        public FSharpFunc<Tuple<string, ApiDecl>, ApiDecl> mapping;

        internal ApiDeclListMapper(FSharpFunc<Tuple<string, ApiDecl>, ApiDecl> mapping) {
            this.mapping = mapping;
        }

        /// <summary>
        /// Maps every pair through the captured selector, keeping list order.
        /// </summary>
        public override FSharpList<ApiDecl> Invoke(FSharpList<Tuple<string, ApiDecl>> list) =>
            ListModule.Map<Tuple<string, ApiDecl>, ApiDecl>(mapping, list);
    }

    [Serializable]
    internal sealed class SystemDeclBuilder : FSharpFunc<Tuple<string, SystemKind>, SystemDecl> {
        public ControlProjectIr ProjectIr;
        public FSharpMap<string, FSharpList<Tuple<string, ApiDecl>>> apisBySys;

        internal SystemDeclBuilder(ControlProjectIr projectIr, FSharpMap<string, FSharpList<Tuple<string, ApiDecl>>> apisBySys) {
            this.ProjectIr = projectIr;
            this.apisBySys = apisBySys;
        }

        /// <summary>
        /// Builds one SystemDecl for a key. The uid comes from "system" and "Project.System", so
        /// project "P" and system "S" hash "P.S". Variables and observes are filtered by name only,
        /// so keys differing only in kind receive the same members.
        /// </summary>
        public override SystemDecl Invoke(Tuple<string, SystemKind> tupledArg) {
            string systemName = tupledArg.Item1;
            SystemKind kind = tupledArg.Item2;
            string uid = CoreEngine.computeUid("system", string.Concat(ProjectIr.ProjectName, ".", systemName));
            FSharpList<VariableDecl> variables = ListModule.Map<IrScopedVariable, VariableDecl>(
                VariableDeclSelector.Instance,
                ListModule.Filter<IrScopedVariable>(new VariableSystemFilter(systemName), ProjectIr.Variables));
            FSharpList<ObserveDecl> observes = ListModule.Map<IrScopedObserve, ObserveDecl>(
                ObserveDeclSelector.Instance,
                ListModule.Filter<IrScopedObserve>(new ObserveSystemFilter(systemName), ProjectIr.Observes));
            FSharpOption<FSharpList<Tuple<string, ApiDecl>>> found =
                MapModule.TryFind<string, FSharpList<Tuple<string, ApiDecl>>>(systemName, apisBySys);
            FSharpFunc<FSharpList<Tuple<string, ApiDecl>>, FSharpList<ApiDecl>> toApiDecls = new ApiDeclListMapper(ApiDeclSelector.Instance);
            // A system with no entry in apisBySys gets an empty API list rather than a failed
            // lookup.
            FSharpList<ApiDecl> apis = found != null ? toApiDecls.Invoke(found.Value) : FSharpList<ApiDecl>.Empty;
            // The integer list and the work, flow, causal-link, mutex and zone-mutex lists are
            // left empty by this builder; only the identity, variable, observe and API members are
            // filled.
            return new SystemDecl(
                uid,
                systemName,
                kind,
                FSharpList<int>.Empty,
                variables,
                observes,
                apis,
                FSharpList<WorkDecl>.Empty,
                FSharpList<WorkDecl>.Empty,
                FSharpList<FlowDecl>.Empty,
                FSharpList<CausalLink>.Empty,
                FSharpList<MutexPair>.Empty,
                FSharpList<ZoneMutexDecl>.Empty);
        }
    }

    /// <summary>
    /// Copies the raw field name and raw type name unchanged into a ProductField.
    /// </summary>
    [Serializable]
    internal sealed class ScalarFieldToProductField : FSharpFunc<IrScalarField, ProductField> {
        internal ScalarFieldToProductField() {
        }

        public override ProductField Invoke(IrScalarField f) => new ProductField(f.RawName, f.RawTypeName);

        internal static readonly ScalarFieldToProductField Instance = new ScalarFieldToProductField();
    }

    [Serializable]
    internal sealed class ProductDeclMapper : FSharpFunc<IrProductSchema, ProductDecl> {
        internal ProductDeclMapper() {
        }

        /// <summary>
        /// Keeps the schema name and maps the fields in their original order.
        /// </summary>
        public override ProductDecl Invoke(IrProductSchema p) =>
            new ProductDecl(p.Name, ListModule.Map<IrScalarField, ProductField>(ScalarFieldToProductField.Instance, p.Fields));

        internal static readonly ProductDeclMapper Instance = new ProductDeclMapper();
    }

    /// <summary>
    /// Forwards an index to the wrapped formatter unchanged.
    /// </summary>
    [Serializable]
    internal sealed class PartialNameFormatter : FSharpFunc<int, string> {
        public FSharpFunc<int, string> Inner;

        internal PartialNameFormatter(FSharpFunc<int, string> inner) {
            this.Inner = inner;
        }

        public override string Invoke(int index) => Inner.Invoke(index);
    }

    [Serializable]
    internal sealed class NameFormatterFactory : FSharpFunc<string, FSharpFunc<int, string>> {
        public FSharpFunc<string, FSharpFunc<int, string>> Outer;

        internal NameFormatterFactory(FSharpFunc<string, FSharpFunc<int, string>> outer) {
            this.Outer = outer;
        }

        /// <summary>
        /// Applies the outer formatter to the text and wraps the resulting index function, so later
        /// calls pass their index through to it.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(string text) {
            FSharpFunc<int, string> applied = Outer.Invoke(text);
            return new PartialNameFormatter(applied);
        }
    }

    [Serializable]
    internal sealed class NameFormatterClosure : FSharpFunc<int, string> {
        public FSharpFunc<int, string> Inner;

        internal NameFormatterClosure(FSharpFunc<int, string> inner) {
            this.Inner = inner;
        }

        /// <summary>
        /// Same forwarding as PartialNameFormatter: the result is whatever Inner returns for the
        /// index.
        /// </summary>
        public override string Invoke(int index) => Inner.Invoke(index);
    }

    [Serializable]
    internal sealed class NameFormatterPartialFactory : FSharpFunc<string, FSharpFunc<int, string>> {
        public FSharpFunc<string, FSharpFunc<int, string>> Outer;

        internal NameFormatterPartialFactory(FSharpFunc<string, FSharpFunc<int, string>> outer) {
            this.Outer = outer;
        }

        /// <summary>
        /// Behaves like NameFormatterFactory but wraps its result in NameFormatterClosure.
        /// </summary>
        public override FSharpFunc<int, string> Invoke(string text) {
            FSharpFunc<int, string> applied = Outer.Invoke(text);
            return new NameFormatterClosure(applied);
        }
    }

    /// <summary>
    /// Lets a two-argument tree callback drive EmitSubTree, supplying the captured external-name
    /// set and main statement list.
    /// </summary>
    [Serializable]
    internal sealed class SubTreeEmitter : OptimizedClosures.FSharpFunc<VendorBoolTree, string, Unit> {
        public HashSet<string> externalsUsed;
        public List<VendorNetStmt> mainStmts;

        internal SubTreeEmitter(HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts) {
            this.externalsUsed = externalsUsed;
            this.mainStmts = mainStmts;
        }

        public override Unit Invoke(VendorBoolTree subTree, string subTarget) {
            EmitSubTree(externalsUsed, mainStmts, subTree, subTarget);
            // Null is how the F# unit value is represented, so returning it signals completion.
            return null;
        }
    }

    /// <summary>
    /// Produces the name of the BOOL that carries a rung's continuation for targetSym. The index
    /// fields are reference cells, so any advance made inside the declaration calls is visible to
    /// every closure sharing those cells.
    /// </summary>
    [Serializable]
    internal sealed class ContinuationNameFactory : FSharpFunc<Unit, string> {
        public VendorSymbolPolicy policy;
        public bool isXgiReadable;
        public HashSet<string> usedNames;
        public List<VendorGlobalSym> globals;
        public HashSet<string> externalsUsed;
        public FSharpRef<int> nextHmiBoolIdx;
        public FSharpRef<int> nextHmiWordIdx;
        public FSharpRef<int> scratchIdx;
        public string targetSym;

        internal ContinuationNameFactory(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, string targetSym) {
            this.policy = policy;
            this.isXgiReadable = isXgiReadable;
            this.usedNames = usedNames;
            this.globals = globals;
            this.externalsUsed = externalsUsed;
            this.nextHmiBoolIdx = nextHmiBoolIdx;
            this.nextHmiWordIdx = nextHmiWordIdx;
            this.scratchIdx = scratchIdx;
            this.targetSym = targetSym;
        }

        public override string Invoke(Unit unitVar0) {
            // In readable mode the cleaned target name is compacted to 24 characters and suffixed
            // "_CONT", then declared as a global BOOL that starts FALSE, with a comment naming the
            // target.
            if (isXgiReadable) {
                string slug = compactReadableSlug(24, cleanXgiReadableSlug(targetSym));
                return DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, slug + "_CONT", "BOOL", "FALSE", null, "Rung Continuation For " + targetSym, false, "RO", "INTERNAL", false);
            }
            // Otherwise a temporary symbol is created from the "COND_VAL" prefix, using the shared
            // scratch counter to number it.
            return CreateTempPlcSymbol(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, "COND_VAL", "BOOL");
        }
    }

    [Serializable]
    internal sealed class BoolAtomFactory2 : FSharpFunc<Tuple<bool, string>, VendorBoolTree> {
        internal BoolAtomFactory2() {
        }

        /// <summary>
        /// Builds a leaf of the boolean tree from the pair's flag and symbol name, passed through
        /// in that order.
        /// </summary>
        public override VendorBoolTree Invoke(Tuple<bool, string> tupledArg) =>
            VendorBoolTree.NewVBAtom(tupledArg.Item1, tupledArg.Item2);

        internal static readonly BoolAtomFactory2 Instance = new BoolAtomFactory2();
    }

    [Serializable]
    internal sealed partial class BoolTreeStatementEmitter : OptimizedClosures.FSharpFunc<string, string, VendorBoolTree, string> {
        /// <summary>
        /// Captures the same shared symbol policy, name set, globals list, counter cells and output
        /// statement list as the closures above, so anything it declares or emits lands in the
        /// caller's state.
        /// </summary>
        public VendorSymbolPolicy policy;
        public bool isXgiReadable;
        public HashSet<string> usedNames;
        public List<VendorGlobalSym> globals;
        public HashSet<string> externalsUsed;
        public List<VendorNetStmt> mainStmts;
        public FSharpRef<int> nextHmiBoolIdx;
        public FSharpRef<int> nextHmiWordIdx;
        public FSharpRef<int> scratchIdx;
    }
}
