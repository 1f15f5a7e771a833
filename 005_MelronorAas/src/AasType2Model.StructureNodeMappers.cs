/*
 * Builds the F# function objects used when turning the control project IR into AAS model pieces.
 * One mapper turns each system entry into a name and sequence-structure pair. A two-argument
 * closure picks the reference index out of that structure, swapping its submodel id for the
 * primary active system when the bootstrap nameplate is excluded. Further mappers turn IR scalar
 * fields, product schemas and artifact tuples into element nodes, beside a file predicate and an
 * active-system selector. The curried string wrappers pass a two-step string function through one
 * argument at a time. ShellDocBuilder holds project-wide values so one instance can be applied to
 * each index and system entry pair.
 */
using System;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Core;
using SystemEntry = System.Tuple<string, Melronor.Core.SystemKind, Microsoft.FSharp.Core.FSharpOption<Melronor.Core.SystemDecl>>;
using SystemSeqStructure = System.Tuple<
    Microsoft.FSharp.Collections.FSharpList<Melronor.Core.VariableDecl>,
    Microsoft.FSharp.Collections.FSharpList<Melronor.Core.ObserveDecl>,
    Microsoft.FSharp.Collections.FSharpList<Melronor.Core.ApiDecl>,
    Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.IrWork>,
    Microsoft.FSharp.Collections.FSharpMap<string, Melronor.Ir.IrWork>,
    Microsoft.FSharp.Core.FSharpFunc<Melronor.Ir.IrWork, bool>,
    Microsoft.FSharp.Collections.FSharpList<System.Tuple<string, bool, Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.IrWork>>>,
    System.Tuple<Microsoft.FSharp.Collections.FSharpList<Melronor.Ir.IrEdgeGroup>, Melronor.Aas.AasType2Model.SystemSeqRefIndex>>;

namespace Melronor.Aas;

public static partial class AasType2Model {

    /// <summary>
    /// Takes a (name, kind, optional declaration) entry and pairs the name with its computed
    /// sequence structure, so a list of results can be keyed by system name. The kind element is
    /// not read; ir and irIdx are fixed once and shared by every call.
    /// </summary>
    internal sealed class SystemSequenceStructureMapper : FSharpFunc<SystemEntry, Tuple<string, SystemSeqStructure>> {
        public ControlProjectIr ir;
        public IrSystemIndex irIdx;

        internal SystemSequenceStructureMapper(ControlProjectIr ir, IrSystemIndex irIdx) {
            this.ir = ir;
            this.irIdx = irIdx;
        }

        public override Tuple<string, SystemSeqStructure> Invoke(SystemEntry entry) {
            var sn = entry.Item1;
            var declOpt = entry.Item3;
            // irIdx is wrapped in Some on every call, so the indexed computation always gets the
            // shared index rather than building its own; the name is passed both as the key and as
            // an argument.
            return Tuple.Create(sn, computeSystemSequenceStructureIndexed(FSharpOption<IrSystemIndex>.Some(irIdx), true, sn, declOpt, ir));
        }
    }

    /// <summary>
    /// As an optimized two-argument closure it can be called with the name and the structure at
    /// once, and it yields only the reference index of that structure.
    /// </summary>
    internal sealed class BootstrapNameplateIndexFilter : OptimizedClosures.FSharpFunc<string, SystemSeqStructure, SystemSeqRefIndex> {
        public bool includeBootstrapNameplate;
        public string repoSeqSmId;
        public FSharpOption<string> primaryActiveSysNameOpt;

        internal BootstrapNameplateIndexFilter(bool includeBootstrapNameplate, string repoSeqSmId, FSharpOption<string> primaryActiveSysNameOpt) {
            this.includeBootstrapNameplate = includeBootstrapNameplate;
            this.repoSeqSmId = repoSeqSmId;
            this.primaryActiveSysNameOpt = primaryActiveSysNameOpt;
        }

