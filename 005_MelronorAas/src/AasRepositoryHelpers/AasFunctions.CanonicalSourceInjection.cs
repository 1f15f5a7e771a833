/*
 * Holds the F# function objects behind the repository helpers: curried adapters that take one
 * argument at a time and wrap the rest, predicates and key selectors over shell and submodel
 * documents, and transforms that add canonical DSL source text to a SequenceControlData submodel.
 * CanonicalSourceInjector builds a CanonicalDslSource property and hands it to
 * AppendControlArtifactsCollection. ControlArtifactsInjector rewrites ControlArtifacts collections
 * through InsertIntoArtifactGroup and reports each rewrite through an FSharpRef flag it shares
 * with whoever created it. The JSON helpers turn stored (key, raw JSON) values into parsed
 * objects, some paired with a strong ETag, and map parse failures to None. Stateless classes
 * expose a static Instance so one object can serve every use.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace AasRepositoryHelpers
{
    internal static partial class AasFunctions
    {
        /// <summary>
        /// Takes the first string of a seven-argument curried function (string, int, int, int,
        /// string, double, int, giving string) and returns the rest wrapped in TripleIntStage, so
        /// every further application goes through that stage's Invoke.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ArgumentThreadingFunction : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>>
        {
            /// <summary>
            /// The curried function this stage feeds; it is hidden from the debugger's variable
            /// view.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>> InnerFunction;


            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ArgumentThreadingFunction(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>> innerFunction) {
                this.InnerFunction = innerFunction;
            }
            public override Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>> Invoke(string arg) {
                // Applying the inner function to the first argument alone yields a function that
                // still waits for the three ints, the string, the double and the int.
                Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>> next = this.InnerFunction.Invoke(arg);
                return new TripleIntStage(next);
            }
        }

        /// <summary>
        /// Outermost adapter of an eight-argument chain. It consumes the leading string and returns
        /// an ArgumentThreadingFunction, which consumes the next string and hands off to
        /// TripleIntStage. A full call therefore passes through SecondArgumentBinder,
        /// ArgumentThreadingFunction and TripleIntStage in that order.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SecondArgumentBinder : Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>>>
        {
            /// <summary>
            /// The curried function that receives the leading string.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>>> InnerFunction;


            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SecondArgumentBinder(Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>>> innerFunction) {
                this.InnerFunction = innerFunction;
            }
            public override Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>> Invoke(string arg) {
                Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, Microsoft.FSharp.Core.FSharpFunc<double, Microsoft.FSharp.Core.FSharpFunc<int, string>>>>>>> next = this.InnerFunction.Invoke(arg);
                // The partial result has exactly the type ArgumentThreadingFunction wraps, so the
                // chain keeps its argument order.
                return new ArgumentThreadingFunction(next);
            }
        }

        /// <summary>
        /// Final link of a two-argument curried chain: it applies the wrapped function to the last
        /// string and returns that result unchanged.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringPassthroughFunction : Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;


            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringPassthroughFunction(Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) {
                this.InnerFunction = innerFunction;
            }
            public override string Invoke(string arg) {
                return this.InnerFunction.Invoke(arg);
            }
        }

        /// <summary>
        /// Consumes the int of an (int, string) to string curried function and wraps the partial
        /// result in StringPassthroughFunction. For example, Invoke(3) followed by Invoke("a")
        /// gives the same string as the inner function applied to 3 and then "a".
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntToStringBinder : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;


            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntToStringBinder(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) {
                this.InnerFunction = innerFunction;
            }
            public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int arg) {
                // The partial application is kept as a function of the remaining string argument.
                Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.InnerFunction.Invoke(arg);
                return new StringPassthroughFunction(next);
            }
        }

        /// <summary>
        /// Predicate that accepts a submodel document only when both its id and its semantic id
        /// contain non-whitespace text.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SubmodelHasValueFilter : Microsoft.FSharp.Core.FSharpFunc<Melronor.Aas.AasSubmodelDoc, bool>
        {

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SubmodelHasValueFilter() {
            }
            public override bool Invoke(Melronor.Aas.AasSubmodelDoc s) {
                bool result;
                // A null, empty or whitespace id rejects the document at once, so the semantic id
                // is checked only when the id is usable. For example, id "sm1" with semantic id "
                // " gives false, and "sm1" with "urn:x" gives true.
                if (string.IsNullOrWhiteSpace(s.idValue)) {
                    result = false;
                } else
                    result = !string.IsNullOrWhiteSpace(s.semanticIdValue);
                return result;
            }

            /// <summary>
            /// The predicate holds no state, so this one instance can be shared.
            /// </summary>
            internal static readonly SubmodelHasValueFilter Instance = new SubmodelHasValueFilter();
        }

        /// <summary>
        /// Predicate that is false only for a node whose IdShort is exactly CanonicalDslSource,
        /// which is the IdShort that CanonicalSourceInjector gives the property it creates. The
        /// comparison is ordinal and case-sensitive, so "canonicaldslsource" still returns true.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ExcludeCanonicalSourceFilter : Microsoft.FSharp.Core.FSharpFunc<Melronor.Aas.AasElementNode, bool>
        {

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ExcludeCanonicalSourceFilter() {
            }
            public override bool Invoke(Melronor.Aas.AasElementNode n) {
                return !string.Equals(n.IdShort, "CanonicalDslSource");
            }

            internal static readonly ExcludeCanonicalSourceFilter Instance = new ExcludeCanonicalSourceFilter();
        }

        /// <summary>
        /// Predicate that is true when a node's IdShort is a member of the captured set. Membership
        /// is an exact, case-sensitive match.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ArtifactNameMatcher : Microsoft.FSharp.Core.FSharpFunc<Melronor.Aas.AasElementNode, bool>
        {
            /// <summary>
            /// Set of IdShort values captured when the predicate is built; every call reads it and
            /// nothing here changes it.
            /// </summary>
            public Microsoft.FSharp.Collections.FSharpSet<string> insertBeforeSet;


            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ArtifactNameMatcher(Microsoft.FSharp.Collections.FSharpSet<string> insertBeforeSet) {
                this.insertBeforeSet = insertBeforeSet;
            }
            public override bool Invoke(Melronor.Aas.AasElementNode n) {
                return global::Microsoft.FSharp.Collections.SetModule.Contains<string>(n.IdShort, this.insertBeforeSet);
            }
        }

        /// <summary>
        /// Node mapper that rewrites each ControlArtifacts collection, plain (tag 7, AasSmc) or
        /// qualified (tag 8, AasSmcQual), by passing srcNode and the collection's children to
        /// InsertIntoArtifactGroup. Every other node comes back as the same instance. Only the node
        /// handed in is examined; its descendants are not searched.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ControlArtifactsInjector : Microsoft.FSharp.Core.FSharpFunc<Melronor.Aas.AasElementNode, Melronor.Aas.AasElementNode>
        {
            /// <summary>
            /// The node that goes into every matching collection.
            /// </summary>
            public Melronor.Aas.AasElementNode srcNode;
            /// <summary>
            /// Shared mutable cell that is set to true whenever a collection is rewritten and never
            /// reset here. Mapping a whole list sets it once or many times, so the creator can read
            /// it afterwards to learn whether any ControlArtifacts group was found.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpRef<bool> injected;


            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ControlArtifactsInjector(Melronor.Aas.AasElementNode srcNode, Microsoft.FSharp.Core.FSharpRef<bool> injected) {
                this.srcNode = srcNode;
                this.injected = injected;
            }
            public override Melronor.Aas.AasElementNode Invoke(Melronor.Aas.AasElementNode node) {
                Melronor.Aas.AasElementNode result;
                int tag;
                var current = node;
                // The union tag selects the case, and the casts below rely on 7 meaning AasSmc and
                // 8 meaning AasSmcQual.
                tag = current.Tag;
                if (tag == 7) {
                    var group = (Melronor.Aas.AasElementNode.AasSmc)node;
                    Microsoft.FSharp.Core.FSharpOption<string> groupLabel;
                    Microsoft.FSharp.Collections.FSharpList<Melronor.Aas.AasElementNode> groupChildren;
                    // Ordinal, case-sensitive match on the collection's IdShort, so a group named
                    // "controlArtifacts" is left as it is.
                    if (string.Equals(group._idShort, "ControlArtifacts")) {
                        groupLabel = group._displayLabel;
                        groupChildren = group._children;
                        // Sets the flag before building the replacement. The new collection keeps
                        // the IdShort and the display label, and takes its children list from
                        // InsertIntoArtifactGroup.
                        result = ((Func<Melronor.Aas.AasElementNode>)(() => {
                            injected.contents = true;
                            return Melronor.Aas.AasElementNode.NewAasSmc("ControlArtifacts", groupLabel, (InsertIntoArtifactGroup(srcNode, groupChildren)));
                        }))();
                    } else {
                        result = node;
                    }
                } else if (tag == 8) {
                    var qualifiedGroup = (Melronor.Aas.AasElementNode.AasSmcQual)node;
                    Microsoft.FSharp.Core.FSharpOption<string> qualifiedLabel;
                    Microsoft.FSharp.Collections.FSharpList<Melronor.Aas.AasElementNode> qualifiedChildren;
                    Microsoft.FSharp.Collections.FSharpList<Tuple<string, string, string>> quals;
                    // Same as the plain case, except that the qualifier list is carried over
                    // unchanged into the new qualified collection.
                    if (string.Equals(qualifiedGroup._idShort, "ControlArtifacts")) {
                        qualifiedLabel = qualifiedGroup._displayLabel;
                        qualifiedChildren = qualifiedGroup._children;
                        quals = qualifiedGroup._qualifiers;
                        result = ((Func<Melronor.Aas.AasElementNode>)(() => {
                            injected.contents = true;
                            return Melronor.Aas.AasElementNode.NewAasSmcQual("ControlArtifacts", qualifiedLabel, quals, (InsertIntoArtifactGroup(srcNode, qualifiedChildren)));
                        }))();
                    } else {
                        result = node;
                    }
                } else
                    result = node;
                return result;
            }
        }

        /// <summary>
        /// Submodel transform that adds the canonical DSL source, when there is one, to a
        /// SequenceControlData submodel. Any other submodel, or a candidate without usable source
        /// text, comes back as the same instance.
        /// </summary>
        [global::System.Serializable]
        internal sealed class CanonicalSourceInjector : Microsoft.FSharp.Core.FSharpFunc<Melronor.Aas.AasSubmodelDoc, Melronor.Aas.AasSubmodelDoc>
        {
            /// <summary>
            /// Captured source text. None (null at runtime) or whitespace-only text means nothing
            /// is added.
            /// </summary>
            public Microsoft.FSharp.Core.FSharpOption<string> canonicalSrcOpt;


            [global::System.Diagnostics.DebuggerNonUserCode]
            internal CanonicalSourceInjector(Microsoft.FSharp.Core.FSharpOption<string> canonicalSrcOpt) {
                this.canonicalSrcOpt = canonicalSrcOpt;
            }
            public override Melronor.Aas.AasSubmodelDoc Invoke(Melronor.Aas.AasSubmodelDoc sm) {
                // Only submodels whose IdShort is exactly SequenceControlData (ordinal,
                // case-sensitive) are considered.
                if (string.Equals(sm.idShortValue, "SequenceControlData")) {
                    bool isCandidate;
                    // An id containing ":system:" marks a candidate with no further check, so
                    // hasControlArtifacts runs only for other ids. For example, "urn:x:system:7"
                    // qualifies at once, while "urn:x:7" qualifies only if hasControlArtifacts
                    // returns true.
                    if (sm.idValue.Contains(":system:")) {
                        isCandidate = true;
                    } else
                        isCandidate = Melronor.Aas.AasType2Model.hasControlArtifacts(sm);
                    bool hasSource;
                    if (isCandidate) {
                        // F# represents None as null, so this test guards the Value read below.
                        // Some("  ") still gives false.
                        if (canonicalSrcOpt != null) {
                            var canonicalVal = canonicalSrcOpt.Value;
                            hasSource = (!string.IsNullOrWhiteSpace(canonicalVal));
                        } else
                            hasSource = (false);
                    } else
                        hasSource = (false);
                    Melronor.Aas.AasSubmodelDoc result;
                    if (hasSource == true) {
                        // Reading Value cannot hit None here, because hasSource is true only when
                        // the option was Some with non-blank text.
                        string canonicalSrc = canonicalSrcOpt.Value;
                        // Copies every field unchanged except the structured elements.
                        // AppendControlArtifactsCollection rebuilds those around a new xs:string
                        // property named CanonicalDslSource, with display name "Canonical DSL
                        // Source" and the source text as its value. The flat elementsValue list is
                        // left as it was.
                        result = new Melronor.Aas.AasSubmodelDoc((sm).idValue, (sm).idShortValue, (sm).displayNameValue, (sm).semanticIdValue, (sm).summaryValue, (sm).elementsValue, (AppendControlArtifactsCollection(Melronor.Aas.AasElementNode.
                        NewAasProp("CanonicalDslSource", new Microsoft.FSharp.Core.FSharpOption<string>("Canonical DSL Source"), Melronor.Aas.AasValueType.XsString, canonicalSrc, true), (sm).structuredElementsValue)));
                    } else
                        result = sm;
                    return result;
                } else
                    return sm;
            }
        }

        /// <summary>
        /// Three-argument map folder that adds each key and value to the accumulator. Map.Add
        /// replaces an existing key, so a repeated key keeps the last value folded in. For example,
        /// folding ("a","1") and then ("a","2") leaves "a" mapped to "2".
        /// </summary>
        [global::System.Serializable]
        internal sealed class MapAccumulator : Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<Microsoft.FSharp.Collections.FSharpMap<string, string>, string, string, Microsoft.FSharp.Collections.FSharpMap<string, string>>
        {

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal MapAccumulator() {
            }
            public override Microsoft.FSharp.Collections.FSharpMap<string, string> Invoke(Microsoft.FSharp.Collections.FSharpMap<string, string> acc, string k, string v) {
                // Returns a new map and leaves the incoming accumulator unchanged, so folds can
                // share earlier states.
                return acc.Add(k, v);
            }

            internal static readonly MapAccumulator Instance = new MapAccumulator();
        }

        /// <summary>
        /// Returns the first item of a string pair. In pairs built by ShellToCanonicalPairMapper,
        /// that item is the shell id.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TupleFirstSelector : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string>, string>
        {

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TupleFirstSelector() {
            }
            public override string Invoke(global::System.Tuple<string, string> tupledArg) {
                string key = tupledArg.Item1;
                return key;
            }

            internal static readonly TupleFirstSelector Instance = new TupleFirstSelector();
        }

        /// <summary>
        /// Pairs a shell's id with the canonical raw JSON that the repository produces from the
        /// shell's IDTA JSON form.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ShellToCanonicalPairMapper : Microsoft.FSharp.Core.FSharpFunc<Melronor.Aas.AasShellDoc, global::System.Tuple<string, string>>
        {
            /// <summary>
            /// Repository whose toCanonicalRawJson is called. No constructor here sets it, so it
            /// must be assigned before Invoke runs.
            /// </summary>
            public Melronor.Aas.TriPlaneAasRepository @this;
            public override global::System.Tuple<string, string> Invoke(Melronor.Aas.AasShellDoc s) {
                // The shell goes through shellToIdtaJson first, and its result is what
                // toCanonicalRawJson normalises.
                return new global::System.Tuple<string, string>((s).idValue, @this.toCanonicalRawJson((Melronor.Aas.AasType2Model.shellToIdtaJson(s))));
            }
        }

        /// <summary>
        /// Key selector that returns a shell's id.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ShellIdSelector2 : Microsoft.FSharp.Core.FSharpFunc<Melronor.Aas.AasShellDoc, string>
        {

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ShellIdSelector2() {
            }
            public override string Invoke(Melronor.Aas.AasShellDoc s) {
                return (s).idValue;
            }

            internal static readonly ShellIdSelector2 Instance = new ShellIdSelector2();
        }

        /// <summary>
        /// Key selector that returns a submodel's id.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SubmodelIdSelector2 : Microsoft.FSharp.Core.FSharpFunc<Melronor.Aas.AasSubmodelDoc, string>
        {

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SubmodelIdSelector2() {
            }
            public override string Invoke(Melronor.Aas.AasSubmodelDoc s) {
                return (s).idValue;
            }

            internal static readonly SubmodelIdSelector2 Instance = new SubmodelIdSelector2();
        }

        /// <summary>
        /// Returns the first item of a string pair and ignores the second.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TupleKeySelector : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string>, string>
        {

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TupleKeySelector() {
            }
            public override string Invoke(global::System.Tuple<string, string> tupledArg) {
                string key = tupledArg.Item1;
                return key;
            }

            internal static readonly TupleKeySelector Instance = new TupleKeySelector();
        }

        /// <summary>
        /// Returns a shell's id.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ShellIdExtractor : Microsoft.FSharp.Core.FSharpFunc<Melronor.Aas.AasShellDoc, string>
        {

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ShellIdExtractor() {
            }
            public override string Invoke(Melronor.Aas.AasShellDoc s) {
                return (s).idValue;
            }

            internal static readonly ShellIdExtractor Instance = new ShellIdExtractor();
        }

        /// <summary>
        /// Returns a submodel's id.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SubmodelIdExtractor : Microsoft.FSharp.Core.FSharpFunc<Melronor.Aas.AasSubmodelDoc, string>
        {

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SubmodelIdExtractor() {
            }
            public override string Invoke(Melronor.Aas.AasSubmodelDoc sm) {
                return (sm).idValue;
            }

            internal static readonly SubmodelIdExtractor Instance = new SubmodelIdExtractor();
        }

        /// <summary>
        /// Parses the second item of a (key, JSON text) pair as a JSON object and ignores the key.
        /// </summary>
        [global::System.Serializable]
        internal sealed class TryParseJsonObject : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string>, Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>>
        {

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal TryParseJsonObject() {
            }
            public override Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> Invoke(global::System.Tuple<string, string> tupledArg) {
                string wire = tupledArg.Item2;
                Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject> result;
                // Any exception gives None. That covers malformed JSON, a top-level value that is
                // not an object (AsObject throws), and the literal null, which parses to null and
                // then fails on AsObject.
                try {
                    // Default JsonDocumentOptions reject comments and trailing commas and keep the
                    // default nesting depth limit.
                    result = new Microsoft.FSharp.Core.FSharpOption<global::System.Text.Json.Nodes.JsonObject>(global::System.Text.Json.Nodes.JsonNode.Parse(wire, default(System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>), new global::System.Text.Json.JsonDocumentOptions()).AsObject());
                } catch (System.Exception) {
                    result = null;
                }
                return result;
            }

            internal static readonly TryParseJsonObject Instance = new TryParseJsonObject();
        }

        /// <summary>
        /// Last stage of an (int, string) to string chain built by IntArgumentWrapper; it forwards
        /// the string to the wrapped function.
        /// </summary>
        [global::System.Serializable]
        internal sealed class StringArgumentWrapper : Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;


            [global::System.Diagnostics.DebuggerNonUserCode]
            internal StringArgumentWrapper(Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) {
                this.InnerFunction = innerFunction;
            }
            public override string Invoke(string ws) {
                return this.InnerFunction.Invoke(ws);
            }
        }

        /// <summary>
        /// Consumes the int and wraps the partial function in StringArgumentWrapper, with the same
        /// two-step pattern as IntToStringBinder.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntArgumentWrapper : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;


            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntArgumentWrapper(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) {
                this.InnerFunction = innerFunction;
            }
            public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int arg) {
                // The remaining one-argument function is what StringArgumentWrapper forwards to.
                Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.InnerFunction.Invoke(arg);
                return new StringArgumentWrapper(next);
            }
        }

        /// <summary>
        /// Forwarding final stage that IntArgumentBinder creates; it returns the wrapped function's
        /// result for the given string.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SecondStringWrapper : Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;


            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SecondStringWrapper(Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) {
                this.InnerFunction = innerFunction;
            }
            public override string Invoke(string arg) {
                return this.InnerFunction.Invoke(arg);
            }
        }

        /// <summary>
        /// Consumes the int of an (int, string) to string function and wraps the rest in
        /// SecondStringWrapper.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntArgumentBinder : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;


            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntArgumentBinder(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) {
                this.InnerFunction = innerFunction;
            }
            public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int arg) {
                Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.InnerFunction.Invoke(arg);
                return new SecondStringWrapper(next);
            }
        }

        /// <summary>
        /// Forwarding final stage that IntBinderWithString creates.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ThirdStringWrapper : Microsoft.FSharp.Core.FSharpFunc<string, string>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<string, string> InnerFunction;


            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ThirdStringWrapper(Microsoft.FSharp.Core.FSharpFunc<string, string> innerFunction) {
                this.InnerFunction = innerFunction;
            }
            public override string Invoke(string arg) {
                return this.InnerFunction.Invoke(arg);
            }
        }

        /// <summary>
        /// Consumes the int of an (int, string) to string function and wraps the rest in
        /// ThirdStringWrapper.
        /// </summary>
        [global::System.Serializable]
        internal sealed class IntBinderWithString : Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>>
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            public Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> InnerFunction;


            [global::System.Diagnostics.DebuggerNonUserCode]
            internal IntBinderWithString(Microsoft.FSharp.Core.FSharpFunc<int, Microsoft.FSharp.Core.FSharpFunc<string, string>> innerFunction) {
                this.InnerFunction = innerFunction;
            }
            public override Microsoft.FSharp.Core.FSharpFunc<string, string> Invoke(int arg) {
                Microsoft.FSharp.Core.FSharpFunc<string, string> next = this.InnerFunction.Invoke(arg);
                return new ThirdStringWrapper(next);
            }
        }

        /// <summary>
        /// Predicate that is true for every shell whose id differs from the captured shell's id, so
        /// filtering with it drops every entry that shares that id. The comparison is ordinal and
        /// case-sensitive.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ShellChangedFilter : Microsoft.FSharp.Core.FSharpFunc<Melronor.Aas.AasShellDoc, bool>
        {
            /// <summary>
            /// The shell whose id is excluded.
            /// </summary>
            public Melronor.Aas.AasShellDoc parsed;


            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ShellChangedFilter(Melronor.Aas.AasShellDoc parsed) {
                this.parsed = parsed;
            }
            public override bool Invoke(Melronor.Aas.AasShellDoc s) {
                // Ids that differ only by case count as different, so those entries are kept.
                return !string.Equals((s).idValue, (this.parsed).idValue);
            }
        }

        /// <summary>
        /// Predicate that is true for every submodel whose id differs from the captured submodel's
        /// id, so filtering drops all entries with that id.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SubmodelChangedFilter : Microsoft.FSharp.Core.FSharpFunc<Melronor.Aas.AasSubmodelDoc, bool>
        {
            /// <summary>
            /// The submodel whose id is excluded.
            /// </summary>
            public Melronor.Aas.AasSubmodelDoc parsed;


            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SubmodelChangedFilter(Melronor.Aas.AasSubmodelDoc parsed) {
                this.parsed = parsed;
            }
            public override bool Invoke(Melronor.Aas.AasSubmodelDoc s) {
                return !string.Equals((s).idValue, (this.parsed).idValue);
            }
        }

        /// <summary>
        /// Returns the first item of a string pair.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PairLeftSelector2 : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string>, string>
        {

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PairLeftSelector2() {
            }
            public override string Invoke(global::System.Tuple<string, string> tupledArg) {
                string key = tupledArg.Item1;
                return key;
            }

            internal static readonly PairLeftSelector2 Instance = new PairLeftSelector2();
        }

        /// <summary>
        /// Returns the first item of a string pair.
        /// </summary>
        [global::System.Serializable]
        internal sealed class PairHeadSelector : Microsoft.FSharp.Core.FSharpFunc<global::System.Tuple<string, string>, string>
        {

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal PairHeadSelector() {
            }
            public override string Invoke(global::System.Tuple<string, string> tupledArg) {
                string key = tupledArg.Item1;
                return key;
            }

            internal static readonly PairHeadSelector Instance = new PairHeadSelector();
        }

        /// <summary>
        /// Key selector that returns a shell's id.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ShellKeySelector : Microsoft.FSharp.Core.FSharpFunc<Melronor.Aas.AasShellDoc, string>
        {

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal ShellKeySelector() {
            }
            public override string Invoke(Melronor.Aas.AasShellDoc s) {
                return (s).idValue;
            }

            internal static readonly ShellKeySelector Instance = new ShellKeySelector();
        }

        /// <summary>
        /// Key selector that returns a submodel's id.
        /// </summary>
        [global::System.Serializable]
        internal sealed class SubmodelKeySelector : Microsoft.FSharp.Core.FSharpFunc<Melronor.Aas.AasSubmodelDoc, string>
        {

            [global::System.Diagnostics.DebuggerNonUserCode]
            internal SubmodelKeySelector() {
            }
            public override string Invoke(Melronor.Aas.AasSubmodelDoc s) {
                return (s).idValue;
            }

            internal static readonly SubmodelKeySelector Instance = new SubmodelKeySelector();
        }

        /// <summary>
        /// Turns a stored key/value entry into its parsed JSON object paired with the repository's
        /// strong ETag for the same raw text. The key is not used.
        /// </summary>
        [global::System.Serializable]
        internal sealed class JsonEtagParser : Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, string>, Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<global::System.Text.Json.Nodes.JsonObject, string>>>
        {
            /// <summary>
            /// Repository that supplies makeStrongEtag.
            /// </summary>
            public Melronor.Aas.TriPlaneAasRepository Repository;


            [global::System.Diagnostics.DebuggerNonUserCode]
            internal JsonEtagParser(Melronor.Aas.TriPlaneAasRepository repository) {
                this.Repository = repository;
            }
            public override Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<global::System.Text.Json.Nodes.JsonObject, string>> Invoke(global::System.Collections.Generic.KeyValuePair<string, string> kv) {
                Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<global::System.Text.Json.Nodes.JsonObject, string>> result;
                // Any exception gives None, whether it comes from parsing, from AsObject on a
                // non-object or null value, or from makeStrongEtag.
                try {
                    // The ETag is computed from the raw string kv.Value, not from the parsed
                    // object.
                    result = new Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<global::System.Text.Json.Nodes.JsonObject, string>>(new global::System.Tuple<global::System.Text.Json.Nodes.JsonObject, string>(global::System.Text.Json.Nodes.JsonNode.Parse(kv.Value, default(System.Nullable<global::System.Text.Json.Nodes.JsonNodeOptions>), new global::System.Text.Json.JsonDocumentOptions()).AsObject(), (Repository.makeStrongEtag(kv.Value))));
                } catch (System.Exception) {
                    result = null;
                }
                return result;
            }
        }

        [global::System.Serializable]
        internal sealed partial class EtagRepositoryHolder : Microsoft.FSharp.Core.FSharpFunc<global::System.Collections.Generic.KeyValuePair<string, string>, Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<global::System.Text.Json.Nodes.JsonObject, string>>>
        {
            /// <summary>
            /// Repository that supplies makeStrongEtag.
            /// </summary>
            public Melronor.Aas.TriPlaneAasRepository Repository;


            [global::System.Diagnostics.DebuggerNonUserCode]
            internal EtagRepositoryHolder(Melronor.Aas.TriPlaneAasRepository repository) {
                this.Repository = repository;
            }
            /// <summary>A stored (id, raw JSON) entry as the parsed object with its strong ETag; unparsable JSON gives None.</summary>
            public override Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<global::System.Text.Json.Nodes.JsonObject, string>> Invoke(global::System.Collections.Generic.KeyValuePair<string, string> kv)
            {
                // Only JsonException is caught here. Exceptions of other types, such as any thrown
                // by makeStrongEtag, reach the caller, whereas JsonEtagParser turns every
                // exception into None.
                try
                {
                    // A top-level value that is not an object, including JSON null, fails this
                    // type pattern and falls through to None without an exception.
                    if (global::System.Text.Json.Nodes.JsonNode.Parse(kv.Value) is global::System.Text.Json.Nodes.JsonObject o)
                    {
                        // The ETag comes from the raw kv.Value text, just as in JsonEtagParser.
                        return Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<global::System.Text.Json.Nodes.JsonObject, string>>.Some(global::System.Tuple.Create(o, this.Repository.makeStrongEtag(kv.Value)));
                    }
                }
                catch (global::System.Text.Json.JsonException)
                {
                }
                // Reached both for non-object JSON and after a caught JsonException; null stands
                // for None.
                return null;
            }
        }
    }
}
