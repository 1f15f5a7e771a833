/*
 * These classes are curried F# function values used by TiaUserFbEmitter. Each adapter's Invoke
 * takes one argument and applies it to the function it wraps. It then wraps the partial result in
 * the next adapter, until the last adapter returns a string. A call such as
 * f.Invoke(a).Invoke(b).Invoke(c) therefore walks down a chain of objects, one per argument, and
 * the wrapped inner function alone decides the final text. The last four classes each hold a
 * Dictionary<string, TiaStorageKind> and classify a symbol through GetStorageKind: they return the
 * kind, build a quoted reference text from it, or act as a filter over VendorGlobalSym values.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcVendors.SiemensTia
{
    public static partial class TiaUserFbEmitter
    {
        internal sealed partial class IntPartialAdapter : FSharpFunc<int, FSharpFunc<int, string>>
        {
            /// <summary>
            /// Stores the two-int function that BitAddressFormatter gets after applying its string.
            /// Nothing is evaluated until Invoke supplies the first int.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal IntPartialAdapter(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies the first int now and defers the second: the returned IntLookupAdapter
            /// applies it on its own Invoke, so the string exists only after both calls.
            /// </summary>
            public override FSharpFunc<int, string> Invoke(int value)
            {
                var partial = this.Inner.Invoke(value);
                // IntLookupAdapter only forwards its int, so the returned function gives the same
                // results as partial itself.
                return new TiaUserFbEmitter.IntLookupAdapter(partial);
            }
        }

        /// <summary>
        /// First stage of a string, int, int to string chain. For example,
        /// Invoke("X").Invoke(3).Invoke(5) passes "X" to InnerStringPartial, 3 to the
        /// IntPartialAdapter it returns, and 5 to the following IntLookupAdapter, which returns the
        /// inner string.
        /// </summary>
        [Serializable]
        internal sealed class BitAddressFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            /// <summary>
            /// The full three-argument function. It is public and mutable, so reassigning it after
            /// construction changes what later Invoke calls produce.
            /// </summary>
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> InnerStringPartial;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BitAddressFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> innerStringPartial)
            {
                this.InnerStringPartial = innerStringPartial;
            }

            /// <summary>
            /// Applying the string yields a two-int function, wrapped so that each remaining
            /// argument is taken by a separate adapter.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string value)
            {
                var partial = this.InnerStringPartial.Invoke(value);
                return new TiaUserFbEmitter.IntPartialAdapter(partial);
            }
        }

        /// <summary>
        /// Final stage shared by IntPartialAdapter and DWordAddressFormatter. It holds a one-int
        /// function and returns its string unchanged.
        /// </summary>
        [Serializable]
        internal sealed class IntLookupAdapter : FSharpFunc<int, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerIntLookup;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal IntLookupAdapter(FSharpFunc<int, string> innerIntLookup)
            {
                this.InnerIntLookup = innerIntLookup;
            }

            /// <summary>
            /// Pure pass-through: whatever the inner function returns or throws for this int
            /// reaches the caller as is.
            /// </summary>
            public override string Invoke(int value)
            {
                return this.InnerIntLookup.Invoke(value);
            }
        }

        /// <summary>
        /// Two-stage string-then-int chain. Invoke("X").Invoke(7) passes "X" to InnerStringLookup
        /// and 7 to the IntLookupAdapter that wraps the result.
        /// </summary>
        [Serializable]
        internal sealed class DWordAddressFormatter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> InnerStringLookup;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal DWordAddressFormatter(FSharpFunc<string, FSharpFunc<int, string>> innerStringLookup)
            {
                this.InnerStringLookup = innerStringLookup;
            }

            public override FSharpFunc<int, string> Invoke(string value)
            {
                // The string is applied immediately, so any work the inner function does on its
                // first argument happens here, before the int is known.
                var partial = this.InnerStringLookup.Invoke(value);
                return new TiaUserFbEmitter.IntLookupAdapter(partial);
            }
        }

        /// <summary>
        /// Last stage of the six-argument chain that CollisionMessageBuilder starts. It forwards
        /// the final string; the inner function, not this class, decides whether the output relates
        /// to the input.
        /// </summary>
        [Serializable]
        internal sealed class StringIdentityAdapter : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerStringIdentity;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StringIdentityAdapter(FSharpFunc<string, string> innerStringIdentity)
            {
                this.InnerStringIdentity = innerStringIdentity;
            }

            public override string Invoke(string value)
            {
                return this.InnerStringIdentity.Invoke(value);
            }
        }

        /// <summary>
        /// Takes an int and yields a string-to-string function through StringIdentityAdapter. It is
        /// the stage before the last in the CollisionMessageBuilder chain.
        /// </summary>
        [Serializable]
        internal sealed class IntStringPartialAdapter : FSharpFunc<int, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<string, string>> InnerIntStringPartial;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal IntStringPartialAdapter(FSharpFunc<int, FSharpFunc<string, string>> innerIntStringPartial)
            {
                this.InnerIntStringPartial = innerIntStringPartial;
            }

            /// <summary>
            /// After this call only the final string argument is still missing.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(int value)
            {
                var partial = this.InnerIntStringPartial.Invoke(value);
                return new TiaUserFbEmitter.StringIdentityAdapter(partial);
            }
        }

        /// <summary>
        /// Takes the first of the two int arguments in the CollisionMessageBuilder chain. The
        /// second is taken by the IntStringPartialAdapter it returns.
        /// </summary>
        [Serializable]
        internal sealed class IntIntStringPartialAdapter : FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> InnerIntIntStringPartial;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal IntIntStringPartialAdapter(FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> innerIntIntStringPartial)
            {
                this.InnerIntIntStringPartial = innerIntIntStringPartial;
            }

            public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(int value)
            {
                var partial = this.InnerIntIntStringPartial.Invoke(value);
                return new TiaUserFbEmitter.IntStringPartialAdapter(partial);
            }
        }

        /// <summary>
        /// Takes the third string of the CollisionMessageBuilder chain. Both ints and the last
        /// string follow through the adapters beneath it.
        /// </summary>
        [Serializable]
        internal sealed class StringIntIntStringPartialAdapter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> InnerStringIntIntPartial;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StringIntIntStringPartialAdapter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> innerStringIntIntPartial)
            {
                this.InnerStringIntIntPartial = innerStringIntIntPartial;
            }

            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>> Invoke(string value)
            {
                var partial = this.InnerStringIntIntPartial.Invoke(value);
                return new TiaUserFbEmitter.IntIntStringPartialAdapter(partial);
            }
        }

        /// <summary>
        /// Takes the second string of the CollisionMessageBuilder chain and hands the rest on to
        /// StringIntIntStringPartialAdapter.
        /// </summary>
        [Serializable]
        internal sealed class StringStringIntIntStringAdapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> InnerStringStringPartial;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StringStringIntIntStringAdapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> innerStringStringPartial)
            {
                this.InnerStringStringPartial = innerStringStringPartial;
            }

            public override FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>> Invoke(string value)
            {
                var partial = this.InnerStringStringPartial.Invoke(value);
                return new TiaUserFbEmitter.StringIntIntStringPartialAdapter(partial);
            }
        }

        /// <summary>
        /// Head of a six-argument chain taking string, string, string, int, int, string in that
        /// order. For example, Invoke("a").Invoke("b").Invoke("c").Invoke(1).Invoke(2).Invoke("d")
        /// reaches InnerStringStringStringPartial with all six values in that order. Stopping early
        /// yields an unevaluated partial function, not a message.
        /// </summary>
        [Serializable]
        internal sealed class CollisionMessageBuilder : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> InnerStringStringStringPartial;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal CollisionMessageBuilder(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>>> innerStringStringStringPartial)
            {
                this.InnerStringStringStringPartial = innerStringStringStringPartial;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<string, string>>>>> Invoke(string value)
            {
                // Only the first string is applied here; each later argument is applied by the
                // adapter that received the previous partial result.
                var partial = this.InnerStringStringStringPartial.Invoke(value);
                return new TiaUserFbEmitter.StringStringIntIntStringAdapter(partial);
            }
        }

        /// <summary>
        /// Last stage of the BitAddressFormatter2 chain, forwarding the second int.
        /// </summary>
        [Serializable]
        internal sealed class IntStringAdapter : FSharpFunc<int, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerIntStringThird;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal IntStringAdapter(FSharpFunc<int, string> innerIntStringThird)
            {
                this.InnerIntStringThird = innerIntStringThird;
            }

            public override string Invoke(int value)
            {
                return this.InnerIntStringThird.Invoke(value);
            }
        }

        /// <summary>
        /// Middle stage of the BitAddressFormatter2 chain: applies the first int and wraps the
        /// result in IntStringAdapter.
        /// </summary>
        [Serializable]
        internal sealed class IntIntStringAdapter : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, string>> InnerIntIntString;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal IntIntStringAdapter(FSharpFunc<int, FSharpFunc<int, string>> innerIntIntString)
            {
                this.InnerIntIntString = innerIntIntString;
            }

            public override FSharpFunc<int, string> Invoke(int value)
            {
                var partial = this.InnerIntIntString.Invoke(value);
                return new TiaUserFbEmitter.IntStringAdapter(partial);
            }
        }

        /// <summary>
        /// Same string, int, int to string shape as BitAddressFormatter, but it builds its stages
        /// from IntIntStringAdapter and IntStringAdapter instead. The two chains therefore never
        /// share adapter objects.
        /// </summary>
        [Serializable]
        internal sealed class BitAddressFormatter2 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> InnerStringIntIntString;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal BitAddressFormatter2(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> innerStringIntIntString)
            {
                this.InnerStringIntIntString = innerStringIntIntString;
            }

            /// <summary>
            /// Invoke("X").Invoke(3).Invoke(5) passes "X" here, 3 to IntIntStringAdapter and 5 to
            /// IntStringAdapter.
            /// </summary>
            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string value)
            {
                var partial = this.InnerStringIntIntString.Invoke(value);
                return new TiaUserFbEmitter.IntIntStringAdapter(partial);
            }
        }

        /// <summary>
        /// Final forwarding stage of the ExplicitAddressFormatter chain.
        /// </summary>
        [Serializable]
        internal sealed class IntStringTailAdapter : FSharpFunc<int, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerIntStringTail;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal IntStringTailAdapter(FSharpFunc<int, string> innerIntStringTail)
            {
                this.InnerIntStringTail = innerIntStringTail;
            }

            public override string Invoke(int value)
            {
                return this.InnerIntStringTail.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the first int for ExplicitAddressFormatter and defers the second to
        /// IntStringTailAdapter.
        /// </summary>
        [Serializable]
        internal sealed class IntIntStringTailAdapter : FSharpFunc<int, FSharpFunc<int, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, string>> InnerIntIntStringTail;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal IntIntStringTailAdapter(FSharpFunc<int, FSharpFunc<int, string>> innerIntIntStringTail)
            {
                this.InnerIntIntStringTail = innerIntIntStringTail;
            }

            public override FSharpFunc<int, string> Invoke(int value)
            {
                var partial = this.InnerIntIntStringTail.Invoke(value);
                return new TiaUserFbEmitter.IntStringTailAdapter(partial);
            }
        }

        /// <summary>
        /// Another string, int, int to string chain, built from the Tail adapters. Argument order
        /// matches the other two address chains: the string first, then two ints.
        /// </summary>
        [Serializable]
        internal sealed class ExplicitAddressFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> InnerStringIntIntStringTail;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ExplicitAddressFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>> innerStringIntIntStringTail)
            {
                this.InnerStringIntIntStringTail = innerStringIntIntStringTail;
            }

            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(string value)
            {
                var partial = this.InnerStringIntIntStringTail.Invoke(value);
                return new TiaUserFbEmitter.IntIntStringTailAdapter(partial);
            }
        }

        /// <summary>
        /// Final stage of the StringStringIntStringAdapter chain, forwarding the int.
        /// </summary>
        [Serializable]
        internal sealed class IntStringHeadAdapter : FSharpFunc<int, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerIntStringHead;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal IntStringHeadAdapter(FSharpFunc<int, string> innerIntStringHead)
            {
                this.InnerIntStringHead = innerIntStringHead;
            }

            public override string Invoke(int value)
            {
                return this.InnerIntStringHead.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the second string of a string, string, int chain and leaves the int for
        /// IntStringHeadAdapter.
        /// </summary>
        [Serializable]
        internal sealed class StringIntStringAdapter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> InnerStringIntString;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StringIntStringAdapter(FSharpFunc<string, FSharpFunc<int, string>> innerStringIntString)
            {
                this.InnerStringIntString = innerStringIntString;
            }

            public override FSharpFunc<int, string> Invoke(string value)
            {
                var partial = this.InnerStringIntString.Invoke(value);
                return new TiaUserFbEmitter.IntStringHeadAdapter(partial);
            }
        }

        /// <summary>
        /// Head of a string, string, int to string chain. Invoke("a").Invoke("b").Invoke(4) passes
        /// "a" here, "b" to StringIntStringAdapter and 4 to IntStringHeadAdapter.
        /// </summary>
        [Serializable]
        internal sealed class StringStringIntStringAdapter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> InnerStringStringIntString;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StringStringIntStringAdapter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> innerStringStringIntString)
            {
                this.InnerStringStringIntString = innerStringStringIntString;
            }

            public override FSharpFunc<string, FSharpFunc<int, string>> Invoke(string value)
            {
                var partial = this.InnerStringStringIntString.Invoke(value);
                return new TiaUserFbEmitter.StringIntStringAdapter(partial);
            }
        }

        /// <summary>
        /// Final stage of the DwordAddressFormatter chain. It forwards the int unchanged.
        /// </summary>
        [Serializable]
        internal sealed class IntStringPassthroughAdapter : FSharpFunc<int, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<int, string> InnerIntStringPassthrough;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal IntStringPassthroughAdapter(FSharpFunc<int, string> innerIntStringPassthrough)
            {
                this.InnerIntStringPassthrough = innerIntStringPassthrough;
            }

            public override string Invoke(int value)
            {
                return this.InnerIntStringPassthrough.Invoke(value);
            }
        }

        /// <summary>
        /// String-then-int chain with the same shape as DWordAddressFormatter, but it ends in
        /// IntStringPassthroughAdapter instead of IntLookupAdapter.
        /// </summary>
        [Serializable]
        internal sealed class DwordAddressFormatter : FSharpFunc<string, FSharpFunc<int, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, string>> InnerStringIntStringPassthrough;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal DwordAddressFormatter(FSharpFunc<string, FSharpFunc<int, string>> innerStringIntStringPassthrough)
            {
                this.InnerStringIntStringPassthrough = innerStringIntStringPassthrough;
            }

            public override FSharpFunc<int, string> Invoke(string value)
            {
                var partial = this.InnerStringIntStringPassthrough.Invoke(value);
                return new TiaUserFbEmitter.IntStringPassthroughAdapter(partial);
            }
        }

        /// <summary>
        /// Final stage of the NonBoolMessageFormatter chain, forwarding the second string.
        /// </summary>
        [Serializable]
        internal sealed class StringPassthroughAdapter : FSharpFunc<string, string>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> InnerStringPassthrough;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StringPassthroughAdapter(FSharpFunc<string, string> innerStringPassthrough)
            {
                this.InnerStringPassthrough = innerStringPassthrough;
            }

            public override string Invoke(string value)
            {
                return this.InnerStringPassthrough.Invoke(value);
            }
        }

        /// <summary>
        /// Two-string chain. Invoke("a").Invoke("b") passes "a" to InnerStringStringPassthrough and
        /// "b" to the StringPassthroughAdapter that wraps the result.
        /// </summary>
        [Serializable]
        internal sealed class NonBoolMessageFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [System.Diagnostics.DebuggerBrowsableAttribute(System.Diagnostics.DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> InnerStringStringPassthrough;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal NonBoolMessageFormatter(FSharpFunc<string, FSharpFunc<string, string>> innerStringStringPassthrough)
            {
                this.InnerStringStringPassthrough = innerStringStringPassthrough;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                var partial = this.InnerStringStringPassthrough.Invoke(value);
                return new TiaUserFbEmitter.StringPassthroughAdapter(partial);
            }
        }

        /// <summary>
        /// Fixes the storage map so that GetStorageKind can be passed around as a one-argument
        /// function of a symbol name.
        /// </summary>
        [Serializable]
        internal sealed class StorageKindLookup : FSharpFunc<string, TiaStorageKind>
        {
            /// <summary>
            /// Held by reference, not copied: entries added to or removed from this dictionary
            /// after construction affect later lookups.
            /// </summary>
            public Dictionary<string, TiaStorageKind> storageMap;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StorageKindLookup(Dictionary<string, TiaStorageKind> storageMap)
            {
                this.storageMap = storageMap;
            }

            /// <summary>
            /// The result comes entirely from GetStorageKind. How a symbol absent from the map is
            /// treated is decided there, not here.
            /// </summary>
            public override TiaStorageKind Invoke(string sym)
            {
                return Melronor.Export.PlcVendors.SiemensTia.TiaUserFbEmitter.GetStorageKind(storageMap, sym);
            }
        }

        /// <summary>
        /// Turns a symbol name into reference text according to its storage kind. Two kinds get a
        /// quoted data block prefix; every other kind quotes the name alone.
        /// </summary>
        [Serializable]
        internal sealed class StorageSymbolMapper : FSharpFunc<string, string>
        {
            public Dictionary<string, TiaStorageKind> storageMap;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal StorageSymbolMapper(Dictionary<string, TiaStorageKind> storageMap)
            {
                this.storageMap = storageMap;
            }

            public override string Invoke(string sym)
            {
                // Only the union case Tag is compared. Any data carried by the case has no effect
                // on the text produced.
                int tag = Melronor.Export.PlcVendors.SiemensTia.TiaUserFbEmitter.GetStorageKind(storageMap, sym).Tag;

                switch (tag)
                {
                    // Tag 2 goes through the HMI data block. Only the block name is quoted and the
                    // member follows after a dot, so a symbol "Start" becomes
                    // "DB_MELRONOR_HMI".Start.
                    case 2:
                        // Formatting with "%s" yields a string-to-string function that is applied
                        // to sym at once. The symbol is inserted verbatim, with no escaping of
                        // quotes or dots it may contain.
                        return Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("\"DB_MELRONOR_HMI\".%s")).Invoke(sym);
                    // Tag 3 follows the same pattern as tag 2 with a different block name: "Start"
                    // becomes "DB_DS2_STATE".Start.
                    case 3:
                        return Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("\"DB_DS2_STATE\".%s")).Invoke(sym);
                    // Any tag other than 2 or 3 quotes the whole name with no block prefix, so
                    // "Start" becomes "Start" with surrounding double quotes.
                    default:
                        return Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<Microsoft.FSharp.Core.FSharpFunc<string, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<string, string>, Microsoft.FSharp.Core.Unit, string, string, string>("\"%s\"")).Invoke(sym);
                }
            }
        }

        /// <summary>
        /// Predicate that is true only for symbols whose kind has tag 3. Those are the same symbols
        /// StorageSymbolMapper prefixes with "DB_DS2_STATE".
        /// </summary>
        [Serializable]
        internal sealed class DataBlockTagFilter : FSharpFunc<Melronor.Codegen.VendorGlobalSym, bool>
        {
            public Dictionary<string, TiaStorageKind> storageMap;

            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal DataBlockTagFilter(Dictionary<string, TiaStorageKind> storageMap)
            {
                this.storageMap = storageMap;
            }

            public override bool Invoke(Melronor.Codegen.VendorGlobalSym g)
            {
                // The lookup key is g.Name alone, so two globals with the same name always get the
                // same answer.
                if (Melronor.Export.PlcVendors.SiemensTia.TiaUserFbEmitter.GetStorageKind(storageMap, g.Name).Tag == 3)
                {
                    return true;
                }

                return false;
            }
        }

        [Serializable]
        internal sealed partial class GlobalSymStorageFilter : FSharpFunc<Melronor.Codegen.VendorGlobalSym, bool>
        {
            /// <summary>
            /// Storage map used for classifying global symbols, held by reference as in the other
            /// storage-map classes.
            /// </summary>
            public Dictionary<string, TiaStorageKind> storageMap;

            /// <summary>
            /// The constructor only keeps the map reference; it copies nothing and does no lookup.
            /// </summary>
            [System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal GlobalSymStorageFilter(Dictionary<string, TiaStorageKind> storageMap)
            {
                this.storageMap = storageMap;
            }
        }
    }
}
