/*
 * Builds the Asset Administration Shell document and system submodel for each indexed system of a
 * control project, along with small function objects that read, replace or reformat parts of the
 * resulting six-part tuples. IndexedSystemEntryBuilder holds the project-wide inputs. For each
 * (index, system) pair it picks a system object type and decides whether the system gets the
 * products node, the control-artifact node and the two extra submodel references. It then builds
 * the submodel and returns (shell, system name, object type, role or coordinate, flag, submodel).
 * The selectors, the combiner, the key formatters and PropertyNodeFactory consume that tuple, and
 * AasFileNodeFactory turns four strings into a file node. The remaining wrapper pairs feed
 * two-argument formatters one argument at a time, and each type without fields is shared through a
 * static Instance.
 */
namespace Melronor.Aas;
using System;
using System.Linq.Expressions;
using System.Text.Json;
using System.Text.Unicode;
using System.IO;
using System.IO.Compression;
using System.Security.Cryptography;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;
using Melronor.Rt;

public static partial class AasType2Model
{
    internal sealed partial class IndexedSystemEntryBuilder : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, global::System.Tuple<string, global::Melronor.Core.SystemKind, FSharpOption<global::Melronor.Core.SystemDecl>>, global::System.Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc>>
    {
        /// <summary>
        /// Project IR read for its ActiveSystems list and its SystemRoles map, and passed whole to
        /// the submodel and control-artifact builders.
        /// </summary>
        public global::Melronor.Ir.ControlProjectIr ir;

        /// <summary>
        /// This field and the next six are used only when BuildControlArtifacts runs, which happens
        /// only for entries whose block flag is set.
        /// </summary>
        public global::Melronor.Runtime.VerificationReport verReport;

        public SandboxPromotionResult promo;

        public FSharpOption<string> sourceShaOpt;

        public FSharpOption<string> twinShaOpt;

        public FSharpOption<string> twinJsonOpt;

        /// <summary>
        /// Project name passed to the submodel and control-artifact builders; the submodel
        /// reference URNs use pSeg instead.
        /// </summary>
        public string pName;

        /// <summary>
        /// Segment placed into the two extra submodel reference URNs, so it must already be in URN
        /// form; nothing here escapes it.
        /// </summary>
        public string pSeg;

        /// <summary>
        /// Language version. Only the exact string "ds2/v2" switches on the fractal object type and
        /// the ActiveSystems lookup; every other value falls back to SystemKind.
        /// </summary>
        public string langVer;

        public string targetProf;

        /// <summary>
        /// Full list of system names, so a submodel can refer to sibling systems as well as its
        /// own.
        /// </summary>
        public FSharpList<string> allSysNames;

        /// <summary>
        /// Index over the IR, always passed to the submodel builder wrapped in Some.
        /// </summary>
        public global::Melronor.Aas.AasType2Model.IrSystemIndex irIdx;

        /// <summary>
        /// Shell id for each system name, used when building cross-system references in submodels
        /// and control artifacts.
        /// </summary>
        public FSharpMap<string, string> sysShellIdBySysNameType2;

        /// <summary>
        /// Per-system structure tuple: variables, observes, APIs, works, works by name, a work
        /// predicate, grouped works, and edge groups with their reference index. Each system passed
        /// to Invoke must have a key here, because Map.find throws KeyNotFoundException when the
        /// key is missing.
        /// </summary>
        public FSharpMap<string, Tuple<FSharpList<global::Melronor.Core.VariableDecl>, FSharpList<global::Melronor.Core.ObserveDecl>, FSharpList<global::Melronor.Core.ApiDecl>, FSharpList<global::Melronor.Ir.IrWork>, FSharpMap<string, global::Melronor.Ir.IrWork>, FSharpFunc<global::Melronor.Ir.IrWork, bool>, FSharpList<Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>>, Tuple<FSharpList<global::Melronor.Ir.IrEdgeGroup>, global::Melronor.Aas.AasType2Model.SystemSeqRefIndex>>> sysStructBySysNameType2;

        /// <summary>
        /// Reference index per system name, always passed on wrapped in Some.
        /// </summary>
        public FSharpMap<string, global::Melronor.Aas.AasType2Model.SystemSeqRefIndex> refIndexBySysNameType2;

