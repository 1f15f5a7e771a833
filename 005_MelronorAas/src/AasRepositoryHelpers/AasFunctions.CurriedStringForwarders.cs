/*
 * Wraps F# function values in small FSharpFunc subclasses so curried string and int functions can
 * be applied one argument at a time, and supplies predicates, selectors and lookups over the
 * shells held by a TriPlaneAasRepository. Each applier calls its Inner function with one argument
 * and wraps the partial result in a matching forwarder. A two-argument call therefore passes
 * through an applier and then a forwarder, and a three-argument call passes through one more
 * applier layer first. The predicate, selector and lookup classes keep what they compare against,
 * or the repository they read from, in public fields set by their constructors. AnyPrefixMatches
 * hands a fresh ShellPrefixMatcher to ListModule.Exists for each shell it tests.
 */
using System;
using System.Diagnostics;
using Melronor.Aas;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace AasRepositoryHelpers;

internal static partial class AasFunctions
{
    /// <summary>
    /// Final stage of a curried string-to-string call: hands the string to Inner and returns its
    /// result unchanged, so results and exceptions come straight from the wrapped function.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarder : FSharpFunc<string, string>
    {
        /// <summary>
        /// Assigned only by the constructor, though it is public and can be replaced later; if it
        /// is null, Invoke throws NullReferenceException.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringFuncForwarder(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Applies the first string of a curried two-string function. Inner yields the partially
    /// applied function, which is returned wrapped in a StringFuncForwarder. For example, if Inner
    /// joins its two arguments, Invoke("a") returns a forwarder whose Invoke("b") gives "ab".
    /// </summary>
    [Serializable]
    internal sealed class StringCurryApplier : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal StringCurryApplier(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            // Inner runs now, so any work or exception tied to the first argument happens here,
            // not when the returned function is later called.
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new StringFuncForwarder(next);
        }
    }

