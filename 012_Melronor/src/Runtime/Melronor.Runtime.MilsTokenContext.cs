/*
 * Supplies the function objects that MilsEngine passes to F# list operations, and the record that
 * carries token state. Edge-group helpers turn source endpoints into strings and test whether any
 * target is outside the exit role. Call-spec matchers compare an IrCallSpec against a captured
 * MilsCall by identifier, by target name, or by index and target name. Two chains of
 * string-function wrappers apply a curried function one string at a time. MilsTokenContext is an
 * immutable five-field record with structural equality, hashing and ordering. Stateless helpers
 * share one Instance built in a static constructor, while capturing helpers store their state in
 * fields at construction.
 */
namespace Melronor.Runtime {
    using global::System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Collections;
    using Melronor.Core;
    using Melronor.Ir;


    public static partial class MilsEngine {
        internal sealed partial class EndpointItemNameSelector : FSharpFunc<EndpointItem, string> {
            /// <summary>
            /// The single shared mapper that EdgeGroupSources passes to ListModule.Map to turn each
            /// EndpointItem into a string.
            /// </summary>
            internal static readonly EndpointItemNameSelector Instance;
            
            /// <summary>
            /// Runs once per type, before the first use of Instance, so every caller sees the same
            /// object.
            /// </summary>
            static EndpointItemNameSelector() {
                MilsEngine.EndpointItemNameSelector.Instance = new EndpointItemNameSelector();
            }
        }
        
        /// <summary>
        /// Function object from an edge group to the strings of its Sources list, in the same
        /// order; an empty Sources list gives an empty result.
        /// </summary>
        [Serializable]
        internal sealed class EdgeGroupSources : FSharpFunc<IrEdgeGroup, FSharpList<string>> {
            [DebuggerNonUserCode()]
            internal EdgeGroupSources() {
            }
            
            /// <summary>
            /// Builds a new list and leaves edge.Sources untouched.
            /// </summary>
            public override FSharpList<string> Invoke(IrEdgeGroup edge) {
                return ListModule.Map<Melronor.Core.EndpointItem, string>(MilsEngine.EndpointItemNameSelector.Instance, edge.Sources);
            }
            
            /// <summary>
            /// Holds no captured state, so one shared instance serves every call.
            /// </summary>
            internal static readonly EdgeGroupSources Instance;
            
            static EdgeGroupSources() {
                MilsEngine.EdgeGroupSources.Instance = new EdgeGroupSources();
            }
        }
        
        /// <summary>
        /// Predicate that is true for an endpoint whose Role is anything other than
        /// EndpointRole.ExitRole.
        /// </summary>
        [Serializable]
        internal sealed class NotExitRolePredicate : FSharpFunc<EndpointItem, bool> {
            [DebuggerNonUserCode()]
            internal NotExitRolePredicate() {
            }
            
            /// <summary>
            /// Roles are compared with F# generic structural equality rather than reference
            /// identity, so an equal role value built elsewhere still counts as the exit role.
            /// </summary>
            public override bool Invoke(EndpointItem target) {
                Melronor.Core.EndpointRole role = target.Role;
                Melronor.Core.EndpointRole exitRole = Melronor.Core.EndpointRole.ExitRole;
                return !role.Equals(exitRole, LanguagePrimitives.GenericEqualityComparer);
            }
            
            internal static readonly NotExitRolePredicate Instance;
            
            static NotExitRolePredicate() {
                MilsEngine.NotExitRolePredicate.Instance = new NotExitRolePredicate();
            }
        }
        
        /// <summary>
        /// Predicate over edge groups that keeps a group when it has at least one target outside
        /// the exit role.
        /// </summary>
        [Serializable]
        internal sealed class EdgeGroupTargetFilter : FSharpFunc<IrEdgeGroup, bool> {
            [DebuggerNonUserCode()]
            internal EdgeGroupTargetFilter() {
            }
            
            /// <summary>
            /// ListModule.Exists stops at the first target that passes NotExitRolePredicate. An
            /// empty Targets list gives false, and so does a list whose targets are all exit roles.
            /// With targets [exit, other], it returns true on the second item.
            /// </summary>
            public override bool Invoke(IrEdgeGroup edge) {
                return ListModule.Exists<Melronor.Core.EndpointItem>(MilsEngine.NotExitRolePredicate.Instance, edge.Targets);
            }
            
