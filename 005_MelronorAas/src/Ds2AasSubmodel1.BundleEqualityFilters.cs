/*
 * Gives the AAS submodel bundle member-by-member value equality, and defines small reusable
 * function objects built on FSharpFunc: predicates over diagnostics and system declarations,
 * string formatters, a tuple projection, and curried string wrappers. Equality checks strings by
 * ordinal comparison, counts and flags with ==, and collections and byte arrays with F# structural
 * equality. Function objects that hold no state each share one static Instance. The wrapper chains
 * hold an Inner function and take one argument per Invoke, wrapping the partly applied result in
 * the next smaller wrapper until a string comes out.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using Melronor.Core;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{
    public static partial class Ds2AasSubmodel1
    {
        public sealed partial class AasSubmodel1Bundle : IEquatable<AasSubmodel1Bundle>, IStructuralEquatable, IComparable<AasSubmodel1Bundle>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Two bundles are equal when every field matches, compared in declaration order; the
            /// first mismatch ends the check, so bundles with different profiles return false
            /// before any text or byte array is compared.
            /// </summary>
            public bool Equals(AasSubmodel1Bundle obj)
            {
                // Guards the field reads on obj below; a null argument is never equal to an
                // existing bundle.
                if (obj == null)
                {
                    return false;
                }
                // The static string.Equals treats two null fields as equal and null against a
                // value as different, and compares ordinally, so "Error" and "error" differ.
                // GenericEqualityERIntrinsic compares arrays and collections element by element,
                // so two distinct byte arrays with the same contents count as equal.
                // environmentJValValue defers to its own Equals.
                return string.Equals(profileValue, obj.profileValue)
                    && string.Equals(specIdValue, obj.specIdValue)
                    && string.Equals(aasVersionValue, obj.aasVersionValue)
                    && string.Equals(languageVersionValue, obj.languageVersionValue)
                    && string.Equals(specVersionValue, obj.specVersionValue)
                    && string.Equals(projectNameValue, obj.projectNameValue)
                    && string.Equals(projectUidValue, obj.projectUidValue)
                    && string.Equals(sourceFileNameValue, obj.sourceFileNameValue)
                    && string.Equals(sourceSha256HexValue, obj.sourceSha256HexValue)
                    && string.Equals(canonicalDs2TextValue, obj.canonicalDs2TextValue)
                    && string.Equals(canonicalDs2Sha256HexValue, obj.canonicalDs2Sha256HexValue)
                    && string.Equals(reconstructedDs2TextValue, obj.reconstructedDs2TextValue)
                    && string.Equals(buildCommitValue, obj.buildCommitValue)
                    && string.Equals(sequenceSubmodelIdValue, obj.sequenceSubmodelIdValue)
                    && string.Equals(documentsSubmodelIdValue, obj.documentsSubmodelIdValue)
                    && string.Equals(shellIdValue, obj.shellIdValue)
                    && string.Equals(assetIdValue, obj.assetIdValue)
                    && jsonContainerDepthValue == obj.jsonContainerDepthValue
                    && systemCountValue == obj.systemCountValue
                    && workCountValue == obj.workCountValue
                    && causalCountValue == obj.causalCountValue
                    && callCountValue == obj.callCountValue
                    && conceptDescriptionCountValue == obj.conceptDescriptionCountValue
                    && l0CoreAstEqualValue == obj.l0CoreAstEqualValue
                    && fullIrEqualValue == obj.fullIrEqualValue
                    && adapterAppliedValue == obj.adapterAppliedValue
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(adapterRulesValue, obj.adapterRulesValue)
                    && string.Equals(sdfZipSha256HexValue, obj.sdfZipSha256HexValue)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(sdfZipBytesValue, obj.sdfZipBytesValue)
                    && environmentJValValue.Equals(obj.environmentJValValue)
                    && string.Equals(environmentJsonValue, obj.environmentJsonValue)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(aasxBytesValue, obj.aasxBytesValue);
            }

            /// <summary>
            /// Serves callers holding only an object reference. A bundle argument goes to the typed
            /// overload, so both paths use the same field list; any other type gives false.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                // The type pattern fails for null, so a null argument falls through to false
                // without a separate check.
                if (obj is AasSubmodel1Bundle obj2)
                {
                    return Equals(obj2);
                }
                return false;
            }
        }

        /// <summary>
        /// Predicate over diagnostics that is true only when Severity is exactly "error", ordinal
        /// and case-sensitive; "Error", "warning" or a null Severity all give false.
        /// </summary>
        [Serializable]
        internal sealed class ErrorDiagnosticFilter : FSharpFunc<Diagnostic, bool>
        {
            [DebuggerNonUserCode]
            internal ErrorDiagnosticFilter()
            {
            }

            public override bool Invoke(Diagnostic d)
            {
                return string.Equals(d.Severity, "error");
            }

            /// <summary>
            /// The filter holds no state, so this single shared instance can be passed wherever the
            /// predicate is needed.
            /// </summary>
            [CompilerGenerated]
            internal static readonly ErrorDiagnosticFilter Instance = new ErrorDiagnosticFilter();
        }

        /// <summary>
        /// Predicate that keeps system declarations whose Works collection has at least one entry;
        /// systems with no works give false.
        /// </summary>
        [Serializable]
        internal sealed class WorksNonEmptyFilter : FSharpFunc<SystemDecl, bool>
        {
            [DebuggerNonUserCode]
            internal WorksNonEmptyFilter()
            {
            }

            public override bool Invoke(SystemDecl s)
            {
                // Works is read from s before IsEmpty, so s itself must be non-null or the call
                // throws.
                return !s.Works.IsEmpty;
            }

            [CompilerGenerated]
            internal static readonly WorksNonEmptyFilter Instance = new WorksNonEmptyFilter();
        }

        /// <summary>
        /// Innermost step of a four-argument string chain: passes its one string to Inner and
        /// returns Inner's result unchanged.
        /// </summary>
        [Serializable]
        internal sealed class StringChainStep1 : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            public readonly FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringChainStep1(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Takes the first of two remaining strings, applies it to Inner to get a one-argument
        /// function, and wraps that in StringChainStep1. For a two-argument function f, Invoke("a")
        /// returns a wrapper whose Invoke("b") yields f "a" "b".
        /// </summary>
        [Serializable]
        internal sealed class StringChainStep2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            public readonly FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal StringChainStep2(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringChainStep1(next);
            }
        }

        /// <summary>
        /// Applies one string to Inner and wraps the remaining two-argument function in
        /// StringChainStep2, taking the chain down one level.
        /// </summary>
        [Serializable]
        internal sealed class StringChainStep3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            public readonly FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal StringChainStep3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
                return new StringChainStep2(next);
            }
        }

        /// <summary>
        /// Outer step: four strings given in turn pass through Step4, Step3, Step2 and Step1 in
        /// that order, each fixing one argument of Inner, and the fourth call returns the final
        /// string.
        /// </summary>
        [Serializable]
        internal sealed class StringChainStep4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            public readonly FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            [DebuggerNonUserCode]
            internal StringChainStep4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
                return new StringChainStep3(next);
            }
        }

        /// <summary>
        /// Last level of the Leaf chain: forwards a single string to Inner and returns its result.
        /// </summary>
        [Serializable]
        internal sealed class StringChainLeaf1 : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            public readonly FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringChainLeaf1(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Fixes one string on Inner and wraps the remaining one-argument function in
        /// StringChainLeaf1.
        /// </summary>
        [Serializable]
        internal sealed class StringChainLeaf2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            public readonly FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal StringChainLeaf2(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringChainLeaf1(next);
            }
        }

        /// <summary>
        /// Fixes one string on Inner and wraps the remaining two-argument function in
        /// StringChainLeaf2.
        /// </summary>
        [Serializable]
        internal sealed class StringChainLeaf3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            public readonly FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode]
            internal StringChainLeaf3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = Inner.Invoke(arg);
                return new StringChainLeaf2(next);
            }
        }

        /// <summary>
        /// Entry point of the Leaf chain for four string arguments; each Invoke fixes one argument
        /// and returns the next smaller Leaf wrapper until the fourth returns a string.
        /// </summary>
        [Serializable]
        internal sealed class StringChainLeaf4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            public readonly FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            [DebuggerNonUserCode]
            internal StringChainLeaf4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = Inner.Invoke(arg);
                return new StringChainLeaf3(next);
            }
        }

        /// <summary>
        /// Turns a name into a declaration line indented by eight spaces; "count" becomes "
        /// int32 count = 0;".
        /// </summary>
        [Serializable]
        internal sealed class Int32LocalDeclarationFormatter : FSharpFunc<string, string>
        {
            [DebuggerNonUserCode]
            internal Int32LocalDeclarationFormatter()
            {
            }

            public override string Invoke(string f)
            {
                // The printf format is built again on each call, and its single %s takes the name
                // exactly as given.
                return PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("        int32 %s = 0;")).Invoke(f);
            }

            [CompilerGenerated]
            internal static readonly Int32LocalDeclarationFormatter Instance = new Int32LocalDeclarationFormatter();
        }

        /// <summary>
        /// Projects a (string, byte[]) pair to its string part and drops the bytes; ("name", data)
        /// gives "name".
        /// </summary>
        [Serializable]
        internal sealed class FirstItemSelector2 : FSharpFunc<Tuple<string, byte[]>, string>
        {
            [DebuggerNonUserCode]
            internal FirstItemSelector2()
            {
            }

            public override string Invoke(Tuple<string, byte[]> tupledArg)
            {
                return tupledArg.Item1;
            }

            [CompilerGenerated]
            internal static readonly FirstItemSelector2 Instance = new FirstItemSelector2();
        }

        /// <summary>
        /// Same test as ErrorDiagnosticFilter: true only when Severity equals "error" exactly.
        /// </summary>
        [Serializable]
        internal sealed class ErrorSeverityPredicate : FSharpFunc<Diagnostic, bool>
        {
            [DebuggerNonUserCode]
            internal ErrorSeverityPredicate()
            {
            }

            public override bool Invoke(Diagnostic d)
            {
                return string.Equals(d.Severity, "error");
            }

            /// <summary>
            /// Shared stateless instance, reused by every caller of this predicate.
            /// </summary>
            [CompilerGenerated]
            internal static readonly ErrorSeverityPredicate Instance = new ErrorSeverityPredicate();
        }

        /// <summary>
        /// Final step of the Head chain: forwards the second string to Inner and returns the
        /// formatted result.
        /// </summary>
        [Serializable]
        internal sealed class StringChainHead1 : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            public readonly FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode]
            internal StringChainHead1(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }

            public override string Invoke(string arg)
            {
                return Inner.Invoke(arg);
            }
        }

        /// <summary>
        /// Takes the first of two strings, applies it to Inner, and wraps the one-argument
        /// remainder in StringChainHead1 so the second string can be supplied next.
        /// </summary>
        [Serializable]
        internal sealed class StringChainHead2 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            [CompilerGenerated]
            public readonly FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode]
            internal StringChainHead2(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }

            public override FSharpFunc<string, string> Invoke(string arg)
            {
                FSharpFunc<string, string> next = Inner.Invoke(arg);
                return new StringChainHead1(next);
            }
        }

        /// <summary>
        /// Renders a diagnostic as one line, its Code and Message joined by a colon and a space;
        /// Code "E1" with Message "bad" gives "E1: bad".
        /// </summary>
        [Serializable]
        internal sealed class DiagnosticLineFormatter : FSharpFunc<Diagnostic, string>
        {
            [DebuggerNonUserCode]
            internal DiagnosticLineFormatter()
            {
            }

            public override string Invoke(Diagnostic d)
            {
                // The "%s: %s" format yields a curried function that takes two strings, code first
                // and message second.
                FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s: %s"));
                // InvokeFast gives both strings together; since StringChainHead2 takes its
                // arguments one at a time, the call goes through Invoke(Code), which returns a
                // StringChainHead1, and then Invoke(Message). Swapping the two arguments would
                // swap their places in the output.
                return FSharpFunc<string, string>.InvokeFast(new StringChainHead2(format), d.Code, d.Message);
            }

            [CompilerGenerated]
            internal static readonly DiagnosticLineFormatter Instance = new DiagnosticLineFormatter();
        }

        /// <summary>
        /// Another predicate with the same exact, case-sensitive test that Severity equals "error".
        /// </summary>
        [Serializable]
        internal sealed class ErrorSeverityPredicateAlt : FSharpFunc<Diagnostic, bool>
        {
            [DebuggerNonUserCode]
            internal ErrorSeverityPredicateAlt()
            {
            }

            public override bool Invoke(Diagnostic d)
            {
                return string.Equals(d.Severity, "error");
            }

            /// <summary>
            /// Shared stateless instance of the predicate, reused by every caller.
            /// </summary>
            [CompilerGenerated]
            internal static readonly ErrorSeverityPredicateAlt Instance = new ErrorSeverityPredicateAlt();
        }
    }
}
