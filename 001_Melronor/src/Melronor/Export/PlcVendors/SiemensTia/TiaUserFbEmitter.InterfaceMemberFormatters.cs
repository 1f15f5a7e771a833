/*
 * Wraps the TIA user FB emitter's symbol and rendering helpers, and a set of string formatters, as
 * F# function values (FSharpFunc). Three classes classify names and symbols by TIA storage kind:
 * one keeps HMI data block symbols, one turns PLC input and output tags into an optional (symbol,
 * direction, address) triple, and one resolves every name to state DB storage. UserFbRenderer
 * pairs each user FB's name with the compile units that renderFlgNet builds from its statements.
 * The remaining classes are curried pass-through chains: each stage applies its Inner function to
 * one string and wraps the partial result in the next stage, ending in a leaf that returns the
 * string. A chain's final result equals calling Inner with all of its strings in order, and no
 * class holds state beyond the references given to its constructor.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Codegen;

namespace Melronor.Export.PlcVendors.SiemensTia
{
    public static partial class TiaUserFbEmitter
    {
        internal sealed partial class GlobalSymStorageFilter : FSharpFunc<VendorGlobalSym, bool>
        {
            /// <summary>
            /// True only when the symbol's storage kind is the HMI data block. Input and output
            /// tag symbols both give false, so they stay out of whatever this predicate selects.
            /// </summary>
            public override bool Invoke(VendorGlobalSym g)
            {
                // The lookup uses only the symbol's Name, so none of the symbol's other fields
                // affect the result.
                return GetStorageKind(storageMap, g.Name).IsStoreHmiDb;
            }
        }

        /// <summary>
        /// Keeps only symbols stored as PLC tags and turns each into Some(symbol, isOutput,
        /// address). For a symbol whose kind is StorePlcTagOut with address A, the result is
        /// Some(g, true, A). An input tag gives false in the middle slot, and any other storage
        /// kind gives None.
        /// </summary>
        [Serializable]
        internal sealed class PlcTagAddressMapper : FSharpFunc<VendorGlobalSym, FSharpOption<Tuple<VendorGlobalSym, bool, string>>>
        {
            /// <summary>
            /// The constructor stores the caller's dictionary reference without copying it, and
            /// every Invoke reads it. Entries added or changed after construction therefore show up
            /// in later results.
            /// </summary>
            public Dictionary<string, TiaStorageKind> storageMap;

            internal PlcTagAddressMapper(Dictionary<string, TiaStorageKind> storageMap)
            {
                this.storageMap = storageMap;
            }

            public override FSharpOption<Tuple<VendorGlobalSym, bool, string>> Invoke(VendorGlobalSym g)
            {
                // The kind is resolved once and then tested against both tag cases in turn. A kind
                // that matches neither case falls through to None.
                TiaStorageKind kind = GetStorageKind(storageMap, g.Name);
                // An input tag yields false as the direction flag, together with the address
                // carried by the StorePlcTagIn case.
                if (kind is TiaStorageKind.StorePlcTagIn plcIn)
                    return FSharpOption<Tuple<VendorGlobalSym, bool, string>>.Some(new Tuple<VendorGlobalSym, bool, string>(g, false, plcIn.s7Addr));
                // An output tag yields true. The flag is the only part of the triple that records
                // whether the tag is an input or an output.
                if (kind is TiaStorageKind.StorePlcTagOut plcOut)
                    return FSharpOption<Tuple<VendorGlobalSym, bool, string>>.Some(new Tuple<VendorGlobalSym, bool, string>(g, true, plcOut.s7Addr));
                // F# represents an option's None as null, so this null is the None result, and
                // callers using F# option functions see None rather than a null fault.
                return null;
            }
        }

        /// <summary>
        /// A constant function that ignores its argument. Any name, including null or an empty
        /// string, maps to StoreStateDb without being examined.
        /// </summary>
        [Serializable]
        internal sealed class StateDbStorageSelector : FSharpFunc<string, TiaStorageKind>
        {
            internal StateDbStorageSelector()
            {
            }

            public override TiaStorageKind Invoke(string _arg1)
            {
                return TiaStorageKind.StoreStateDb;
            }

            /// <summary>
            /// The class holds no state, so this one shared object can serve every caller.
            /// </summary>
            internal static readonly StateDbStorageSelector Instance = new StateDbStorageSelector();
        }

        /// <summary>
        /// Turns one user FB spec into its name paired with the compile units that renderFlgNet
        /// produces from the FB's statements.
        /// </summary>
        [Serializable]
        internal sealed class UserFbRenderer : FSharpFunc<VendorUserFbSpec, Tuple<string, FSharpList<CompileUnitSpec>>>
        {
            /// <summary>
            /// Passed unchanged to renderFlgNet on every Invoke, so each FB this renderer processes
            /// sees the same map.
            /// </summary>
            public FSharpMap<string, VendorUserFbSpec> fbSpecMap;
            /// <summary>
            /// A name-to-storage-kind function passed through to renderFlgNet. With
            /// StateDbStorageSelector.Instance, for example, every name would resolve to the state
            /// DB.
            /// </summary>
            public FSharpFunc<string, TiaStorageKind> dummyStorage;

            internal UserFbRenderer(FSharpMap<string, VendorUserFbSpec> fbSpecMap, FSharpFunc<string, TiaStorageKind> dummyStorage)
            {
                this.fbSpecMap = fbSpecMap;
                this.dummyStorage = dummyStorage;
            }

            public override Tuple<string, FSharpList<CompileUnitSpec>> Invoke(VendorUserFbSpec fb)
            {
                // The leading renderFlgNet argument is fixed to true for every FB. fb.Name is
                // copied into the tuple as given, so two specs with the same name produce two
                // entries with the same key.
                return new Tuple<string, FSharpList<CompileUnitSpec>>(fb.Name, renderFlgNet(true, dummyStorage, fbSpecMap, fb.Stmts));
            }
        }

        /// <summary>
        /// A one-string pass-through that returns exactly what Inner returns for the same argument.
        /// </summary>
        [Serializable]
        internal sealed class PipeLeafOne : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal PipeLeafOne(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg10)
            {
                return Inner.Invoke(arg10);
            }
        }

        /// <summary>
        /// The last stage of the input-member chain, built by PipeCurryA. It applies the third
        /// string to the formatter that Inner has already partly applied.
        /// </summary>
        [Serializable]
        internal sealed class PipeLeafTwo : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal PipeLeafTwo(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg30)
            {
                return Inner.Invoke(arg30);
            }
        }

        /// <summary>
        /// The middle stage of the input-member chain. It applies the second string to Inner and
        /// wraps the one-string result in PipeLeafTwo.
        /// </summary>
        [Serializable]
        internal sealed class PipeCurryA : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal PipeCurryA(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg20)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg20);
                return new PipeLeafTwo(next);
            }
        }

        /// <summary>
        /// A three-string curried formatter that defers entirely to Inner.
        /// f.Invoke(a).Invoke(b).Invoke(c) goes through this class, PipeCurryA and PipeLeafTwo, and
        /// returns Inner.Invoke(a).Invoke(b).Invoke(c). Each stage calls Inner at once, so Inner is
        /// applied one string at a time. A null Inner raises NullReferenceException on the first
        /// Invoke, not at construction.
        /// </summary>
        [Serializable]
        internal sealed class InterfaceInputMemberFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal InterfaceInputMemberFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg10);
                return new PipeCurryA(next);
            }
        }

        /// <summary>
        /// The last stage of the output-member chain, built by PipeCurryB. It applies the third
        /// string.
        /// </summary>
        [Serializable]
        internal sealed class PipeLeafThree : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal PipeLeafThree(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg30)
            {
                return Inner.Invoke(arg30);
            }
        }

        /// <summary>
        /// The middle stage of the output-member chain. It applies the second string and wraps the
        /// result in PipeLeafThree.
        /// </summary>
        [Serializable]
        internal sealed class PipeCurryB : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal PipeCurryB(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg20)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg20);
                return new PipeLeafThree(next);
            }
        }

        /// <summary>
        /// Has the same three-string shape as the input formatter but uses its own chain,
        /// PipeCurryB and then PipeLeafThree. The result is Inner applied to the three strings in
        /// the order they are passed.
        /// </summary>
        [Serializable]
        internal sealed class InterfaceOutputMemberFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal InterfaceOutputMemberFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg10);
                return new PipeCurryB(next);
            }
        }

        /// <summary>
        /// The last stage of the static-member chain, built by PipeCurryC. It applies the third
        /// string.
        /// </summary>
        [Serializable]
        internal sealed class PipeLeafFour : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal PipeLeafFour(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg30)
            {
                return Inner.Invoke(arg30);
            }
        }

        /// <summary>
        /// The middle stage of the static-member chain. It applies the second string and wraps the
        /// result in PipeLeafFour.
        /// </summary>
        [Serializable]
        internal sealed class PipeCurryC : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal PipeCurryC(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg20)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg20);
                return new PipeLeafFour(next);
            }
        }

        /// <summary>
        /// A three-string formatter whose chain runs through PipeCurryC and PipeLeafFour.
        /// f.Invoke(a).Invoke(b).Invoke(c) equals Inner.Invoke(a).Invoke(b).Invoke(c).
        /// </summary>
        [Serializable]
        internal sealed class InterfaceStaticMemberFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal InterfaceStaticMemberFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg10);
                return new PipeCurryC(next);
            }
        }

        /// <summary>
        /// The last stage of the two-string instance-member chain. It applies the second string.
        /// </summary>
        [Serializable]
        internal sealed class PipeLeafFive : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal PipeLeafFive(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg20)
            {
                return Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Takes only two strings, with PipeLeafFive as its single intermediate stage.
        /// f.Invoke(a).Invoke(b) equals Inner.Invoke(a).Invoke(b).
        /// </summary>
        [Serializable]
        internal sealed class InterfaceInstanceMemberFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal InterfaceInstanceMemberFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg10);
                return new PipeLeafFive(next);
            }
        }

        /// <summary>
        /// The sixth and final stage of the chain started by PipeQuintA. It applies the last string
        /// and returns the finished text.
        /// </summary>
        [Serializable]
        internal sealed class PipeLeafSix : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal PipeLeafSix(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg60)
            {
                return Inner.Invoke(arg60);
            }
        }

        /// <summary>
        /// The fifth stage of the six-string chain. It applies the fifth string and wraps the
        /// result in PipeLeafSix.
        /// </summary>
        [Serializable]
        internal sealed class PipeCurryE : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal PipeCurryE(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg50)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg50);
                return new PipeLeafSix(next);
            }
        }

        /// <summary>
        /// The fourth stage of the six-string chain. It applies the fourth string and wraps the
        /// result in PipeCurryE.
        /// </summary>
        [Serializable]
        internal sealed class PipeTripleD : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal PipeTripleD(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg40)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg40);
                return new PipeCurryE(next);
            }
        }

        /// <summary>
        /// The third stage of the six-string chain. It applies the third string and wraps the
        /// result in PipeTripleD.
        /// </summary>
        [Serializable]
        internal sealed class PipeQuadA : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            internal PipeQuadA(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg30)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(arg30);
                return new PipeTripleD(next);
            }
        }

        /// <summary>
        /// The second stage of the six-string chain. It applies the second string and wraps the
        /// result in PipeQuadA.
        /// </summary>
        [Serializable]
        internal sealed class PipeQuadB : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

            internal PipeQuadB(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg20)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = Inner.Invoke(arg20);
                return new PipeQuadA(next);
            }
        }

        /// <summary>
        /// The entry point of a six-string pass-through chain. Its Invoke type has five nested
        /// FSharpFunc layers after the first string, and each later stage removes one layer.
        /// Calling it with s1 through s6 passes through PipeQuadB, PipeQuadA, PipeTripleD,
        /// PipeCurryE and PipeLeafSix, and yields
        /// Inner.Invoke(s1).Invoke(s2).Invoke(s3).Invoke(s4).Invoke(s5).Invoke(s6).
        /// </summary>
        [Serializable]
        internal sealed class PipeQuintA : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;

            internal PipeQuintA(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> next = Inner.Invoke(arg10);
                return new PipeQuadB(next);
            }
        }

        /// <summary>
        /// The last stage of the four-string chain started by DbVarLineFormatter. It applies the
        /// fourth string.
        /// </summary>
        [Serializable]
        internal sealed class PipeLeafSeven : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal PipeLeafSeven(FSharpFunc<string, string> inner)
            {
                Inner = inner;
            }

            public override string Invoke(string arg40)
            {
                return Inner.Invoke(arg40);
            }
        }

        /// <summary>
        /// The third stage of the four-string chain. It applies the third string and wraps the
        /// result in PipeLeafSeven.
        /// </summary>
        [Serializable]
        internal sealed class PipeCurryF : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal PipeCurryF(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg30)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg30);
                return new PipeLeafSeven(next);
            }
        }

        /// <summary>
        /// The second stage of the four-string chain. It applies the second string and wraps the
        /// result in PipeCurryF.
        /// </summary>
        [Serializable]
        internal sealed class PipeTripleE : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal PipeTripleE(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg20);
                return new PipeCurryF(next);
            }
        }

        /// <summary>
        /// A four-string curried formatter that defers to Inner through PipeTripleE, PipeCurryF and
        /// PipeLeafSeven. f.Invoke(a).Invoke(b).Invoke(c).Invoke(d) returns
        /// Inner.Invoke(a).Invoke(b).Invoke(c).Invoke(d). Stopping partway leaves a stage object
        /// holding Inner's partial result, which can be invoked later with the remaining strings.
        /// </summary>
        [Serializable]
        internal sealed class DbVarLineFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            internal DbVarLineFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(arg10);
                return new PipeTripleE(next);
            }
        }
    }
}
