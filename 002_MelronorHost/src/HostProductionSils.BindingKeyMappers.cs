/*
 * Supplies small F# function objects that host code can pass to F# list and sequence functions.
 * Curried adapters apply one argument, then wrap the returned remainder in the next adapter, so a
 * multi-argument function can be fed one argument at a time. Work predicates look up works in a
 * ControlProjectIr by id, with or without an active-system check. Key mappers turn SILS bindings
 * into (RootId, text) tuples. JSON parsers turn an object keyed by integer strings into index and
 * entry lists. The mappers and parsers hold no state and expose a static SharedInstance; the other
 * function objects carry only what their constructor captures.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;

namespace Melronor.Host
{
    public static partial class HostProductionSils
    {
        /// <summary>
        /// Applies the leading string of a four-argument curried function and returns the
        /// int-int-int remainder wrapped in CurriedIntStringFuncThree, so later arguments keep
        /// going through adapters.
        /// </summary>
        [Serializable]
        internal sealed class StringToIntFuncAdapter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> CapturedFunc;
            [DebuggerNonUserCode]
            internal StringToIntFuncAdapter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> capturedFunc)
            {
                this.CapturedFunc = capturedFunc;
            }
            /// <summary>
            /// CapturedFunc runs as soon as the string arrives, before any int is given, so any
            /// work or failure in that first step happens here rather than at the final call.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(string arg)
            {
                var next = CapturedFunc.Invoke(arg);
                return new CurriedIntStringFuncThree(next);
            }
        }

        /// <summary>
        /// Heads a five-argument chain of string, string, int, int, int. Each Invoke consumes one
        /// string and hands the rest to StringToIntFuncAdapter, which continues with the three
        /// ints.
        /// </summary>
        [Serializable]
        internal sealed class StringPairCurryAdapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> CapturedFunc;
            [DebuggerNonUserCode]
            internal StringPairCurryAdapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> capturedFunc)
            {
                this.CapturedFunc = capturedFunc;
            }
            public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(string arg)
            {
                var next = CapturedFunc.Invoke(arg);
                return new StringToIntFuncAdapter(next);
            }
        }

        /// <summary>
        /// Last link of a string chain: passes its one argument straight to the captured function
        /// and returns that function's string.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncForwarder : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> CapturedFunc;
            [DebuggerNonUserCode]
            internal StringFuncForwarder(FSharpFunc<string, string> capturedFunc)
            {
                this.CapturedFunc = capturedFunc;
            }
            public override string Invoke(string arg)
            {
                return CapturedFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Takes the first of two strings and returns the partly applied function wrapped in
        /// StringFuncForwarder, so a two-string function can be called one argument at a time.
        /// </summary>
        [Serializable]
        internal sealed class StringPairFuncAdapter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> CapturedFunc;
            [DebuggerNonUserCode]
            internal StringPairFuncAdapter(FSharpFunc<string, FSharpFunc<string, string>> capturedFunc)
            {
                this.CapturedFunc = capturedFunc;
            }
            public override FSharpFunc<string, string> Invoke(string arg)
            {
                var next = CapturedFunc.Invoke(arg);
                return new StringFuncForwarder(next);
            }
        }

        /// <summary>
        /// Matches a work only when its Id equals the captured id and its SystemKind is
        /// ActiveSystem; a work with the right id but any other kind does not match.
        /// </summary>
        [Serializable]
        internal sealed class WorkMatchesActiveSystemPredicate : FSharpFunc<IrWork, bool>
        {
            public string wid;
            [DebuggerNonUserCode]
            internal WorkMatchesActiveSystemPredicate(string wid)
            {
                this.wid = wid;
            }
            public override bool Invoke(IrWork w)
            {
                // string.Equals(string, string) is ordinal and case-sensitive, so "W1" and "w1"
                // differ; two null ids compare equal.
                if (string.Equals(w.Id, wid))
                {
                    SystemKind kind = w.SystemKind;
                    SystemKind active = SystemKind.ActiveSystem;
                    // The kind is compared through the F# generic equality comparer, which uses
                    // the type's structural equality rather than reference identity.
                    return kind.Equals(active, LanguagePrimitives.GenericEqualityComparer);
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Answers whether the captured project has at least one active-system work with the given
        /// id; a fresh WorkMatchesActiveSystemPredicate is built for each id checked.
        /// </summary>
        [Serializable]
        internal sealed class HasWorkWithIdPredicate : FSharpFunc<string, bool>
        {
            public ControlProjectIr ir;
            [DebuggerNonUserCode]
            internal HasWorkWithIdPredicate(ControlProjectIr ir)
            {
                this.ir = ir;
            }
            public override bool Invoke(string wid)
            {
                var predicate = new WorkMatchesActiveSystemPredicate(wid);
                var works = ir.Works;
                // List.exists stops at the first match and returns false for an empty Works list,
                // so a project with no works never reports an id as present.
                return ListModule.Exists<IrWork>(predicate, works);
            }
        }

        /// <summary>
        /// Looser than WorkMatchesActiveSystemPredicate: it matches on Id alone and ignores
        /// SystemKind, so it accepts works from any system kind.
        /// </summary>
        [Serializable]
        internal sealed class WorkIdEqualsPredicate : FSharpFunc<IrWork, bool>
        {
            public string wid;
            [DebuggerNonUserCode]
            internal WorkIdEqualsPredicate(string wid)
            {
                this.wid = wid;
            }
            public override bool Invoke(IrWork x)
            {
                return string.Equals(x.Id, wid);
            }
        }

        /// <summary>
        /// Same forwarding behaviour as StringFuncForwarder; it is the final link built by
        /// StringPairFuncAdapterB.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncForwarderB : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> CapturedFunc;
            [DebuggerNonUserCode]
            internal StringFuncForwarderB(FSharpFunc<string, string> capturedFunc)
            {
                this.CapturedFunc = capturedFunc;
            }
            public override string Invoke(string arg)
            {
                return CapturedFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Second step of the three-string chain: applies one string and wraps the remaining
        /// single-string function in StringFuncForwarderB.
        /// </summary>
        [Serializable]
        internal sealed class StringPairFuncAdapterB : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> CapturedFunc;
            [DebuggerNonUserCode]
            internal StringPairFuncAdapterB(FSharpFunc<string, FSharpFunc<string, string>> capturedFunc)
            {
                this.CapturedFunc = capturedFunc;
            }
            public override FSharpFunc<string, string> Invoke(string arg)
            {
                var next = CapturedFunc.Invoke(arg);
                return new StringFuncForwarderB(next);
            }
        }

        /// <summary>
        /// Splits a three-string function into steps: the first Invoke applies one string and
        /// passes the rest to StringPairFuncAdapterB, which applies the second, leaving
        /// StringFuncForwarderB for the third.
        /// </summary>
        [Serializable]
        internal sealed class StringTripleCurryAdapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> CapturedFunc;
            [DebuggerNonUserCode]
            internal StringTripleCurryAdapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> capturedFunc)
            {
                this.CapturedFunc = capturedFunc;
            }
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                var next = CapturedFunc.Invoke(arg);
                return new StringPairFuncAdapterB(next);
            }
        }

        /// <summary>
        /// Final single-string link built by StringPairFuncAdapterC, which
        /// ProductionBindingKeyMapper uses when formatting its key.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncForwarderC : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> CapturedFunc;
            [DebuggerNonUserCode]
            internal StringFuncForwarderC(FSharpFunc<string, string> capturedFunc)
            {
                this.CapturedFunc = capturedFunc;
            }
            public override string Invoke(string arg)
            {
                return CapturedFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Lets ProductionBindingKeyMapper supply the two "%s/%s" arguments one after another; the
        /// first string is applied here and the second goes to StringFuncForwarderC.
        /// </summary>
        [Serializable]
        internal sealed class StringPairFuncAdapterC : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> CapturedFunc;
            [DebuggerNonUserCode]
            internal StringPairFuncAdapterC(FSharpFunc<string, FSharpFunc<string, string>> capturedFunc)
            {
                this.CapturedFunc = capturedFunc;
            }
            public override FSharpFunc<string, string> Invoke(string arg)
            {
                var next = CapturedFunc.Invoke(arg);
                return new StringFuncForwarderC(next);
            }
        }

        /// <summary>
        /// Projects a production binding to (RootId, "InstanceId/PhysicalProductId"), giving a
        /// composite key that lets bindings be grouped or compared by root and instance-product
        /// pair.
        /// </summary>
        [Serializable]
        internal sealed class ProductionBindingKeyMapper : FSharpFunc<SilsProductionBinding, Tuple<int, string>>
        {
            [DebuggerNonUserCode]
            internal ProductionBindingKeyMapper()
            {
            }
            public override Tuple<int, string> Invoke(SilsProductionBinding b)
            {
                var rootId = b.RootId;
                // Builds a formatter from "%s/%s" that takes two strings and returns them joined
                // by a slash.
                var format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s/%s"));
                // InvokeFast applies both strings in one call. Example: RootId 4, InstanceId "A1",
                // PhysicalProductId "P7" gives (4, "A1/P7"). The slash is not escaped, so ("A/B",
                // "C") and ("A", "B/C") both produce "A/B/C".
                return new Tuple<int, string>(rootId, FSharpFunc<string, string>.InvokeFast<string>(new StringPairFuncAdapterC(format), b.InstanceId, b.PhysicalProductId));
            }
            /// <summary>
            /// Holds no per-call state, so one shared instance serves every caller.
            /// </summary>
            internal static readonly ProductionBindingKeyMapper SharedInstance = new ProductionBindingKeyMapper();
        }

        /// <summary>
        /// Final single-string link built by StringPairFuncAdapterD for ComponentBindingKeyMapper.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncForwarderD : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> CapturedFunc;
            [DebuggerNonUserCode]
            internal StringFuncForwarderD(FSharpFunc<string, string> capturedFunc)
            {
                this.CapturedFunc = capturedFunc;
            }
            public override string Invoke(string arg)
            {
                return CapturedFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Applies the first formatter argument for ComponentBindingKeyMapper and wraps the rest in
        /// StringFuncForwarderD.
        /// </summary>
        [Serializable]
        internal sealed class StringPairFuncAdapterD : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> CapturedFunc;
            [DebuggerNonUserCode]
            internal StringPairFuncAdapterD(FSharpFunc<string, FSharpFunc<string, string>> capturedFunc)
            {
                this.CapturedFunc = capturedFunc;
            }
            public override FSharpFunc<string, string> Invoke(string arg)
            {
                var next = CapturedFunc.Invoke(arg);
                return new StringFuncForwarderD(next);
            }
        }

        /// <summary>
        /// Builds the same (RootId, "InstanceId/PhysicalProductId") key as
        /// ProductionBindingKeyMapper, here for assembly component bindings. A component and a
        /// production binding with equal root, instance and product therefore yield equal keys.
        /// </summary>
        [Serializable]
        internal sealed class ComponentBindingKeyMapper : FSharpFunc<SilsAssemblyComponentBinding, Tuple<int, string>>
        {
            [DebuggerNonUserCode]
            internal ComponentBindingKeyMapper()
            {
            }
            public override Tuple<int, string> Invoke(SilsAssemblyComponentBinding c)
            {
                var rootId = c.RootId;
                var format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s/%s"));
                // Example: RootId 2, InstanceId "I3", PhysicalProductId "X" gives (2, "I3/X").
                return new Tuple<int, string>(rootId, FSharpFunc<string, string>.InvokeFast<string>(new StringPairFuncAdapterD(format), c.InstanceId, c.PhysicalProductId));
            }
            internal static readonly ComponentBindingKeyMapper SharedInstance = new ComponentBindingKeyMapper();
        }

        /// <summary>
        /// Final single-string link built by StringPairFuncAdapterE for
        /// AssemblyProductBindingKeyMapper.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncForwarderE : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> CapturedFunc;
            [DebuggerNonUserCode]
            internal StringFuncForwarderE(FSharpFunc<string, string> capturedFunc)
            {
                this.CapturedFunc = capturedFunc;
            }
            public override string Invoke(string arg)
            {
                return CapturedFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Applies the first formatter argument for AssemblyProductBindingKeyMapper and wraps the
        /// rest in StringFuncForwarderE.
        /// </summary>
        [Serializable]
        internal sealed class StringPairFuncAdapterE : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> CapturedFunc;
            [DebuggerNonUserCode]
            internal StringPairFuncAdapterE(FSharpFunc<string, FSharpFunc<string, string>> capturedFunc)
            {
                this.CapturedFunc = capturedFunc;
            }
            public override FSharpFunc<string, string> Invoke(string arg)
            {
                var next = CapturedFunc.Invoke(arg);
                return new StringFuncForwarderE(next);
            }
        }

        /// <summary>
        /// Third variant of the slash-joined key, for assembly product bindings, with the same
        /// (RootId, "InstanceId/PhysicalProductId") shape as the other two mappers.
        /// </summary>
        [Serializable]
        internal sealed class AssemblyProductBindingKeyMapper : FSharpFunc<SilsAssemblyProductBinding, Tuple<int, string>>
        {
            [DebuggerNonUserCode]
            internal AssemblyProductBindingKeyMapper()
            {
            }
            public override Tuple<int, string> Invoke(SilsAssemblyProductBinding binding)
            {
                var rootId = binding.RootId;
                var format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s/%s"));
                return new Tuple<int, string>(rootId, FSharpFunc<string, string>.InvokeFast<string>(new StringPairFuncAdapterE(format), binding.InstanceId, binding.PhysicalProductId));
            }
            internal static readonly AssemblyProductBindingKeyMapper SharedInstance = new AssemblyProductBindingKeyMapper();
        }

        /// <summary>
        /// Keys a production binding by root and product type instead of instance. Bindings of the
        /// same type under one root share a key, even when their instances differ.
        /// </summary>
        [Serializable]
        internal sealed class ProductionBindingTypeMapper : FSharpFunc<SilsProductionBinding, Tuple<int, string>>
        {
            [DebuggerNonUserCode]
            internal ProductionBindingTypeMapper()
            {
            }
            public override Tuple<int, string> Invoke(SilsProductionBinding b)
            {
                return new Tuple<int, string>(b.RootId, b.ProductType);
            }
            internal static readonly ProductionBindingTypeMapper SharedInstance = new ProductionBindingTypeMapper();
        }

        /// <summary>
        /// Gives the (RootId, ProductType) key for assembly component bindings, matching
        /// ProductionBindingTypeMapper in shape.
        /// </summary>
        [Serializable]
        internal sealed class ComponentBindingTypeMapper : FSharpFunc<SilsAssemblyComponentBinding, Tuple<int, string>>
        {
            [DebuggerNonUserCode]
            internal ComponentBindingTypeMapper()
            {
            }
            public override Tuple<int, string> Invoke(SilsAssemblyComponentBinding c)
            {
                return new Tuple<int, string>(c.RootId, c.ProductType);
            }
            internal static readonly ComponentBindingTypeMapper SharedInstance = new ComponentBindingTypeMapper();
        }

        /// <summary>
        /// Gives the (RootId, ProductType) key for assembly product bindings, matching the other
        /// two type mappers in shape.
        /// </summary>
        [Serializable]
        internal sealed class AssemblyProductBindingTypeMapper : FSharpFunc<SilsAssemblyProductBinding, Tuple<int, string>>
        {
            [DebuggerNonUserCode]
            internal AssemblyProductBindingTypeMapper()
            {
            }
            public override Tuple<int, string> Invoke(SilsAssemblyProductBinding binding)
            {
                return new Tuple<int, string>(binding.RootId, binding.ProductType);
            }
            internal static readonly AssemblyProductBindingTypeMapper SharedInstance = new AssemblyProductBindingTypeMapper();
        }

        /// <summary>
        /// Used with Seq.choose over a JsonObject's properties. Returns Some(key, Some n) for an
        /// int value, Some(key, None) for JSON null, and None for anything else, so Seq.choose
        /// drops that property.
        /// </summary>
        [Serializable]
        internal sealed class JsonPropertyIntParser : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<Tuple<string, FSharpOption<int>>>>
        {
            [DebuggerNonUserCode]
            internal JsonPropertyIntParser()
            {
            }
            public override FSharpOption<Tuple<string, FSharpOption<int>>> Invoke(KeyValuePair<string, JsonNode> item)
            {
                // Checking for null first keeps an explicit JSON null as Some(key, None). Without
                // this check, GetValue would throw on the null node, the catch would return None,
                // and the key would be lost.
                if (item.Value is null)
                {
                    return FSharpOption<Tuple<string, FSharpOption<int>>>.Some(new Tuple<string, FSharpOption<int>>(item.Key, null));
                }
                FSharpOption<Tuple<string, FSharpOption<int>>> result;
                try
                {
                    // GetValue<int> throws when the node is an object, an array, a string or a
                    // number that does not fit an int. Example: {"a":3,"b":null,"c":"x"} yields
                    // [("a", Some 3), ("b", None)].
                    result = FSharpOption<Tuple<string, FSharpOption<int>>>.Some(new Tuple<string, FSharpOption<int>>(item.Key, FSharpOption<int>.Some(item.Value.GetValue<int>())));
                }
                catch (Exception)
                {
                    // Every exception becomes None, so one bad property removes only itself and
                    // the rest of the object is still parsed.
                    result = null;
                }
                return result;
            }
            internal static readonly JsonPropertyIntParser SharedInstance = new JsonPropertyIntParser();
        }

        /// <summary>
        /// Turns one property of an outer JSON object into (index, entries), where the key must
        /// parse as an int and the value must be a JSON object whose properties are read by
        /// JsonPropertyIntParser.
        /// </summary>
        [Serializable]
        internal sealed class JsonIndexedObjectParser : FSharpFunc<KeyValuePair<string, JsonNode>, FSharpOption<Tuple<int, FSharpList<Tuple<string, FSharpOption<int>>>>>>
        {
            [DebuggerNonUserCode]
            internal JsonIndexedObjectParser()
            {
            }
            public override FSharpOption<Tuple<int, FSharpList<Tuple<string, FSharpOption<int>>>>> Invoke(KeyValuePair<string, JsonNode> kv)
            {
                int index;
                // NumberStyles.Integer with the invariant culture accepts a leading sign and
                // surrounding whitespace, so " -2 " gives -2, while "1.0" and "1e3" fail and the
                // property is skipped.
                if (int.TryParse(kv.Key, NumberStyles.Integer, CultureInfo.InvariantCulture, out index))
                {
                    // The pattern test also rejects a null value, so a key with JSON null, an
                    // array or a plain value gives None rather than an empty entry list.
                    if (kv.Value is JsonObject)
                    {
                        var obj = kv.Value.AsObject();
                        // Entries are collected into a list in the object's enumeration order. An
                        // object with no readable properties still gives Some(index, []), e.g.
                        // "3": {"c":"x"} gives (3, []).
                        var entries = SeqModule.ToList(SeqModule.Choose(JsonPropertyIntParser.SharedInstance, obj));
                        return FSharpOption<Tuple<int, FSharpList<Tuple<string, FSharpOption<int>>>>>.Some(new Tuple<int, FSharpList<Tuple<string, FSharpOption<int>>>>(index, entries));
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
            internal static readonly JsonIndexedObjectParser SharedInstance = new JsonIndexedObjectParser();
        }

        /// <summary>
        /// Final single-int link of an int curry chain: forwards its int to the captured function
        /// and returns the string.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringForwarder : FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> CapturedFunc;
            [DebuggerNonUserCode]
            internal IntToStringForwarder(FSharpFunc<int, string> capturedFunc)
            {
                this.CapturedFunc = capturedFunc;
            }
            public override string Invoke(int arg)
            {
                return CapturedFunc.Invoke(arg);
            }
        }

        /// <summary>
        /// Applies the first of two ints and wraps the remaining int-to-string function in
        /// IntToStringForwarder.
        /// </summary>
        [Serializable]
        internal sealed class IntCurryAdapter : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, string>> CapturedFunc;
            [DebuggerNonUserCode]
            internal IntCurryAdapter(FSharpFunc<int, FSharpFunc<int, string>> capturedFunc)
            {
                this.CapturedFunc = capturedFunc;
            }
            public override FSharpFunc<int, string> Invoke(int arg)
            {
                var next = CapturedFunc.Invoke(arg);
                return new IntToStringForwarder(next);
            }
        }

        /// <summary>
        /// Key selector that projects a parent witness to its RootId, for grouping or comparing
        /// witnesses by root; it holds no state, so one shared instance serves all callers.
        /// </summary>
        [Serializable]
        internal sealed class ParentWitnessRootIdSelector : FSharpFunc<SilsAssemblyParentWitness, int>
        {
            [DebuggerNonUserCode]
            internal ParentWitnessRootIdSelector()
            {
            }
            public override int Invoke(SilsAssemblyParentWitness p)
            {
                return p.RootId;
            }
            internal static readonly ParentWitnessRootIdSelector SharedInstance = new ParentWitnessRootIdSelector();
        }

        [Serializable]
        internal sealed partial class ReadyPhaseCheck : FSharpFunc<string, bool>
        {
            /// <summary>
            /// The scan state captured when this check is built; each string passed to the check is
            /// tested against this captured state.
            /// </summary>
            public ScanState CurrentScanState;
            [DebuggerNonUserCode]
            internal ReadyPhaseCheck(ScanState currentScanState)
            {
                this.CurrentScanState = currentScanState;
            }
        }
    }
}