        public override SystemSeqRefIndex Invoke(string sn, SystemSeqStructure structure) {
            // The structure is an eight-element tuple, so its last element sits in Rest; that
            // element pairs the edge groups with the reference index, and Item2 is the index.
            var refIndex = structure.Rest.Item2;
            // Static Equals compares the option with Some(sn) structurally: with primary
            // Some("L1"), sn "L1" and the flag false, the index is rebuilt, while sn "L2" returns
            // it unchanged. A None primary never matches, because Some(sn) is never null.
            if (!includeBootstrapNameplate && Equals(primaryActiveSysNameOpt, FSharpOption<string>.Some(sn))) {
                // Only the first constructor argument differs; the flow, work-coordinate, API,
                // variable and observe indexes are reused from refIndex as they are.
                return new SystemSeqRefIndex(repoSeqSmId, refIndex.flowIndexByName, refIndex.workCoordsByRef2, refIndex.apiIndexByName, refIndex.varIndexByName, refIndex.obsIndexByName);
            }
            return refIndex;
        }
    }

    /// <summary>
    /// Turns one scalar field into a string property node, with the field name first, the raw name
    /// as the optional second argument and the raw type name last.
    /// </summary>
    internal sealed class ScalarFieldNodeMapper : FSharpFunc<IrScalarField, AasElementNode> {
        internal ScalarFieldNodeMapper() {
        }

        public override AasElementNode Invoke(IrScalarField f) {
            return propStr(f.Name, FSharpOption<string>.Some(f.RawName), f.RawTypeName);
        }

        /// <summary>
        /// The mapper keeps no state, so one shared instance serves every map call.
        /// </summary>
        internal static readonly ScalarFieldNodeMapper Instance = new ScalarFieldNodeMapper();
    }

    internal sealed class ProductSchemaNodeMapper : FSharpFunc<IrProductSchema, AasElementNode> {
        internal ProductSchemaNodeMapper() {
        }

        public override AasElementNode Invoke(IrProductSchema prod) {
            // Fields are mapped in list order, and ensureUniqueSiblings is applied after mapping,
            // so two fields that map to the same node name are handled before they become children
            // of the collection.
            var fields = ListModule.Map<IrScalarField, AasElementNode>(ScalarFieldNodeMapper.Instance, prod.Fields);
            // The collection's id is scoped with "Product" and the schema name, while the bare
            // schema name goes in as the optional second value.
            return AasElementNode.NewAasSmc(
                makeScopedIdShort("Product", prod.Name),
                FSharpOption<string>.Some(prod.Name),
                ensureUniqueSiblings(fields));
        }

        internal static readonly ProductSchemaNodeMapper Instance = new ProductSchemaNodeMapper();
    }

    internal sealed class ArtifactFileNodeMapper : FSharpFunc<Tuple<string, string, string, string>, AasElementNode> {
        internal ArtifactFileNodeMapper() {
        }

        public override AasElementNode Invoke(Tuple<string, string, string, string> x) {
            // The four tuple strings are passed to artifactFileNode by position, so the tuple's
            // element order must match that function's parameter order.
            return artifactFileNode(x.Item1, x.Item2, x.Item3, x.Item4);
        }

        internal static readonly ArtifactFileNodeMapper Instance = new ArtifactFileNodeMapper();
    }

    internal sealed class TwinBindingFilePredicate : FSharpFunc<Tuple<string, string, string, string>, bool> {
        internal TwinBindingFilePredicate() {
        }

        public override bool Invoke(Tuple<string, string, string, string> x) {
            // An ordinal suffix check on the third element is case-sensitive and has no path
            // separator check: "cfg/twin.binding.json" and "mytwin.binding.json" both match, while
            // "Twin.Binding.json" does not.
            return x.Item3.EndsWith("twin.binding.json", StringComparison.Ordinal);
        }

        internal static readonly TwinBindingFilePredicate Instance = new TwinBindingFilePredicate();
    }

    internal sealed class ActiveSystemNameSelector : FSharpFunc<SystemEntry, FSharpOption<string>> {
        internal ActiveSystemNameSelector() {
        }

        public override FSharpOption<string> Invoke(SystemEntry entry) {
            // The kind union is compared with F# generic equality. Only ActiveSystem entries give
            // Some(name); every other kind gives None, so a choose-style list function keeps just
            // the active system names.
            if (entry.Item2.Equals(SystemKind.ActiveSystem, LanguagePrimitives.GenericEqualityComparer)) {
                return FSharpOption<string>.Some(entry.Item1);
            }
            return FSharpOption<string>.None;
        }

        internal static readonly ActiveSystemNameSelector Instance = new ActiveSystemNameSelector();
    }