        /// <summary>
        /// Products element inserted only into submodels whose block flag is set; the same node
        /// instance is shared by each of them.
        /// </summary>
        public AasElementNode productsNode;

        public FSharpList<Tuple<string, string, string>> type2CompilerQuals;

        public FSharpList<AasElementNode> seqBoundArtifactFiles;

        /// <summary>
        /// When false, only the entry at index 0 gets the block; when true, the flag follows
        /// active-system membership.
        /// </summary>
        public bool hasExplicitActiveType2;

        /// <summary>
        /// Stores the captured values without checking them; null or missing entries only surface
        /// later, when Invoke uses them.
        /// </summary>
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IndexedSystemEntryBuilder(global::Melronor.Ir.ControlProjectIr ir, global::Melronor.Runtime.VerificationReport verReport, SandboxPromotionResult promo, FSharpOption<string> sourceShaOpt, FSharpOption<string> twinShaOpt, FSharpOption<string> twinJsonOpt, string pName, string pSeg, string langVer, string targetProf, FSharpList<string> allSysNames, global::Melronor.Aas.AasType2Model.IrSystemIndex irIdx, FSharpMap<string, string> sysShellIdBySysNameType2, FSharpMap<string, Tuple<FSharpList<global::Melronor.Core.VariableDecl>, FSharpList<global::Melronor.Core.ObserveDecl>, FSharpList<global::Melronor.Core.ApiDecl>, FSharpList<global::Melronor.Ir.IrWork>, FSharpMap<string, global::Melronor.Ir.IrWork>, FSharpFunc<global::Melronor.Ir.IrWork, bool>, FSharpList<Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>>, Tuple<FSharpList<global::Melronor.Ir.IrEdgeGroup>, global::Melronor.Aas.AasType2Model.SystemSeqRefIndex>>> sysStructBySysNameType2, FSharpMap<string, global::Melronor.Aas.AasType2Model.SystemSeqRefIndex> refIndexBySysNameType2, AasElementNode productsNode, FSharpList<Tuple<string, string, string>> type2CompilerQuals, FSharpList<AasElementNode> seqBoundArtifactFiles, bool hasExplicitActiveType2)
        {
            this.ir = ir;
            this.verReport = verReport;
            this.promo = promo;
            this.sourceShaOpt = sourceShaOpt;
            this.twinShaOpt = twinShaOpt;
            this.twinJsonOpt = twinJsonOpt;
            this.pName = pName;
            this.pSeg = pSeg;
            this.langVer = langVer;
            this.targetProf = targetProf;
            this.allSysNames = allSysNames;
            this.irIdx = irIdx;
            this.sysShellIdBySysNameType2 = sysShellIdBySysNameType2;
            this.sysStructBySysNameType2 = sysStructBySysNameType2;
            this.refIndexBySysNameType2 = refIndexBySysNameType2;
            this.productsNode = productsNode;
            this.type2CompilerQuals = type2CompilerQuals;
            this.seqBoundArtifactFiles = seqBoundArtifactFiles;
            this.hasExplicitActiveType2 = hasExplicitActiveType2;
        }

