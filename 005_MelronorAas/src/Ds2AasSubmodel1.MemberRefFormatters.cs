/*
 * Adapts curried F# formatting functions so they can be applied one argument at a time from C#,
 * and adds a few small one-argument helpers. Each staged class applies its `Inner` function to the
 * argument it receives and wraps the partial result in the next class of the chain. Each chain
 * ends in a forwarder that passes the last argument to its `Inner` and returns the resulting
 * string. `MemberRefMapper` captures three node dictionaries and a node, looks a uid up through
 * `ResolveNode` and renders the result with `FormatReference`. `IdentFormatter`,
 * `ModelNodeFieldCheck` and `FieldNameSelector2` carry no fields and are reached through a shared
 * static `Instance`.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Core;

namespace Melronor.Aas
{
    public static partial class Ds2AasSubmodel1
    {
        // -------------------------------------------------------------------
        // Curried formatter stages
        // -------------------------------------------------------------------

        internal sealed partial class CurriedFirstStage : FSharpFunc<string, FSharpFunc<string, string>>
        {
            /// <summary>
            /// Two-argument curried function being adapted; calling `Invoke` with a null `Inner`
            /// throws `NullReferenceException`.
            /// </summary>
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal CurriedFirstStage(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Applies only the first argument and returns a wrapper that waits for the second, so
            /// `stage.Invoke(a).Invoke(b)` gives the same string as `Inner.Invoke(a).Invoke(b)`.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = Inner.Invoke(value);
                // Wrapping the partial function keeps the returned value typed as a one-argument
                // `FSharpFunc`, so the caller can apply the second argument with a single
                // `Invoke`.
                return new Ds2AasSubmodel1.StringFunctionForwarder(next);
            }
        }

        /// <summary>
        /// Final step of a two-argument chain: it holds the function left after the first argument
        /// and produces the string on the second.
        /// </summary>
        [Serializable]
        internal sealed class StringFunctionForwarder : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal StringFunctionForwarder(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Delegates unchanged, so the result, and any exception, come straight from `Inner`.
            /// </summary>
            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Same shape as the first stage, but used as the middle link of a three-argument chain
        /// built by `CurriedThirdStage`.
        /// </summary>
        [Serializable]
        internal sealed class CurriedSecondStage : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal CurriedSecondStage(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = Inner.Invoke(value);
                return new StringFunctionForwarder(next);
            }
        }

        /// <summary>
        /// Start of a three-argument chain: Invoke(a) yields `CurriedSecondStage`, its Invoke(b)
        /// yields `StringFunctionForwarder`, and Invoke(c) returns
        /// `Inner.Invoke(a).Invoke(b).Invoke(c)`.
        /// </summary>
        [Serializable]
        internal sealed class CurriedThirdStage : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal CurriedThirdStage(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Each call builds a new wrapper, so applying `a` once and reusing the returned stage
            /// for several values of `b` does not re-run `Inner.Invoke(a)`.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(value);
                return new CurriedSecondStage(next);
            }
        }

        // -------------------------------------------------------------------
        // Member reference: resolve by uid and render as a reference
        // -------------------------------------------------------------------

        [Serializable]
        internal sealed class MemberRefMapper : FSharpFunc<string, string>
        {
            /// <summary>
            /// Dictionary passed to `ResolveNode` to turn a uid into a node; the two owner
            /// dictionaries and `Node` go straight to `FormatReference` on every call.
            /// </summary>
            public Dictionary<string, ModelNode> registry;
            public Dictionary<string, ModelNode> ownerSystem;
            public Dictionary<string, ModelNode> ownerFlow;
            public ModelNode Node;

            internal MemberRefMapper(
                Dictionary<string, ModelNode> registry,
                Dictionary<string, ModelNode> ownerSystem,
                Dictionary<string, ModelNode> ownerFlow,
                ModelNode node)
            {
                this.registry    = registry;
                this.ownerSystem = ownerSystem;
                this.ownerFlow   = ownerFlow;
                this.Node        = node;
            }

            /// <summary>
            /// Maps one uid to its rendered reference, which fits it for mapping over a sequence of
            /// uids with the captured dictionaries held fixed.
            /// </summary>
            public override string Invoke(string u)
            {
                // The uid is resolved before formatting, and `Node` is always wrapped in `Some`
                // before it is passed, even when `Node` is null; the last argument is always null.
                return Ds2AasSubmodel1.FormatReference(
                    ownerSystem,
                    ownerFlow,
                    Ds2AasSubmodel1.ResolveNode(registry, u),
                    FSharpOption<ModelNode>.Some(Node),
                    null);
            }
        }

        /// <summary>
        /// Final link of the chain started by `CurriedFourthStage`; it forwards the second string
        /// to the held function.
        /// </summary>
        [Serializable]
        internal sealed class TrailingStringForwarder : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal TrailingStringForwarder(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the first of two strings and wraps the remaining function in
        /// `TrailingStringForwarder`.
        /// </summary>
        [Serializable]
        internal sealed class CurriedFourthStage : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal CurriedFourthStage(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = Inner.Invoke(value);
                return new TrailingStringForwarder(next);
            }
        }

        /// <summary>
        /// End link of a string-then-int chain; the integer goes to `Inner` unchanged, with no
        /// range check here.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringForwarder2 : FSharpFunc<int, string>
        {
            public FSharpFunc<int, string> Inner;

            internal IntToStringForwarder2(FSharpFunc<int, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Takes a string first and an int second: `CapacityFormatter2.Invoke(s)` returns
        /// `IntToStringForwarder2`, whose `Invoke(n)` returns `Inner.Invoke(s).Invoke(n)`.
        /// </summary>
        [Serializable]
        internal sealed class CapacityFormatter2 : FSharpFunc<string, FSharpFunc<int, string>>
        {
            public FSharpFunc<string, FSharpFunc<int, string>> Inner;

            internal CapacityFormatter2(FSharpFunc<string, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// The int stage is created only after the string is applied, so a partly applied
            /// formatter can be kept and reused for many integers.
            /// </summary>
            public override FSharpFunc<int, string> Invoke(string value)
            {
                FSharpFunc<int, string> next = Inner.Invoke(value);
                return new IntToStringForwarder2(next);
            }
        }

        /// <summary>
        /// Terminal forwarder for `CurriedFifthStage`; it adds no behaviour beyond passing the
        /// value through.
        /// </summary>
        [Serializable]
        internal sealed class SecondStringForwarder : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal SecondStringForwarder(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Two-string stage whose partial result is held by `SecondStringForwarder`.
        /// </summary>
        [Serializable]
        internal sealed class CurriedFifthStage : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal CurriedFifthStage(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = Inner.Invoke(value);
                return new SecondStringForwarder(next);
            }
        }

        /// <summary>
        /// Terminal link reached from `CausalFormatter` through `CurriedSeventhStage` and
        /// `CurriedSixthStage`.
        /// </summary>
        [Serializable]
        internal sealed class FourthStringForwarder : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal FourthStringForwarder(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the third of `CausalFormatter`'s four strings and hands the rest to
        /// `FourthStringForwarder`.
        /// </summary>
        [Serializable]
        internal sealed class CurriedSixthStage : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal CurriedSixthStage(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = Inner.Invoke(value);
                return new FourthStringForwarder(next);
            }
        }

        /// <summary>
        /// Second link of the four-argument chain; it turns the remaining three-argument function
        /// into a `CurriedSixthStage`.
        /// </summary>
        [Serializable]
        internal sealed class CurriedSeventhStage : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal CurriedSeventhStage(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(value);
                return new CurriedSixthStage(next);
            }
        }

        /// <summary>
        /// Four-string chain: Invoke(a) gives `CurriedSeventhStage`, then Invoke(b) gives
        /// `CurriedSixthStage`, Invoke(c) gives `FourthStringForwarder`, and Invoke(d) returns
        /// `Inner.Invoke(a).Invoke(b).Invoke(c).Invoke(d)`.
        /// </summary>
        [Serializable]
        internal sealed class CausalFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            internal CausalFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// Only the first argument reaches `Inner` here; the other three pass through the three
            /// nested wrappers in order.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(value);
                return new CurriedSeventhStage(next);
            }
        }

        // -------------------------------------------------------------------
        // Identifier check
        // -------------------------------------------------------------------

        [Serializable]
        internal sealed class IdentFormatter : FSharpFunc<string, string>
        {
            /// <summary>
            /// Has no fields, so every call with the same name depends only on `formatIdent`.
            /// </summary>
            internal IdentFormatter()
            {
            }

            /// <summary>
            /// The name is passed as is; how null or empty names are treated is decided by
            /// `formatIdent`.
            /// </summary>
            public override string Invoke(string name)
            {
                return Ds2AasSubmodel1.formatIdent(name);
            }

            /// <summary>
            /// Shared single instance; because the class holds no state, sharing it across callers
            /// does not mix their data.
            /// </summary>
            internal static readonly IdentFormatter Instance = new IdentFormatter();
        }

        /// <summary>
        /// Terminal link of the chain started by `CurriedTenthStage`.
        /// </summary>
        [Serializable]
        internal sealed class FifthStringForwarder : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal FifthStringForwarder(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Last two-argument stage of the four-string chain; it wraps its partial result in
        /// `FifthStringForwarder`.
        /// </summary>
        [Serializable]
        internal sealed class CurriedEighthStage : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal CurriedEighthStage(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = Inner.Invoke(value);
                return new FifthStringForwarder(next);
            }
        }

        /// <summary>
        /// Middle stage of the four-string chain; it turns the remaining three-argument function
        /// into a `CurriedEighthStage`.
        /// </summary>
        [Serializable]
        internal sealed class CurriedNinthStage : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            internal CurriedNinthStage(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(value);
                return new CurriedEighthStage(next);
            }
        }

        /// <summary>
        /// Four-string chain: Invoke(a) gives `CurriedNinthStage`, Invoke(b) gives
        /// `CurriedEighthStage`, Invoke(c) gives `FifthStringForwarder`, and Invoke(d) returns the
        /// final string.
        /// </summary>
        [Serializable]
        internal sealed class CurriedTenthStage : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            internal CurriedTenthStage(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string value)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(value);
                return new CurriedNinthStage(next);
            }
        }

        /// <summary>
        /// Terminal link of the two-string chain built by `ArrayTypeFormatter`.
        /// </summary>
        [Serializable]
        internal sealed class SixthStringForwarder : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal SixthStringForwarder(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Two-string stage: `Invoke(x)` returns `SixthStringForwarder`, whose `Invoke(y)` returns
        /// `Inner.Invoke(x).Invoke(y)`.
        /// </summary>
        [Serializable]
        internal sealed class ArrayTypeFormatter : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal ArrayTypeFormatter(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = Inner.Invoke(value);
                return new SixthStringForwarder(next);
            }
        }

        // -------------------------------------------------------------------
        // ElementUid presence
        // -------------------------------------------------------------------

        [Serializable]
        internal sealed class ModelNodeFieldCheck : FSharpFunc<ModelNode, bool>
        {
            /// <summary>
            /// Stateless predicate over `ModelNode`; it reaches nothing except `tryGetField`, so
            /// one instance can serve every caller.
            /// </summary>
            internal ModelNodeFieldCheck()
            {
            }

            public override bool Invoke(ModelNode n)
            {
                // The field name is fixed; any non-null lookup result counts as present, and a
                // null result gives false.
                return Ds2AasSubmodel1.tryGetField("ElementUid", n) != null;
            }

            /// <summary>
            /// Shared instance so that filters over many nodes do not allocate a predicate per use.
            /// </summary>
            internal static readonly ModelNodeFieldCheck Instance = new ModelNodeFieldCheck();
        }

        /// <summary>
        /// Terminal link for `FieldSetToStringFunction`; it takes the string that follows the field
        /// set.
        /// </summary>
        [Serializable]
        internal sealed class SeventhStringForwarder : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal SeventhStringForwarder(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Takes a set of field names first and a string second: `Invoke(fields)` returns
        /// `SeventhStringForwarder`, and its `Invoke(s)` returns `Inner.Invoke(fields).Invoke(s)`.
        /// </summary>
        [Serializable]
        internal sealed class FieldSetToStringFunction : FSharpFunc<FSharpSet<string>, FSharpFunc<string, string>>
        {
            public FSharpFunc<FSharpSet<string>, FSharpFunc<string, string>> Inner;

            internal FieldSetToStringFunction(FSharpFunc<FSharpSet<string>, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            /// <summary>
            /// The set is handed to `Inner` as is; F# sets are immutable, so later use of the
            /// returned wrapper sees the same contents.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(FSharpSet<string> fields)
            {
                FSharpFunc<string, string> next = Inner.Invoke(fields);
                return new SeventhStringForwarder(next);
            }
        }

        /// <summary>
        /// Terminal forwarder for `CurriedTwelfthStage`.
        /// </summary>
        [Serializable]
        internal sealed class EighthStringForwarder : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal EighthStringForwarder(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Applies the first of two strings and keeps the rest in `EighthStringForwarder`.
        /// </summary>
        [Serializable]
        internal sealed class CurriedTwelfthStage : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal CurriedTwelfthStage(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = Inner.Invoke(value);
                return new EighthStringForwarder(next);
            }
        }

        /// <summary>
        /// Terminal forwarder for `CurriedThirteenthStage`.
        /// </summary>
        [Serializable]
        internal sealed class NinthStringForwarder : FSharpFunc<string, string>
        {
            public FSharpFunc<string, string> Inner;

            internal NinthStringForwarder(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }

        /// <summary>
        /// Two-string stage identical in shape to the twelfth; only the type of the wrapper it
        /// returns differs.
        /// </summary>
        [Serializable]
        internal sealed class CurriedThirteenthStage : FSharpFunc<string, FSharpFunc<string, string>>
        {
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            internal CurriedThirteenthStage(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string value)
            {
                FSharpFunc<string, string> next = Inner.Invoke(value);
                return new NinthStringForwarder(next);
            }
        }

        // -------------------------------------------------------------------
        // Field entry name
        // -------------------------------------------------------------------

        [Serializable]
        internal sealed class FieldNameSelector2 : FSharpFunc<Tuple<string, ModelValue>, string>
        {
            /// <summary>
            /// Projection for a (name, value) pair that keeps the name and ignores the value.
            /// </summary>
            internal FieldNameSelector2()
            {
            }

            /// <summary>
            /// Returns `Item1` unchanged, so duplicate names in a list of entries stay duplicated;
            /// a null tuple throws `NullReferenceException`.
            /// </summary>
            public override string Invoke(Tuple<string, ModelValue> entry)
            {
                return entry.Item1;
            }

            /// <summary>
            /// Shared instance, reusable because the class carries no fields.
            /// </summary>
            internal static readonly FieldNameSelector2 Instance = new FieldNameSelector2();
        }

    }
}
