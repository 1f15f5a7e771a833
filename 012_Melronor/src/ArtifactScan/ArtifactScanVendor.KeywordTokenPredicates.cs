/*
 * Supplies small F# function objects for token scanning: predicates that test an StToken2 for the
 * THEN or END_IF identifier or for a given Tag value, and curried formatters that take their
 * arguments one at a time and return a string. Each formatter applies its stored function to one
 * argument and wraps the function that comes back in the next class down the chain, so a
 * string-then-int-then-token-option call passes through three objects. The file ends with
 * ParsedVendorStBundle, which holds one parsed program's name, globals, function-block
 * definitions, instances, statements and input-name sets, and orders, hashes and compares them.
 */
namespace Melronor.ArtifactScan;

using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

public static partial class ArtifactScanVendor
{
    internal sealed partial class IntOptionTokStringThunk
        : FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>>
    {
        /// <summary>
        /// Stores the two-step function so that Invoke can apply its first argument later.
        /// </summary>
        internal IntOptionTokStringThunk(FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>> inner)
        {
            this.Inner = inner;
        }

        /// <summary>
        /// Applies Inner to the index and wraps the returned token-option function in an
        /// OptionTokStringThunk.
        /// </summary>
        public override FSharpFunc<FSharpOption<StToken2>, string> Invoke(int index)
        {
            FSharpFunc<FSharpOption<StToken2>, string> next = Inner.Invoke(index);
            return new OptionTokStringThunk(next);
        }
    }

    /// <summary>
    /// Matches only TIdent tokens whose Text2 equals THEN with any casing, so "then" and "Then"
    /// also match; every other token kind returns false.
    /// </summary>
    [Serializable]
    internal sealed class IsThenKeyword : FSharpFunc<StToken2, bool>
    {
        internal IsThenKeyword()
        {
        }