            internal static readonly EdgeGroupTargetFilter Instance;
            
            static EdgeGroupTargetFilter() {
                MilsEngine.EdgeGroupTargetFilter.Instance = new EdgeGroupTargetFilter();
            }
        }
        
        /// <summary>
        /// Predicate that captures one MilsCall and matches call specs whose CallId equals that
        /// call's identifier.
        /// </summary>
        [Serializable]
        internal sealed class CallIdMatcher : FSharpFunc<IrCallSpec, bool> {
            public MilsCall call;

            [DebuggerNonUserCode()]
            internal CallIdMatcher(MilsCall call) {
                this.call = call;
            }
            
            /// <summary>
            /// The static string.Equals compares ordinally and accepts nulls, so two null ids count
            /// as a match and one null id does not.
            /// </summary>
            public override bool Invoke(IrCallSpec cb) {
                return string.Equals(cb.CallId, this.call.identifier);
            }
        }
        
        /// <summary>
        /// Predicate that matches a call spec only when both its CallIndex and its TargetWorkId
        /// agree with the captured values.
        /// </summary>
        [Serializable]
        internal sealed class CallIndexAndTargetMatcher : FSharpFunc<IrCallSpec, bool> {
            public MilsCall call;
            /// <summary>
            /// Position to compare against IrCallSpec.CallIndex, fixed when the matcher is built.
            /// </summary>
            public int idx;

            [DebuggerNonUserCode()]
            internal CallIndexAndTargetMatcher(MilsCall call, int idx) {
                this.call = call;
                this.idx = idx;
            }
            
            /// <summary>
            /// The index is checked first, and the string comparison runs only when the index
            /// matches. With idx 2 and a CallIndex of 3, the result is false whatever the names
            /// are.
            /// </summary>
            public override bool Invoke(IrCallSpec cb) {
                if ((cb.CallIndex == this.idx)) {
                    return string.Equals(cb.TargetWorkId, this.call.targetName);
                }
                else {
                    return false;
                }
            }
        }
        
        /// <summary>
        /// Looser matcher than CallIndexAndTargetMatcher: it compares only TargetWorkId with the
        /// captured call's targetName and ignores the index.
        /// </summary>
        [Serializable]
        internal sealed class CallSpecFilter : FSharpFunc<IrCallSpec, bool> {
            public MilsCall call;

            [DebuggerNonUserCode()]
            internal CallSpecFilter(MilsCall call) {
                this.call = call;
            }
            
            public override bool Invoke(IrCallSpec cb) {
                return string.Equals(cb.TargetWorkId, this.call.targetName);
            }
        }
        
        /// <summary>
        /// The last stage of the six-argument chain. It holds a one-string function and returns
        /// that function's result for the final argument.
        /// </summary>
        [Serializable]
        internal sealed class ApplyStringFunc : FSharpFunc<string, string> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode()]
            internal ApplyStringFunc(FSharpFunc<string, string> inner) {
                this.Inner = inner;
            }
            
