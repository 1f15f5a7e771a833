/*
 * Builds passport identifiers and ID lookups as F# function objects that hold their inputs in
 * fields and apply them one passport, alias or JSON node at a time. Per-passport mappers turn a
 * TracedProductPassport into its product key, its shell id, a list headed by the shell id and
 * followed by submodel ids, or two alias entries keyed by product key and token id. Two-argument
 * fold steps add passports to a map keyed by shell id and add alias tuples through
 * addIdentityAlias. The remaining classes apply curried string-format functions one argument at a
 * time, run the supply-chain overlay on a JSON environment, and read "id" values out of JSON
 * nodes. The only state is what constructors store, plus the shared static Instance singletons of
 * the stateless classes.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Diagnostics;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;

namespace Melronor.Aas
{
    public static partial class DppTraceabilityEngine
    {
        /// <summary>
        /// Last stage of the three-string chain used by DppUrnBuilder: it passes the final argument
        /// straight to Inner and returns the formatted string.
        /// </summary>
        [Serializable]
        internal sealed class DelegatingStringFunc : FSharpFunc<string, string>
        {
            /// <summary>
            /// Set once by the constructor and never checked; a null Inner fails with
            /// NullReferenceException only at the first Invoke, not at construction.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal DelegatingStringFunc(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// The argument is the third value of the format, which is the submodel name when
            /// reached from DppUrnBuilder.
            /// </summary>
            public override string Invoke(string arg30)
            {
                return Inner.Invoke(arg30);
            }
        }

        /// <summary>
        /// Middle stage of the chain: it applies one string to a two-argument curried function and
        /// wraps the one-argument remainder so the next call goes through DelegatingStringFunc.
        /// </summary>
        [Serializable]
        internal sealed class PartialStringApplier2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal PartialStringApplier2(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg20)
            {
                // Inner consumes the second argument here and returns a function still waiting for
                // the third.
                FSharpFunc<string, string> arg30 = Inner.Invoke(arg20);

                return new DelegatingStringFunc(arg30);
            }
        }

        /// <summary>
        /// Outer stage of the chain. Calling Invoke three times in a row, for example ("plant1"),
        /// (encoded key), ("Nameplate"), passes through this class, then PartialStringApplier2,
        /// then DelegatingStringFunc, and the last call returns the string.
        /// </summary>
        [Serializable]
        internal sealed class PartialStringApplier3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal PartialStringApplier3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
            {
                // Applying the first argument yields the two-argument remainder, which is wrapped
                // rather than returned bare so every later stage stays inside this chain.
                FSharpFunc<string, FSharpFunc<string, string>> arg20 = Inner.Invoke(arg10);

                return new PartialStringApplier2(arg20);
            }
        }

        /// <summary>
        /// Holds one project segment and one product key, so the only thing that varies between
        /// calls is the name. Calls with different names give ids that differ only in their last
        /// segment.
        /// </summary>
        [Serializable]
        internal sealed class DppUrnBuilder : FSharpFunc<string, string>
        {
            /// <summary>
            /// Inserted as the first URN value unchanged; an empty string leaves an empty segment
            /// between two colons.
            /// </summary>
            public string projectSegment;

            /// <summary>
            /// Raw key, encoded at every call rather than once at construction.
            /// </summary>
            public string pKey;

            [DebuggerNonUserCode]
            internal DppUrnBuilder(string projectSegment, string pKey)
            {
                this.projectSegment = projectSegment;
                this.pKey = pKey;
            }

            /// <summary>
            /// Produces "urn:melronor:aas:sm:dpp:{project}:{encoded key}:{name}". For example,
            /// project "plant1", key K and name "Nameplate" give "urn:melronor:aas:sm:dpp:plant1:" +
            /// encodeIdentitySegment(K) + ":Nameplate". Only the product key is encoded. The
            /// project segment and the name are inserted unchanged, so any ':' they contain adds
            /// extra URN segments.
            /// </summary>
            public override string Invoke(string name)
            {
                // Built again on every call. PrintFormatToStringThen turns the three %s
                // placeholders into a curried function that takes three strings in order and
                // returns the finished text.
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> format
                    = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(
                        new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>
                        (
                            "urn:melronor:aas:sm:dpp:%s:%s:%s"
                        )
                    );

                // The arguments must stay in this order: the first fills the first %s, the encoded
                // key the second and the name the third, so swapping any two gives a different
                // URN. The wrapper is not a three-argument optimized closure, so InvokeFast
                // applies the values one at a time through the wrapper chain.
                return FSharpFunc<string, string>.InvokeFast(
                    new PartialStringApplier3(format),
                    projectSegment,
                    encodeIdentitySegment(pKey),
                    name);
            }
        }

        /// <summary>
        /// Final stage for HierarchicalStructuresIdFormatter. It only forwards the second string to
        /// Inner, the same as DelegatingStringFunc.
        /// </summary>
        [Serializable]
        internal sealed class ForwardStringFunc : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal ForwardStringFunc(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg20)
            {
                return Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Two-argument curried wrapper: applying the first string returns a ForwardStringFunc that
        /// waits for the second, so two successive Invoke calls give the formatted string.
        /// </summary>
        [Serializable]
        internal sealed class HierarchicalStructuresIdFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal HierarchicalStructuresIdFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                // The remainder is wrapped so that the second argument also goes through this
                // file's forwarding type.
                FSharpFunc<string, string> arg20 = Inner.Invoke(arg10);

                return new ForwardStringFunc(arg20);
            }
        }

        /// <summary>
        /// Returns the passport's ProductKey unchanged, with no trimming or encoding; it holds no
        /// state, so one shared instance serves every caller.
        /// </summary>
        [Serializable]
        internal sealed class PassportKeySelector : FSharpFunc<Melronor.Codegen.QualityDppCorrelation.TracedProductPassport, string>
        {
            [DebuggerNonUserCode]
            internal PassportKeySelector()
            {
            }

            public override string Invoke(Melronor.Codegen.QualityDppCorrelation.TracedProductPassport p)
            {
                return p.ProductKey;
            }

            /// <summary>
            /// Shared singleton, valid because the class has no fields.
            /// </summary>
            internal static readonly PassportKeySelector Instance = new PassportKeySelector();
        }

        /// <summary>
        /// Maps a passport to its shell id through BuildShellId with the stored project segment.
        /// Two passports with the same product key in one project get the same shell id.
        /// </summary>
        [Serializable]
        internal sealed class PassportUrnMapper : FSharpFunc<Melronor.Codegen.QualityDppCorrelation.TracedProductPassport, string>
        {
            /// <summary>
            /// Same value for every passport this instance maps.
            /// </summary>
            public string projectSegment;

            [DebuggerNonUserCode]
            internal PassportUrnMapper(string projectSegment)
            {
                this.projectSegment = projectSegment;
            }

            public override string Invoke(
                Melronor.Codegen.QualityDppCorrelation.TracedProductPassport p
            )
            {
                return DppTraceabilityEngine.BuildShellId(projectSegment, p.ProductKey);
            }
        }

        /// <summary>
        /// Produces every id one passport yields in one list, with the shell id first and the ids
        /// from BuildSubmodelIds after it.
        /// </summary>
        [Serializable]
        internal sealed class PassportPolicyListBuilder
            : FSharpFunc<
                Melronor.Codegen.QualityDppCorrelation.TracedProductPassport,
                FSharpList<string>
            >
        {
            /// <summary>
            /// Used only for the submodel ids; the shell id does not depend on governance.
            /// </summary>
            public DppTraceabilityEngine.DppGovernanceOptions Governance;

            public string projectSegment;

            [DebuggerNonUserCode]
            internal PassportPolicyListBuilder(
                DppTraceabilityEngine.DppGovernanceOptions governance,
                string projectSegment
            )
            {
                this.Governance = governance;
                this.projectSegment = projectSegment;
            }

            public override FSharpList<string> Invoke(
                Melronor.Codegen.QualityDppCorrelation.TracedProductPassport p
            )
            {
                // Cons puts the shell id at the head, so the head of the result is always the
                // shell id even when BuildSubmodelIds returns an empty list.
                return FSharpList<string>.Cons(
                    DppTraceabilityEngine.BuildShellId(projectSegment, p.ProductKey),
                    DppTraceabilityEngine.BuildSubmodelIds(Governance, projectSegment, p.ProductKey)
                );
            }
        }

        /// <summary>
        /// Produces two alias entries for one passport, one keyed by ProductKey and one by TokenId,
        /// both pointing to the same pair of hierarchical-structures id and asset path.
        /// </summary>
        [Serializable]
        internal sealed class PassportTupleBuilder
            : FSharpFunc<
                Melronor.Codegen.QualityDppCorrelation.TracedProductPassport,
                FSharpList<Tuple<string, Tuple<string, string>>>
            >
        {
            public DppTraceabilityEngine.DppGovernanceOptions Governance;

            public string projectSegment;

            [DebuggerNonUserCode]
            internal PassportTupleBuilder(
                DppTraceabilityEngine.DppGovernanceOptions governance,
                string projectSegment
            )
            {
                this.Governance = governance;
                this.projectSegment = projectSegment;
            }

            public override FSharpList<Tuple<string, Tuple<string, string>>> Invoke(
                Melronor.Codegen.QualityDppCorrelation.TracedProductPassport p
            )
            {
                // Built from the product key only, so passports that share a product key share
                // this id.
                string tupledArg = DppTraceabilityEngine.BuildHierarchicalStructuresId(projectSegment, p.ProductKey);

                // Unlike the id above, the asset path gets the whole passport and the governance
                // options.
                string tupledArg4 = DppTraceabilityEngine.BuildAssetPath(Governance, projectSegment, p);

                // One pair object is shared by both entries, so either alias resolves to the same
                // id and path.
                Tuple<string, string> tupledArg2 =
                    new Tuple<string, string>(tupledArg, tupledArg4);

                // Product-key entry first, then token-id entry. If ProductKey equals TokenId, the
                // list holds two entries with the same key.
                return FSharpList<Tuple<string, Tuple<string, string>>>.Cons(
                    new Tuple<string, Tuple<string, string>>(p.ProductKey, tupledArg2),
                    FSharpList<Tuple<string, Tuple<string, string>>>.Cons(
                        new Tuple<string, Tuple<string, string>>(p.TokenId, tupledArg2),
                        FSharpList<Tuple<string, Tuple<string, string>>>.Empty
                    )
                );
            }
        }

        /// <summary>
        /// Fold step for alias maps. Deriving from the two-argument optimized closure lets callers
        /// pass the map and the entry in one call instead of building an intermediate function.
        /// </summary>
        [Serializable]
        internal sealed class AliasMapAdder
            : OptimizedClosures.FSharpFunc<
                FSharpMap<string, Tuple<string, string>>,
                Tuple<string, Tuple<string, string>>,
                FSharpMap<string, Tuple<string, string>>
            >
        {
            [DebuggerNonUserCode]
            internal AliasMapAdder()
            {
            }

            /// <summary>
            /// The map is never changed in place; whatever addIdentityAlias returns becomes the
            /// accumulator for the next entry.
            /// </summary>
            public override FSharpMap<string, Tuple<string, string>> Invoke(
                FSharpMap<string, Tuple<string, string>> aliases,
                Tuple<string, Tuple<string, string>> tupledArg
            )
            {
                // Item1 is the alias key (a product key or token id when the entries come from
                // PassportTupleBuilder), and Item2 is the (id, path) pair it maps to.
                string arg = tupledArg.Item1;

                Tuple<string, string> item = tupledArg.Item2;

                return DppTraceabilityEngine.addIdentityAlias(aliases, arg, item);
            }

            /// <summary>
            /// Shared singleton; the class keeps no state between calls.
            /// </summary>
            internal static readonly AliasMapAdder Instance = new AliasMapAdder();
        }

        /// <summary>
        /// Fold step that adds each passport to a map under its shell id. F# Map.Add replaces an
        /// existing binding, so when two passports share a shell id the one folded later wins.
        /// </summary>
        [Serializable]
        internal sealed class PassportMapAdder
            : OptimizedClosures.FSharpFunc<
                FSharpMap<string, Melronor.Codegen.QualityDppCorrelation.TracedProductPassport>,
                Melronor.Codegen.QualityDppCorrelation.TracedProductPassport,
                FSharpMap<string, Melronor.Codegen.QualityDppCorrelation.TracedProductPassport>
            >
        {
            /// <summary>
            /// Must be the same segment that PassportUrnMapper uses for these passports, otherwise
            /// the map keys and the mapped shell ids disagree.
            /// </summary>
            public string projectSegment;

            [DebuggerNonUserCode]
            internal PassportMapAdder(string projectSegment)
            {
                this.projectSegment = projectSegment;
            }

            public override FSharpMap<string, Melronor.Codegen.QualityDppCorrelation.TracedProductPassport> Invoke(
                FSharpMap<string, Melronor.Codegen.QualityDppCorrelation.TracedProductPassport> passports,
                Melronor.Codegen.QualityDppCorrelation.TracedProductPassport p
            )
            {
                string key = DppTraceabilityEngine.BuildShellId(projectSegment, p.ProductKey);

                // Returns a new map and leaves the input map as it was.
                return passports.Add(key, p);
            }
        }

        /// <summary>
        /// Final stage paired with PartialStringApplier5; it forwards the second string to Inner.
        /// </summary>
        [Serializable]
        internal sealed class ForwardStringFunc2 : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal ForwardStringFunc2(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg20)
            {
                return Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Two-string curried wrapper: the first Invoke applies one string and returns a
        /// ForwardStringFunc2 that waits for the second.
        /// </summary>
        [Serializable]
        internal sealed class PartialStringApplier5 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal PartialStringApplier5(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> arg20 = Inner.Invoke(arg10);

                return new ForwardStringFunc2(arg20);
            }
        }

        /// <summary>
        /// Final stage paired with PartialStringApplier6, forwarding the second argument unchanged.
        /// </summary>
        [Serializable]
        internal sealed class ForwardStringFunc3 : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal ForwardStringFunc3(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg20)
            {
                return Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Same two-step application as PartialStringApplier5, ending in ForwardStringFunc3.
        /// </summary>
        [Serializable]
        internal sealed class PartialStringApplier6 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal PartialStringApplier6(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> arg20 = Inner.Invoke(arg10);

                return new ForwardStringFunc3(arg20);
            }
        }

        /// <summary>
        /// Final stage paired with PartialStringApplier7.
        /// </summary>
        [Serializable]
        internal sealed class ForwardStringFunc4 : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal ForwardStringFunc4(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg20)
            {
                return Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Two-string curried wrapper whose remainder goes through ForwardStringFunc4.
        /// </summary>
        [Serializable]
        internal sealed class PartialStringApplier7 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal PartialStringApplier7(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> arg20 = Inner.Invoke(arg10);

                return new ForwardStringFunc4(arg20);
            }
        }

        /// <summary>
        /// Final stage paired with PartialStringApplier8.
        /// </summary>
        [Serializable]
        internal sealed class ForwardStringFunc5 : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal ForwardStringFunc5(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg20)
            {
                return Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Two-string curried wrapper whose remainder goes through ForwardStringFunc5.
        /// </summary>
        [Serializable]
        internal sealed class PartialStringApplier8 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal PartialStringApplier8(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> arg20 = Inner.Invoke(arg10);

                return new ForwardStringFunc5(arg20);
            }
        }

        /// <summary>
        /// Final stage paired with PartialStringApplier9.
        /// </summary>
        [Serializable]
        internal sealed class ForwardStringFunc6 : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal ForwardStringFunc6(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg20)
            {
                return Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Two-string curried wrapper whose remainder goes through ForwardStringFunc6.
        /// </summary>
        [Serializable]
        internal sealed class PartialStringApplier9 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal PartialStringApplier9(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> arg20 = Inner.Invoke(arg10);

                return new ForwardStringFunc6(arg20);
            }
        }

        /// <summary>
        /// Final stage paired with PartialIntStringApplier, so its string argument comes after an
        /// int.
        /// </summary>
        [Serializable]
        internal sealed class ForwardStringFunc7 : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal ForwardStringFunc7(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg20)
            {
                return Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Same pattern as the string wrappers, except the first argument is an int. For a format
        /// such as "%d:%s", the int fills the first placeholder and the string comes through
        /// ForwardStringFunc7.
        /// </summary>
        [Serializable]
        internal sealed class PartialIntStringApplier : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal PartialIntStringApplier(FSharpFunc<int, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(int arg10)
            {
                FSharpFunc<string, string> arg20 = Inner.Invoke(arg10);

                return new ForwardStringFunc7(arg20);
            }
        }

        /// <summary>
        /// Final stage paired with PartialStringApplier10.
        /// </summary>
        [Serializable]
        internal sealed class ForwardStringFunc8 : FSharpFunc<string, string>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal ForwardStringFunc8(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg20)
            {
                return Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Two-string curried wrapper whose remainder goes through ForwardStringFunc8.
        /// </summary>
        [Serializable]
        internal sealed class PartialStringApplier10 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal PartialStringApplier10(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> arg20 = Inner.Invoke(arg10);

                return new ForwardStringFunc8(arg20);
            }
        }

        /// <summary>
        /// Runs the supply-chain metadata overlay on one JSON environment with the stored project
        /// name, governance options and passport map. It returns Unit, so any result comes only
        /// from what applySupplyChainMetadataOverlay does to jEnv.
        /// </summary>
        [Serializable]
        internal sealed class PassportOverlayApplier : FSharpFunc<JsonObject, Unit>
        {
            public DppTraceabilityEngine.DppGovernanceOptions Governance;

            /// <summary>
            /// Keyed by shell id, the same key PassportMapAdder uses; the map is stored by
            /// reference and shared by every environment this instance processes.
            /// </summary>
            public FSharpMap<string, Melronor.Codegen.QualityDppCorrelation.TracedProductPassport> passportByShellId;

            [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
            public string projectName;

            [DebuggerNonUserCode]
            internal PassportOverlayApplier(
                DppTraceabilityEngine.DppGovernanceOptions governance,
                FSharpMap<string, Melronor.Codegen.QualityDppCorrelation.TracedProductPassport> passportByShellId,
                string projectName
            )
            {
                this.Governance = governance;
                this.passportByShellId = passportByShellId;
                // The constructor takes projectName last, but the overlay call below takes it
                // first.
                this.projectName = projectName;
            }

            public override Unit Invoke(JsonObject jEnv)
            {
                // The argument order is project name, governance, passport map, environment.
                DppTraceabilityEngine.applySupplyChainMetadataOverlay(
                    projectName,
                    Governance,
                    passportByShellId,
                    jEnv
                );

                // F# represents the unit value as null in .NET, so returning null here is the
                // normal Unit result and not a failure.
                return null;
            }
        }

        /// <summary>
        /// Gets the "id" string of a JSON object. It returns Some only when n is a JsonObject that
        /// has an "id" key with a non-null value; null input, arrays, scalar values, a missing key
        /// and a JSON null all return None.
        /// </summary>
        [Serializable]
        internal sealed class ShellIdLookup : FSharpFunc<JsonNode, FSharpOption<string>>
        {
            [DebuggerNonUserCode]
            internal ShellIdLookup()
            {
            }

            public override FSharpOption<string> Invoke(JsonNode n)
            {
                // A null node covers both a missing array element and a JSON null.
                if (n != null)
                {
                    bool flag = n is JsonObject;

                    if (flag)
                    {
                        JsonObject jsonObject = n.AsObject();

                        // ContainsKey is needed because the indexer returns null for a missing key
                        // as well as for an explicit null, and both cases give None here anyway.
                        if (jsonObject.ContainsKey("id"))
                        {
                            JsonNode obj = jsonObject["id"];

                            if (obj == null)
                            {
                                // A null FSharpOption is how None is represented.
                                return null;
                            }
                            else
                            {
                                // GetValue<string> throws InvalidOperationException when "id" is
                                // not a JSON string, for example {"id": 5}; that case is not
                                // mapped to None.
                                string value = jsonObject["id"].GetValue<string>();

                                return FSharpOption<string>.Some(value);
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }

            internal static readonly ShellIdLookup Instance = new ShellIdLookup();
        }

        /// <summary>
        /// Like ShellIdLookup, but it returns an id only for objects whose "idShort" equals
        /// "SequenceControlData". For {"idShort":"SequenceControlData","id":"x"} it returns Some
        /// "x", and with any other idShort it returns None.
        /// </summary>
        [Serializable]
        internal sealed class SequenceControlIdLookup : FSharpFunc<JsonNode, FSharpOption<string>>
        {
            [DebuggerNonUserCode]
            internal SequenceControlIdLookup()
            {
            }

            public override FSharpOption<string> Invoke(JsonNode n)
            {
                if (n != null)
                {
                    bool flag = n is JsonObject;

                    if (flag)
                    {
                        JsonObject jsonObject = n.AsObject();

                        string str;

                        // A missing or null idShort falls back to the empty string, which never
                        // matches the name below, so such objects give None without an exception.
                        if (jsonObject.ContainsKey("idShort"))
                        {
                            JsonNode obj = jsonObject["idShort"];

                            if (obj == null)
                            {
                                str = "";
                            }
                            else
                            {
                                // A non-string idShort makes GetValue throw, before "id" is even
                                // read.
                                str = jsonObject["idShort"].GetValue<string>();
                            }
                        }
                        else
                        {
                            str = "";
                        }

                        string text = str;

                        // C# string == is an ordinal, case-sensitive comparison, so
                        // "sequenceControlData" or a name with extra spaces does not match.
                        if (text == "SequenceControlData" && jsonObject.ContainsKey("id"))
                        {
                            JsonNode obj2 = jsonObject["id"];

                            if (obj2 == null)
                            {
                                return null;
                            }
                            else
                            {
                                // As in ShellIdLookup, a non-string id throws instead of returning
                                // None.
                                string value = jsonObject["id"].GetValue<string>();

                                return FSharpOption<string>.Some(value);
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }

            /// <summary>
            /// Shared singleton; the lookup reads only its argument.
            /// </summary>
            internal static readonly SequenceControlIdLookup Instance = new SequenceControlIdLookup();
        }
    }
}
