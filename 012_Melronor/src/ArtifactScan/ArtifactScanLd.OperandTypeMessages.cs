/*
 * Groups the elements of one rung into a walk order, and supplies small function objects for the
 * F# collection and text routines used elsewhere in ArtifactScanLd. ConnectorNetworkMapper reads a
 * rung's elements once and indexes them by LocalId. It then offers each one, lowest LocalId first,
 * to kqf, which shares one visited set and one output list across the whole walk. Stateless
 * selectors and predicates each expose a single cached Instance. The remaining wrapper classes are
 * curried stages that each consume one argument and hand the partial result to the next stage,
 * while CommonNumericFolder folds strings through commonNumericType and keeps None once it
 * appears.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Xml.Linq;
using Microsoft.FSharp.Core;
namespace Melronor.ArtifactScan
{
    public static partial class ArtifactScanLd
    {
        internal sealed partial class ConnectorNetworkMapper : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<int, global::System.Collections.Generic.IEnumerable<ArtifactScanLd.LdElement>>, global::System.Tuple<int, ArtifactScanLd.LdElement[]>>
        {
            /// <summary>
            /// Turns a (rung, elements) pair into the same rung number paired with an element array
            /// built by kqf. The rung number passes through untouched. The method never appends to
            /// acc itself, so the size and order of the result are set entirely by the kqf calls in
            /// the loop below.
            /// </summary>
            public override global::System.Tuple<int, ArtifactScanLd.LdElement[]> Invoke(global::System.Tuple<int, global::System.Collections.Generic.IEnumerable<ArtifactScanLd.LdElement>> tupledArg)
            {
                int rung = tupledArg.Item1;
                global::System.Collections.Generic.IEnumerable<ArtifactScanLd.LdElement> elems = tupledArg.Item2;
                // Materialising the sequence here means a lazy or single-pass input is enumerated
                // only once, although the elements are used three times below: for the lookup
                // pairs, the capacity and the sorted start list.
                ArtifactScanLd.LdElement[] array = global::Microsoft.FSharp.Collections.SeqModule.ToArray<ArtifactScanLd.LdElement>(elems);
                if (array == null)
                {
                    throw new global::System.ArgumentNullException("array");
                }
                // Builds one (LocalId, element) pair per element, index for index. For elements
                // with LocalIds 3 and 7 this yields [(3, e3); (7, e7)], which becomes the lookup
                // table below.
                global::System.Tuple<int, ArtifactScanLd.LdElement>[] array2 = new global::System.Tuple<int, ArtifactScanLd.LdElement>[array.Length];
                int i = 0;
                ArtifactScanLd.LdElement ldElement;
                while (i < array2.Length)
                {
                    global::System.Tuple<int, ArtifactScanLd.LdElement>[] array3 = array2;
                    int num = i;
                    ldElement = array[i];
                    array3[num] = new global::System.Tuple<int, ArtifactScanLd.LdElement>(ldElement.LocalId, ldElement);
                    i++;
                }
                global::System.Tuple<int, ArtifactScanLd.LdElement>[] initTable = array2;
                // The LocalId dictionary is complete before kqf is first called, so every element
                // of the rung is already in it while the walk is still at its first start point.
                IDictionary<int, ArtifactScanLd.LdElement> elemByLocalId = global::Microsoft.FSharp.Core.ExtraTopLevelOperators.CreateDictionary<int, ArtifactScanLd.LdElement>(initTable);
                // visited and acc are created once per rung and shared by every kqf call in the
                // loop below, so whatever one call records is seen by the next. Recreating them
                // inside the loop would reset that shared state for each start point.
                HashSet<int> visited = new global::System.Collections.Generic.HashSet<int>();
                // The capacity is only a sizing hint equal to the element count; the list still
                // grows if kqf appends more.
                List<ArtifactScanLd.LdElement> acc = new List<ArtifactScanLd.LdElement>(array.Length);
                // Start points are taken in ascending LocalId order, so the walk does not depend
                // on the order in which the elements arrived. For example, input LocalIds 7, 3, 5
                // are offered to kqf as 3, then 5, then 7.
                ArtifactScanLd.LdElement[] array4 = global::Microsoft.FSharp.Collections.ArrayModule.SortBy<ArtifactScanLd.LdElement, int>(ArtifactScanLd.LocalIdSelector.Instance, array);
                int j = 0;
                while (j < array4.Length)
                {
                    ldElement = array4[j];
                    // Each element is offered to kqf once as a start point, along with
                    // connectorIdByName, the LocalId lookup, the shared visited set and the
                    // accumulator.
                    ArtifactScanLd.kqf(connectorIdByName, elemByLocalId, visited, acc, ldElement.LocalId);
                    j++;
                }
                // acc is copied into a new array, so the returned tuple does not hand out the list
                // that kqf filled.
                return new global::System.Tuple<int, ArtifactScanLd.LdElement[]>(rung, acc.ToArray());
            }
        }
        /// <summary>
        /// Projection that returns the int half of an (int, elements) pair, the same pair shape
        /// that ConnectorNetworkMapper consumes. The element sequence is neither touched nor
        /// enumerated.
        /// </summary>
        [Serializable]
        internal sealed class TupleKeySelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<int, global::System.Collections.Generic.IEnumerable<ArtifactScanLd.LdElement>>, int>
        {
            /// <summary>
            /// The class holds no state, so one shared Instance serves every caller.
            /// </summary>
            internal static readonly ArtifactScanLd.TupleKeySelector Instance = new ArtifactScanLd.TupleKeySelector();
            [DebuggerNonUserCode]

            internal TupleKeySelector() {
            }

            public override int Invoke(global::System.Tuple<int, global::System.Collections.Generic.IEnumerable<ArtifactScanLd.LdElement>> tupledArg)
            {
                return tupledArg.Item1;
            }
        }
        /// <summary>
        /// Key selector that maps an element to its NetworkOrd value and reads nothing else from
        /// it.
        /// </summary>
        [Serializable]
        internal sealed class NetworkOrdSelector : global::Microsoft.FSharp.Core.FSharpFunc<ArtifactScanLd.LdElement, int>
        {
            internal static readonly ArtifactScanLd.NetworkOrdSelector Instance = new ArtifactScanLd.NetworkOrdSelector();
            [DebuggerNonUserCode]

            internal NetworkOrdSelector() {
            }

            public override int Invoke(ArtifactScanLd.LdElement e)
            {
                return e.NetworkOrd;
            }
        }
        /// <summary>
        /// Identity on strings: Invoke returns its argument as it is, null included, for any place
        /// that needs a string-to-string function.
        /// </summary>
        [Serializable]
        internal sealed class IdentityStringFunc : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            internal static readonly ArtifactScanLd.IdentityStringFunc Instance = new ArtifactScanLd.IdentityStringFunc();
            [DebuggerNonUserCode]

            internal IdentityStringFunc() {
            }

            public override string Invoke(string x)
            {
                return x;
            }
        }
        /// <summary>
        /// Selects the direct children named "variable" in the namespace captured at construction.
        /// Invoke uses Elements, not Descendants, so deeper variable elements and those in any
        /// other namespace are not returned. An element with no match yields an empty sequence.
        /// </summary>
        [Serializable]
        internal sealed class VariableElementsSelector : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Xml.Linq.XElement, global::System.Collections.Generic.IEnumerable<global::System.Xml.Linq.XElement>>
        {
            /// <summary>
            /// The namespace is fixed per instance, which is why this class is built with ns
            /// instead of exposing a shared Instance.
            /// </summary>
            public global::System.Xml.Linq.XNamespace XmlNamespace;
            [DebuggerNonUserCode]
            internal VariableElementsSelector(global::System.Xml.Linq.XNamespace ns) {
                this.XmlNamespace = ns;
            }

            public override global::System.Collections.Generic.IEnumerable<global::System.Xml.Linq.XElement> Invoke(global::System.Xml.Linq.XElement s)
            {
                return s.Elements(XmlNamespace + "variable");
            }
        }

        /// <summary>
        /// Predicate on a type name. string.Equals here is ordinal and case-sensitive, so only the
        /// exact text "BOOL" returns true, while "bool", " BOOL" and null return false.
        /// </summary>
        [Serializable]
        internal sealed class BoolTypeMatcher : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            internal static readonly ArtifactScanLd.BoolTypeMatcher Instance = new ArtifactScanLd.BoolTypeMatcher();
            [DebuggerNonUserCode]

            internal BoolTypeMatcher() {
            }

            public override bool Invoke(string y)
            {
                return string.Equals("BOOL", y);
            }
        }

        /// <summary>
        /// Runs the same test as BoolTypeMatcher but is a separate class with its own Instance; it
        /// also returns true only for the exact string "BOOL".
        /// </summary>
        [Serializable]
        internal sealed class BoolTypeMatcherAlt : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            internal static readonly ArtifactScanLd.BoolTypeMatcherAlt Instance = new ArtifactScanLd.BoolTypeMatcherAlt();
            [DebuggerNonUserCode]

            internal BoolTypeMatcherAlt() {
            }

            public override bool Invoke(string y)
            {
                return string.Equals("BOOL", y);
            }
        }

        /// <summary>
        /// Last stage of the three-string chain A. It holds the function left after two arguments
        /// and applies it to the third, returning the final string.
        /// </summary>
        [Serializable]
        internal sealed class TripleStringApplierA : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            /// <summary>
            /// Hidden from the debugger's variable view; the field holds the partially applied
            /// function that this stage finishes or passes on.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
            [DebuggerNonUserCode]
            internal TripleStringApplierA(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Middle stage of chain A. It applies the held function to the second string and wraps the
        /// result in TripleStringApplierA, so the third call is the one that yields the string.
        /// </summary>
        [Serializable]
        internal sealed class DoubleStringBinderA : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
            [DebuggerNonUserCode]
            internal DoubleStringBinderA(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = Inner.Invoke(value);
                return new ArtifactScanLd.TripleStringApplierA(next);
            }
        }
        /// <summary>
        /// Entry stage of chain A. Calling f a b c runs this Invoke with a, DoubleStringBinderA
        /// with b and TripleStringApplierA with c. Each stage forwards exactly one argument to
        /// Inner, so the wrapped function gets the arguments in the same order, one per call.
        /// </summary>
        [Serializable]
        internal sealed class SingleStringBinderA : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;
            [DebuggerNonUserCode]
            internal SingleStringBinderA(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner) {
                this.Inner = inner;
            }

            /// <summary>
            /// Returns a new wrapper on every call, so a partial application can be kept and
            /// applied to different second arguments without the results affecting each other.
            /// </summary>
            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> next = Inner.Invoke(value);
                return new ArtifactScanLd.DoubleStringBinderA(next);
            }
        }

        /// <summary>
        /// Last stage of chain B. It applies the function left after two strings to the third
        /// string and returns the result.
        /// </summary>
        [Serializable]
        internal sealed class TripleStringApplierB : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
            [DebuggerNonUserCode]
            internal TripleStringApplierB(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Middle stage of chain B. It applies Inner to the second string and hands the remaining
        /// function to TripleStringApplierB.
        /// </summary>
        [Serializable]
        internal sealed class DoubleStringBinderB : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
            [DebuggerNonUserCode]
            internal DoubleStringBinderB(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = Inner.Invoke(value);
                return new ArtifactScanLd.TripleStringApplierB(next);
            }
        }
        /// <summary>
        /// Entry stage of chain B, which has the same three stages and types as chain A. Any
        /// difference in results between the two chains comes only from the function each is given
        /// as Inner.
        /// </summary>
        [Serializable]
        internal sealed class SingleStringBinderB : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;
            [DebuggerNonUserCode]
            internal SingleStringBinderB(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner) {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> next = Inner.Invoke(value);
                return new ArtifactScanLd.DoubleStringBinderB(next);
            }
        }
        /// <summary>
        /// Two-argument fold step with an optional accumulator. Once the accumulator is None, every
        /// later step returns None without calling commonNumericType. Otherwise the unwrapped value
        /// and the next string t go to commonNumericType, whose option result becomes the new
        /// accumulator. For example, a fold over t1, t2 that starts from Some s first calls
        /// commonNumericType(s, t1). If that returns None, t2 is never passed on.
        /// </summary>
        [Serializable]
        internal sealed class CommonNumericFolder : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<global::Microsoft.FSharp.Core.FSharpOption<string>, string, global::Microsoft.FSharp.Core.FSharpOption<string>>
        {
            internal static readonly ArtifactScanLd.CommonNumericFolder Instance = new ArtifactScanLd.CommonNumericFolder();

            [DebuggerNonUserCode]
            internal CommonNumericFolder() {
            }

            /// <summary>
            /// Deriving from the optimized two-argument closure lets a fold pass both acc and t in
            /// one call instead of applying them one at a time.
            /// </summary>
            public override global::Microsoft.FSharp.Core.FSharpOption<string> Invoke(global::Microsoft.FSharp.Core.FSharpOption<string> acc, string t)
            {
                // FSharpOption represents None as null, so this test is the None case.
                if (acc == null)
                {
                    return null;
                }
                global::Microsoft.FSharp.Core.FSharpOption<string> val = acc;
                return ArtifactScanLd.commonNumericType(val.Value, t);
            }
        }

        /// <summary>
        /// Final stage of the two-string chain that begins at SingleStringBinderC. It applies the
        /// remaining function to the second string.
        /// </summary>
        [Serializable]
        internal sealed class DoubleStringApplierA : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
            [DebuggerNonUserCode]
            internal DoubleStringApplierA(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Entry of a two-string chain. It applies Inner to the first string and wraps the
        /// one-argument function left over in DoubleStringApplierA.
        /// </summary>
        [Serializable]
        internal sealed class SingleStringBinderC : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
            [DebuggerNonUserCode]
            internal SingleStringBinderC(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = Inner.Invoke(value);
                return new ArtifactScanLd.DoubleStringApplierA(next);
            }
        }

        /// <summary>
        /// Last stage of the chain that begins at NumericMismatchMessage; the third string produces
        /// the returned text.
        /// </summary>
        [Serializable]
        internal sealed class TripleStringApplierC : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
            [DebuggerNonUserCode]
            internal TripleStringApplierC(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Middle stage of the NumericMismatchMessage chain. It consumes the second string and
        /// passes the rest on to TripleStringApplierC.
        /// </summary>
        [Serializable]
        internal sealed class DoubleStringBinderC : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
            [DebuggerNonUserCode]
            internal DoubleStringBinderC(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = Inner.Invoke(value);
                return new ArtifactScanLd.TripleStringApplierC(next);
            }
        }

        /// <summary>
        /// Entry of a three-string chain whose stages are this class, DoubleStringBinderC and
        /// TripleStringApplierC. Each call consumes one string in order, and the string comes back
        /// only from the third call.
        /// </summary>
        [Serializable]
        internal sealed class NumericMismatchMessage : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> Inner;
            [DebuggerNonUserCode]
            internal NumericMismatchMessage(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>> inner) {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Invoke(string value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> next = Inner.Invoke(value);
                return new ArtifactScanLd.DoubleStringBinderC(next);
            }
        }

        /// <summary>
        /// Final stage of the ModOperandMessage chain. It applies the held function to the second
        /// string.
        /// </summary>
        [Serializable]
        internal sealed class DoubleStringApplierB : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
            [DebuggerNonUserCode]
            internal DoubleStringApplierB(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Entry of a two-string chain. The first string goes to Inner here, and
        /// DoubleStringApplierB takes the second.
        /// </summary>
        [Serializable]
        internal sealed class ModOperandMessage : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
            [DebuggerNonUserCode]
            internal ModOperandMessage(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = Inner.Invoke(value);
                return new ArtifactScanLd.DoubleStringApplierB(next);
            }
        }

        /// <summary>
        /// Final stage of the SingleStringBinderF chain. It returns the string produced from the
        /// second argument.
        /// </summary>
        [Serializable]
        internal sealed class DoubleStringApplierC : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
            [DebuggerNonUserCode]
            internal DoubleStringApplierC(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Entry of another two-string chain. It applies Inner to the first string and wraps the
        /// remainder in DoubleStringApplierC.
        /// </summary>
        [Serializable]
        internal sealed class SingleStringBinderF : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
            [DebuggerNonUserCode]
            internal SingleStringBinderF(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = Inner.Invoke(value);
                return new ArtifactScanLd.DoubleStringApplierC(next);
            }
        }

        /// <summary>
        /// Last stage of the int, string, string, int chain. It applies the remaining function to
        /// the final int and returns the string.
        /// </summary>
        [Serializable]
        internal sealed class IntIndexedApplier : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
            [DebuggerNonUserCode]
            internal IntIndexedApplier(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner) {
                this.Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Third stage of the IntBinder chain. It consumes the second string and leaves a function
        /// of the final int.
        /// </summary>
        [Serializable]
        internal sealed class StringIntBinder : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
            [DebuggerNonUserCode]
            internal StringIntBinder(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner) {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, string> next = Inner.Invoke(value);
                return new ArtifactScanLd.IntIndexedApplier(next);
            }
        }
        /// <summary>
        /// Second stage of the IntBinder chain. It consumes the first string and wraps the rest in
        /// StringIntBinder.
        /// </summary>
        [Serializable]
        internal sealed class DoubleStringIntBinder : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Inner;
            [DebuggerNonUserCode]
            internal DoubleStringIntBinder(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> inner) {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Invoke(string value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> next = Inner.Invoke(value);
                return new ArtifactScanLd.StringIntBinder(next);
            }
        }
        /// <summary>
        /// Entry of a four-argument chain taking int, string, string, int. For example, f 4 "x" "y"
        /// 2 passes 4 here, "x" to DoubleStringIntBinder, "y" to StringIntBinder and 2 to
        /// IntIndexedApplier, which returns the string.
        /// </summary>
        [Serializable]
        internal sealed class IntBinder : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> Inner;
            [DebuggerNonUserCode]
            internal IntBinder(global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>>> inner) {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> Invoke(int value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>> next = Inner.Invoke(value);
                return new ArtifactScanLd.DoubleStringIntBinder(next);
            }
        }

        /// <summary>
        /// Final stage of the StringBinder chain. It applies the held function to the second
        /// string.
        /// </summary>
        [Serializable]
        internal sealed class StringApplierA : global::Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, string> Inner;
            [DebuggerNonUserCode]
            internal StringApplierA(global::Microsoft.FSharp.Core.FSharpFunc<string, string> inner) {
                this.Inner = inner;
            }

            public override string Invoke(string value)
            {
                return Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Entry of a two-string chain whose second stage is StringApplierA.
        /// </summary>
        [Serializable]
        internal sealed class StringBinder : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> Inner;
            [DebuggerNonUserCode]
            internal StringBinder(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<string, string>> inner) {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(string value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<string, string> next = Inner.Invoke(value);
                return new ArtifactScanLd.StringApplierA(next);
            }
        }

        /// <summary>
        /// Final stage of the StringIntApplier chain. It applies the held function to the int
        /// argument and returns the string.
        /// </summary>
        [Serializable]
        internal sealed class IntToStringApplier : global::Microsoft.FSharp.Core.FSharpFunc<int, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<int, string> Inner;
            [DebuggerNonUserCode]
            internal IntToStringApplier(global::Microsoft.FSharp.Core.FSharpFunc<int, string> inner) {
                this.Inner = inner;
            }

            public override string Invoke(int value)
            {
                return Inner.Invoke(value);
            }
        }
        /// <summary>
        /// Entry of a chain that takes a string and then an int. The string goes to Inner here, and
        /// the int goes to IntToStringApplier on the next call.
        /// </summary>
        [Serializable]
        internal sealed class StringIntApplier : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> Inner;
            [DebuggerNonUserCode]
            internal StringIntApplier(global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.FSharpFunc<int, string>> inner) {
                this.Inner = inner;
            }

            public override global::Microsoft.FSharp.Core.FSharpFunc<int, string> Invoke(string value)
            {
                global::Microsoft.FSharp.Core.FSharpFunc<int, string> next = Inner.Invoke(value);
                return new ArtifactScanLd.IntToStringApplier(next);
            }
        }
    }

}
