/*
 * Provides value equality, hashing and ordering for two types nested in CoreEngine, plus a small
 * token normalizer. SdfSourceContext folds every one of its fields into a single running hash. Its
 * equality checks a fixed run of fields first and, if they all match, lets cyr or cyt decide the
 * result. dn rewrites a (kind, text) pair so that string and identifier tokens both become NAME
 * and integer text takes one canonical spelling. QuickFixEdit is a two-case union, Replace and
 * InsertAfter, and its equality, hashing and comparison all look at the case tag before the case
 * fields.
 */
namespace Melronor.Core {

  public static partial class CoreEngine {
        internal sealed partial class SdfSourceContext : global::System.IEquatable<global::Melronor.Core.CoreEngine.SdfSourceContext>, global::System.Collections.IStructuralEquatable {
            /// <summary>
            /// Folds the fields into one running value num, one field per step, each step computing
            /// num = -1640531527 + (fieldHash + (num &lt;&lt; 6) + (num &gt;&gt; 2)). Because the
            /// shift terms carry the earlier steps forward, the result depends on field order, and
            /// reordering these steps changes every hash. Maps, options, arrays and the Dictionary
            /// are hashed through FSharp.Core's generic hasher with comp. The other reference
            /// fields call their own GetHashCode(comp), so each of those must be non-null or the
            /// call throws.
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
                // When this is null the method falls through to return 0, in line with Equals,
                // which treats two nulls as equal.
                if (this != null) {
                    // The seed is 0, so the first step reduces to -1640531527 plus the hash of
                    // VariableInitializerSpans, since 0 << 6 and 0 >> 2 are both 0.
                    int num = 0;
                    num =
                      -1640531527 + (
                        (int)global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<global::System.Tuple<int, int>, global::System.Tuple<int, int, int, int>>>(comp, VariableInitializerSpans) + ((num << 6) + (num >> 2))
                      );
                    // Worked mixing term: if the previous step left num = 8, then (8 << 6) + (8 >>
                    // 2) = 512 + 2 = 514, which is added to this field's hash and the constant.
                    // Real values are large, and the sums wrap on overflow in the default
                    // unchecked context.
                    num =
                      -1640531527 + (
                        (int)global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<global::System.Tuple<int, int>, global::System.Tuple<int, int, int, int>>>(comp, ProductInitializerSpans) + ((num << 6) + (num >> 2))
                      );
                    // The key is an (IoAddressOwner, int) tuple and each value is a Tok array, so
                    // both keys and array contents feed the generic hasher through comp.
                    num =
                      -1640531527 + (
                        (int)global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<global::System.Tuple<global::Melronor.Core.CoreEngine.IoAddressOwner, int>, global::Melronor.Core.CoreEngine.Tok[]>>(comp, OutputExprOrigins) + ((num << 6) + (num >> 2))
                      );
                    // IoAddressOrigins is hashed with its own comparer-aware GetHashCode; a null
                    // value here would throw a NullReferenceException rather than contribute 0.
                    num =
                      -1640531527 + (
                        IoAddressOrigins.GetHashCode(comp) + ((num << 6) + (num >> 2))
                      );
                    num =
                      -1640531527 + (
                        SystemHeaderSpans.GetHashCode(comp) + ((num << 6) + (num >> 2))
                      );
                    num =
                      -1640531527 + (
                        ActiveSystemsDeclSpans.GetHashCode(comp) + ((num << 6) + (num >> 2))
                      );
                    // ProjectOpenBraceToken is an option, and None is a null reference in
                    // FSharp.Core. Going through the generic hasher lets None hash without an
                    // explicit null check at this step.
                    num =
                      -1640531527 + (
                        (int)global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.CoreEngine.Tok>>(comp, ProjectOpenBraceToken) + ((num << 6) + (num >> 2))
                      );
                    num =
                      -1640531527 + (
                        ExpressionOrigins.GetHashCode(comp) + ((num << 6) + (num >> 2))
                      );
                    // The key is a (string, string option, string) triple and each value is an int
                    // list, so a change in any projection origin changes the hash from this step
                    // on.
                    num =
                      -1640531527 + (
                        (int)global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>, string>, global::Microsoft.FSharp.Collections.FSharpList<int>>>(comp, CallProjectionOrigins) + ((num << 6) + (num >> 2))
                      );
                    // A boolean adds 1 for true and 0 for false to this step's sum, so flipping
                    // CallCaptureRequested changes the hash from here onward.
                    num =
                      -1640531527 + (
                        ((CallCaptureRequested) ? (1) : (0)) + ((num << 6) + (num >> 2))
                      );
                    num =
                      -1640531527 + (
                        CallCaptureIssues.GetHashCode(comp) + ((num << 6) + (num >> 2))
                      );
                    num =
                      -1640531527 + (
                        CallEdges.GetHashCode(comp) + ((num << 6) + (num >> 2))
                      );
                    num =
                      -1640531527 + (
                        CallNodes.GetHashCode(comp) + ((num << 6) + (num >> 2))
                      );
                    num =
                      -1640531527 + (
                        StandaloneReferences.GetHashCode(comp) + ((num << 6) + (num >> 2))
                      );
                    // DeclaredZoneMutexes, DeclaredMutexes and DeclaredLinks share one key shape,
                    // a (string, string option) pair, and each maps to a list of its own element
                    // type.
                    num =
                      -1640531527 + (
                        (int)global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>>, global::Microsoft.FSharp.Collections.FSharpList<ZoneMutexDecl>>>(comp, DeclaredZoneMutexes) + ((num << 6) + (num >> 2))
                      );
                    num =
                      -1640531527 + (
                        (int)global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>>, global::Microsoft.FSharp.Collections.FSharpList<MutexPair>>>(comp, DeclaredMutexes) + ((num << 6) + (num >> 2))
                      );
                    num =
                      -1640531527 + (
                        (int)global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>>, global::Microsoft.FSharp.Collections.FSharpList<CausalLink>>>(comp, DeclaredLinks) + ((num << 6) + (num >> 2))
                      );
                    num =
                      -1640531527 + (
                        WorkInstances.GetHashCode(comp) + ((num << 6) + (num >> 2))
                      );
                    // SystemIndexNames maps each string to a list of strings, so its hash reflects
                    // both the keys and the order of the names in each list.
                    num =
                      -1640531527 + (
                        (int)global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<string, global::Microsoft.FSharp.Collections.FSharpList<string>>>(comp, SystemIndexNames) + ((num << 6) + (num >> 2))
                      );
                    // EndpointOrigins is the one Dictionary field, and it goes through the same
                    // generic hasher and comparer as the F# maps around it.
                    num =
                      -1640531527 + (
                        (int)global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Collections.Generic.Dictionary<EndpointItem, string>>(comp, EndpointOrigins) + ((num << 6) + (num >> 2))
                      );
                    num =
                      -1640531527 + (
                        ApiDeclarationOrigins.GetHashCode(comp) + ((num << 6) + (num >> 2))
                      );
                    num =
                      -1640531527 + (
                        (int)global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<global::System.Tuple<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>>, string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>(comp, ReferenceOrigins) + ((num << 6) + (num >> 2))
                      );
                    // RecoveringParse adds 1 when true and 0 when false, like CallCaptureRequested
                    // above.
                    num =
                      -1640531527 + (
                        ((RecoveringParse) ? (1) : (0)) + ((num << 6) + (num >> 2))
                      );
                    num =
                      -1640531527 + (
                        DeclaredProject.GetHashCode(comp) + ((num << 6) + (num >> 2))
                      );
                    // LegacySkipWhenCount enters as its integer value, so two contexts whose
                    // counts are 2 and 3 differ by exactly 1 in this step's sum before mixing
                    // continues.
                    num =
                      -1640531527 + (
                        ((int)(LegacySkipWhenCount)) + ((num << 6) + (num >> 2))
                      );
                    num =
                      -1640531527 + (
                        SyntaxDiagnostics.GetHashCode(comp) + ((num << 6) + (num >> 2))
                      );
                    // Tokens is a Tok array hashed by the generic hasher with comp, so its
                    // contents rather than only the array reference contribute.
                    num =
                      -1640531527 + (
                        (int)global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Melronor.Core.CoreEngine.Tok[]>(comp, Tokens) + ((num << 6) + (num >> 2))
                      );
                    // RawSource is mixed last. A null string contributes 0 instead of throwing,
                    // unlike the reference fields hashed through their own GetHashCode above.
                    int tag_0 = -1640531527;
                    string left_240 = RawSource;
                    int hash_240;
                    if (left_240 == null) {
                        hash_240 = 0;
                    }
                    else {
                        hash_240 = ((object)left_240).GetHashCode();
                    }
                    num = tag_0 + (hash_240 + ((num << 6) + (num >> 2)));
                    // The value after the RawSource step is returned with no further finishing
                    // step, so it is the whole hash.
                    return num;
                }
                return 0;
            }
            
