/*
 * Function objects for the F# runtime that the package engine hands to list, map and option
 * functions while it reads an AASX package. The first group forwards curried string functions one
 * argument at a time. Each step applies the wrapped function to one argument and wraps the partial
 * result in the class that takes one fewer argument, until a one-argument forwarder returns the
 * string itself. The second group tests XML elements by local name and ignores the namespace. The
 * third works on relationship triples and on the package's map from path to bytes: it picks the
 * origin target, loads a part's relationships, selects aas-spec targets, and filters paths and
 * relationships by whether their target is in the map or is a content part. Several closures keep
 * that map in a public field and only look keys up in it, so they never change the package
 * contents.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using System.Xml.Linq;

namespace Melronor.Aas;

public static partial class AasxPackageEngine
{
    internal sealed partial class CurriedStringAdapter : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringAdapter(FSharpFunc<string, FSharpFunc<string, string>> innerCurry)
        {
            // Keeps the curried two-argument function that Invoke applies to the first string on
            // each call.
            this.innerCurry = innerCurry;
        }

        /// <summary>
        /// Applies the stored function to the first argument and returns the one-argument remainder
        /// wrapped in a new StringFuncHolder instead of returning it directly.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> next = this.innerCurry.Invoke(arg10);
            return new AasxPackageEngine.StringFuncHolder(next);
        }
    }

    /// <summary>
    /// End of the seven-argument chain: holds the one-argument function left after all earlier
    /// arguments were applied and returns its string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionForwarder : FSharpFunc<string, string>
    {
        /// <summary>
        /// The remaining one-argument function; Invoke reads it on every call, so replacing the
        /// field changes all later results of this object.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> innerFunction;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringFunctionForwarder(FSharpFunc<string, string> innerFunction)
        {
            this.innerFunction = innerFunction;
        }

        /// <summary>
        /// Calls the stored function with the last argument; the argument is passed on as given,
        /// null included, and any exception from the inner function propagates to the caller.
        /// </summary>
        public override string Invoke(string arg70)
        {
            return this.innerFunction.Invoke(arg70);
        }
    }

    /// <summary>
    /// Two-argument step of the seven-argument chain: applying the first string yields a
    /// StringFunctionForwarder around the inner function's partial result.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringWrapper : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> innerCurryWrapped;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringWrapper(FSharpFunc<string, FSharpFunc<string, string>> innerCurryWrapped)
        {
            this.innerCurryWrapped = innerCurryWrapped;
        }

        /// <summary>
        /// Each call builds a fresh forwarder, so one wrapper can be applied to different first
        /// arguments without the partial results sharing state.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg60)
        {
            FSharpFunc<string, string> next = this.innerCurryWrapped.Invoke(arg60);
            return new AasxPackageEngine.StringFunctionForwarder(next);
        }
    }

    /// <summary>
    /// Takes three strings; Invoke consumes the first and hands the two-argument remainder to
    /// CurriedStringWrapper.
    /// </summary>
    [Serializable]
    internal sealed class CurriedThreeStringWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerThreeCurry;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedThreeStringWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerThreeCurry)
        {
            this.innerThreeCurry = innerThreeCurry;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg50)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = this.innerThreeCurry.Invoke(arg50);
            return new AasxPackageEngine.CurriedStringWrapper(next);
        }
    }

    /// <summary>
    /// Takes four strings; Invoke consumes the first and passes the three-argument remainder to
    /// CurriedThreeStringWrapper.
    /// </summary>
    [Serializable]
    internal sealed class CurriedFourStringWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFourCurry;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedFourStringWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerFourCurry)
        {
            this.innerFourCurry = innerFourCurry;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg40)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = this.innerFourCurry.Invoke(arg40);
            return new AasxPackageEngine.CurriedThreeStringWrapper(next);
        }
    }

    /// <summary>
    /// Takes five strings; Invoke consumes the first and passes the four-argument remainder to
    /// CurriedFourStringWrapper.
    /// </summary>
    [Serializable]
    internal sealed class CurriedFiveStringWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> innerFiveCurry;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedFiveStringWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> innerFiveCurry)
        {
            this.innerFiveCurry = innerFiveCurry;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg30)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = this.innerFiveCurry.Invoke(arg30);
            return new AasxPackageEngine.CurriedFourStringWrapper(next);
        }
    }

    /// <summary>
    /// Takes six strings; Invoke consumes the first and passes the five-argument remainder to
    /// CurriedFiveStringWrapper.
    /// </summary>
    [Serializable]
    internal sealed class CurriedSixStringWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> innerSixCurry;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedSixStringWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> innerSixCurry)
        {
            this.innerSixCurry = innerSixCurry;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg20)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> next = this.innerSixCurry.Invoke(arg20);
            return new AasxPackageEngine.CurriedFiveStringWrapper(next);
        }
    }

    /// <summary>
    /// Outermost wrapper of this chain, taking seven strings. Applying a through g in turn goes
    /// Seven, Six, Five, Four, Three, CurriedStringWrapper, StringFunctionForwarder, and the last
    /// Invoke returns what the inner function gives for a through g in that same order; no step
    /// reorders or changes an argument.
    /// </summary>
    [Serializable]
    internal sealed class CurriedSevenStringWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> innerSevenCurry;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedSevenStringWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>> innerSevenCurry)
        {
            this.innerSevenCurry = innerSevenCurry;
        }

        /// <summary>
        /// Only the first argument is consumed here; a caller that stops after fewer than seven
        /// arguments gets back a wrapper object, not a string.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Invoke(string arg10)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> next = this.innerSevenCurry.Invoke(arg10);
            return new AasxPackageEngine.CurriedSixStringWrapper(next);
        }
    }

    /// <summary>
    /// One-argument end of the chain that CurriedStringPairWrapper starts; it returns the inner
    /// function's string as is.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionPassThrough : FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> innerPassThrough;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringFunctionPassThrough(FSharpFunc<string, string> innerPassThrough)
        {
            this.innerPassThrough = innerPassThrough;
        }

        public override string Invoke(string arg20)
        {
            return this.innerPassThrough.Invoke(arg20);
        }
    }

    /// <summary>
    /// Takes two strings, following the same pattern as CurriedStringWrapper, except that the
    /// remainder is wrapped in StringFunctionPassThrough.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPairWrapper : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> innerPairCurry;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringPairWrapper(FSharpFunc<string, FSharpFunc<string, string>> innerPairCurry)
        {
            this.innerPairCurry = innerPairCurry;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            FSharpFunc<string, string> next = this.innerPairCurry.Invoke(arg10);
            return new AasxPackageEngine.StringFunctionPassThrough(next);
        }
    }

    /// <summary>
    /// Final one-argument step of the chain that starts at CurriedFourStringWrapperAlt; it returns
    /// the inner result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionPassThroughAlt : FSharpFunc<string, string>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> innerAltFunction;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal StringFunctionPassThroughAlt(FSharpFunc<string, string> innerAltFunction)
        {
            this.innerAltFunction = innerAltFunction;
        }

        public override string Invoke(string arg50)
        {
            return this.innerAltFunction.Invoke(arg50);
        }
    }

    /// <summary>
    /// Takes two strings; after the first one it yields a StringFunctionPassThroughAlt around the
    /// inner partial result.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringPairWrapperAlt : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> innerAltPairCurry;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedStringPairWrapperAlt(FSharpFunc<string, FSharpFunc<string, string>> innerAltPairCurry)
        {
            this.innerAltPairCurry = innerAltPairCurry;
        }

        public override FSharpFunc<string, string> Invoke(string arg40)
        {
            FSharpFunc<string, string> next = this.innerAltPairCurry.Invoke(arg40);
            return new AasxPackageEngine.StringFunctionPassThroughAlt(next);
        }
    }

    /// <summary>
    /// Takes three strings; Invoke consumes the first and passes the two-argument remainder to
    /// CurriedStringPairWrapperAlt.
    /// </summary>
    [Serializable]
    internal sealed class CurriedThreeStringPairWrapper : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerTriplePairCurry;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedThreeStringPairWrapper(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> innerTriplePairCurry)
        {
            this.innerTriplePairCurry = innerTriplePairCurry;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg30)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = this.innerTriplePairCurry.Invoke(arg30);
            return new AasxPackageEngine.CurriedStringPairWrapperAlt(next);
        }
    }

    /// <summary>
    /// By its type this wrapper takes four strings before producing one; Invoke consumes the first
    /// and passes the three-argument remainder to CurriedThreeStringPairWrapper.
    /// </summary>
    [Serializable]
    internal sealed class CurriedThreeStringWrapperAlt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerTripleAltCurry;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedThreeStringWrapperAlt(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> innerTripleAltCurry)
        {
            this.innerTripleAltCurry = innerTripleAltCurry;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg20)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = this.innerTripleAltCurry.Invoke(arg20);
            return new AasxPackageEngine.CurriedThreeStringPairWrapper(next);
        }
    }

    /// <summary>
    /// Outermost wrapper of this chain, taking five strings by its type: FourAlt, ThreeAlt,
    /// CurriedThreeStringPairWrapper, CurriedStringPairWrapperAlt, StringFunctionPassThroughAlt,
    /// with one wrapper per argument.
    /// </summary>
    [Serializable]
    internal sealed class CurriedFourStringWrapperAlt : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
    {
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> innerQuadAltCurry;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal CurriedFourStringWrapperAlt(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> innerQuadAltCurry)
        {
            this.innerQuadAltCurry = innerQuadAltCurry;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg10)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = this.innerQuadAltCurry.Invoke(arg10);
            return new AasxPackageEngine.CurriedThreeStringWrapperAlt(next);
        }
    }

    /// <summary>
    /// Turns a key/value entry of path and bytes into a reference tuple of the same two values. The
    /// byte array is passed by reference, so the tuple shares the array with the entry.
    /// </summary>
    [Serializable]
    internal sealed class KeyValuePairToTupleConverter : FSharpFunc<KeyValuePair<string, byte[]>, Tuple<string, byte[]>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal KeyValuePairToTupleConverter()
        {
            
        }

        public override Tuple<string, byte[]> Invoke(KeyValuePair<string, byte[]> kv)
        {
            string item1 = kv.Key;
            byte[] item2 = kv.Value;
            return new Tuple<string, byte[]>(item1, item2);
        }

        /// <summary>
        /// The converter holds no state, so one shared instance serves every conversion.
        /// </summary>
        internal static readonly AasxPackageEngine.KeyValuePairToTupleConverter PairToTupleConverterInstance = new AasxPackageEngine.KeyValuePairToTupleConverter();
    }

    /// <summary>
    /// Matches elements whose local name is embeddedDataSpecification in any namespace; the
    /// equality is ordinal and case-sensitive, so EmbeddedDataSpecification does not match.
    /// </summary>
    [Serializable]
    internal sealed class EmbeddedDataSpecificationTest : FSharpFunc<XElement, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal EmbeddedDataSpecificationTest()
        {
            
        }

        public override bool Invoke(XElement e)
            => string.Equals(e.Name.LocalName, "embeddedDataSpecification");

        /// <summary>
        /// Stateless shared instance; the test depends only on the element passed in.
        /// </summary>
        internal static readonly AasxPackageEngine.EmbeddedDataSpecificationTest EmbeddedDataSpecificationTestInstance = new AasxPackageEngine.EmbeddedDataSpecificationTest();
    }

    /// <summary>
    /// Exact local-name match only, so an element named dataSpecificationContent fails this test
    /// and is matched by the test below instead.
    /// </summary>
    [Serializable]
    internal sealed class DataSpecificationElementTest : FSharpFunc<XElement, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal DataSpecificationElementTest()
        {
            
        }

        public override bool Invoke(XElement e)
            => string.Equals(e.Name.LocalName, "dataSpecification");

        /// <summary>
        /// Stateless shared instance, reused for every element tested.
        /// </summary>
        internal static readonly AasxPackageEngine.DataSpecificationElementTest DataSpecificationElementTestInstance = new AasxPackageEngine.DataSpecificationElementTest();
    }

    /// <summary>
    /// Matches dataSpecificationContent elements by local name alone, with any namespace or none.
    /// </summary>
    [Serializable]
    internal sealed class DataSpecificationContentElementTest : FSharpFunc<XElement, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal DataSpecificationContentElementTest()
        {
            
        }

        public override bool Invoke(XElement e)
            => string.Equals(e.Name.LocalName, "dataSpecificationContent");

        /// <summary>
        /// Stateless shared instance, reused for every element tested.
        /// </summary>
        internal static readonly AasxPackageEngine.DataSpecificationContentElementTest DataSpecificationContentElementTestInstance = new AasxPackageEngine.DataSpecificationContentElementTest();
    }

    /// <summary>
    /// General form of the three fixed tests, with the name captured when the object is built; a
    /// null name never matches, because an element's local name is never null.
    /// </summary>
    [Serializable]
    internal sealed class LocalNameMatcher : FSharpFunc<XElement, bool>
    {
        public string localName;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal LocalNameMatcher(string localName)
        {
            this.localName = localName;
        }

        public override bool Invoke(XElement e)
            => string.Equals(e.Name.LocalName, this.localName);
    }

    /// <summary>
    /// Picks the target of an aasx-origin relationship. In these triples the code compares Item2
    /// with relationship type URIs and uses Item3 as a package path.
    /// </summary>
    [Serializable]
    internal sealed class OriginPartSelector : FSharpFunc<Tuple<string, string, string>, FSharpOption<string>>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal OriginPartSelector()
        {
            
        }

        public override FSharpOption<string> Invoke(Tuple<string, string, string> tupledArg)
        {
            string item1 = tupledArg.Item1;
            string item2 = tupledArg.Item2;
            string item3 = tupledArg.Item3;
            // Ordinal suffix test, so any type URI ending in /aasx-origin counts, whatever its
            // prefix; the target is returned even if no such part is present in the package map.
            if (item2.EndsWith("/aasx-origin", StringComparison.Ordinal))
            {
                return FSharpOption<string>.Some(item3);
            }

            // Null is how FSharpOption represents None, so every relationship of another type
            // yields no value.
            return null;
        }

        internal static readonly AasxPackageEngine.OriginPartSelector OriginPartSelectorInstance = new AasxPackageEngine.OriginPartSelector();
    }

    /// <summary>
    /// Given a part path, reads and parses that part's relationships from the package map; a part
    /// without a relationships entry yields an empty list instead of an error.
    /// </summary>
    [Serializable]
    internal sealed class PartRelationshipsLoader : FSharpFunc<string, FSharpList<Tuple<string, string, string>>>
    {
        public FSharpMap<string, byte[]> files;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal PartRelationshipsLoader(FSharpMap<string, byte[]> files)
        {
            this.files = files;
        }

        public override FSharpList<Tuple<string, string, string>> Invoke(string originPart)
        {
            // The path of the relationships entry comes from opcRelsPathForPart, and originPart is
            // passed to the parser again together with the raw bytes.
            string relsPath = AasxPackageEngine.opcRelsPathForPart(originPart);
            FSharpOption<byte[]> fSharpOption = Microsoft.FSharp.Collections.MapModule.TryFind(relsPath, this.files);
            // TryFind returns null, meaning None, when the key is absent, so this branch runs only
            // when a relationships entry exists.
            if (fSharpOption != null)
            {
                FSharpOption<byte[]> fSharpOption2 = fSharpOption;
                return AasxPackageEngine.parseOpcRelationships(fSharpOption2.Value, originPart);
            }

            return FSharpList<Tuple<string, string, string>>.Empty;
        }
    }

    /// <summary>
    /// Selects aas-spec relationship targets that are present in the package map, so a relationship
    /// that points at a missing part gives None rather than a dangling path.
    /// </summary>
    [Serializable]
    internal sealed class AasSpecPartSelector : FSharpFunc<Tuple<string, string, string>, FSharpOption<string>>
    {
        public FSharpMap<string, byte[]> files;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal AasSpecPartSelector(FSharpMap<string, byte[]> files)
        {
            this.files = files;
        }

        public override FSharpOption<string> Invoke(Tuple<string, string, string> tupledArg)
        {
            string item = tupledArg.Item1;
            string item2 = tupledArg.Item2;
            string item3 = tupledArg.Item3;
            // Both conditions are required. For example, type ending /aas-spec with target
            // aasx/a.xml in the map gives Some aasx/a.xml, while the same type with a target
            // missing from the map, or a present target of another type, gives None.
            if (item2.EndsWith("/aas-spec", StringComparison.Ordinal) && Microsoft.FSharp.Collections.MapModule.ContainsKey(item3, this.files))
            {
                return FSharpOption<string>.Some(item3);
            }

            return null;
        }
    }

    /// <summary>
    /// Keeps only paths that are keys of the package map; keys match exactly, so a difference in
    /// case or a leading slash makes a path count as absent.
    /// </summary>
    [Serializable]
    internal sealed class ExistingFileFilter : FSharpFunc<string, bool>
    {
        public FSharpMap<string, byte[]> files;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ExistingFileFilter(FSharpMap<string, byte[]> files)
        {
            this.files = files;
        }

        public override bool Invoke(string p)
            => Microsoft.FSharp.Collections.MapModule.ContainsKey(p, this.files);
    }

    /// <summary>
    /// Decides whether a package path is a candidate content part: a JSON or XML file that is not
    /// package bookkeeping.
    /// </summary>
    [Serializable]
    internal sealed class ContentPartPredicate : FSharpFunc<string, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ContentPartPredicate()
        {
            
        }

        public override bool Invoke(string p)
        {
            // Package bookkeeping is excluded before any extension check: the content types part,
            // every relationships part, and paths that isMelronorManagedSupplPath claims. A managed
            // path ending in .json or .xml is therefore still rejected.
            if (!string.Equals(p, "[Content_Types].xml") && !p.EndsWith(".rels", StringComparison.Ordinal) && !AasxPackageEngine.isMelronorManagedSupplPath(p))
            {
                // Examples, for paths that isMelronorManagedSupplPath does not claim:
                // aasx/data.json and aasx/env.xml give true, while aasx/Data.JSON and image.png
                // give false, because the suffix checks are ordinal and case-sensitive.
                if (!p.EndsWith(".json", StringComparison.Ordinal))
                {
                    return p.EndsWith(".xml", StringComparison.Ordinal);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// The predicate holds no state and is shared; any behaviour specific to one package comes
        /// from isMelronorManagedSupplPath, not from this object.
        /// </summary>
        internal static readonly AasxPackageEngine.ContentPartPredicate ContentPartPredicateInstance = new AasxPackageEngine.ContentPartPredicate();
    }

    /// <summary>
    /// Projects a path/bytes tuple to its path, ignoring the bytes; a null path in the tuple is
    /// returned as null.
    /// </summary>
    [Serializable]
    internal sealed class EntryKeySelector : FSharpFunc<Tuple<string, byte[]>, string>
    {
        [global::System.Diagnostics.DebuggerNonUserCode]
        internal EntryKeySelector()
        {
            
        }

        public override string Invoke(Tuple<string, byte[]> tupledArg)
            => tupledArg.Item1;

        /// <summary>
        /// Stateless shared instance, used wherever only the entry path is needed.
        /// </summary>
        internal static readonly AasxPackageEngine.EntryKeySelector FirstItemSelectorInstance = new AasxPackageEngine.EntryKeySelector();
    }

    /// <summary>
    /// Keeps relationships whose target is present in the package map and rejects every aasx-origin
    /// relationship, whatever its target.
    /// </summary>
    [Serializable]
    internal sealed class InternalRelationshipFilter : FSharpFunc<Tuple<string, string, string>, bool>
    {
        public FSharpMap<string, byte[]> files;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal InternalRelationshipFilter(FSharpMap<string, byte[]> files)
        {
            this.files = files;
        }

        public override bool Invoke(Tuple<string, string, string> tupledArg)
        {
            string item = tupledArg.Item1;
            string item2 = tupledArg.Item2;
            string item3 = tupledArg.Item3;
            // The origin type is checked first, so an origin relationship with an existing target
            // still gives false; for all other types only the map lookup of the target decides.
            if (!item2.EndsWith("/aasx-origin", StringComparison.Ordinal))
            {
                return Microsoft.FSharp.Collections.MapModule.ContainsKey(item3, this.files);
            }

            return false;
        }
    }

    /// <summary>
    /// Passes every relationship except the default thumbnail relationship, which passes only when
    /// the requested thumbnail is that same path.
    /// </summary>
    [Serializable]
    internal sealed class ThumbnailEntryMatcher : FSharpFunc<Tuple<string, string, string>, bool>
    {
        /// <summary>
        /// The thumbnail asked for; None means that no thumbnail was requested.
        /// </summary>
        public FSharpOption<string> requested;

        [global::System.Diagnostics.DebuggerNonUserCode]
        internal ThumbnailEntryMatcher(FSharpOption<string> requested)
        {
            this.requested = requested;
        }

        public override bool Invoke(Tuple<string, string, string> tupledArg)
        {
            string item = tupledArg.Item1;
            string item2 = tupledArg.Item2;
            string item3 = tupledArg.Item3;
            // All three values must match exactly for the special case: the thumbnail type URI, id
            // R_DS_THUMBNAIL and target aasx/ds_aasx_thumbnail_icon.png. If any one differs, for
            // example a thumbnail with another id, the relationship passes unconditionally.
            if (!string.Equals(item2, "http://schemas.openxmlformats.org/package/2006/relationships/metadata/thumbnail") || !string.Equals(item, "R_DS_THUMBNAIL") || !string.Equals(item3, "aasx/ds_aasx_thumbnail_icon.png"))
            {
                return true;
            }

            // Structural equality of the options: with requested set to Some
            // aasx/ds_aasx_thumbnail_icon.png this gives true, while None or Some of another path
            // gives false and the default thumbnail relationship is rejected.
            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(this.requested, FSharpOption<string>.Some(item3));
        }
    }
}