        public override bool Invoke(StToken2 token)
        {
            if (token is StToken2.TIdent ident && ident.Text2.Equals("THEN", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The predicate holds no state, so this one shared instance can be reused wherever it is
        /// needed.
        /// </summary>
        internal static readonly IsThenKeyword ThenKeywordMatcher = new IsThenKeyword();
    }

    /// <summary>
    /// Runs the same THEN test as IsThenKeyword under a separate type with its own shared instance.
    /// </summary>
    [Serializable]
    internal sealed class IsThenKeywordBinding : FSharpFunc<StToken2, bool>
    {
        internal IsThenKeywordBinding()
        {
        }

        public override bool Invoke(StToken2 token)
        {
            if (token is StToken2.TIdent ident && ident.Text2.Equals("THEN", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        internal static readonly IsThenKeywordBinding ThenKeywordBindingMatcher = new IsThenKeywordBinding();
    }

    /// <summary>
    /// Matches only TIdent tokens whose text is END_IF with any casing, so "end_if" also matches; a
    /// bare END or IF token does not.
    /// </summary>
    [Serializable]
    internal sealed class IsEndIfKeyword : FSharpFunc<StToken2, bool>
    {
        internal IsEndIfKeyword()
        {
        }

        public override bool Invoke(StToken2 token)
        {
            if (token is StToken2.TIdent ident && ident.Text2.Equals("END_IF", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }
            return false;
        }

        internal static readonly IsEndIfKeyword EndIfKeywordMatcher = new IsEndIfKeyword();
    }

    /// <summary>
    /// Looks only at the union Tag, so every token case with Tag 8 matches whatever its payload.
    /// </summary>
    [Serializable]
    internal sealed class IsTokenKindEight : FSharpFunc<StToken2, bool>
    {
        internal IsTokenKindEight()
        {
        }

        public override bool Invoke(StToken2 token)
        {
            return token.Tag == 8;
        }

        internal static readonly IsTokenKindEight TokenKindEightMatcher = new IsTokenKindEight();
    }

    /// <summary>
    /// Last link of the chain built by StringToTokenFormatter: passes the token option unchanged to
    /// Consumer and returns its string.
    /// </summary>
    [Serializable]
    internal sealed class OptionTokenStringWrapper : FSharpFunc<FSharpOption<StToken2>, string>
    {
        public FSharpFunc<FSharpOption<StToken2>, string> Consumer;

        internal OptionTokenStringWrapper(FSharpFunc<FSharpOption<StToken2>, string> consumer)
        {
            this.Consumer = consumer;
        }

        public override string Invoke(FSharpOption<StToken2> token)
        {
            return Consumer.Invoke(token);
        }
    }

    /// <summary>
    /// Curried formatter that takes a string and then an optional token; Producer receives the
    /// string first and its result is wrapped for the second step.
    /// </summary>
    [Serializable]
    internal sealed class StringToTokenFormatter
        : FSharpFunc<string, FSharpFunc<FSharpOption<StToken2>, string>>
    {
        public FSharpFunc<string, FSharpFunc<FSharpOption<StToken2>, string>> Producer;

        internal StringToTokenFormatter(FSharpFunc<string, FSharpFunc<FSharpOption<StToken2>, string>> producer)
        {
            this.Producer = producer;
        }

        public override FSharpFunc<FSharpOption<StToken2>, string> Invoke(string text)
        {
            FSharpFunc<FSharpOption<StToken2>, string> next = Producer.Invoke(text);
            return new OptionTokenStringWrapper(next);
        }
    }

    /// <summary>
    /// Looks only at the union Tag, so every token case with Tag 6 matches.
    /// </summary>
    [Serializable]
    internal sealed class IsTokenKindSix : FSharpFunc<StToken2, bool>
    {
        internal IsTokenKindSix()
        {
        }

        public override bool Invoke(StToken2 token)
        {
            return token.Tag == 6;
        }

        internal static readonly IsTokenKindSix TokenKindSixMatcher = new IsTokenKindSix();
    }

    /// <summary>
    /// Runs the same Tag-8 test as IsTokenKindEight with its own shared instance.
    /// </summary>
    [Serializable]
    internal sealed class IsTokenKindEightCheck : FSharpFunc<StToken2, bool>
    {
        internal IsTokenKindEightCheck()
        {
        }

        public override bool Invoke(StToken2 token)
        {
            return token.Tag == 8;
        }

        internal static readonly IsTokenKindEightCheck TokenKindEightCheckMatcher = new IsTokenKindEightCheck();
    }

    /// <summary>
    /// Last link of the chain from IntIndexedFormatter: forwards the token option to Consumer
    /// unchanged.
    /// </summary>
    [Serializable]
    internal sealed class OptionTokenStringWrapperB : FSharpFunc<FSharpOption<StToken2>, string>
    {
        public FSharpFunc<FSharpOption<StToken2>, string> Consumer;

        internal OptionTokenStringWrapperB(FSharpFunc<FSharpOption<StToken2>, string> consumer)
        {
            this.Consumer = consumer;
        }

        public override string Invoke(FSharpOption<StToken2> token)
        {
            return Consumer.Invoke(token);
        }
    }

    /// <summary>
    /// Middle step of StringIntFormatter: applies the int to Consumer and wraps the result in
    /// OptionTokenStringWrapperB.
    /// </summary>
    [Serializable]
    internal sealed class IntIndexedFormatter
        : FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>>
    {
        public FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>> Consumer;

        internal IntIndexedFormatter(FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>> consumer)
        {
            this.Consumer = consumer;
        }

        public override FSharpFunc<FSharpOption<StToken2>, string> Invoke(int index)
        {
            FSharpFunc<FSharpOption<StToken2>, string> next = Consumer.Invoke(index);
            return new OptionTokenStringWrapperB(next);
        }
    }

    /// <summary>
    /// Three-step formatter; for example Invoke("x") gives an IntIndexedFormatter, its Invoke(3)
    /// gives an OptionTokenStringWrapperB, and passing that a token option returns Producer's
    /// string for "x", 3 and the option.
    /// </summary>
    [Serializable]
    internal sealed class StringIntFormatter
        : FSharpFunc<string, FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>>>
    {
        public FSharpFunc<string, FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>>> Producer;

        internal StringIntFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>>> producer)
        {
            this.Producer = producer;
        }

        public override FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>> Invoke(string text)
        {
            FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>> next = Producer.Invoke(text);
            return new IntIndexedFormatter(next);
        }
    }

    /// <summary>
    /// Last link of the chain from IntFormatterFactory: forwards the token option to Consumer
    /// unchanged.
    /// </summary>
    [Serializable]
    internal sealed class OptionTokenStringForwarder : FSharpFunc<FSharpOption<StToken2>, string>
    {
        public FSharpFunc<FSharpOption<StToken2>, string> Consumer;

        internal OptionTokenStringForwarder(FSharpFunc<FSharpOption<StToken2>, string> consumer)
        {
            this.Consumer = consumer;
        }

        public override string Invoke(FSharpOption<StToken2> token)
        {
            return Consumer.Invoke(token);
        }
    }

    /// <summary>
    /// Takes an int, applies it to Producer and wraps the resulting token-option function in an
    /// OptionTokenStringForwarder.
    /// </summary>
    [Serializable]
    internal sealed class IntFormatterFactory
        : FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>>
    {
        public FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>> Producer;

        internal IntFormatterFactory(FSharpFunc<int, FSharpFunc<FSharpOption<StToken2>, string>> producer)
        {
            this.Producer = producer;
        }

        public override FSharpFunc<FSharpOption<StToken2>, string> Invoke(int index)
        {
            FSharpFunc<FSharpOption<StToken2>, string> next = Producer.Invoke(index);
            return new OptionTokenStringForwarder(next);
        }
    }

    /// <summary>
    /// Second step of StringPairCombiner: forwards the second string to Consumer and returns its
    /// result.
    /// </summary>
    [Serializable]
    internal sealed class StringForwarder : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Consumer;

        internal StringForwarder(FSharpFunc<string, string> consumer)
        {
            this.Consumer = consumer;
        }

        public override string Invoke(string text)
        {
            return Consumer.Invoke(text);
        }
    }

    /// <summary>
    /// Takes two strings one after the other; Producer gets the first and the function it returns
    /// is wrapped in a StringForwarder for the second.
    /// </summary>
    [Serializable]
    internal sealed class StringPairCombiner : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Producer;

        internal StringPairCombiner(FSharpFunc<string, FSharpFunc<string, string>> producer)
        {
            this.Producer = producer;
        }

        public override FSharpFunc<string, string> Invoke(string text)
        {
            FSharpFunc<string, string> next = Producer.Invoke(text);
            return new StringForwarder(next);
        }
    }

    /// <summary>
    /// Second step of StringPairCombinerFactory: passes the string unchanged to Consumer.
    /// </summary>
    [Serializable]
    internal sealed class StringMapForwarder : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> Consumer;

        internal StringMapForwarder(FSharpFunc<string, string> consumer)
        {
            this.Consumer = consumer;
        }

        public override string Invoke(string text)
        {
            return Consumer.Invoke(text);
        }
    }

    /// <summary>
    /// Two-string curried function like StringPairCombiner, but whose second step is wrapped in a
    /// StringMapForwarder.
    /// </summary>
    [Serializable]
    internal sealed class StringPairCombinerFactory : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> Producer;

        internal StringPairCombinerFactory(FSharpFunc<string, FSharpFunc<string, string>> producer)
        {
            this.Producer = producer;
        }

        public override FSharpFunc<string, string> Invoke(string text)
        {
            FSharpFunc<string, string> next = Producer.Invoke(text);
            return new StringMapForwarder(next);
        }
    }

    /// <summary>
    /// Fully parsed vendor ST bundle.
    /// </summary>
    [Serializable]
    internal sealed partial class ParsedVendorStBundle : IEquatable<ParsedVendorStBundle>,
        IStructuralEquatable, IComparable<ParsedVendorStBundle>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Backing fields hold the constructor arguments as given, with nothing copied or checked
        /// for null.
        /// </summary>
        internal string ProgramName2;
        internal FSharpList<Tuple<string, string, ScalarValue>> InitialValues;
        internal FSharpMap<string, VUserFbDef> UserFbDefinitions;
        internal FSharpList<Tuple<string, string>> Links;
        internal FSharpList<StructuredTextStatement> Statements;
        internal FSharpSet<string> InputNames;
        internal FSharpSet<string> OutputNames;

        /// <summary>
        /// The properties below are read-only aliases over the fields; ProgramInputs reads
        /// OutputNames, which the constructor fills from the programInputs argument, and
        /// ExternalInputs reads InputNames.
        /// </summary>
        internal string ProgramName => ProgramName2;
        internal FSharpList<Tuple<string, string, ScalarValue>> Globals => InitialValues;
        internal FSharpMap<string, VUserFbDef> FbDefs => UserFbDefinitions;
        internal FSharpList<Tuple<string, string>> MainInstances => Links;
        internal FSharpList<StructuredTextStatement> MainStmts => Statements;
        internal FSharpSet<string> ExternalInputs => InputNames;
        internal FSharpSet<string> ProgramInputs => OutputNames;

        /// <summary>
        /// Tells the trimmer to keep this type's public and non-public fields and properties, which
        /// the reflection-based %+A formatting in ToString reads.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(
            System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields |
            System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields |
            System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties |
            System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(ParsedVendorStBundle))]
        internal ParsedVendorStBundle(
            string programName,
            FSharpList<Tuple<string, string, ScalarValue>> globals,
            FSharpMap<string, VUserFbDef> fbDefs,
            FSharpList<Tuple<string, string>> mainInstances,
            FSharpList<StructuredTextStatement> mainStmts,
            FSharpSet<string> externalInputs,
            FSharpSet<string> programInputs)
        {
            ProgramName2 = programName;
            InitialValues = globals;
            UserFbDefinitions = fbDefs;
            Links = mainInstances;
            Statements = mainStmts;
            InputNames = externalInputs;
            OutputNames = programInputs;
        }