            public override string Invoke(string arg) {
                return this.Inner.Invoke(arg);
            }
        }
        
        /// <summary>
        /// Chain stage that takes two more strings. Applying it to one string yields an
        /// ApplyStringFunc that waits for the last one.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncCurry1 : FSharpFunc<string, FSharpFunc<string, string>> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode()]
            internal StringFuncCurry1(FSharpFunc<string, FSharpFunc<string, string>> inner) {
                this.Inner = inner;
            }
            
            /// <summary>
            /// The wrapped function is applied straight away, so each argument is consumed in
            /// order, one call per stage.
            /// </summary>
            public override FSharpFunc<string, string> Invoke(string arg) {
                FSharpFunc<string, string> next = this.Inner.Invoke(arg);
                return new MilsEngine.ApplyStringFunc(next);
            }
        }
        
        /// <summary>
        /// Chain stage that takes three more strings. Each Invoke peels off one argument and hands
        /// the rest to StringFuncCurry1.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncCurry2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode()]
            internal StringFuncCurry2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
                this.Inner = inner;
            }
            
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
                FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(arg);
                return new MilsEngine.StringFuncCurry1(next);
            }
        }
        
        /// <summary>
        /// Chain stage that takes four more strings and passes on to StringFuncCurry2.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncCurry3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;

            [DebuggerNonUserCode()]
            internal StringFuncCurry3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner) {
                this.Inner = inner;
            }
            
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg) {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = this.Inner.Invoke(arg);
                return new MilsEngine.StringFuncCurry2(next);
            }
        }
        
        /// <summary>
        /// Chain stage that takes five more strings and passes on to StringFuncCurry3.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncCurry4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;

            [DebuggerNonUserCode()]
            internal StringFuncCurry4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner) {
                this.Inner = inner;
            }
            
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg) {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = this.Inner.Invoke(arg);
                return new MilsEngine.StringFuncCurry3(next);
            }
        }
        
        /// <summary>
        /// Entry point of a chain that feeds six strings, one at a time, to a curried inner
        /// function and returns its string result. The stages are: this class, StringFuncCurry4,
        /// StringFuncCurry3, StringFuncCurry2, StringFuncCurry1, then ApplyStringFunc for the sixth
        /// string.
        /// </summary>
        [Serializable]
        internal sealed class ArithmeticFaultFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;

            [DebuggerNonUserCode()]
            internal ArithmeticFaultFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner) {
                this.Inner = inner;
            }
            
            /// <summary>
            /// The first argument goes to Inner here. The partially applied remainder is wrapped so
            /// that the next argument goes through StringFuncCurry4.
            /// </summary>
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg) {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> next = this.Inner.Invoke(arg);
                return new MilsEngine.StringFuncCurry4(next);
            }
        }
        
        /// <summary>
        /// The last stage of the three-argument chain that starts at GuardInputFormatter. It
        /// applies the held function to the third string.
        /// </summary>
        [Serializable]
        internal sealed class ApplyStringFunc2 : FSharpFunc<string, string> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;

            [DebuggerNonUserCode()]
            internal ApplyStringFunc2(FSharpFunc<string, string> inner) {
                this.Inner = inner;
            }
            
            public override string Invoke(string arg) {
                return this.Inner.Invoke(arg);
            }
        }
        
        /// <summary>
        /// Middle stage of the three-argument chain. It applies the second string and wraps what is
        /// left in ApplyStringFunc2.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncPartial2 : FSharpFunc<string, FSharpFunc<string, string>> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;

            [DebuggerNonUserCode()]
            internal StringFuncPartial2(FSharpFunc<string, FSharpFunc<string, string>> inner) {
                this.Inner = inner;
            }
            
            public override FSharpFunc<string, string> Invoke(string arg) {
                FSharpFunc<string, string> next = this.Inner.Invoke(arg);
                return new MilsEngine.ApplyStringFunc2(next);
            }
        }
        
        /// <summary>
        /// Entry point of a chain that feeds three strings to a curried inner function. The stages
        /// are this class, StringFuncPartial2, then ApplyStringFunc2.
        /// </summary>
        [Serializable]
        internal sealed class GuardInputFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;

            [DebuggerNonUserCode()]
            internal GuardInputFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
                this.Inner = inner;
            }
            
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg) {
                FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(arg);
                return new MilsEngine.StringFuncPartial2(next);
            }
        }

        /// <summary>
        /// Immutable record of token settings: an enabled flag, a default token map, token maps
        /// keyed by an integer spec id, a work-id-to-integer map, and lists of source names keyed
        /// by target. Two contexts are equal when all five fields are structurally equal.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
        internal sealed class MilsTokenContext : IEquatable<MilsTokenContext>, global::System.Collections.IStructuralEquatable, IComparable<MilsTokenContext>, IComparable, global::System.Collections.IStructuralComparable {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool EnabledValue;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpMap<string, ScalarValue> DefaultTokenMapValue;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpMap<int, FSharpMap<string, ScalarValue>> BySpecIdValue;
            /// <summary>
            /// Maps a work id string to an integer. This file does not read the map.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpMap<string, int> CmdSpecByWorkIdValue;
            /// <summary>
            /// For each target name, the list of source names recorded for it. List order is part
            /// of equality.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal FSharpMap<string, FSharpList<string>> IncomingTransferSourcesByTargetValue;
            
            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal bool Enabled {
                [DebuggerNonUserCode()]
                get {
                    return this.EnabledValue;
                }
            }
            
            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal FSharpMap<string, ScalarValue> DefaultTokenMap {
                [DebuggerNonUserCode()]
                get {
                    return this.DefaultTokenMapValue;
                }
            }
            
            [CompilationMapping(SourceConstructFlags.Field, 2)]
            internal FSharpMap<int, FSharpMap<string, ScalarValue>> BySpecId {
                [DebuggerNonUserCode()]
                get {
                    return this.BySpecIdValue;
                }
            }
            
            [CompilationMapping(SourceConstructFlags.Field, 3)]
            internal FSharpMap<string, int> CmdSpecByWorkId {
                [DebuggerNonUserCode()]
                get {
                    return this.CmdSpecByWorkIdValue;
                }
            }
            
            [CompilationMapping(SourceConstructFlags.Field, 4)]
            internal FSharpMap<string, FSharpList<string>> IncomingTransferSourcesByTarget {
                [DebuggerNonUserCode()]
                get {
                    return this.IncomingTransferSourcesByTargetValue;
                }
            }

            /// <summary>
            /// The dependency attribute keeps this type's fields and properties from being trimmed
            /// away. Reflection-based printing such as %+A in ToString depends on them.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Runtime.MilsEngine.MilsTokenContext))]
            internal MilsTokenContext(bool enabled, FSharpMap<string, ScalarValue> defaultTokenMap, FSharpMap<int, FSharpMap<string, ScalarValue>> bySpecId, FSharpMap<string, int> cmdSpecByWorkId, FSharpMap<string, FSharpList<string>> incomingTransferSourcesByTarget) {
                this.EnabledValue = enabled;
                this.DefaultTokenMapValue = defaultTokenMap;
                this.BySpecIdValue = bySpecId;
                this.CmdSpecByWorkIdValue = cmdSpecByWorkId;
                this.IncomingTransferSourcesByTargetValue = incomingTransferSourcesByTarget;
            }
            
            public override string ToString() {
                // Uses the %+A format, which prints the record with its field names and nested map
                // contents.
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<global::Melronor.Runtime.MilsEngine.MilsTokenContext, string>>(new PrintfFormat<FSharpFunc<global::Melronor.Runtime.MilsEngine.MilsTokenContext, string>, Unit, string, string, global::Melronor.Runtime.MilsEngine.MilsTokenContext>("%+A")).Invoke(this);
            }
            
            /// <summary>
            /// A null reference sorts before any context, and two nulls compare as 0. Otherwise the
            /// ordering comes from hxr.
            /// </summary>
            public int CompareTo(MilsTokenContext obj) {
                return this == null? obj == null? 0: -1: obj == null? 1: global::Melronor.Runtime.MilsEngine.hxr(this, obj, null);
            }
            
            public int CompareTo(object obj) {
                // Casts before comparing, so passing a non-context object throws
                // InvalidCastException rather than returning a value.
                return this.CompareTo((MilsTokenContext) obj);
            }
            
            /// <summary>
            /// Same null ordering as CompareTo(MilsTokenContext), but the comparer passed in goes
            /// to hxs so that nested values use it.
            /// </summary>
            public int CompareTo(object obj, global::System.Collections.IComparer comp) {
                MilsTokenContext other = (MilsTokenContext) obj;
                return this == null? 
                obj == null? 
                0: 
                -1: 
 (MilsTokenContext) obj == null? 
1: 
                global::Melronor.Runtime.MilsEngine.hxs(comp, this, other, null);
            }
            
            /// <summary>
            /// Folds the five field hashes in reverse declaration order, so Enabled is mixed in
            /// last. Each step computes hash = -1640531527 + fieldHash + (hash &lt;&lt; 6) + (hash
            /// &gt;&gt; 2).
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp) {
                if (this == null) {
                    return 0;
                }
                int hash = 0;
                // Worked first step: hash starts at 0, so both shift terms are 0. A field hash of
                // 5 gives -1640531522.
                hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, FSharpList<string>>>(comp, this.IncomingTransferSourcesByTargetValue) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, int>>(comp, this.CmdSpecByWorkIdValue) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<int, FSharpMap<string, ScalarValue>>>(comp, this.BySpecIdValue) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, ScalarValue>>(comp, this.DefaultTokenMapValue) + ((hash << 6) + (hash >> 2)));
                // The flag adds 1 for true and 0 for false.
                hash = -1640531527 + ((this.EnabledValue? 1: 0) + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            
            public sealed override int GetHashCode() {
                // Hashes with the same generic comparer that Equals(object) relies on, so equal
                // contexts get equal hashes, as dictionary keys require.
                return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }
            
            /// <summary>
            /// Compares the cheap boolean first and stops at the first unequal field, so the maps
            /// are compared only when Enabled matches. The supplied comparer decides how nested
            /// values compare.
            /// </summary>
            internal bool Equals(MilsTokenContext obj, global::System.Collections.IEqualityComparer comp) {
                return this == null? obj == null: obj == null? false: this.EnabledValue == obj.EnabledValue && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, ScalarValue>>(comp, this.DefaultTokenMapValue, obj.DefaultTokenMapValue) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<int, FSharpMap<string, ScalarValue>>>(comp, this.BySpecIdValue, obj.BySpecIdValue) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, int>>(comp, this.CmdSpecByWorkIdValue, obj.CmdSpecByWorkIdValue) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, FSharpList<string>>>(comp, this.IncomingTransferSourcesByTargetValue, obj.IncomingTransferSourcesByTargetValue);
            }
            
            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp) {
                // The as cast yields null for any other type, so comparing with an unrelated
                // object or null returns false instead of throwing.
                MilsTokenContext other = obj as MilsTokenContext;
                return other == null? 
false: 
                this.Equals(other, comp);
            }
            
            /// <summary>
            /// Uses the ER form of generic equality, under which NaN equals itself. That keeps
            /// equality reflexive, in line with hashing.
            /// </summary>
            public bool Equals(MilsTokenContext obj) {
                return this == null? obj == null: obj == null? false: this.EnabledValue == obj.EnabledValue && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, ScalarValue>>(this.DefaultTokenMapValue, obj.DefaultTokenMapValue) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<int, FSharpMap<string, ScalarValue>>>(this.BySpecIdValue, obj.BySpecIdValue) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, int>>(this.CmdSpecByWorkIdValue, obj.CmdSpecByWorkIdValue) && global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, FSharpList<string>>>(this.IncomingTransferSourcesByTargetValue, obj.IncomingTransferSourcesByTargetValue);
            }
            
            public sealed override bool Equals(object obj) {
                MilsTokenContext other = obj as MilsTokenContext;
                return other == null? 
false: 
                this.Equals(other);
            }
        }
        
        /// <summary>
        /// Two-argument function object that captures a guard environment. For an index and a
        /// product schema, it returns the index plus one together with that product's initial field
        /// map.
        /// </summary>
        [Serializable]
        internal sealed class ProductInitialGuardMapper : OptimizedClosures.FSharpFunc<int, IrProductSchema, Tuple<int, FSharpMap<string, ScalarValue>>> {
            public GuardEnvironment guardEnv;

            [DebuggerNonUserCode()]
            internal ProductInitialGuardMapper(GuardEnvironment guardEnv) {
                this.guardEnv = guardEnv;
            }
            
            /// <summary>
            /// The key is shifted to one-based: index 0 gives key 1 and index 2 gives key 3. The
            /// pair has the same shape as an entry of MilsTokenContext.BySpecId.
            /// </summary>
            public override Tuple<int, FSharpMap<string, ScalarValue>> Invoke(int idx, IrProductSchema prod) {
                // The map comes from ClosedInitialGuard.productFieldInitialMap and depends only on
                // the captured guardEnv and the product's Name, not on the index.
                return new Tuple<int, FSharpMap<string, ScalarValue>>((idx + 1), ClosedInitialGuard.productFieldInitialMap(this.guardEnv, prod.Name));
            }
        }
        
        /// <summary>
        /// Projection that keeps the second string of a pair and drops the first. One shared
        /// Instance is used because it holds no state.
        /// </summary>
        [Serializable]
        internal sealed class PairSelector : FSharpFunc<Tuple<string, string>, string> {
            [DebuggerNonUserCode()]
            internal PairSelector() {
            }
            
            public override string Invoke(Tuple<string, string> tupledArg) {
                return tupledArg.Item2;
            }
            
            internal static readonly PairSelector Instance;
            
            static PairSelector() {
                MilsEngine.PairSelector.Instance = new PairSelector();
            }
        }
        
        [Serializable]
        internal sealed partial class DistinctGroupsByKey : FSharpFunc<Tuple<string, FSharpList<Tuple<string, string>>>, Tuple<string, FSharpList<string>>> {
            /// <summary>
            /// Function object that turns a key with a list of string pairs into the same key with
            /// a list of strings. Its Invoke is defined in another part of this partial class.
            /// </summary>
            [DebuggerNonUserCode()]
            internal DistinctGroupsByKey() {
            }
        }
    }
}