            /// <summary>
            /// The parameterless form passes FSharp.Core's GenericEqualityComparer into the
            /// comparer overload, so dictionaries and sets see the same field order and mixing as
            /// explicit structural hashing.
            /// </summary>
            public sealed override int GetHashCode() {
                return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }
            
            /// <summary>
            /// Checks RawSource with ordinal string equality, then Tokens and SyntaxDiagnostics
            /// with comp, then LegacySkipWhenCount, DeclaredProject and RecoveringParse, and
            /// returns false at the first mismatch. Only when all six match is cyr called with both
            /// contexts and comp, and its answer is returned.
            /// </summary>
            internal bool Equals(global::Melronor.Core.CoreEngine.SdfSourceContext obj, global::System.Collections.IEqualityComparer comp) {
                if (this != null) {
                    if (obj != null) {
                        // string.Equals treats two null RawSource values as equal, which agrees
                        // with the hash giving a null RawSource the value 0.
                        if (string.Equals(RawSource, obj.RawSource)) {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Melronor.Core.CoreEngine.Tok[]>(comp, Tokens, obj.Tokens)) {
                                global::Microsoft.FSharp.Collections.FSharpList<Diagnostic> dwf = this.SyntaxDiagnostics;
                                global::Microsoft.FSharp.Collections.FSharpList<Diagnostic> obj_4 = obj.SyntaxDiagnostics;
                                // SyntaxDiagnostics uses the list's own comparer-aware Equals, so
                                // comp is passed into the comparison rather than the default
                                // equality being used.
                                if (dwf.Equals((object)obj_4, comp)) {
                                    if (LegacySkipWhenCount == obj.LegacySkipWhenCount) {
                                        ProjectDecl dwh = this.DeclaredProject;
                                        ProjectDecl obj_2 = obj.DeclaredProject;
                                        // DeclaredProject is compared with comp; if this side's
                                        // DeclaredProject were null, the call would throw instead
                                        // of returning false.
                                        bool r_1 = dwh.Equals(obj_2, comp);
                                        if (r_1) {
                                            if (RecoveringParse == obj.RecoveringParse) {
                                                // Reached only after the six fields above all match,
                                                // and cyr receives the same comparer plus null as
                                                // its last argument.
                                                return global::Melronor.Core.CoreEngine.cyr(this, obj, comp, null);
                                            }
                                            else {
                                                return false;
                                            }
                                        }
                                        else {
                                            return false;
                                        }
                                    }
                                    else {
                                        return false;
                                    }
                                }
                                else {
                                    return false;
                                }
                            }
                            else {
                                return false;
                            }
                        }
                        else {
                            return false;
                        }
                    }
                    else {
                        return false;
                    }
                }
                else {
                    // A null receiver is equal only to a null argument, and non-null is never
                    // equal to null.
                    return obj == null;
                }
            }
            