        /// <summary>
        /// Formats the whole bundle with F# structured %+A printing, so large statement lists yield
        /// long output.
        /// </summary>
        public override string ToString()
            => Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
                new Microsoft.FSharp.Core.PrintfFormat<
                    Microsoft.FSharp.Core.FSharpFunc<ParsedVendorStBundle, string>,
                    Microsoft.FSharp.Core.Unit, string, string, ParsedVendorStBundle>("%+A")).Invoke(this);

        /// <summary>
        /// Orders by program name using ordinal comparison first, then by Globals with F#'s generic
        /// comparer, and only after both tie passes to CompareWithDefault; for example names "A"
        /// and "B" give a negative result without Globals being compared.
        /// </summary>
        public int CompareTo(ParsedVendorStBundle? obj)
        {
            if (this == null!) { return (obj == null!) ? 0 : -1; }
            // A null argument sorts before this instance, so the result is 1.
            if (obj == null!) { return 1; }
            int cmp;
            cmp = string.CompareOrdinal(ProgramName, obj.ProgramName);
            if (cmp != 0) { return cmp; }
            var comp = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            cmp = Globals.CompareTo(obj.Globals, comp);
            if (cmp != 0) { return cmp; }
            return CompareWithDefault(this, obj, null!);
        }

        /// <summary>
        /// The explicit cast throws InvalidCastException for an object that is not a bundle; null
        /// passes through and yields 1.
        /// </summary>
        public int CompareTo(object? obj) => CompareTo((ParsedVendorStBundle?)obj);

        /// <summary>
        /// Same ordering as the typed overload, but the caller's comparer is used for Globals and
        /// is passed on to CompareWithComparer.
        /// </summary>
        public int CompareTo(object? obj, IComparer comp)
        {
            var o = (ParsedVendorStBundle)obj!;
            if (this == null!) { return (o == null!) ? 0 : -1; }
            if (o == null!) { return 1; }
            int cmp;
            cmp = string.CompareOrdinal(ProgramName, o.ProgramName);
            if (cmp != 0) { return cmp; }
            cmp = Globals.CompareTo(o.Globals, comp);
            if (cmp != 0) { return cmp; }
            return CompareWithComparer(comp, this, o, null!);
        }

        /// <summary>
        /// Hashing goes entirely through HashWithComparer with the supplied comparer.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
            => (this == null!) ? 0 : HashWithComparer(comp, this, null!);

        /// <summary>
        /// Uses F#'s generic equality comparer so the default hash agrees with GetHashCode(comp)
        /// when that comparer is passed.
        /// </summary>
        public sealed override int GetHashCode()
            => GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);

        internal bool Equals(ParsedVendorStBundle obj, IEqualityComparer comp)
            => (this == null!) ? (obj == null!) : EqualsWithComparer(this, obj, comp, null!);

        /// <summary>
        /// Any object that is not a bundle, including null, is unequal; a bundle goes on to the
        /// comparer-based Equals.
        /// </summary>
        public bool Equals(object? obj, IEqualityComparer comp)
            => obj is ParsedVendorStBundle o ? Equals(o, comp) : false;
    }
}
