/*
 * Gives a parsed vendor bundle field-by-field value equality, defines small F# function objects
 * that wrap curried string functions and pin lookups, and defines StaticVType, a five-case scalar
 * type whose identity is an integer tag. The bundle's Equals compares its fields in a fixed order
 * and stops at the first mismatch. Each curried wrapper hands the argument to its inner function
 * and wraps the partly applied result in the next wrapper, so every application step goes through
 * one of these classes. StaticVType keeps one shared instance per case, and all of its equality,
 * hashing and ordering read only the tag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Melronor.Ir;
using Melronor.Rt;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Melronor.ArtifactScan
{
    public static partial class ArtifactScanVendor
    {
        internal sealed partial class ParsedVendorStBundle : IEquatable<ParsedVendorStBundle>
        {
            /// <summary>
            /// Checks ProgramName2, InitialValues, UserFbDefinitions, Links, Statements, InputNames
            /// and OutputNames in that order, and returns false at the first field that differs.
            /// Lists match element by element in order, while maps and sets match by content. The
            /// F# equivalence-relation equality used here treats a floating NaN as equal to itself.
            /// </summary>
            public bool Equals(ParsedVendorStBundle obj)
            {
                // When this instance is non-null, a null argument falls through to false. The
                // final line returns true only when both sides are null.
                if (this != null)
                {
                    if (obj != null)
                    {
                        // Static string.Equals compares ordinally and without culture. Two null
                        // program names count as equal.
                        if (string.Equals(ProgramName2, obj.ProgramName2))
                        {
                            // Initial values are (name, type, value) triples, so two bundles with
                            // the same entries in a different order are not equal.
                            if (
                                LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<
                                    FSharpList<Tuple<string, string, ScalarValue>>
                                >(InitialValues, obj.InitialValues)
                            )
                            {
                                // The map comparison needs the same key set and equal VUserFbDef
                                // values for each key.
                                if (
                                    LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<
                                        FSharpMap<string, VUserFbDef>
                                    >(UserFbDefinitions, obj.UserFbDefinitions)
                                )
                                {
                                    // Links are ordered string pairs, and their list order is part
                                    // of equality.
                                    if (
                                        LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<
                                            FSharpList<Tuple<string, string>>
                                        >(Links, obj.Links)
                                    )
                                    {
                                        // Statement lists are compared structurally, element by
                                        // element in order.
                                        if (
                                            LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<
                                                FSharpList<StructuredTextStatement>
                                            >(Statements, obj.Statements)
                                        )
                                        {
                                            // Name sets compare by membership only, so the order
                                            // in which names were added does not matter.
                                            if (
                                                LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpSet<string>>(
                                                    InputNames,
                                                    obj.InputNames
                                                )
                                            )
                                            {
                                                // By this point every earlier field has matched, so
                                                // the output-name comparison alone decides the
                                                // result.
                                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<
                                                    FSharpSet<string>
                                                >(OutputNames, obj.OutputNames);
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return !(obj != null);
            }

            /// <summary>
            /// The as-cast turns any non-bundle argument into null, which the typed overload then
            /// reports as unequal.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                return Equals(obj as ParsedVendorStBundle);
            }
        }

        /// <summary>
        /// Single-argument forwarder that CurriedStringFunc2 returns after the first argument is
        /// applied.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncWrapper2 : FSharpFunc<string, string>
        {
            /// <summary>
            /// The wrapped function, hidden in the debugger. It is a public mutable field, so
            /// assigning it changes what later calls do.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringFuncWrapper2(FSharpFunc<string, string> Inner)
            {
                this.Inner = Inner;
            }

            /// <summary>
            /// The argument passes through unchanged, and Inner's result or exception reaches the
            /// caller as is.
            /// </summary>
            public override string Invoke(string arg20)
            {
                return Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Curried two-string function. For f "a" "b", Invoke("a") calls Inner.Invoke("a") to get g
        /// and wraps g, and the wrapper's Invoke("b") then returns g.Invoke("b").
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFunc2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal CurriedStringFunc2(FSharpFunc<string, FSharpFunc<string, string>> Inner)
            {
                this.Inner = Inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                // A new wrapper is built for each first-argument application, with no caching.
                return new StringFuncWrapper2(Inner.Invoke(arg10));
            }
        }

        /// <summary>
        /// Single-argument forwarder that CurriedStringFuncForwarder returns as its second stage.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncForwarder : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringFuncForwarder(FSharpFunc<string, string> Inner)
            {
                this.Inner = Inner;
            }

            /// <summary>
            /// Hands the second argument straight to the inner function.
            /// </summary>
            public override string Invoke(string arg20)
            {
                return Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Curried two-string function with the same two-stage forwarding as CurriedStringFunc2,
        /// paired with StringFuncForwarder.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFuncForwarder : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal CurriedStringFuncForwarder(FSharpFunc<string, FSharpFunc<string, string>> Inner)
            {
                this.Inner = Inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                // The partly applied inner function is wrapped again, so the second argument is
                // also routed through a forwarder object.
                return new StringFuncForwarder(Inner.Invoke(arg10));
            }
        }

        /// <summary>
        /// Single-argument relay that CurriedStringFuncRelay returns after its first argument.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncRelay : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringFuncRelay(FSharpFunc<string, string> Inner)
            {
                this.Inner = Inner;
            }

            public override string Invoke(string arg20)
            {
                return Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Curried two-string function whose second stage is a StringFuncRelay.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFuncRelay : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal CurriedStringFuncRelay(FSharpFunc<string, FSharpFunc<string, string>> Inner)
            {
                this.Inner = Inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                return new StringFuncRelay(Inner.Invoke(arg10));
            }
        }

        /// <summary>
        /// Chooser over (name, pinType, value) triples. It returns Some(pinType) when the triple's
        /// name equals pinName, and None otherwise.
        /// </summary>
        [Serializable]
        internal sealed class PinMatchInput : FSharpFunc<Tuple<string, string, ScalarValue>, FSharpOption<string>>
        {
            /// <summary>
            /// The pin name to search for, fixed when the chooser is built.
            /// </summary>
            public string pinName;

            [DebuggerNonUserCode]
            internal PinMatchInput(string pinName)
            {
                this.pinName = pinName;
            }

            public override FSharpOption<string> Invoke(Tuple<string, string, ScalarValue> tupledArg)
            {
                string name = tupledArg.Item1;
                string pinType = tupledArg.Item2;
                // The scalar value is read but plays no part in the result.
                ScalarValue vType = tupledArg.Item3;
                // The comparison is ordinal and case-sensitive, and a null return is F#'s None.
                // With pinName "Start", ("Start", "BOOL", v) gives Some "BOOL", and ("start",
                // "BOOL", v) gives None.
                return string.Equals(name, pinName) ? FSharpOption<string>.Some(pinType) : null;
            }
        }

        /// <summary>
        /// Same chooser logic as PinMatchInput, kept as a separate class.
        /// </summary>
        [Serializable]
        internal sealed class PinMatchOutput : FSharpFunc<Tuple<string, string, ScalarValue>, FSharpOption<string>>
        {
            public string pinName;

            [DebuggerNonUserCode]
            internal PinMatchOutput(string pinName)
            {
                this.pinName = pinName;
            }

            public override FSharpOption<string> Invoke(Tuple<string, string, ScalarValue> tupledArg)
            {
                string name = tupledArg.Item1;
                string pinType = tupledArg.Item2;
                ScalarValue vType = tupledArg.Item3;
                // Ordinal name match gives Some(pinType), and any other name gives None.
                return string.Equals(name, pinName) ? FSharpOption<string>.Some(pinType) : null;
            }
        }

        /// <summary>
        /// Last stage of the three-argument chain started by CurriedStringFuncPair, forwarding the
        /// third string.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncChain : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringFuncChain(FSharpFunc<string, string> Inner)
            {
                this.Inner = Inner;
            }

            public override string Invoke(string arg30)
            {
                return Inner.Invoke(arg30);
            }
        }

        /// <summary>
        /// Middle stage of the three-argument chain. It applies the second string and wraps the
        /// result in StringFuncChain.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFuncChain : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal CurriedStringFuncChain(FSharpFunc<string, FSharpFunc<string, string>> Inner)
            {
                this.Inner = Inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg20)
            {
                return new StringFuncChain(Inner.Invoke(arg20));
            }
        }

        /// <summary>
        /// Curried three-string function. For f "a" "b" "c", Invoke("a") wraps Inner("a") in
        /// CurriedStringFuncChain, Invoke("b") wraps that result's ("b") in StringFuncChain, and
        /// Invoke("c") returns the innermost result.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFuncPair : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal CurriedStringFuncPair(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner)
            {
                this.Inner = Inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10)
            {
                // Only the first argument is applied here, and the rest of the chain is deferred
                // to the returned wrappers.
                return new CurriedStringFuncChain(Inner.Invoke(arg10));
            }
        }

        /// <summary>
        /// Final string stage returned by NotOperandTypeError once the StaticVType argument is
        /// applied.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncPipe : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringFuncPipe(FSharpFunc<string, string> Inner)
            {
                this.Inner = Inner;
            }

            public override string Invoke(string arg20)
            {
                return Inner.Invoke(arg20);
            }
        }

        /// <summary>
        /// Curried function taking a StaticVType and then a string. Applying the type calls Inner
        /// with it and wraps the result so the string goes through StringFuncPipe.
        /// </summary>
        [Serializable]
        internal sealed class NotOperandTypeError : FSharpFunc<StaticVType, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<StaticVType, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal NotOperandTypeError(FSharpFunc<StaticVType, FSharpFunc<string, string>> Inner)
            {
                this.Inner = Inner;
            }

            /// <summary>
            /// The StaticVType is passed on as given, and this wrapper does not inspect its tag.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(StaticVType arg10)
            {
                return new StringFuncPipe(Inner.Invoke(arg10));
            }
        }

        /// <summary>
        /// Final string stage returned by ScanTypeStageZero.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncTail : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringFuncTail(FSharpFunc<string, string> Inner)
            {
                this.Inner = Inner;
            }

            public override string Invoke(string arg30)
            {
                return Inner.Invoke(arg30);
            }
        }

        /// <summary>
        /// Curried function taking a StaticVType and then a string, shaped like NotOperandTypeError
        /// but finishing in StringFuncTail.
        /// </summary>
        [Serializable]
        internal sealed class ScanTypeStageZero : FSharpFunc<StaticVType, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<StaticVType, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal ScanTypeStageZero(FSharpFunc<StaticVType, FSharpFunc<string, string>> Inner)
            {
                this.Inner = Inner;
            }

            public override FSharpFunc<string, string> Invoke(StaticVType arg20)
            {
                return new StringFuncTail(Inner.Invoke(arg20));
            }
        }

        /// <summary>
        /// Union with no payload whose cases are StBool, StInt, StReal, StLReal and StString, with
        /// tags 0 to 4. The tag is the only data, so every comparison and hash below reduces to
        /// integer work.
        /// </summary>
        [Serializable, StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
        internal sealed class StaticVType
            : IEquatable<StaticVType>,
                IStructuralEquatable,
                IComparable<StaticVType>,
                IComparable,
                IStructuralComparable
        {
            /// <summary>
            /// Case number that every Is* property, Equals, GetHashCode and CompareTo reads.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _tag;

            /// <summary>
            /// Shared per-case instances that the case properties return, so repeated StBool reads
            /// give the same reference.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly StaticVType _unique_StBool = new StaticVType(0);

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly StaticVType _unique_StInt = new StaticVType(1);

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly StaticVType _unique_StReal = new StaticVType(2);

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly StaticVType _unique_StLReal = new StaticVType(3);

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly StaticVType _unique_StString = new StaticVType(4);

            [DynamicDependency(
                DynamicallyAccessedMemberTypes.PublicFields
                    | DynamicallyAccessedMemberTypes.NonPublicFields
                    | DynamicallyAccessedMemberTypes.PublicNestedTypes
                    | DynamicallyAccessedMemberTypes.NonPublicNestedTypes
                    | DynamicallyAccessedMemberTypes.PublicProperties
                    | DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(StaticVType)
            )]
            [DebuggerNonUserCode]
            internal StaticVType(int _tag)
            {
                this._tag = _tag;
            }

            /// <summary>
            /// Returns the shared tag-0 instance instead of allocating a new one.
            /// </summary>
            [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static StaticVType StBool
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 0), DebuggerNonUserCode]
                get
                {
                    return _unique_StBool;
                }
            }

            /// <summary>
            /// Tests the tag rather than the reference, so any instance with tag 0 counts as
            /// StBool.
            /// </summary>
            [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsStBool
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 0;
                }
            }

            /// <summary>
            /// Returns the shared tag-1 instance.
            /// </summary>
            [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static StaticVType StInt
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 1), DebuggerNonUserCode]
                get
                {
                    return _unique_StInt;
                }
            }

            [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsStInt
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 1;
                }
            }

            /// <summary>
            /// Returns the shared tag-2 instance.
            /// </summary>
            [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static StaticVType StReal
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 2), DebuggerNonUserCode]
                get
                {
                    return _unique_StReal;
                }
            }

            [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsStReal
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 2;
                }
            }

            /// <summary>
            /// Returns the shared tag-3 instance.
            /// </summary>
            [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static StaticVType StLReal
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 3), DebuggerNonUserCode]
                get
                {
                    return _unique_StLReal;
                }
            }

            [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsStLReal
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 3;
                }
            }

            /// <summary>
            /// Returns the shared tag-4 instance.
            /// </summary>
            [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static StaticVType StString
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 4), DebuggerNonUserCode]
                get
                {
                    return _unique_StString;
                }
            }

            [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsStString
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 4;
                }
            }

            /// <summary>
            /// Read-only view of _tag, used by the Is* checks.
            /// </summary>
            [DebuggerNonUserCode, DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int Tag
            {
                [DebuggerNonUserCode]
                get
                {
                    return _tag;
                }
            }

            /// <summary>
            /// Backs the DebuggerDisplay attribute and formats this value with F# structured
            /// printing using the "%+0.8A" format.
            /// </summary>
            [CompilerGenerated, DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString((PrintfFormat<FSharpFunc<StaticVType, string>, Unit, string, string>)(
                    new PrintfFormat<FSharpFunc<StaticVType, string>, Unit, string, string, string>("%+0.8A")
                )).Invoke(this);
            }

            /// <summary>
            /// Formats the value with F# "%+A" structured printing.
            /// </summary>
            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString((PrintfFormat<FSharpFunc<StaticVType, string>, Unit, string, string>)(
                    new PrintfFormat<FSharpFunc<StaticVType, string>, Unit, string, string, StaticVType>("%+A")
                )).Invoke(this);
            }

            #region Equality and comparison helpers
            /// <summary>
            /// Orders by tag, giving StBool &lt; StInt &lt; StReal &lt; StLReal &lt; StString. For
            /// example, StInt (1) against StLReal (3) returns -1, and the reverse returns 1. A null
            /// argument sorts before any instance.
            /// </summary>
            [CompilerGenerated, DebuggerNonUserCode]
            public int CompareTo(StaticVType obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num = _tag;
                        int num2 = obj._tag;
                        if (num == num2)
                        {
                            return 0;
                        }
                        return ((num < num2) ? (-1) : 1);
                    }
                    return 1;
                }
                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// The cast throws InvalidCastException for a non-StaticVType argument. A null argument
            /// passes the cast and compares as smaller, giving 1.
            /// </summary>
            [CompilerGenerated, DebuggerNonUserCode]
            public int CompareTo(object obj)
            {
                return CompareTo((StaticVType)obj);
            }

            /// <summary>
            /// The comparer is never consulted, because only the integer tags are compared, with
            /// the same results as the typed overload.
            /// </summary>
            [CompilerGenerated, DebuggerNonUserCode]
            public int CompareTo(object obj, IComparer comp)
            {
                StaticVType leftObj = (StaticVType)obj;
                if (this != null)
                {
                    if ((StaticVType)obj != null)
                    {
                        int num = _tag;
                        int num2 = leftObj._tag;
                        if (num == num2)
                        {
                            return 0;
                        }
                        return ((num < num2) ? (-1) : 1);
                    }
                    return 1;
                }
                if ((StaticVType)obj != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// The hash is the tag itself, so the shared cases hash to 0 through 4. This matches
            /// equality, since equal tags give equal hashes.
            /// </summary>
            [CompilerGenerated, DebuggerNonUserCode]
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    return _tag;
                }
                return 0;
            }

            /// <summary>
            /// Delegates to the comparer overload, which ignores its comparer and returns the tag.
            /// </summary>
            [CompilerGenerated, DebuggerNonUserCode]
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Equal exactly when the tags are equal, and the comparer is unused. A null argument
            /// gives false when this is non-null.
            /// </summary>
            [CompilerGenerated, DebuggerNonUserCode]
            internal bool Equals(StaticVType obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num = _tag;
                        int num2 = obj._tag;
                        return num == num2;
                    }
                    return false;
                }
                return !(obj != null);
            }

            /// <summary>
            /// A null argument or one of another type gives false without reaching the typed
            /// comparison.
            /// </summary>
            [CompilerGenerated, DebuggerNonUserCode]
            public bool Equals(object obj, IEqualityComparer comp)
            {
                StaticVType rightObj = obj as StaticVType;
                if (rightObj != null)
                {
                    return Equals(rightObj, comp);
                }
                return false;
            }

            /// <summary>
            /// Tag equality, so two separately built instances with the same tag are equal even
            /// though they are different references.
            /// </summary>
            [CompilerGenerated, DebuggerNonUserCode]
            public bool Equals(StaticVType obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num = _tag;
                        int num2 = obj._tag;
                        return num == num2;
                    }
                    return false;
                }
                return !(obj != null);
            }

            /// <summary>
            /// The as-cast sends a non-StaticVType argument through as null, which then compares
            /// unequal.
            /// </summary>
            [CompilerGenerated, DebuggerNonUserCode]
            public sealed override bool Equals(object obj)
            {
                return Equals(obj as StaticVType);
            }
            #endregion
        }
    }
}