    /// <summary>
    /// Same pass-through as StringFuncForwarder; it is the second stage that StringCurryApplierAlt
    /// returns.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarderAlt : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringFuncForwarderAlt(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Same two-step application as StringCurryApplier, except the partial result is wrapped in
    /// StringFuncForwarderAlt.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryApplierAlt : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal StringCurryApplierAlt(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new StringFuncForwarderAlt(next);
        }
    }

    /// <summary>
    /// Second stage of a string-then-int curried function: passes the int straight to Inner and
    /// returns the string it produces.
    /// </summary>
    [Serializable]
    internal sealed class IntFuncForwarder : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [DebuggerNonUserCode]
        internal IntFuncForwarder(FSharpFunc<int, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(int arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Takes the string argument of a string-then-int function first. Inner's partial result is
    /// wrapped in an IntFuncForwarder, which later takes the int. Given an Inner that repeats a
    /// string n times, Invoke("ab") followed by Invoke(3) returns "ababab".
    /// </summary>
    [Serializable]
    internal sealed class StringToIntFuncApplier : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        [DebuggerNonUserCode]
        internal StringToIntFuncApplier(FSharpFunc<string, FSharpFunc<int, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(string arg)
        {
            FSharpFunc<int, string> next = Inner.Invoke(arg);
            return new IntFuncForwarder(next);
        }
    }

    /// <summary>
    /// Int pass-through used as the second stage of StringToIntFuncApplierAlt.
    /// </summary>
    [Serializable]
    internal sealed class IntFuncForwarderAlt : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [DebuggerNonUserCode]
        internal IntFuncForwarderAlt(FSharpFunc<int, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(int arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Same string-then-int application as StringToIntFuncApplier, ending in IntFuncForwarderAlt.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntFuncApplierAlt : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        [DebuggerNonUserCode]
        internal StringToIntFuncApplierAlt(FSharpFunc<string, FSharpFunc<int, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(string arg)
        {
            FSharpFunc<int, string> next = Inner.Invoke(arg);
            return new IntFuncForwarderAlt(next);
        }
    }

    /// <summary>
    /// String pass-through returned by StringCurryApplierTwo.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarderThird : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringFuncForwarderThird(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Two-string applier whose second stage is StringFuncForwarderThird.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryApplierTwo : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal StringCurryApplierTwo(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new StringFuncForwarderThird(next);
        }
    }

    /// <summary>
    /// String pass-through returned by StringCurryApplierThree.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarderFourth : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringFuncForwarderFourth(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Two-string applier whose second stage is StringFuncForwarderFourth.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryApplierThree : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal StringCurryApplierThree(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new StringFuncForwarderFourth(next);
        }
    }

    /// <summary>
    /// String pass-through returned by StringCurryApplierFour.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncForwarderFifth : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringFuncForwarderFifth(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Two-string applier whose second stage is StringFuncForwarderFifth.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryApplierFour : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal StringCurryApplierFour(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new StringFuncForwarderFifth(next);
        }
    }

    /// <summary>
    /// Int pass-through returned by StringToIntFuncApplierTwo.
    /// </summary>
    [Serializable]
    internal sealed class IntFuncForwarderTwo : FSharpFunc<int, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, string> Inner;

        [DebuggerNonUserCode]
        internal IntFuncForwarderTwo(FSharpFunc<int, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(int arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// String-then-int applier whose second stage is IntFuncForwarderTwo.
    /// </summary>
    [Serializable]
    internal sealed class StringToIntFuncApplierTwo : FSharpFunc<string, FSharpFunc<int, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<int, string>> Inner;

        [DebuggerNonUserCode]
        internal StringToIntFuncApplierTwo(FSharpFunc<string, FSharpFunc<int, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<int, string> Invoke(string arg)
        {
            FSharpFunc<int, string> next = Inner.Invoke(arg);
            return new IntFuncForwarderTwo(next);
        }
    }

    /// <summary>
    /// Innermost stage of the three-string chain that begins at StringCurryApplierSix; it receives
    /// the third string.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncThunk : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringFuncThunk(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Middle stage of a three-string chain: takes the second string and returns a StringFuncThunk
    /// that waits for the third.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryApplierFive : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal StringCurryApplierFive(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new StringFuncThunk(next);
        }
    }

    /// <summary>
    /// Entry point of a curried three-string function. Invoke("x") returns a
    /// StringCurryApplierFive, its Invoke("y") returns a StringFuncThunk, and that thunk's
    /// Invoke("z") returns Inner's final result. Each argument supplied peels off one wrapper
    /// layer.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryApplierSix : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal StringCurryApplierSix(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            // Only the first argument is applied here; the remaining two-string function is passed
            // on without being invoked.
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new StringCurryApplierFive(next);
        }
    }

    /// <summary>
    /// Innermost stage of the chain started by StringCurryApplierEight.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncThunkAlt : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringFuncThunkAlt(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Middle stage of the StringCurryApplierEight chain, returning StringFuncThunkAlt.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryApplierSeven : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal StringCurryApplierSeven(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new StringFuncThunkAlt(next);
        }
    }

    /// <summary>
    /// Three-string entry point with the same shape as StringCurryApplierSix, built from the
    /// Seven/ThunkAlt stages.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryApplierEight : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal StringCurryApplierEight(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new StringCurryApplierSeven(next);
        }
    }

    /// <summary>
    /// Innermost stage of the chain started by StringCurryApplierTen.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncThunkThird : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> Inner;

        [DebuggerNonUserCode]
        internal StringFuncThunkThird(FSharpFunc<string, string> inner)
        {
            this.Inner = inner;
        }

        public override string Invoke(string arg)
        {
            return Inner.Invoke(arg);
        }
    }

    /// <summary>
    /// Middle stage of the StringCurryApplierTen chain, returning StringFuncThunkThird.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryApplierNine : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> Inner;

        [DebuggerNonUserCode]
        internal StringCurryApplierNine(FSharpFunc<string, FSharpFunc<string, string>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, string> Invoke(string arg)
        {
            FSharpFunc<string, string> next = Inner.Invoke(arg);
            return new StringFuncThunkThird(next);
        }
    }

    /// <summary>
    /// Three-string entry point with the same shape as StringCurryApplierSix, built from the
    /// Nine/ThunkThird stages.
    /// </summary>
    [Serializable]
    internal sealed class StringCurryApplierTen : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

        [DebuggerNonUserCode]
        internal StringCurryApplierTen(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
        {
            this.Inner = inner;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
        {
            FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
            return new StringCurryApplierNine(next);
        }
    }

    /// <summary>
    /// Predicate that is true for every string except the captured firstSig. The comparison is
    /// ordinal and case-sensitive, so "ABC" and "abc" count as different. A null argument is
    /// unequal to a non-null firstSig, and two nulls are equal and give false.
    /// </summary>
    [Serializable]
    internal sealed class NotEqualToSignature : FSharpFunc<string, bool>
    {
        public string firstSig;

        [DebuggerNonUserCode]
        internal NotEqualToSignature(string firstSig)
        {
            this.firstSig = firstSig;
        }

        public override bool Invoke(string s)
        {
            return !string.Equals(s, firstSig, StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// Accepts only the digits '0' to '9' and the lowercase letters 'a' to 'f'. Uppercase letters
    /// fail: 'F' is code 70, below 'a' (97), so it drops through to false. 'g' passes the lower
    /// bound but fails c &lt;= 'f'.
    /// </summary>
    [Serializable]
    internal sealed class HexDigitTest : FSharpFunc<char, bool>
    {
        [DebuggerNonUserCode]
        internal HexDigitTest()
        {
        }

        public override bool Invoke(char c)
        {
            if (c >= '0' && c <= '9')
                return true;
            // The digit range has already been handled, so only the upper bound of the lowercase
            // range remains to check here.
            if (c >= 'a')
                return c <= 'f';
            return false;
        }

        /// <summary>
        /// The test holds no state, so one shared instance serves every caller.
        /// </summary>
        internal static readonly HexDigitTest Default = new HexDigitTest();
    }

    /// <summary>
    /// Looks up a shell by key in the repository's shells map and returns Some shell or None.
    /// </summary>
    [Serializable]
    internal sealed class ShellLookup2 : FSharpFunc<string, FSharpOption<AasShellDoc>>
    {
        /// <summary>
        /// The repository is held rather than its map, so each call reads whatever shells holds at
        /// that moment instead of a snapshot taken at construction.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TriPlaneAasRepository @this;

        internal ShellLookup2(TriPlaneAasRepository @this)
        {
            this.@this = @this;
        }

        public override FSharpOption<AasShellDoc> Invoke(string k)
        {
            // TryFind returns None for an absent key instead of throwing, which leaves the missing
            // case to the caller.
            return MapModule.TryFind(k, this.@this.shells);
        }
    }

    /// <summary>
    /// Projects a (key, shell) tuple to its shell and drops the key.
    /// </summary>
    [Serializable]
    internal sealed class PairShellSelector : FSharpFunc<Tuple<string, AasShellDoc>, AasShellDoc>
    {
        [DebuggerNonUserCode]
        internal PairShellSelector()
        {
        }

        public override AasShellDoc Invoke(Tuple<string, AasShellDoc> pair)
        {
            return pair.Item2;
        }

        /// <summary>
        /// Stateless, so one instance is shared.
        /// </summary>
        internal static readonly PairShellSelector Default = new PairShellSelector();
    }

    /// <summary>
    /// Tests whether the captured shell's idValue begins with the given prefix. The check is
    /// ordinal and case-sensitive: idValue "urn:x:1" matches "urn:x" but not "URN:x". An empty
    /// prefix matches every shell, and a null prefix makes StartsWith throw ArgumentNullException.
    /// </summary>
    [Serializable]
    internal sealed class ShellPrefixMatcher : FSharpFunc<string, bool>
    {
        public AasShellDoc Shell;

        [DebuggerNonUserCode]
        internal ShellPrefixMatcher(AasShellDoc shell)
        {
            this.Shell = shell;
        }

        public override bool Invoke(string p)
        {
            return Shell.idValue.StartsWith(p, StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// True when at least one prefix in prefs begins the shell's idValue. An empty prefs list makes
    /// every shell fail, because Exists over an empty list returns false.
    /// </summary>
    [Serializable]
    internal sealed class AnyPrefixMatches : FSharpFunc<AasShellDoc, bool>
    {
        public FSharpList<string> prefs;

        [DebuggerNonUserCode]
        internal AnyPrefixMatches(FSharpList<string> prefs)
        {
            this.prefs = prefs;
        }

        public override bool Invoke(AasShellDoc s)
        {
            // A new matcher is built for each shell because it captures that shell. Exists stops
            // at the first prefix that matches.
            return ListModule.Exists<string>(new ShellPrefixMatcher(s), prefs);
        }
    }

    /// <summary>
    /// Same ordinal prefix test as ShellPrefixMatcher; AnyPrefixMatchesAlt builds it.
    /// </summary>
    [Serializable]
    internal sealed class ShellPrefixMatcherAlt : FSharpFunc<string, bool>
    {
        public AasShellDoc Shell;

        [DebuggerNonUserCode]
        internal ShellPrefixMatcherAlt(AasShellDoc shell)
        {
            this.Shell = shell;
        }

        public override bool Invoke(string p)
        {
            return Shell.idValue.StartsWith(p, StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// Same any-prefix test as AnyPrefixMatches, built on ShellPrefixMatcherAlt.
    /// </summary>
    [Serializable]
    internal sealed class AnyPrefixMatchesAlt : FSharpFunc<AasShellDoc, bool>
    {
        public FSharpList<string> prefs;

        [DebuggerNonUserCode]
        internal AnyPrefixMatchesAlt(FSharpList<string> prefs)
        {
            this.prefs = prefs;
        }

        public override bool Invoke(AasShellDoc s)
        {
            return ListModule.Exists<string>(new ShellPrefixMatcherAlt(s), prefs);
        }
    }

    /// <summary>
    /// Key-dropping projection with the same behavior as PairShellSelector.
    /// </summary>
    [Serializable]
    internal sealed class ShellSelector : FSharpFunc<Tuple<string, AasShellDoc>, AasShellDoc>
    {
        [DebuggerNonUserCode]
        internal ShellSelector()
        {
        }

        public override AasShellDoc Invoke(Tuple<string, AasShellDoc> pair)
        {
            return pair.Item2;
        }

        internal static readonly ShellSelector Default = new ShellSelector();
    }

    /// <summary>
    /// Chooser over (key, shell) pairs: returns Some key when the shell's idShort equals
    /// shellIdOrShort or shortAscii, or when its display name equals shellIdOrShort. Otherwise it
    /// returns None. For example, a pair ("k1", shell with idShort "Motor") and shellIdOrShort
    /// "Motor" yields Some "k1".
    /// </summary>
    [Serializable]
    internal sealed class ShellIdFinder : FSharpFunc<Tuple<string, AasShellDoc>, FSharpOption<string>>
    {
        /// <summary>
        /// Matched against both idShort and the display name.
        /// </summary>
        public string shellIdOrShort;
        /// <summary>
        /// Matched against idShort only; the display-name test ignores it.
        /// </summary>
        public string shortAscii;

        [DebuggerNonUserCode]
        internal ShellIdFinder(string shellIdOrShort, string shortAscii)
        {
            this.shellIdOrShort = shellIdOrShort;
            this.shortAscii = shortAscii;
        }

        public override FSharpOption<string> Invoke(Tuple<string, AasShellDoc> pair)
        {
            string key = pair.Item1;
            AasShellDoc shell = pair.Item2;
            // string.Equals on two strings is ordinal and case-sensitive. For the display name,
            // the option's structural Equals compares the contained strings. A None display name
            // is null and never equals Some, so such shells can match only through idShort.
            if (string.Equals(shell.idShortValue, shellIdOrShort)
                || string.Equals(shell.idShortValue, shortAscii)
                || object.Equals(shell.displayNameValue, FSharpOption<string>.Some(shellIdOrShort)))
            {
                return FSharpOption<string>.Some(key);
            }
            return FSharpOption<string>.None;
        }
    }

    [Serializable]
    internal sealed partial class SubmodelByIdLookup : FSharpFunc<string, FSharpOption<AasSubmodelDoc>>
    {
        /// <summary>
        /// Repository whose submodels this lookup reads; it is set once by the constructor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public TriPlaneAasRepository @this;

        internal SubmodelByIdLookup(TriPlaneAasRepository @this)
        {
            this.@this = @this;
        }
    }
}