        /// <summary>
        /// Builds one system's shell and submodel. For a passive system named "Press" at index 2,
        /// with no explicit active systems and a language version other than "ds2/v2", it returns
        /// object type "PassiveDeviceUnit" and a false flag. The submodel stays as built and has a
        /// single reference, and the last string is "PassiveSubordinate" unless SystemRoles maps
        /// "Press".
        /// </summary>
        public override global::System.Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc> Invoke(int idx, global::System.Tuple<string, global::Melronor.Core.SystemKind, FSharpOption<global::Melronor.Core.SystemDecl>> tupledArg)
        {
            string sysName = tupledArg.Item1;
            global::Melronor.Core.SystemKind sysKind = tupledArg.Item2;
            FSharpOption<global::Melronor.Core.SystemDecl> sysDeclOpt = tupledArg.Item3;
            string shellSystemObjectType;
            // Plain ordinal string comparison, so case or whitespace differences send the version
            // to the SystemKind branch.
            if (string.Equals(langVer, "ds2/v2"))
            {
                shellSystemObjectType = "MelronorFractalSystem";
            }
            else
            {
                global::Melronor.Core.SystemKind sysKind2 = sysKind;
                global::Melronor.Core.SystemKind activeKind = global::Melronor.Core.SystemKind.ActiveSystem;
                if (sysKind2.Equals(activeKind, LanguagePrimitives.GenericEqualityComparer))
                {
                    shellSystemObjectType = "ActiveSystemController";
                }
                else
                {
                    shellSystemObjectType = "PassiveDeviceUnit";
                }
            }

            string soToWrite = shellSystemObjectType;
            bool writeBlock;
            // The block flag decides three things together: the products node, the
            // control-artifact node and the two extra submodel references. All three appear
            // together or not at all.
            if (hasExplicitActiveType2)
            {
                if (string.Equals(langVer, "ds2/v2"))
                {
                    // Under "ds2/v2" membership comes from the IR's ActiveSystems list rather than
                    // the declared kind, so a system can be active here whatever SystemKind it
                    // carries.
                    FSharpList<string> source = this.ir.ActiveSystems;
                    writeBlock = AasType2Model.ListIncludesSysName<string>(sysName, sysName, source);
                }
                else
                {
                    global::Melronor.Core.SystemKind sysKind2 = sysKind;
                    global::Melronor.Core.SystemKind activeKind = global::Melronor.Core.SystemKind.ActiveSystem;
                    writeBlock = sysKind2.Equals(activeKind, LanguagePrimitives.GenericEqualityComparer);
                }
            }
            else
            {
                // Without explicit active systems, only the entry at index 0 gets the block, so
                // the order of the input list decides which system that is.
                writeBlock = idx == 0;
            }

            // Throws when sysName has no structure entry, which ends the whole mapping over
            // systems.
            Tuple<FSharpList<global::Melronor.Core.VariableDecl>, FSharpList<global::Melronor.Core.ObserveDecl>, FSharpList<global::Melronor.Core.ApiDecl>, FSharpList<global::Melronor.Ir.IrWork>, FSharpMap<string, global::Melronor.Ir.IrWork>, FSharpFunc<global::Melronor.Ir.IrWork, bool>, FSharpList<Tuple<string, bool, FSharpList<global::Melronor.Ir.IrWork>>>, Tuple<FSharpList<global::Melronor.Ir.IrEdgeGroup>, global::Melronor.Aas.AasType2Model.SystemSeqRefIndex>> sysEntry = MapModule.Find(sysName, this.sysStructBySysNameType2);
            // The structure tuple is spread into separate arguments; Rest holds the eighth
            // element, the pair of edge groups and reference index.
            AasSubmodelDoc submodelDoc0 = AasType2Model.buildSystemSequenceControlDataFromStruct(FSharpOption<global::Melronor.Aas.AasType2Model.IrSystemIndex>.Some(this.irIdx), false, this.sysShellIdBySysNameType2, FSharpOption<FSharpMap<string, global::Melronor.Aas.AasType2Model.SystemSeqRefIndex>>.Some(this.refIndexBySysNameType2), this.pName, this.langVer, sysName, this.allSysNames, sysDeclOpt, this.ir, sysEntry.Item1, sysEntry.Item2, sysEntry.Item3, sysEntry.Item4, sysEntry.Item5, sysEntry.Item6, sysEntry.Item7, sysEntry.Rest.Item1, sysEntry.Rest.Item2);
            // The UID is taken from the generated submodel id, so the shell and asset URNs stay
            // tied to that id.
            string sysUid = AasType2Model.extractSystemUidFromSubmodelId(sysName, submodelDoc0.idValue);
            string segment = AasType2Model.makeUrnSegment("System", sysName);
            AasSubmodelDoc submodelDoc;
            if (writeBlock)
            {
                FSharpList<AasElementNode> structured = submodelDoc0.structuredElementsValue;
                FSharpList<AasElementNode> withProducts;
                // A leading "SystemName" element is kept first and products goes second; otherwise
                // products is placed at the front. For example, [SystemName, A] becomes
                // [SystemName, products, A], while [A] becomes [products, A].
                if (!structured.IsEmpty && string.Equals(structured.Head.IdShort, "SystemName"))
                {
                    withProducts = FSharpList<AasElementNode>.Cons(structured.Head, FSharpList<AasElementNode>.Cons(this.productsNode, structured.Tail));
                }
                else
                {
                    withProducts = FSharpList<AasElementNode>.Cons(this.productsNode, structured);
                }

                // Control artifacts are scoped to this submodel's id and system name and always go
                // last.
                AasElementNode controlArtifacts = AasType2Model.BuildControlArtifacts(this.ir, this.verReport, this.promo, this.sourceShaOpt, this.twinShaOpt, this.twinJsonOpt, this.pName, this.langVer, this.targetProf, this.allSysNames, this.sysShellIdBySysNameType2, this.refIndexBySysNameType2, this.type2CompilerQuals, this.seqBoundArtifactFiles, submodelDoc0.idValue, sysName);
                // Only the structured element list changes, and ensureUniqueSiblings runs over
                // that merged list; id, idShort, display name, semantic id, summary and plain
                // elements are copied from the first build.
                submodelDoc = new AasSubmodelDoc(submodelDoc0.idValue, submodelDoc0.idShortValue, submodelDoc0.displayNameValue, submodelDoc0.semanticIdValue, submodelDoc0.summaryValue, submodelDoc0.elementsValue, AasType2Model.ensureUniqueSiblings(Operators.op_Append(withProducts, FSharpList<AasElementNode>.Cons(controlArtifacts, FSharpList<AasElementNode>.Empty))));
            }
            else
            {
                submodelDoc = submodelDoc0;
            }

            // The shell id takes the segment and then the UID. For example, a segment "S" and UID
            // "u1" give "urn:melronor:aas:shell:system:S:u1".
            FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("urn:melronor:aas:shell:system:%s:%s"));
            // The value named assetId is the shell URN; the asset URN built next is stored as gai.
            // Both come from the same segment and UID.
            string assetId = FSharpFunc<string, string>.InvokeFast(new AasType2Model.AssetUrnFormatter(format), segment, sysUid);
            string shellIdShort = AasType2Model.makeScopedIdShort("System", sysName);
            FSharpOption<string> shellName = FSharpOption<string>.Some(sysName);
            string shellType = soToWrite;
            // The same segment and UID with the asset prefix: segment "S" and UID "u1" give
            // "urn:melronor:aas:asset:system:S:u1".
            format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("urn:melronor:aas:asset:system:%s:%s"));
            string gai = FSharpFunc<string, string>.InvokeFast(new AasType2Model.AssetUrnFormatter(format), segment, sysUid);
            FSharpList<string> submodelRefs;
            if (writeBlock)
            {
                // Block entries reference their own submodel plus two project-wide submodels. With
                // pSeg "P" these are "urn:melronor:aas:sm:P:OpcUaAndIoBinding" and
                // "urn:melronor:aas:sm:P:Spatial3DAndKinematics", in that order.
                submodelRefs = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(submodelDoc.idValue, global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("urn:melronor:aas:sm:%s:OpcUaAndIoBinding")).Invoke(this.pSeg), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("urn:melronor:aas:sm:%s:Spatial3DAndKinematics")).Invoke(this.pSeg), global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)));
            }
            else
            {
                // Other entries reference only their own submodel.
                submodelRefs = global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(submodelDoc.idValue, global::Microsoft.FSharp.Collections.FSharpList<string>.Empty);
            }

            // The shell type is the object type chosen at the start, so "ds2/v2" shells all carry
            // "MelronorFractalSystem".
            AasShellDoc shellDoc0 = new AasShellDoc(assetId, shellIdShort, shellName, shellType, gai, submodelRefs);
            string sysName1 = sysName;
            string soName = soToWrite;
            FSharpOption<string> aasExtPhysCoord;
            FSharpOption<global::Melronor.Ir.RelativeSystemRole> mapping = MapModule.TryFind(sysName, this.ir.SystemRoles);
            // A null option is None; an entry in SystemRoles for this system wins over the
            // kind-based role below.
            if (mapping != null)
            {
                FSharpOption<global::Melronor.Ir.RelativeSystemRole> ra = mapping;
                global::Melronor.Ir.RelativeSystemRole source = ra.Value;
                aasExtPhysCoord = FSharpOption<string>.Some(source.AsString);
            }
            else
            {
                aasExtPhysCoord = null;
            }

            global::Melronor.Core.SystemKind sysKind1 = sysKind;
            global::Melronor.Core.SystemKind aasExtCoord = global::Melronor.Core.SystemKind.ActiveSystem;
            string roleStr;
            // This role follows SystemKind even under "ds2/v2", where the object type and the
            // block flag ignore the kind.
            if (sysKind1.Equals(aasExtCoord, LanguagePrimitives.GenericEqualityComparer))
            {
                roleStr = "ActiveTarget";
            }
            else
            {
                roleStr = "PassiveSubordinate";
            }

            string sysRole = roleStr;
            string physCoordVal;
            if (aasExtPhysCoord != null)
            {
                physCoordVal = aasExtPhysCoord.Value;
            }
            else
            {
                physCoordVal = sysRole;
            }

            // The fourth item is the mapped role string when one exists, otherwise "ActiveTarget"
            // or "PassiveSubordinate". The fifth is the block flag, which later consumers receive
            // under the name hasWork.
            return new global::System.Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc>(shellDoc0, sysName1, soName, physCoordVal, writeBlock, submodelDoc);
        }
    }

    /// <summary>
    /// Holds the result of giving the first argument to a two-argument string function and returns
    /// the final string once it gets the second.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedStringApplier2 : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]

        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringApplier2(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2)
        {
            InnerFunc = clo2;
        }

        public override string Invoke(string arg20)
        {
            return InnerFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Feeds a curried two-string formatter one argument at a time. InvokeFast sends the first
    /// string to Invoke and the second to the returned CurriedStringApplier2.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AssetUrnFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]

        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> OuterFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal AssetUrnFormatter(
            global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1)
        {
            OuterFunc = clo1;
        }

        /// <summary>
        /// The outer function runs once per first argument; the wrapper it returns runs the rest
        /// when it gets the second argument.
        /// </summary>
        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo =
                OuterFunc.Invoke(arg10);
            return new AasType2Model.CurriedStringApplier2(clo);
        }
    }

    /// <summary>
    /// Projects the shell document out of a built system tuple and drops the other five parts.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ShellDocSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc>, AasShellDoc>
    {


        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ShellDocSelector()
        {
        }

        public override AasShellDoc Invoke(global::System.Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc> tupledArg)
        {
            AasShellDoc shellDoc = tupledArg.Item1;
            string sysName = tupledArg.Item2;
            string soName = tupledArg.Item3;
            string roleStr = tupledArg.Item4;
            bool hasWork = tupledArg.Item5;
            AasSubmodelDoc submoduleDoc = tupledArg.Item6;
            return shellDoc;
        }

        internal static readonly AasType2Model.ShellDocSelector Instance =
            new AasType2Model.ShellDocSelector();
    }

    /// <summary>
    /// Replaces the shell in a system tuple with cs and keeps the other five parts unchanged.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ShellChainCombiner : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<AasShellDoc, global::System.Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc>, global::System.Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc>>
    {


        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ShellChainCombiner()
        {
        }

        /// <summary>
        /// The incoming tuple's own shell is read but not used; the result always carries cs in
        /// first place.
        /// </summary>
        public override global::System.Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc> Invoke(AasShellDoc cs, global::System.Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc> tupledArg)
        {
            AasShellDoc tree = tupledArg.Item1;
            string sysName = tupledArg.Item2;
            string soName = tupledArg.Item3;
            string roleStr = tupledArg.Item4;
            bool hasWork = tupledArg.Item5;
            AasSubmodelDoc submoduleDoc = tupledArg.Item6;
            return new System.Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc>(cs, sysName, soName, roleStr, hasWork, submoduleDoc);
        }

        internal static readonly AasType2Model.ShellChainCombiner Instance =
            new AasType2Model.ShellChainCombiner();
    }

    /// <summary>
    /// Projects the submodel document out of a built system tuple.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SubmodelDocSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc>, AasSubmodelDoc>
    {


        [global::System.Diagnostics.DebuggerNonUserCode]
        internal SubmodelDocSelector()
        {
        }

        public override AasSubmodelDoc Invoke(global::System.Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc> tupledArg)
        {
            AasShellDoc shellDoc = tupledArg.Item1;
            string sysName = tupledArg.Item2;
            string soName = tupledArg.Item3;
            string roleStr = tupledArg.Item4;
            bool hasWork = tupledArg.Item5;
            AasSubmodelDoc submoduleDoc = tupledArg.Item6;
            return submoduleDoc;
        }

        internal static readonly AasType2Model.SubmodelDocSelector Instance =
            new AasType2Model.SubmodelDocSelector();
    }

    /// <summary>
    /// Turns (scope, uri, st, cp) into a file element whose idShort is scoped under "File"; the
    /// second constructor argument is always null.
    /// </summary>
    [global::System.Serializable]
    internal sealed class AasFileNodeFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string, string, string>, AasElementNode>
    {


        [global::System.Diagnostics.DebuggerNonUserCode]
        internal AasFileNodeFactory()
        {
        }

        public override AasElementNode Invoke(global::System.Tuple<string, string, string, string> tupledArg)
        {
            string idScope = tupledArg.Item1;
            string uri = tupledArg.Item2;
            string st = tupledArg.Item3;
            string cp = tupledArg.Item4;
            return AasElementNode.NewAasFile(AasType2Model.makeScopedIdShort("File", idScope), null, uri, st, cp);
        }

        internal static readonly AasType2Model.AasFileNodeFactory Instance =
            new AasType2Model.AasFileNodeFactory();
    }

    /// <summary>
    /// Second stage of PartialStringApplierB; returns the formatted string once given the last
    /// argument.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedStringApplierB : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]

        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringApplierB(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2)
        {
            InnerFunc = clo2;
        }

        public override string Invoke(string arg20)
        {
            return InnerFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Gives the first string to the "%s:%s" formatter used by EndpointKeyFormatter and wraps the
    /// partly applied result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PartialStringApplierB : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]

        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> OuterFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PartialStringApplierB(
            global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1)
        {
            OuterFunc = clo1;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo =
                OuterFunc.Invoke(arg10);
            return new AasType2Model.CurriedStringApplierB(clo);
        }
    }

    /// <summary>
    /// Keys an entry by its shell idShort and object type: idShort "X" with "PassiveDeviceUnit"
    /// gives "X:PassiveDeviceUnit".
    /// </summary>
    [global::System.Serializable]
    internal sealed class EndpointKeyFormatter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc>, string>
    {


        [global::System.Diagnostics.DebuggerNonUserCode]
        internal EndpointKeyFormatter()
        {
        }

        public override string Invoke(global::System.Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc> tupledArg)
        {
            AasShellDoc shellDoc = tupledArg.Item1;
            string sysName = tupledArg.Item2;
            string soName = tupledArg.Item3;
            string roleStr = tupledArg.Item4;
            bool hasWork = tupledArg.Item5;
            AasSubmodelDoc submoduleDoc = tupledArg.Item6;
            FSharpFunc<string, FSharpFunc<string, string>> format =
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s:%s"));
            // Both parts are joined as they are, so a colon inside the idShort makes the key
            // ambiguous to split.
            return FSharpFunc<string, string>.InvokeFast(new AasType2Model.PartialStringApplierB(format), shellDoc.idShortValue, soName);
        }

        internal static readonly AasType2Model.EndpointKeyFormatter Instance =
            new AasType2Model.EndpointKeyFormatter();
    }

    /// <summary>
    /// Second stage of PartialStringApplierC; returns the formatted string once given the last
    /// argument.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedStringApplierC : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]

        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringApplierC(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2)
        {
            InnerFunc = clo2;
        }

        public override string Invoke(string arg20)
        {
            return InnerFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Gives the first string to the "%s:%s" formatter used by PairKeyFormatter and wraps the
    /// partly applied result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PartialStringApplierC : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]

        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> OuterFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PartialStringApplierC(
            global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1)
        {
            OuterFunc = clo1;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo =
                OuterFunc.Invoke(arg10);
            return new AasType2Model.CurriedStringApplierC(clo);
        }
    }

    /// <summary>
    /// Keys an entry by system name and its fourth item, the role or mapped coordinate. A system
    /// "Press" with no mapped role that is active gives "Press:ActiveTarget".
    /// </summary>
    [global::System.Serializable]
    internal sealed class PairKeyFormatter : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc>, string>
    {


        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PairKeyFormatter()
        {
        }

        public override string Invoke(global::System.Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc> tupledArg)
        {
            AasShellDoc shellDoc = tupledArg.Item1;
            string sysName = tupledArg.Item2;
            string soName = tupledArg.Item3;
            string roleStr = tupledArg.Item4;
            bool hasWork = tupledArg.Item5;
            AasSubmodelDoc submoduleDoc = tupledArg.Item6;
            FSharpFunc<string, FSharpFunc<string, string>> format =
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s:%s"));
            return FSharpFunc<string, string>.InvokeFast(new AasType2Model.PartialStringApplierC(format), sysName, roleStr);
        }

        internal static readonly AasType2Model.PairKeyFormatter Instance =
            new AasType2Model.PairKeyFormatter();
    }

    /// <summary>
    /// Second stage of PartialStringApplierD; returns the formatted string once given the last
    /// argument.
    /// </summary>
    [global::System.Serializable]
    internal sealed class CurriedStringApplierD : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]

        public global::Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringApplierD(global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo2)
        {
            InnerFunc = clo2;
        }

        public override string Invoke(string arg20)
        {
            return InnerFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Gives the first string to the "%s (%s)" formatter used by PropertyNodeFactory and wraps the
    /// partly applied result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PartialStringApplierD : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]

        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> OuterFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PartialStringApplierD(
            global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> clo1)
        {
            OuterFunc = clo1;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string arg10)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<string, string> clo =
                OuterFunc.Invoke(arg10);
            return new AasType2Model.CurriedStringApplierD(clo);
        }
    }

    /// <summary>
    /// Turns a system tuple into a string property taken from the shell's idShort and the system
    /// name, with a label made of the shell id and the object type.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PropertyNodeFactory : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc>, AasElementNode>
    {


        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PropertyNodeFactory()
        {
        }

        public override AasElementNode Invoke(global::System.Tuple<AasShellDoc, string, string, string, bool, AasSubmodelDoc> tupledArg)
        {
            AasShellDoc shellDoc = tupledArg.Item1;
            string sysName = tupledArg.Item2;
            string soName = tupledArg.Item3;
            string roleStr = tupledArg.Item4;
            bool hasWork = tupledArg.Item5;
            AasSubmodelDoc submoduleDoc = tupledArg.Item6;
            string i = shellDoc.idShortValue;
            FSharpOption<string> val = FSharpOption<string>.Some(sysName);
            FSharpFunc<string, FSharpFunc<string, string>> format =
                PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s (%s)"));
            // With shell id "urn:melronor:aas:shell:system:S:u1" and object type
            // "ActiveSystemController", the last argument becomes
            // "urn:melronor:aas:shell:system:S:u1 (ActiveSystemController)".
            return AasType2Model.propStr(i, val, FSharpFunc<string, string>.InvokeFast(new AasType2Model.PartialStringApplierD(format), shellDoc.idValue, soName));
        }

        internal static readonly AasType2Model.PropertyNodeFactory Instance =
            new AasType2Model.PropertyNodeFactory();
    }

    /// <summary>
    /// Second stage of a curried string-then-integer function; returns the string produced for the
    /// integer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexedStringAdapter : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]

        public global::Microsoft.FSharp.Core.FSharpFunc<int, string> InnerFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IndexedStringAdapter(global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo2)
        {
            InnerFunc = clo2;
        }

        public override string Invoke(int arg20)
        {
            return InnerFunc.Invoke(arg20);
        }
    }

    /// <summary>
    /// Applies the string argument of a string-then-integer function and wraps the result, so the
    /// integer can be given later.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IndexedStringApplier : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]

        public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> OuterFunc;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal IndexedStringApplier(
            global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> clo1)
        {
            OuterFunc = clo1;
        }

        public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string arg10)
        {
            global::Microsoft.FSharp.Core.FSharpFunc<int, string> clo =
                OuterFunc.Invoke(arg10);
            return new AasType2Model.IndexedStringAdapter(clo);
        }
    }
}