    /// <summary>
    /// Forwards its single string argument to the partially applied function it wraps and returns
    /// that result unchanged.
    /// </summary>
    internal sealed class CurriedStringInnerOne : FSharpFunc<string, string> {
        public FSharpFunc<string, string> Inner;

        internal CurriedStringInnerOne(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// Splits a curried string-to-string-to-string function so each argument goes through its own
    /// Invoke call.
    /// </summary>
    internal sealed class CurriedStringOuterOne : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> Outer;

        internal CurriedStringOuterOne(FSharpFunc<string, FSharpFunc<string, string>> outer) {
            Outer = outer;
        }

        /// <summary>
        /// Outer is applied to the first argument at once, and any work it does runs before the
        /// second argument arrives. For f "a" "b", Outer.Invoke("a") gives g, it is wrapped, and
        /// the wrapper's Invoke("b") returns g("b"); each call makes a new wrapper.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg) => new CurriedStringInnerOne(Outer.Invoke(arg));
    }

    /// <summary>
    /// Same forwarding shape as the first inner wrapper; the numbered pairs act the same and differ
    /// only as types.
    /// </summary>
    internal sealed class CurriedStringInnerTwo : FSharpFunc<string, string> {
        public FSharpFunc<string, string> Inner;

        internal CurriedStringInnerTwo(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    /// <summary>
    /// Same splitting shape as the first outer wrapper, pairing with CurriedStringInnerTwo.
    /// </summary>
    internal sealed class CurriedStringOuterTwo : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> Outer;

        internal CurriedStringOuterTwo(FSharpFunc<string, FSharpFunc<string, string>> outer) {
            Outer = outer;
        }

        public override FSharpFunc<string, string> Invoke(string arg) => new CurriedStringInnerTwo(Outer.Invoke(arg));
    }

    internal sealed class CurriedStringInnerThree : FSharpFunc<string, string> {
        public FSharpFunc<string, string> Inner;

        internal CurriedStringInnerThree(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    internal sealed class CurriedStringOuterThree : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> Outer;

        internal CurriedStringOuterThree(FSharpFunc<string, FSharpFunc<string, string>> outer) {
            Outer = outer;
        }

        public override FSharpFunc<string, string> Invoke(string arg) => new CurriedStringInnerThree(Outer.Invoke(arg));
    }

    internal sealed class CurriedStringInnerFour : FSharpFunc<string, string> {
        public FSharpFunc<string, string> Inner;

        internal CurriedStringInnerFour(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    internal sealed class CurriedStringOuterFour : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> Outer;

        internal CurriedStringOuterFour(FSharpFunc<string, FSharpFunc<string, string>> outer) {
            Outer = outer;
        }

        public override FSharpFunc<string, string> Invoke(string arg) => new CurriedStringInnerFour(Outer.Invoke(arg));
    }

    internal sealed class CurriedStringInnerFive : FSharpFunc<string, string> {
        public FSharpFunc<string, string> Inner;

        internal CurriedStringInnerFive(FSharpFunc<string, string> inner) {
            Inner = inner;
        }

        public override string Invoke(string arg) => Inner.Invoke(arg);
    }

    internal sealed class CurriedStringOuterFive : FSharpFunc<string, FSharpFunc<string, string>> {
        public FSharpFunc<string, FSharpFunc<string, string>> Outer;

        internal CurriedStringOuterFive(FSharpFunc<string, FSharpFunc<string, string>> outer) {
            Outer = outer;
        }

        public override FSharpFunc<string, string> Invoke(string arg) => new CurriedStringInnerFive(Outer.Invoke(arg));
    }