            /// <summary>
            /// A null argument or an object of another type fails the is test and gives false
            /// before any field is read.
            /// </summary>
            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
                global::Melronor.Core.CoreEngine.SdfSourceContext that;
                if ((object)obj is global::Melronor.Core.CoreEngine.SdfSourceContext) {
                    that = ((global::Melronor.Core.CoreEngine.SdfSourceContext)obj);
                    return this.Equals(that, comp);
                }
                else {
                    return false;
                }
            }
            
            /// <summary>
            /// Runs the same first six checks as the comparer overload, but with FSharp.Core's ER
            /// equality, its equivalence-relation form. It then checks ReferenceOrigins,
            /// ApiDeclarationOrigins and EndpointOrigins in that order, and only after all nine
            /// match does it call cyt with no comparer.
            /// </summary>
            public bool Equals(global::Melronor.Core.CoreEngine.SdfSourceContext obj) {
                if (this != null) {
                    if (obj != null) {
                        if (string.Equals(RawSource, obj.RawSource)) {
                            if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Melronor.Core.CoreEngine.Tok[]>(Tokens, obj.Tokens)) {
                                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<Diagnostic>>(SyntaxDiagnostics, obj.SyntaxDiagnostics)) {
                                    if (LegacySkipWhenCount == obj.LegacySkipWhenCount) {
                                        // DeclaredProject uses its own IEquatable Equals here, not
                                        // the comparer form used in the overload above.
                                        bool r_1 = DeclaredProject.Equals(obj.DeclaredProject);
                                        if (r_1) {
                                            if (RecoveringParse == obj.RecoveringParse) {
                                                // ReferenceOrigins keys are ((string, string
                                                // option), string) tuples and the values are string
                                                // lists, and both keys and values take part in the
                                                // ER comparison.
                                                if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpMap<global::System.Tuple<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>>, string>, global::Microsoft.FSharp.Collections.FSharpList<string>>>(ReferenceOrigins, obj.ReferenceOrigins)) {
                                                    if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Core.CoreEngine.ApiDeclarationOrigin>>(ApiDeclarationOrigins, obj.ApiDeclarationOrigins)) {
                                                        if (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Collections.Generic.Dictionary<EndpointItem, string>>(EndpointOrigins, obj.EndpointOrigins)) {
                                                            // cyt receives both contexts and null, with no
                                                            // comparer argument, and its result decides equality
                                                            // once the nine checks above pass.
                                                            return global::Melronor.Core.CoreEngine.cyt(this, obj, null);
                                                        }
                                                        else {
                                                            return false;
                                                        }
                                                    }
                                                    else {
                                                        return false;
                                                    }
                                                }
                                                else {
                                                    return false;
                                                }
                                            }
                                            else {
                                                return false;
                                            }
                                        }
                                        else {
                                            return false;
                                        }
                                    }
                                    else {
                                        return false;
                                    }
                                }
                                else {
                                    return false;
                                }
                            }
                            else {
                                return false;
                            }
                        }
                        else {
                            return false;
                        }
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return obj == null;
                }
            }
            
            /// <summary>
            /// object.Equals and hash-based collections enter here and are routed to the IEquatable
            /// overload, so their equality ends in cyt rather than cyr.
            /// </summary>
            public sealed override bool Equals(object obj) {
                global::Melronor.Core.CoreEngine.SdfSourceContext that;
                if ((object)obj is global::Melronor.Core.CoreEngine.SdfSourceContext) {
                    that = ((global::Melronor.Core.CoreEngine.SdfSourceContext)obj);
                    return this.Equals(that);
                }
                else {
                    return false;
                }
            }
        }

        /// <summary>
        /// A single shared function object, dxf, maps a (kind, text) pair to a normalized pair. STR
        /// and IDENT both become NAME, INT text is reprinted in invariant form, and any other kind
        /// comes back with the same two strings in a new tuple.
        /// </summary>
        [global::System.Serializable]
        internal sealed class dn : global::Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string>, global::System.Tuple<string, string>> {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal dn() {  }
            public override global::System.Tuple<string, string> Invoke(global::System.Tuple<string, string> tupledArg) {
                string item_1 = tupledArg.Item1;
                string item_2 = tupledArg.Item2;
                // Kind names are matched with ordinal, case-sensitive equality, so kinds spelled
                // "str" or "Ident" fall through to the unchanged branch.
                if (string.Equals(item_1, @"STR")) {
                    // Drops the first and last character. For example, the text "pump" with its
                    // two quote marks has length 6, and Substring(1, 4) gives pump. Text shorter
                    // than two characters makes Substring throw ArgumentOutOfRangeException, and
                    // null text throws NullReferenceException.
                    string item_3 = item_2.Substring(1, item_2.Length - 2);
                    return new global::System.Tuple<string, string>(@"NAME", item_3);
                }
                else {
                    if (string.Equals(item_1, @"IDENT")) {
                        // IDENT text is kept as it is, so the identifier pump and the quoted
                        // string "pump" both come out as (NAME, pump) and compare equal
                        // afterwards.
                        return new global::System.Tuple<string, string>(@"NAME", item_2);
                    }
                    else {
                        if (string.Equals(item_1, @"INT")) {
                            int parsed;
                            // TryParse with no style argument uses integer style and the current
                            // culture, so it accepts leading and trailing white space and a
                            // leading sign. Text that overflows Int32, such as 3000000000, fails
                            // and reaches the unchanged branch below.
                            if (int.TryParse(item_2, out parsed)) {
                                // Reprinting in invariant culture gives one spelling per value,
                                // for example 007 becomes 7, +5 becomes 5, -0 becomes 0 and " 42 "
                                // becomes 42, so equal values compare equal as strings.
                                return new global::System.Tuple<string, string>(@"INT", ((global::System.IFormattable)parsed).ToString(null, global::System.Globalization.CultureInfo.InvariantCulture));
                            }
                            else {
                                // Unparseable INT text keeps kind INT and its original text, so it
                                // is not merged with any canonical integer.
                                return new global::System.Tuple<string, string>(item_1, item_2);
                            }
                        }
                        else {
                            return new global::System.Tuple<string, string>(item_1, item_2);
                        }
                    }
                }
            }

            /// <summary>
            /// Invoke reads no instance state, so this one static instance can be reused for every
            /// call instead of allocating a new function object.
            /// </summary>
            internal static readonly global::Melronor.Core.CoreEngine.dn dxf = new global::Melronor.Core.CoreEngine.dn();
        }

        [global::System.Serializable]
        [global::System.Runtime.InteropServices.StructLayout(global::System.Runtime.InteropServices.LayoutKind.Auto, CharSet = global::System.Runtime.InteropServices.CharSet.Auto)]
        [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
        [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
        public abstract partial class QuickFixEdit : global::System.IEquatable<global::Melronor.Core.CoreEngine.QuickFixEdit>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Core.CoreEngine.QuickFixEdit>, global::System.IComparable, global::System.Collections.IStructuralComparable {
            /// <summary>
            /// The constructor is internal, and the derived types here are QuickFixReplace and
            /// QuickFixInsertAfter. The DynamicDependency attribute keeps the type's fields,
            /// properties and nested types from being removed when the assembly is trimmed.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicNestedTypes | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Core.CoreEngine.QuickFixEdit))]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal QuickFixEdit() {  }
            
            /// <summary>
            /// Builds a Replace case that holds a line, the text to replace and its replacement. No
            /// argument is checked, so null strings and any line value, negative ones included, are
            /// stored as given.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 0)]
            public static global::Melronor.Core.CoreEngine.QuickFixEdit NewQuickFixReplace(int _line, string _fromText, string _toText) {
                return new global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixReplace(_line, _fromText, _toText);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsQuickFixReplace {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get {
                    return this is global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixReplace;
                }
            }
            
            /// <summary>
            /// Builds an InsertAfter case that holds a line and the text to insert. As with
            /// Replace, the arguments are stored without checks.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.UnionCase, 1)]
            public static global::Melronor.Core.CoreEngine.QuickFixEdit NewQuickFixInsertAfter(int _line, string _text) {
                return new global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter(_line, _text);
            }
            
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public bool IsQuickFixInsertAfter {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get {
                    return this is global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter;
                }
            }
            
            /// <summary>
            /// Tag is 1 for InsertAfter and 0 for any other instance. CompareTo, Equals and
            /// GetHashCode compute the same 0/1 value inline with their own type tests, and all of
            /// them treat a non-InsertAfter instance as Replace.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public int Tag {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get {
                    int tag_0;
                    if (this is global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter) {
                        tag_0 = 1;
                    }
                    else {
                        tag_0 = 0;
                    }
                    return tag_0;
                }
            }

            /// <summary>
            /// Replace case with tag 0. Its field order line, fromText, toText matches field
            /// indices 0, 1 and 2 in the mapping attributes and the order Equals checks them in,
            /// while GetHashCode mixes them in reverse.
            /// </summary>
            [global::System.Serializable]
            [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(global::Melronor.Core.CoreEngine.QuickFixEdit.dp))]
            [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
            [global::System.Runtime.CompilerServices.SpecialName]
            public class QuickFixReplace : global::Melronor.Core.CoreEngine.QuickFixEdit {
                /// <summary>
                /// The line is stored without validation, and equality, hashing and ordering all
                /// read this field directly rather than the line property.
                /// </summary>
                [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly int _line;
                
                [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly string _fromText;
                
                [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly string _toText;
                
                /// <summary>
                /// Only copies the three values into readonly fields, so an edit cannot change
                /// after it is built.
                /// </summary>
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Core.CoreEngine.QuickFixEdit))]
                internal QuickFixReplace(int _line, string _fromText, string _toText) {
                    this._line = _line;
                    this._fromText = _fromText;
                    this._toText = _toText;
                }
                
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
                public int line {
                    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                    get {
                        return this._line;
                    }
                }
                
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1)]
                public string fromText {
                    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                    get {
                        return this._fromText;
                    }
                }
                
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 2)]
                public string toText {
                    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                    get {
                        return this._toText;
                    }
                }
            }
            
            /// <summary>
            /// InsertAfter case with tag 1, holding a line and the text to insert, mapped as field
            /// indices 0 and 1 under case index 1.
            /// </summary>
            [global::System.Serializable]
            [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfterView))]
            [global::System.Diagnostics.DebuggerDisplayAttribute("{__DebugDisplay(),nq}")]
            [global::System.Runtime.CompilerServices.SpecialName]
            public class QuickFixInsertAfter : global::Melronor.Core.CoreEngine.QuickFixEdit {
                /// <summary>
                /// As in Replace, the line is stored unchecked and read directly by equality,
                /// hashing and ordering.
                /// </summary>
                [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly int _line;
                
                [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal readonly string _text;
                
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Core.CoreEngine.QuickFixEdit))]
                internal QuickFixInsertAfter(int _line, string _text) {
                    this._line = _line;
                    this._text = _text;
                }
                
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 0)]
                public int line {
                    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                    get {
                        return this._line;
                    }
                }
                
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1, 1)]
                public string text {
                    [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                    get {
                        return this._text;
                    }
                }
            }

            [global::System.Runtime.CompilerServices.SpecialName]
            internal partial class dp {
                /// <summary>
                /// Holds the Replace instance the debugger proxy shows, while the raw fields stay
                /// hidden through DebuggerBrowsable Never.
                /// </summary>
                [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
                internal global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixReplace _obj;
            }
            
            /// <summary>
            /// Debugger display text comes from FSharp.Core structured printing with the %+0.8A
            /// format, the same printer ToString uses with plain %+A.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            [global::System.Runtime.CompilerServices.SpecialName]
            internal object __DebugDisplay() {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CoreEngine.QuickFixEdit, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CoreEngine.QuickFixEdit, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>(@"%+0.8A")).Invoke(this);
            }

            /// <summary>
            /// Formats the edit with FSharp.Core's %A structured printer, so the text shows the
            /// case name together with its field values.
            /// </summary>
            public override string ToString() {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CoreEngine.QuickFixEdit, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.CoreEngine.QuickFixEdit, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Core.CoreEngine.QuickFixEdit>(@"%+A")).Invoke(this);
            }

            /// <summary>
            /// Ordering: a Replace always sorts before an InsertAfter, because the tag difference 0
            /// - 1 = -1 is returned. Edits of the same case are ordered by compareEdits.
            /// </summary>
            public int CompareTo(global::Melronor.Core.CoreEngine.QuickFixEdit obj) {
                if (this != null) {
                    // A non-null edit sorts after null and returns 1, null sorts before non-null
                    // and returns -1, and two nulls return 0.
                    if (obj != null) {
                        int item_4;
                        int item_3_4;
                        int arg10_1_4;
                        global::Melronor.Core.CoreEngine.QuickFixEdit that_4 = (global::Melronor.Core.CoreEngine.QuickFixEdit)(object)this;
                        if (that_4 is global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter) {
                            arg10_1_4 = 1;
                        }
                        else {
                            arg10_1_4 = 0;
                        }
                        item_4 = arg10_1_4;
                        int arg10_1_5;
                        global::Melronor.Core.CoreEngine.QuickFixEdit that_5 = (global::Melronor.Core.CoreEngine.QuickFixEdit)(object)obj;
                        if (that_5 is global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter) {
                            arg10_1_5 = 1;
                        }
                        else {
                            arg10_1_5 = 0;
                        }
                        item_3_4 = arg10_1_5;
                        if (item_4 == item_3_4) {
                            // Edits of the same case go to compareEdits with both edits and null,
                            // and its result is returned unchanged.
                            return global::Melronor.Core.CoreEngine.compareEdits(this, obj, null);
                        }
                        else {
                            // Tags are only 0 or 1 and equal tags were handled above, so this
                            // returns -1 for Replace against InsertAfter and 1 - 0 = 1 for
                            // InsertAfter against Replace.
                            return item_4 - item_3_4;
                        }
                    }
                    else {
                        return 1;
                    }
                }
                else {
                    if (obj != null) {
                        return -1;
                    }
                    else {
                        return 0;
                    }
                }
            }
            
            /// <summary>
            /// Casts obj to QuickFixEdit. A null argument passes the cast and compares as 1, but an
            /// object of another type throws InvalidCastException.
            /// </summary>
            public int CompareTo(object obj) {
                return this.CompareTo((global::Melronor.Core.CoreEngine.QuickFixEdit)((global::Melronor.Core.CoreEngine.QuickFixEdit)obj));
            }
            
            /// <summary>
            /// The structural compare applies the same tag-first order as CompareTo. For the same
            /// case it delegates to compareEditsStructural. The comparer argument is not forwarded to it.
            /// </summary>
            public int CompareTo(object obj, global::System.Collections.IComparer comp) {
                // The cast runs before any check, so an argument of another type throws
                // InvalidCastException, while null passes and yields 1 below.
                global::Melronor.Core.CoreEngine.QuickFixEdit that = (global::Melronor.Core.CoreEngine.QuickFixEdit)obj;
                if (this != null) {
                    if ((global::Melronor.Core.CoreEngine.QuickFixEdit)obj != null) {
                        int item_2;
                        int item_2_4;
                        int arg20_1_4;
                        global::Melronor.Core.CoreEngine.QuickFixEdit that_4 = (global::Melronor.Core.CoreEngine.QuickFixEdit)(object)this;
                        if (that_4 is global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter) {
                            arg20_1_4 = 1;
                        }
                        else {
                            arg20_1_4 = 0;
                        }
                        item_2 = arg20_1_4;
                        int arg20_1_5;
                        global::Melronor.Core.CoreEngine.QuickFixEdit that_5 = (global::Melronor.Core.CoreEngine.QuickFixEdit)(object)that;
                        if (that_5 is global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter) {
                            arg20_1_5 = 1;
                        }
                        else {
                            arg20_1_5 = 0;
                        }
                        item_2_4 = arg20_1_5;
                        if (item_2 == item_2_4) {
                            return global::Melronor.Core.CoreEngine.compareEditsStructural(this, that, null);
                        }
                        else {
                            return item_2 - item_2_4;
                        }
                    }
                    else {
                        return 1;
                    }
                }
                else {
                    if ((global::Melronor.Core.CoreEngine.QuickFixEdit)obj != null) {
                        return -1;
                    }
                    else {
                        return 0;
                    }
                }
            }
            
            /// <summary>
            /// Seeds num with the case tag, 0 for Replace and 1 for InsertAfter, then mixes the
            /// fields in reverse order: toText, fromText and line for Replace, or text and line for
            /// InsertAfter. A null string contributes 0. For an InsertAfter the first step is
            /// -1640531527 + (hash(text) + 64 + 0), because 1 &lt;&lt; 6 = 64 and 1 &gt;&gt; 2 = 0.
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
                if (this != null) {
                    int num = 0;
                    if (this is global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixReplace) {
                        global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixReplace objTmp = (global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixReplace)(object)this;
                        int tag_0 = 0;
                        num = tag_0;
                        int tag_1 = -1640531527;
                        string left_31 = objTmp._toText;
                        int hash_31;
                        if (left_31 == null) {
                            hash_31 = 0;
                        }
                        else {
                            hash_31 = ((object)left_31).GetHashCode();
                        }
                        num = tag_1 + (hash_31 + ((num << 6) + (num >> 2)));
                        int tag_2 = -1640531527;
                        string left_33 = objTmp._fromText;
                        int hash_33;
                        if (left_33 == null) {
                            hash_33 = 0;
                        }
                        else {
                            hash_33 = ((object)left_33).GetHashCode();
                        }
                        num = tag_2 + (hash_33 + ((num << 6) + (num >> 2)));
                        // The line enters as its raw int value, so two Replace edits that differ
                        // only in line differ in the final sum by the line difference, modulo
                        // wraparound.
                        num = -1640531527 + (((int)(objTmp._line)) + ((num << 6) + (num >> 2)));
                        return num;
                    }
                    else {
                        // Any instance that is not QuickFixReplace is cast to QuickFixInsertAfter
                        // here, matching the 0/1 tag rule used elsewhere.
                        global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter objTmp_6 = (global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter)(object)this;
                        int tag_7 = 1;
                        num = tag_7;
                        int tag_8 = -1640531527;
                        string left_29 = objTmp_6._text;
                        int hash_29;
                        if (left_29 == null) {
                            hash_29 = 0;
                        }
                        else {
                            hash_29 = ((object)left_29).GetHashCode();
                        }
                        num = tag_8 + (hash_29 + ((num << 6) + (num >> 2)));
                        num = -1640531527 + (((int)(objTmp_6._line)) + ((num << 6) + (num >> 2)));
                        return num;
                    }
                }
                return 0;
            }
            
            /// <summary>
            /// Passes FSharp.Core's GenericEqualityComparer into the comparer overload, so default
            /// hashing and structural hashing use the same mixing.
            /// </summary>
            public sealed override int GetHashCode() {
                return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }
            
            /// <summary>
            /// Checks the case tag first, so a Replace never equals an InsertAfter even with the
            /// same line and text. It then compares fields with ordinal string equality, line
            /// first, and stops at the first mismatch. Two null strings count as equal, in line
            /// with the 0 their hash contributes.
            /// </summary>
            public bool Equals(global::Melronor.Core.CoreEngine.QuickFixEdit obj, global::System.Collections.IEqualityComparer comp) {
                if (this != null) {
                    if (obj != null) {
                        int item_4;
                        int arg30_1_4;
                        global::Melronor.Core.CoreEngine.QuickFixEdit that_4 = this;
                        if (that_4 is global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter) {
                            arg30_1_4 = 1;
                        }
                        else {
                            arg30_1_4 = 0;
                        }
                        item_4 = arg30_1_4;
                        int item_3_4;
                        int arg30_1_5;
                        global::Melronor.Core.CoreEngine.QuickFixEdit that_5 = obj;
                        if (that_5 is global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter) {
                            arg30_1_5 = 1;
                        }
                        else {
                            arg30_1_5 = 0;
                        }
                        item_3_4 = arg30_1_5;
                        if (item_4 == item_3_4) {
                            global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixReplace obj_30;
                            global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixReplace obj_31;
                            if ((global::Melronor.Core.CoreEngine.QuickFixEdit)(object)this is global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixReplace) {
                                obj_30 = (global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixReplace)(object)this;
                                // The cast of obj cannot fail here, because equal tags mean obj is
                                // also a Replace.
                                obj_31 = (global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixReplace)(object)obj;
                                if (obj_30._line == obj_31._line) {
                                    if (string.Equals(obj_30._fromText, obj_31._fromText)) {
                                        return string.Equals(obj_30._toText, obj_31._toText);
                                    }
                                    else {
                                        return false;
                                    }
                                }
                                else {
                                    return false;
                                }
                            }
                            else {
                                global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter obj_34;
                                global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter obj_35;
                                obj_34 = (global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter)(object)this;
                                // Equal tags mean obj is also an InsertAfter, so both casts
                                // succeed and only line and text are left to compare.
                                obj_35 = (global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter)(object)obj;
                                if (obj_34._line == obj_35._line) {
                                    return string.Equals(obj_34._text, obj_35._text);
                                }
                                else {
                                    return false;
                                }
                            }
                        }
                        else {
                            return false;
                        }
                    }
                    else {
                        return false;
                    }
                }
                else {
                    // A null receiver is equal only to a null argument.
                    return obj == null;
                }
            }
            
            /// <summary>
            /// Returns false for null or for any object that is not a QuickFixEdit; otherwise it
            /// hands the typed edit to the comparer overload.
            /// </summary>
            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
                global::Melronor.Core.CoreEngine.QuickFixEdit that_1;
                global::Melronor.Core.CoreEngine.QuickFixEdit that;
                that_1 = this;
                if ((object)obj is global::Melronor.Core.CoreEngine.QuickFixEdit) {
                    that = ((global::Melronor.Core.CoreEngine.QuickFixEdit)obj);
                    return that_1.Equals(that, comp);
                }
                else {
                    return false;
                }
            }
            
            /// <summary>
            /// Runs the same checks in the same order as the comparer overload, and is reached
            /// through IEquatable and the object override below.
            /// </summary>
            public bool Equals(global::Melronor.Core.CoreEngine.QuickFixEdit obj) {
                if (this != null) {
                    if (obj != null) {
                        int item_4;
                        int arg30_1_4;
                        global::Melronor.Core.CoreEngine.QuickFixEdit that_4 = this;
                        if (that_4 is global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter) {
                            arg30_1_4 = 1;
                        }
                        else {
                            arg30_1_4 = 0;
                        }
                        item_4 = arg30_1_4;
                        int item_3_4;
                        int arg30_1_5;
                        global::Melronor.Core.CoreEngine.QuickFixEdit that_5 = obj;
                        if (that_5 is global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter) {
                            arg30_1_5 = 1;
                        }
                        else {
                            arg30_1_5 = 0;
                        }
                        item_3_4 = arg30_1_5;
                        if (item_4 == item_3_4) {
                            global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixReplace obj_30;
                            global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixReplace obj_31;
                            if ((global::Melronor.Core.CoreEngine.QuickFixEdit)(object)this is global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixReplace) {
                                obj_30 = (global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixReplace)(object)this;
                                obj_31 = (global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixReplace)(object)obj;
                                if (obj_30._line == obj_31._line) {
                                    if (string.Equals(obj_30._fromText, obj_31._fromText)) {
                                        return string.Equals(obj_30._toText, obj_31._toText);
                                    }
                                    else {
                                        return false;
                                    }
                                }
                                else {
                                    return false;
                                }
                            }
                            else {
                                global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter obj_34;
                                global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter obj_35;
                                obj_34 = (global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter)(object)this;
                                obj_35 = (global::Melronor.Core.CoreEngine.QuickFixEdit.QuickFixInsertAfter)(object)obj;
                                if (obj_34._line == obj_35._line) {
                                    return string.Equals(obj_34._text, obj_35._text);
                                }
                                else {
                                    return false;
                                }
                            }
                        }
                        else {
                            return false;
                        }
                    }
                    else {
                        return false;
                    }
                }
                else {
                    return obj == null;
                }
            }
            
            /// <summary>
            /// A null or non-edit argument gives false, so Equals(null) is false for any edit; an
            /// edit argument is routed to the typed overload.
            /// </summary>
            public sealed override bool Equals(object obj) {
                global::Melronor.Core.CoreEngine.QuickFixEdit that;
                if ((object)obj is global::Melronor.Core.CoreEngine.QuickFixEdit) {
                    that = ((global::Melronor.Core.CoreEngine.QuickFixEdit)obj);
                    return this.Equals(that);
                }
                else {
                    return false;
                }
            }
        }
    }

}
