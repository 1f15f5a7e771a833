/*
 * Turns parsed guard expressions into key/value requirements (Conjunct) and checks them against
 * request and run data, and holds small function objects plus the BehaviorResult record used by
 * HostIntake. ExprToConjunct maps each guard Expr part to a Needs (a key and the JSON value it
 * must equal) or to the Opaque marker when the shape is not recognised. ConjunctEvaluator then
 * looks each Needs key up through RequestOrRunValue and yields a three-way answer: Some true, Some
 * false, or None when the value is unknown or the part is opaque. IsSomeTrue and IsSomeTrueOption
 * reduce that answer to a plain bool. The remaining FSharpFunc classes are key selectors and row
 * or name matchers, each carrying its inputs in fields set by its constructor and read by Invoke.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;

namespace Melronor.Host;

public static partial class HostIntake
{
    internal abstract partial class Conjunct : global::System.IEquatable<Melronor.Host.HostIntake.Conjunct>, global::System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// Structural equality over the two Conjunct cases: the tags must agree first, and only two
        /// Needs values compare their payloads.
        /// </summary>
        public bool Equals(Melronor.Host.HostIntake.Conjunct obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    // Each side is reduced to a tag, 1 for _Opaque and 0 otherwise, so an _Opaque
                    // never equals a Needs, whatever the Needs holds.
                    int item1 = (this is Melronor.Host.HostIntake.Conjunct._Opaque) ? 1 : 0;
                    int item2 = (obj is Melronor.Host.HostIntake.Conjunct._Opaque) ? 1 : 0;
                    if (item1 == item2)
                    {
                        if (this is Melronor.Host.HostIntake.Conjunct.Needs needs && obj is Melronor.Host.HostIntake.Conjunct.Needs objB)
                        {
                            // Keys are compared with ordinal String.Equals, and the value is
                            // compared only when the keys match. For example, Needs("door", true)
                            // and Needs("door", false) share a key but differ on the value, so the
                            // result is false.
                            return global::System.String.Equals(needs._key, objB._key)
                                ? LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(needs._value, objB._value)
                                : false;
                        }
                        // Reached when the tags match but the pair is not two Needs, such as two
                        // _Opaque instances, which have no payload and so are equal.
                        return true;
                    }
                    return false;
                }
                return false;
            }
            // A null obj is unequal to any instance.
            return obj == null;
        }

        public sealed override bool Equals(object obj)
        {
            // A null or non-Conjunct argument yields false, so comparing with other types never
            // throws.
            return obj is Melronor.Host.HostIntake.Conjunct other ? Equals(other) : false;
        }

        /// <summary>
        /// The debugger shows this case through NeedsDebugView, which exposes key and value in
        /// place of the hidden backing fields.
        /// </summary>
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(Melronor.Host.HostIntake.Conjunct.NeedsDebugView))]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Serializable]
        internal class Needs : Melronor.Host.HostIntake.Conjunct
        {
            /// <summary>
            /// Set only by the constructor and compared with ordinal equality in Equals, so the
            /// key's casing and exact spelling matter when it is matched.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly string _key;

            /// <summary>
            /// The JSON value the key must equal. ExprToConjunct fills it with true, false, a
            /// negated boolean or a literal's node, and ConjunctEvaluator compares it with
            /// jsonEquals.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal readonly JsonNode _value;

            /// <summary>
            /// DynamicDependency keeps Conjunct's fields and properties from being trimmed away,
            /// since they are reached only through reflection or the debugger.
            /// </summary>
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
                | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
                | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
                | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(Melronor.Host.HostIntake.Conjunct))]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal Needs(string _key, JsonNode _value)
            {
                this._key = _key;
                this._value = _value;
            }

            /// <summary>
            /// The CompilationMapping index 0 marks key as the first payload field of this case,
            /// and index 1 on value marks the second.
            /// </summary>
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
            internal string key
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get { return _key; }
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1)]
            internal JsonNode value
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get { return _value; }
            }
        }

        /// <summary>
        /// The payload-free case that stands for a guard part with no recognised shape.
        /// ConjunctEvaluator treats it as unknown (None).
        /// </summary>
        [global::System.Diagnostics.DebuggerTypeProxyAttribute(typeof(Melronor.Host.HostIntake.Conjunct.OpaqueDebugView))]
        [global::System.Runtime.CompilerServices.SpecialName]
        [global::System.Serializable]
        internal class _Opaque : Melronor.Host.HostIntake.Conjunct
        {
            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
                | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
                | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
                | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(Melronor.Host.HostIntake.Conjunct))]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            internal _Opaque()
            : base()
            {
            }
        }

        /// <summary>
        /// The debugger proxy for Needs: it wraps the instance and shows key and value as public
        /// properties.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        internal class NeedsDebugView
        {
            /// <summary>
            /// Hidden from the debugger so only the key and value properties appear, not the
            /// wrapped object.
            /// </summary>
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Melronor.Host.HostIntake.Conjunct.Needs _obj;

            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
                | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
                | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
                | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(Melronor.Host.HostIntake.Conjunct))]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public NeedsDebugView(Melronor.Host.HostIntake.Conjunct.Needs obj)
            {
                _obj = obj;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 0)]
            public string key
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get => _obj._key;
            }

            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0, 1)]
            public JsonNode value
            {
                [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
                get => _obj._value;
            }
        }

        /// <summary>
        /// The debugger proxy for _Opaque. It has no properties of its own because the case carries
        /// no data.
        /// </summary>
        [global::System.Runtime.CompilerServices.SpecialName]
        internal class OpaqueDebugView
        {
            [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
            internal Melronor.Host.HostIntake.Conjunct._Opaque _obj;

            [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
                global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
                | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
                | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
                | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(Melronor.Host.HostIntake.Conjunct))]
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            public OpaqueDebugView(Melronor.Host.HostIntake.Conjunct._Opaque obj)
            {
                _obj = obj;
            }
        }
    }

    /// <summary>
    /// Projects a guard Segment to its Name. It captures nothing, so the single shared Instance can
    /// serve every call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SegmentNameSelector : FSharpFunc<Melronor.Core.GuardExpressions.Segment, string>
    {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal SegmentNameSelector()
        {
        }

        public override string Invoke(Melronor.Core.GuardExpressions.Segment s)
        {
            return s.Name;
        }

        /// <summary>
        /// This closure holds no state, so one shared instance is enough.
        /// </summary>
        internal static readonly Melronor.Host.HostIntake.SegmentNameSelector Instance = new Melronor.Host.HostIntake.SegmentNameSelector();
    }

    /// <summary>
    /// Converts one guard expression part into a Conjunct, qualifying each reference with the
    /// captured system name through ConjunctFromReference.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ExprToConjunct : FSharpFunc<Melronor.Core.GuardExpressions.Expr, Melronor.Host.HostIntake.Conjunct>
    {
        /// <summary>
        /// The system name passed to every ConjunctFromReference call made by this instance.
        /// </summary>
        public string system;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ExprToConjunct(string system)
        {
            this.system = system;
        }

        /// <summary>
        /// Recognises five shapes: a bare reference, ref = literal, literal = ref, NOT ref, and NOT
        /// applied to ref = boolean literal (with the literal on either side). Any other shape,
        /// including ref = ref, comparisons with operators other than "=", or NOT (ref = 5), yields
        /// Opaque.
        /// </summary>
        public override Melronor.Host.HostIntake.Conjunct Invoke(Melronor.Core.GuardExpressions.Expr part)
        {
            // A bare reference such as `ready` counts as requiring that key to be JSON true.
            if (part is Melronor.Core.GuardExpressions.Expr.Ref refExpr)
            {
                return Melronor.Host.HostIntake.ConjunctFromReference(
                    system,
                    refExpr.Item,
                    JsonValue.Create(true));
            }

            // Item2 holds the operator text, and the match is an exact ordinal "=". Item3 and
            // Item4 hold the left and right operands.
            if (part is Melronor.Core.GuardExpressions.Expr.Binary binary && global::System.String.Equals(binary.Item2, "="))
            {
                // For ref = literal, the literal's Value (Item2) is turned into a JsonNode by
                // literalNode, and the key must equal it.
                if (binary.Item3 is Melronor.Core.GuardExpressions.Expr.Ref leftRef
                    && binary.Item4 is Melronor.Core.GuardExpressions.Expr.Literal rightLiteral)
                {
                    return Melronor.Host.HostIntake.ConjunctFromReference(
                        system,
                        leftRef.Item,
                        Melronor.Host.HostIntake.literalNode(rightLiteral.Item2));
                }
                // The mirrored form literal = ref gives the same Needs as ref = literal, so `3 =
                // mode` and `mode = 3` produce equal conjuncts.
                if (binary.Item3 is Melronor.Core.GuardExpressions.Expr.Literal leftLiteral
                    && binary.Item4 is Melronor.Core.GuardExpressions.Expr.Ref rightRef)
                {
                    return Melronor.Host.HostIntake.ConjunctFromReference(
                        system,
                        rightRef.Item,
                        Melronor.Host.HostIntake.literalNode(leftLiteral.Item2));
                }
            }

            // Only the exact operator text "NOT" is recognised. Any other unary operator falls
            // through to Opaque.
            if (part is Melronor.Core.GuardExpressions.Expr.Unary unary && global::System.String.Equals(unary.Item2, "NOT"))
            {
                // NOT ref requires the key to be JSON false, which mirrors the bare-reference
                // case.
                if (unary.Item3 is Melronor.Core.GuardExpressions.Expr.Ref negatedRef)
                {
                    return Melronor.Host.HostIntake.ConjunctFromReference(
                        system,
                        negatedRef.Item,
                        JsonValue.Create(false));
                }
                // A negated equality is folded into a positive requirement only when the literal
                // is a boolean, because only then does the opposite value exist.
                if (unary.Item3 is Melronor.Core.GuardExpressions.Expr.Binary negated && global::System.String.Equals(negated.Item2, "="))
                {
                    // Example: NOT (door = true) becomes Needs on door with the value false. A
                    // non-boolean literal here fails the pattern and ends at Opaque.
                    if (negated.Item3 is Melronor.Core.GuardExpressions.Expr.Ref negatedLeftRef
                        && negated.Item4 is Melronor.Core.GuardExpressions.Expr.Literal negatedRightLiteral
                        && negatedRightLiteral.Item2 is Melronor.Core.GuardExpressions.Value.Boolean rightFlag)
                    {
                        return Melronor.Host.HostIntake.ConjunctFromReference(
                            system,
                            negatedLeftRef.Item,
                            JsonValue.Create(!rightFlag.Item));
                    }
                    // Same as the case above with the literal on the left: NOT (false = door)
                    // becomes Needs on door with the value true.
                    if (negated.Item3 is Melronor.Core.GuardExpressions.Expr.Literal negatedLeftLiteral
                        && negatedLeftLiteral.Item2 is Melronor.Core.GuardExpressions.Value.Boolean leftFlag
                        && negated.Item4 is Melronor.Core.GuardExpressions.Expr.Ref negatedRightRef)
                    {
                        return Melronor.Host.HostIntake.ConjunctFromReference(
                            system,
                            negatedRightRef.Item,
                            JsonValue.Create(!leftFlag.Item));
                    }
                }
            }
            // Every shape not matched above ends here, so unknown syntax is recorded as not
            // evaluable rather than raising an error.
            return Melronor.Host.HostIntake.Conjunct.Opaque;
        }
    }

    /// <summary>
    /// An identity function over an optional string: Invoke returns its argument unchanged, with
    /// None staying None. The single shared Instance is used.
    /// </summary>
    [global::System.Serializable]
    internal sealed class GuardTextOption : FSharpFunc<FSharpOption<string>, FSharpOption<string>>
    {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal GuardTextOption()
        {
        }
        public override FSharpOption<string> Invoke(FSharpOption<string> x)
        {
            return x;
        }

        internal static readonly Melronor.Host.HostIntake.GuardTextOption Instance = new GuardTextOption();
    }

    /// <summary>
    /// Projects an interlock spec to its Expr text.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InterlockExprSelector : FSharpFunc<Melronor.Ir.IrInterlockSpec, string>
    {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal InterlockExprSelector()
        {
        }

        public override string Invoke(Melronor.Ir.IrInterlockSpec i)
        {
            return i.Expr;
        }

        internal static readonly Melronor.Host.HostIntake.InterlockExprSelector Instance = new InterlockExprSelector();
    }

    /// <summary>
    /// A predicate over (name, node) pairs that normalises the name with plainKey before comparing
    /// it ordinally with the captured key.
    /// </summary>
    [global::System.Serializable]
    internal sealed class MatchesKeyPair : FSharpFunc<Tuple<string, JsonNode>, bool>
    {
        public string key;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal MatchesKeyPair(string key)
        {
            this.key = key;
        }

        public override bool Invoke(Tuple<string, JsonNode> tupledArg)
        {
            // Only the pair's name goes through plainKey. The captured key is compared as given,
            // so it must already be in plain form to match.
            if (global::System.String.Equals(Melronor.Host.HostIntake.plainKey(tupledArg.Item1), this.key))
            {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Evaluates one Conjunct against the captured request and run. The result is Some true or Some
    /// false when the value is known, and None when it is not.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConjunctEvaluator : FSharpFunc<Melronor.Host.HostIntake.Conjunct, FSharpOption<bool>>
    {
        /// <summary>
        /// The optional request object, passed through to RequestOrRunValue together with run for
        /// every key lookup.
        /// </summary>
        public FSharpOption<JsonObject> request;

        public Melronor.Host.HostIntake.RunView run;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal ConjunctEvaluator(FSharpOption<JsonObject> request, Melronor.Host.HostIntake.RunView run)
        {
            this.request = request;
            this.run = run;
        }

        public override FSharpOption<bool> Invoke(Melronor.Host.HostIntake.Conjunct part)
        {
            // An opaque part gives None (null is how FSharpOption represents None), so callers see
            // it as unknown, not as false.
            if ((part is Melronor.Host.HostIntake.Conjunct._Opaque))
            {
                return null;
            }

            // Any part that is not _Opaque is cast to Needs, so the only cases this evaluator
            // handles are the two defined above.
            Melronor.Host.HostIntake.Conjunct.Needs needs = (Melronor.Host.HostIntake.Conjunct.Needs)part;
            JsonNode clause = needs._value;
            string key = needs._key;
            // Resolves the key against the request and the run together. A None result means
            // neither source supplies a value.
            FSharpOption<JsonNode> have = Melronor.Host.HostIntake.RequestOrRunValue(this.request, this.run, key);

            if (have != null)
            {
                FSharpOption<JsonNode> option = have;
                JsonNode js = option.Value;
                // A known value is compared with the required JSON through jsonEquals. For
                // example, a run value false for a Needs(door, true) gives Some false.
                return FSharpOption<bool>.Some(Melronor.Host.HostIntake.jsonEquals(js, clause));
            }
            // A missing value gives None, keeping unknown apart from a failed match.
            return null;
        }
    }

    /// <summary>
    /// Reduces a three-way answer to a bool: only Some true gives true, while Some false and None
    /// both give false.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IsSomeTrue : FSharpFunc<FSharpOption<bool>, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IsSomeTrue()
        {
        }

        /// <summary>
        /// Uses F# generic equality, so a None argument compares as unequal to Some true instead of
        /// throwing.
        /// </summary>
        public override bool Invoke(FSharpOption<bool> t)
        {
            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(t, FSharpOption<bool>.Some(true));
        }

        internal static readonly Melronor.Host.HostIntake.IsSomeTrue Instance = new IsSomeTrue();
    }

    /// <summary>
    /// Pairs each work item with its Id as (Id, work), a shape suited to building a lookup keyed by
    /// Id.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkKeyPairer : FSharpFunc<Melronor.Ir.IrWork, Tuple<string, Melronor.Ir.IrWork>>
    {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal WorkKeyPairer()
        {
        }

        public override Tuple<string, Melronor.Ir.IrWork> Invoke(Melronor.Ir.IrWork w)
        {
            return new Tuple<string, Melronor.Ir.IrWork>(w.Id, w);
        }

        internal static readonly Melronor.Host.HostIntake.WorkKeyPairer Instance = new WorkKeyPairer();
    }

    /// <summary>
    /// Captures the run, the request and the system name so a sequence of guard texts can each be
    /// judged by guardTruth.
    /// </summary>
    [global::System.Serializable]
    internal sealed class GuardTruthEvaluator : FSharpFunc<string, FSharpOption<bool>>
    {
        public Melronor.Host.HostIntake.RunView run;

        public FSharpOption<JsonObject> request;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        public string system;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal GuardTruthEvaluator(Melronor.Host.HostIntake.RunView run, FSharpOption<JsonObject> request, string system)
        {
            this.run = run;
            this.request = request;
            this.system = system;
        }

        /// <summary>
        /// Forwards in guardTruth's parameter order (request, run, system, text), which differs
        /// from the order this constructor takes them.
        /// </summary>
        public override FSharpOption<bool> Invoke(string text)
        {
            return Melronor.Host.HostIntake.guardTruth(this.request, this.run, this.system, text);
        }
    }

    /// <summary>
    /// Behaves the same as IsSomeTrue: true only for Some true.
    /// </summary>
    [global::System.Serializable]
    internal sealed class IsSomeTrueOption : FSharpFunc<FSharpOption<bool>, bool>
    {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal IsSomeTrueOption()
        {
        }

        public override bool Invoke(FSharpOption<bool> t)
        {
            return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(t, FSharpOption<bool>.Some(true));
        }

        internal static readonly Melronor.Host.HostIntake.IsSomeTrueOption Instance = new IsSomeTrueOption();
    }

    /// <summary>
    /// Builds the same (Id, work) pair as WorkKeyPairer.
    /// </summary>
    [global::System.Serializable]
    internal sealed class WorkIdPairer : FSharpFunc<Melronor.Ir.IrWork, Tuple<string, Melronor.Ir.IrWork>>
    {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal WorkIdPairer()
        {
        }

        public override Tuple<string, Melronor.Ir.IrWork> Invoke(Melronor.Ir.IrWork w)
        {
            return new Tuple<string, Melronor.Ir.IrWork>(w.Id, w);
        }

        internal static readonly Melronor.Host.HostIntake.WorkIdPairer Instance = new WorkIdPairer();
    }

    /// <summary>
    /// A predicate over (name, node) pairs that compares the raw name ordinally with the key.
    /// Unlike MatchesKeyPair, it applies no plainKey step.
    /// </summary>
    [global::System.Serializable]
    internal sealed class KeyOnlyMatcher : FSharpFunc<Tuple<string, JsonNode>, bool>
    {
        public string key;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal KeyOnlyMatcher(string key)
        {
            this.key = key;
        }

        public override bool Invoke(Tuple<string, JsonNode> tupledArg)
        {
            return global::System.String.Equals(tupledArg.Item1, this.key);
        }
    }

    /// <summary>
    /// Keys each row for lookup. Token rows get "token." plus their name, and other rows take the
    /// key from entityKey.
    /// </summary>
    [global::System.Serializable]
    internal sealed class RowKeyPairer : FSharpFunc<Melronor.Host.HostIntake.Row, Tuple<string, Melronor.Host.HostIntake.Row>>
    {
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal RowKeyPairer()
        {
        }

        public override Tuple<string, Melronor.Host.HostIntake.Row> Invoke(Melronor.Host.HostIntake.Row row)
        {
            // Example: a row with kind "token" and name "lock" gets the key "token.lock". A row of
            // any other kind, or one with no kind, goes to entityKey.
            string key = global::System.String.Equals(Melronor.Host.HostIntake.ReadString(row, "kind"), "token")
                ? ("token." + Melronor.Host.HostIntake.ReadString(row, "name"))
                : Melronor.Host.HostIntake.entityKey(row);
            return new Tuple<string, Melronor.Host.HostIntake.Row>(key, row);
        }

        internal static readonly Melronor.Host.HostIntake.RowKeyPairer Instance = new RowKeyPairer();
    }

    /// <summary>
    /// Matches rows whose "of" field names the init entry for the captured key, with a looser
    /// suffix match for token keys.
    /// </summary>
    [global::System.Serializable]
    internal sealed class InitRowMatcher : FSharpFunc<Melronor.Host.HostIntake.Row, bool>
    {
        public string key;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal InitRowMatcher(string key)
        {
            this.key = key;
        }

        public override bool Invoke(Melronor.Host.HostIntake.Row a)
        {
            // The "of" value is read once and used for both the exact test and the suffix test.
            string of = Melronor.Host.HostIntake.ReadString(a, "of");
            // Exact form: key "valve" matches a row whose "of" is "valve.init".
            if (global::System.String.Equals(of, this.key + ".init"))
            {
                return true;
            }
            // Token keys also match an init row under any owner: for key "token.lock",
            // Substring(6) drops the six-character "token." prefix, so "cell.lock.init" ends with
            // ".lock.init" and matches.
            if (this.key.StartsWith("token.", global::System.StringComparison.Ordinal))
            {
                return of.EndsWith("." + this.key.Substring(6) + ".init", global::System.StringComparison.Ordinal);
            }
            return false;
        }
    }

    /// <summary>
    /// Matches rows whose "of" field is exactly the key followed by ".init" or ".addr".
    /// </summary>
    [global::System.Serializable]
    internal sealed class InitOrAddrRowMatcher : FSharpFunc<Melronor.Host.HostIntake.Row, bool>
    {
        public string key;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal InitOrAddrRowMatcher(string key)
        {
            this.key = key;
        }

        public override bool Invoke(Melronor.Host.HostIntake.Row u)
        {
            if (global::System.String.Equals(Melronor.Host.HostIntake.ReadString(u, "of"), this.key + ".init"))
            {
                return true;
            }
            // The ".addr" test is reached only when the ".init" test fails. Key "pump" matches
            // "pump.init" or "pump.addr" but not "pump.run".
            return global::System.String.Equals(Melronor.Host.HostIntake.ReadString(u, "of"), this.key + ".addr");
        }
    }

    /// <summary>
    /// Tests whether a name, normalised by plainKey, equals the captured key. It serves as the
    /// predicate for the assumed-input scan in SignalRowFilter.
    /// </summary>
    [global::System.Serializable]
    internal sealed class PlainNameMatcher : FSharpFunc<string, bool>
    {
        public string key;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal PlainNameMatcher(string key)
        {
            this.key = key;
        }

        public override bool Invoke(string name)
        {
            return global::System.String.Equals(Melronor.Host.HostIntake.plainKey(name), this.key);
        }
    }

    /// <summary>
    /// Keeps a (key, node) pair when the key is assumed or listed for the sheet and its signal
    /// rows, or when it appears among the run's assumed inputs.
    /// </summary>
    [global::System.Serializable]
    internal sealed class SignalRowFilter : FSharpFunc<Tuple<string, JsonNode>, bool>
    {
        public Melronor.Host.HostIntake.Sheet sheet;

        public Melronor.Host.HostIntake.RunView run;

        public FSharpMap<string, Melronor.Host.HostIntake.Row> signalRows;

        [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
        internal SignalRowFilter(Melronor.Host.HostIntake.Sheet sheet, Melronor.Host.HostIntake.RunView run, FSharpMap<string, Melronor.Host.HostIntake.Row> signalRows)
        {
            this.sheet = sheet;
            this.run = run;
            this.signalRows = signalRows;
        }

        public override bool Invoke(Tuple<string, JsonNode> tupledArg)
        {
            string key = tupledArg.Item1;
            // The run's AssumedInputs2 list is scanned only when IsAssumedOrListed is false.
            // There, each assumed name is normalised with plainKey while the pair's key is used as
            // given.
            return (Melronor.Host.HostIntake.IsAssumedOrListed(this.sheet, this.signalRows, key)
                    ? true
                    : ListModule.Exists(new PlainNameMatcher(key), this.run.AssumedInputs2));
        }
    }

    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed partial class BehaviorResult : global::System.IEquatable<Melronor.Host.HostIntake.BehaviorResult>, global::System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// The backing field names differ from the public properties: Findings2 is
        /// BehaviorFindings, Total is CheckedWorks, Mismatches2 is Mismatches, Passed is
        /// HeldByGuard and Metadata is Makespan.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<Melronor.Host.HostIntake.Finding> Findings2;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int Total;

        /// <summary>
        /// Each mismatch is a (string, int, int) triple, exposed unchanged through the Mismatches
        /// property.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpList<Tuple<string, int, int>> Mismatches2;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal bool Passed;

        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal FSharpOption<JsonObject> Metadata;

        /// <summary>
        /// The CompilationMapping index (0 to 4) records each property's position in the record,
        /// which F# reflection and the "%+A" printer in ToString follow.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public FSharpList<Melronor.Host.HostIntake.Finding> BehaviorFindings
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get => Findings2;
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public int CheckedWorks
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get => Total;
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public FSharpList<Tuple<string, int, int>> Mismatches
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get => Mismatches2;
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public bool HeldByGuard
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get => Passed;
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public FSharpOption<JsonObject> Makespan
        {
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute]
            get => Metadata;
        }

        /// <summary>
        /// Stores the five arguments in their backing fields in the order given. Nothing here
        /// validates them, so null lists or options are accepted as passed.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(
            global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties
            | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(Melronor.Host.HostIntake.BehaviorResult))]
        public BehaviorResult(
            FSharpList<Melronor.Host.HostIntake.Finding> behaviorFindings,
            int checkedWorks,
            FSharpList<Tuple<string, int, int>> mismatches,
            bool heldByGuard,
            FSharpOption<JsonObject> makespan)
        {
            this.Findings2 = behaviorFindings;
            this.Total = checkedWorks;
            this.Mismatches2 = mismatches;
            this.Passed = heldByGuard;
            this.Metadata = makespan;
        }

        /// <summary>
        /// Formats the record with F#'s "%+A" structured printer, so the output lists the fields by
        /// name in their record order.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString(
                new global::Microsoft.FSharp.Core.PrintfFormat<
                    global::Microsoft.FSharp.Core.FSharpFunc<Melronor.Host.HostIntake.BehaviorResult, string>,
                    global::Microsoft.FSharp.Core.Unit,
                    string,
                    string,
                    Melronor.Host.HostIntake.BehaviorResult>("%+A"))
                .Invoke(this);
        }

        /// <summary>
        /// Combines the fields in reverse record order, starting with Makespan and ending with
        /// BehaviorFindings. The comparer is passed to the list and option hashes so nested values
        /// hash consistently.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                // On the first step num is 0, so both shifts contribute 0 and the result is the
                // constant plus Metadata's hash. Each later step mixes the running value through
                // (num << 6) + (num >> 2).
                num =
                    -1640531527 +
                    (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, Metadata) +
                    ((num << 6) + (num >> 2)));
                // HeldByGuard contributes 1 or 0, so two results that differ only in that flag
                // still hash differently after mixing.
                num = -1640531527 + ((Passed ? 1 : 0) + ((num << 6) + (num >> 2)));
                num = -1640531527 + (Mismatches2.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                // CheckedWorks is added as a raw int. The sums wrap on overflow because C#
                // arithmetic is unchecked by default.
                num = -1640531527 + (Total + ((num << 6) + (num >> 2)));
                num = -1640531527 + (Findings2.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                // Reordering these steps would change every hash value, though not whether equal
                // records hash alike.
                return num;
            }
            return 0;
        }
    }
}