    internal sealed partial class ShellDocBuilder : OptimizedClosures.FSharpFunc<int, SystemEntry, Tuple<AasShellDoc, string, string, string, string, bool, AasSubmodelDoc>> {
        /// <summary>
        /// Everything below is set once by the constructor and then shared by every call on the
        /// same builder instance.
        /// </summary>
        public ControlProjectIr ir;
        public FSharpOption<string> sourceShaOpt;
        public FSharpOption<string> twinShaOpt;
        public FSharpOption<string> twinJsonOpt;
        public bool includeBootstrapNameplate;
        public string pName;
        public string langVer;
        public bool hasExplicitTwin;
        public FSharpList<string> allSysNames;
        public IrSystemIndex irIdx;
        public bool hasExplicitActive;
        /// <summary>
        /// The same optional primary active system name that BootstrapNameplateIndexFilter compares
        /// against each system name.
        /// </summary>
        public FSharpOption<string> primaryActiveSysNameOpt;
        public FSharpMap<string, bool> activeHasPhysIoMap;
        /// <summary>
        /// Keyed by system name, so shells built for different systems can find one another's shell
        /// ids by name.
        /// </summary>
        public FSharpMap<string, string> sysShellIdBySysName;
        /// <summary>
        /// Sequence structures keyed by system name, matching the pairs produced by
        /// SystemSequenceStructureMapper.
        /// </summary>
        public FSharpMap<string, SystemSeqStructure> sysStructBySysNameLean;
        /// <summary>
        /// Reference indexes keyed by system name, of the kind BootstrapNameplateIndexFilter
        /// returns from a structure.
        /// </summary>
        public FSharpMap<string, SystemSeqRefIndex> refIndexBySysNameLean;
        /// <summary>
        /// Optional, so the products node is present only when the caller supplies Some.
        /// </summary>
        public FSharpOption<AasElementNode> productsNodeOpt;
        public AasElementNode userAnnotationsNode;
        public FSharpList<AasElementNode> sourceFiles;
        public bool hasDigitalTwinFile;
        /// <summary>
        /// Each element is a triple of three strings.
        /// </summary>
        public FSharpList<Tuple<string, string, string>> compilerDocQuals;
        public string activeSystemsCsv;
        public string repoAimcSmId;

        /// <summary>
        /// Stores each argument in the field of the same name, in declaration order, without
        /// copying. The F# lists and maps are immutable, so sharing them across calls cannot change
        /// them.
        /// </summary>
        internal ShellDocBuilder(
            ControlProjectIr ir,
            FSharpOption<string> sourceShaOpt,
            FSharpOption<string> twinShaOpt,
            FSharpOption<string> twinJsonOpt,
            bool includeBootstrapNameplate,
            string pName,
            string langVer,
            bool hasExplicitTwin,
            FSharpList<string> allSysNames,
            IrSystemIndex irIdx,
            bool hasExplicitActive,
            FSharpOption<string> primaryActiveSysNameOpt,
            FSharpMap<string, bool> activeHasPhysIoMap,
            FSharpMap<string, string> sysShellIdBySysName,
            FSharpMap<string, SystemSeqStructure> sysStructBySysNameLean,
            FSharpMap<string, SystemSeqRefIndex> refIndexBySysNameLean,
            FSharpOption<AasElementNode> productsNodeOpt,
            AasElementNode userAnnotationsNode,
            FSharpList<AasElementNode> sourceFiles,
            bool hasDigitalTwinFile,
            FSharpList<Tuple<string, string, string>> compilerDocQuals,
            string activeSystemsCsv,
            string repoAimcSmId)
        {
            this.ir = ir;
            this.sourceShaOpt = sourceShaOpt;
            this.twinShaOpt = twinShaOpt;
            this.twinJsonOpt = twinJsonOpt;
            this.includeBootstrapNameplate = includeBootstrapNameplate;
            this.pName = pName;
            this.langVer = langVer;
            this.hasExplicitTwin = hasExplicitTwin;
            this.allSysNames = allSysNames;
            this.irIdx = irIdx;
            this.hasExplicitActive = hasExplicitActive;
            this.primaryActiveSysNameOpt = primaryActiveSysNameOpt;
            this.activeHasPhysIoMap = activeHasPhysIoMap;
            this.sysShellIdBySysName = sysShellIdBySysName;
            this.sysStructBySysNameLean = sysStructBySysNameLean;
            this.refIndexBySysNameLean = refIndexBySysNameLean;
            this.productsNodeOpt = productsNodeOpt;
            this.userAnnotationsNode = userAnnotationsNode;
            this.sourceFiles = sourceFiles;
            this.hasDigitalTwinFile = hasDigitalTwinFile;
            this.compilerDocQuals = compilerDocQuals;
            this.activeSystemsCsv = activeSystemsCsv;
            this.repoAimcSmId = repoAimcSmId;
        }
    }
}
