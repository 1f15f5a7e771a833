/*
 * Supplies F# function objects and the state of a generated sequence. They work with tuples of
 * (name, type name, ScalarValue), with StaticVType values and with strings. A predicate picks
 * tuples by name, and a mapper turns tuples into (name, StaticVType) pairs. Chains of curried
 * wrappers feed a string-producing function one argument at a time. Each wrapper applies its Inner
 * to the argument it gets and wraps the partial result in the next wrapper class, so the final
 * string comes from the last link. FunctionBlockPinTypeSequence holds the inputs, enumerators and
 * position that a sequence of (name, StaticVType) pairs keeps between steps.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;
using Melronor.Ir;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanVendor
{
    /// <summary>
    /// Predicate over (name, type name, value) tuples that is true only when the first element
    /// equals pinName; the type name and value are ignored. The static string.Equals is ordinal and
    /// case-sensitive, so "Out" does not match "out". A null pinName matches only a null name
    /// instead of throwing.
    /// </summary>
    [Serializable]
    internal sealed class OutputPinMatcher : FSharpFunc<Tuple<string, string, ScalarValue>, bool>
    {
        /// <summary>
        /// Name to match, fixed at construction; the object holds no other state, so one instance
        /// can be applied to any number of tuples.
        /// </summary>
        public string pinName;

        [DebuggerNonUserCode]
        internal OutputPinMatcher(string pinName)
        {
            this.pinName = pinName;
        }

        public override bool Invoke(Tuple<string, string, ScalarValue> tupledArg)
        {
            string name = tupledArg.Item1;
            return string.Equals(name, this.pinName);
        }
    }

    /// <summary>
    /// Last link of the three-string chain started by CurriedStringApply1: takes the third string
    /// and returns what Inner returns for it, unchanged.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarder3 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringForwarder3(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string text)
        {
            return this.Inner.Invoke(text);
        }
    }

    /// <summary>
    /// Middle link of the three-string chain: applies Inner to the second string at once and wraps
    /// the one-argument function it gets in StringForwarder3. Because Inner is invoked here, a null
    /// Inner throws at this step rather than when the last string arrives.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringApply2 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal CurriedStringApply2(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string text)
        {
            FSharpFunc<string, string> next = this.Inner.Invoke(text);
            return new StringForwarder3(next);
        }
    }

    /// <summary>
    /// Entry of a three-string chain: for a function f taking three strings, new
    /// CurriedStringApply1(f).Invoke(a).Invoke(b).Invoke(c) gives the same string as f a b c, with
    /// a applied here, b in the returned CurriedStringApply2 and c in StringForwarder3.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringApply1 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal CurriedStringApply1(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string text)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(text);
            return new CurriedStringApply2(next);
        }
    }

    /// <summary>
    /// Final step of the two-string chain begun by PartialStringApply1; hands the second string to
    /// Inner and returns its result.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarder2 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringForwarder2(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string text)
        {
            return this.Inner.Invoke(text);
        }
    }

    /// <summary>
    /// Two-string chain: Invoke(a) applies Inner to a and wraps the result in StringForwarder2, so
    /// Invoke(a).Invoke(b) equals Inner a b.
    /// </summary>
    [Serializable]
    internal sealed class PartialStringApply1 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal PartialStringApply1(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string text)
        {
            FSharpFunc<string, string> next = this.Inner.Invoke(text);
            return new StringForwarder2(next);
        }
    }

    /// <summary>
    /// Final link of the four-string chain from CurriedStringApply0, reached after
    /// PartialStringApply2 and PartialStringApply3; returns Inner's result for the fourth string.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarder4 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringForwarder4(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string text)
        {
            return this.Inner.Invoke(text);
        }
    }

    /// <summary>
    /// Third step of the four-string chain: consumes the third string and hands the remaining
    /// one-argument function to StringForwarder4.
    /// </summary>
    [Serializable]
    internal sealed class PartialStringApply3 : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal PartialStringApply3(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string text)
        {
            FSharpFunc<string, string> next = this.Inner.Invoke(text);
            return new StringForwarder4(next);
        }
    }

    /// <summary>
    /// Second step of the four-string chain: consumes the second string and wraps the rest in
    /// PartialStringApply3.
    /// </summary>
    [Serializable]
    internal sealed class PartialStringApply2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal PartialStringApply2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string text)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(text);
            return new PartialStringApply3(next);
        }
    }

    /// <summary>
    /// Entry of a four-string chain: Invoke(a).Invoke(b).Invoke(c).Invoke(d) passes through
    /// CurriedStringApply0, PartialStringApply2, PartialStringApply3 and StringForwarder4 and
    /// returns Inner a b c d.
    /// </summary>
    [Serializable]
    internal sealed class CurriedStringApply0 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

        [DebuggerNonUserCode]
        internal CurriedStringApply0(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string text)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = this.Inner.Invoke(text);
            return new PartialStringApply2(next);
        }
    }

    /// <summary>
    /// Last link of the six-argument chain headed by FbOutputTypeMismatchFormatter; its Invoke
    /// receives the sixth argument, a string, and returns the finished string.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarder6 : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringForwarder6(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string text)
        {
            return this.Inner.Invoke(text);
        }
    }

    /// <summary>
    /// Fifth step of the six-argument chain: takes the second StaticVType and wraps the remaining
    /// string function in StringForwarder6.
    /// </summary>
    [Serializable]
    internal sealed class StaticTypeApply5 : FSharpFunc<StaticVType, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<StaticVType, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal StaticTypeApply5(FSharpFunc<StaticVType, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(StaticVType staticType)
        {
            FSharpFunc<string, string> next = this.Inner.Invoke(staticType);
            return new StringForwarder6(next);
        }
    }

    /// <summary>
    /// Fourth step of the six-argument chain: takes the third string and wraps the rest in
    /// StaticTypeApply5.
    /// </summary>
    [Serializable]
    internal sealed class StringApply4 : FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal StringApply4(FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<StaticVType, FSharpFunc<string, string>> Invoke(string text)
        {
            FSharpFunc<StaticVType, FSharpFunc<string, string>> next = this.Inner.Invoke(text);
            return new StaticTypeApply5(next);
        }
    }

    /// <summary>
    /// Third step of the six-argument chain: takes the first StaticVType and wraps the rest in
    /// StringApply4.
    /// </summary>
    [Serializable]
    internal sealed class StaticTypeApply3 : FSharpFunc<StaticVType, FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<StaticVType, FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>> Inner;

        [DebuggerNonUserCode]
        internal StaticTypeApply3(FSharpFunc<StaticVType, FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>> Invoke(StaticVType staticType)
        {
            FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>> next = this.Inner.Invoke(staticType);
            return new StringApply4(next);
        }
    }

    /// <summary>
    /// Second step of the six-argument chain: takes the second string and wraps the rest in
    /// StaticTypeApply3.
    /// </summary>
    [Serializable]
    internal sealed class StringApply2 : FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>> Inner;

        [DebuggerNonUserCode]
        internal StringApply2(FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<StaticVType, FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>> Invoke(string text)
        {
            FSharpFunc<StaticVType, FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>> next = this.Inner.Invoke(text);
            return new StaticTypeApply3(next);
        }
    }

    /// <summary>
    /// Head of a six-argument curried chain whose argument order is string, string, StaticVType,
    /// string, StaticVType, string.
    /// Invoke(s1).Invoke(s2).Invoke(t1).Invoke(s3).Invoke(t2).Invoke(s4) walks StringApply2,
    /// StaticTypeApply3, StringApply4, StaticTypeApply5 and StringForwarder6 and returns Inner
    /// applied to all six. Putting a string where a StaticVType goes will not type-check, but
    /// swapping the two StaticVType arguments, or two of the strings, goes unnoticed.
    /// </summary>
    [Serializable]
    internal sealed class FbOutputTypeMismatchFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>>> Inner;

        [DebuggerNonUserCode]
        internal FbOutputTypeMismatchFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>> Invoke(string text)
        {
            FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, FSharpFunc<StaticVType, FSharpFunc<string, string>>>>> next = this.Inner.Invoke(text);
            return new StringApply2(next);
        }
    }

    /// <summary>
    /// Maps a (name, type name, value) tuple to (name, StaticVType), dropping the ScalarValue. The
    /// type name is resolved by toStaticVType together with enumTypeNames. The set is stored by
    /// reference, not copied, so names added to it after construction are seen by later calls.
    /// </summary>
    [Serializable]
    internal sealed class TupleToStaticTypePair : FSharpFunc<Tuple<string, string, ScalarValue>, Tuple<string, StaticVType>>
    {
        /// <summary>
        /// Enum type name set handed to toStaticVType on every call.
        /// </summary>
        public HashSet<string> enumTypeNames;

        [DebuggerNonUserCode]
        internal TupleToStaticTypePair(HashSet<string> enumTypeNames)
        {
            this.enumTypeNames = enumTypeNames;
        }

        public override Tuple<string, StaticVType> Invoke(Tuple<string, string, ScalarValue> tupledArg)
        {
            string name = tupledArg.Item1;
            string typeName = tupledArg.Item2;
            return new Tuple<string, StaticVType>(name, toStaticVType(this.enumTypeNames, typeName));
        }
    }

    /// <summary>
    /// Final link of a second two-string chain that behaves like StringForwarder2: returns Inner's
    /// result for the last string.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarder2B : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringForwarder2B(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string text)
        {
            return this.Inner.Invoke(text);
        }
    }

    /// <summary>
    /// Same two-step application as PartialStringApply1, ending in StringForwarder2B instead of
    /// StringForwarder2.
    /// </summary>
    [Serializable]
    internal sealed class PartialStringApply1B : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal PartialStringApply1B(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string text)
        {
            FSharpFunc<string, string> next = this.Inner.Invoke(text);
            return new StringForwarder2B(next);
        }
    }

    [Serializable]
    [CompilationMapping(SourceConstructFlags.Closure)]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    internal sealed partial class FunctionBlockPinTypeSequence : GeneratedSequenceBase<Tuple<string, StaticVType>>
    {
        /// <summary>
        /// The first five fields hold the inputs the sequence works from: this enum type name set,
        /// a map from name to StaticVType, a list of string pairs, a name and a user function block
        /// definition.
        /// </summary>
        public HashSet<string> enumTypeNames;

        public FSharpMap<string, StaticVType> globalScopeTypes;

        public FSharpList<Tuple<string, string>> fbExt;

        public string fbName;

        public VUserFbDef FunctionBlock;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerator<Tuple<string, string, ScalarValue>> @enum;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerator<Tuple<string, string, ScalarValue>> enum0;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerator<Tuple<string, string, ScalarValue>> enum1;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public IEnumerator<Tuple<string, string>> enum2;

        /// <summary>
        /// Records the step at which the sequence resumes; it is read together with current, the
        /// pair last produced.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int State;

        /// <summary>
        /// Most recent (name, StaticVType) pair produced by the sequence.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public Tuple<string, StaticVType> current;

        /// <summary>
        /// Only stores its arguments and starts no enumeration. Every field, including the
        /// enumerators, State and current, is set from a parameter, so the caller decides the
        /// starting position.
        /// </summary>
        public FunctionBlockPinTypeSequence(HashSet<string> enumTypeNames, FSharpMap<string, StaticVType> globalScopeTypes, FSharpList<Tuple<string, string>> fbExt, string fbName, VUserFbDef functionBlock, IEnumerator<Tuple<string, string, ScalarValue>> @enum, IEnumerator<Tuple<string, string, ScalarValue>> enum0, IEnumerator<Tuple<string, string, ScalarValue>> enum1, IEnumerator<Tuple<string, string>> enum2, int state, Tuple<string, StaticVType> current)
        {
            this.enumTypeNames = enumTypeNames;
            this.globalScopeTypes = globalScopeTypes;
            this.fbExt = fbExt;
            this.fbName = fbName;
            this.FunctionBlock = functionBlock;
            this.@enum = @enum;
            this.enum0 = enum0;
            this.enum1 = enum1;
            this.enum2 = enum2;
            this.State = state;
            this.current = current;
        }
    }
}
