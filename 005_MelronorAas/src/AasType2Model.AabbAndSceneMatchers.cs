/*
 * Supplies small F# function objects that find JSON properties regardless of key case, parse
 * numbers, and match works against scene JSON objects by id, system name, scene node id or target
 * system. The main path is SceneAabbKeyBuilder. For one work it scans candidate JSON objects,
 * first accepting id matches only and then id-or-system matches, takes an explicit swept AABB of
 * six doubles from the first accepting object and renders it as "Id:bounds". Wrapper chains split
 * multi-argument string functions into one-argument steps. Stateless helpers share one Instance;
 * the others keep one field captured at construction.
 */
namespace Melronor.Aas
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Diagnostics;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Collections;

    using SetModule = Microsoft.FSharp.Collections.SetModule;
    using ListModule = Microsoft.FSharp.Collections.ListModule;
    using SeqModule = Microsoft.FSharp.Collections.SeqModule;
    using PrintfModule = Microsoft.FSharp.Core.PrintfModule;

    public static partial class AasType2Model
    {
        internal sealed partial class CurriedIntFunc2 : FSharpFunc<int, FSharpFunc<int, string>>
        {
            /// <summary>
            /// Curried step over ints: applies the wrapped function to one int and hands the
            /// partially applied rest to IndexStringWrapper, so the string appears only after one
            /// more int argument.
            /// </summary>
            [DebuggerNonUserCode]
            internal CurriedIntFunc2(FSharpFunc<int, FSharpFunc<int, string>> inner)
            {
                this.Inner = inner;
            }
            public override FSharpFunc<int, string> Invoke(int arg40)
            {
                FSharpFunc<int, string> next = this.Inner.Invoke(arg40);
                return new IndexStringWrapper(next);
            }
        }
    
        /// <summary>
        /// Curried step with three int arguments still to come: invoking it with one int yields a
        /// CurriedIntFunc2 over the partially applied inner function.
        /// </summary>
        [Serializable]
        internal sealed class CurriedIntFunc3 : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Inner;
            [DebuggerNonUserCode]
            internal CurriedIntFunc3(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> inner)
            {
                this.Inner = inner;
            }
            public override FSharpFunc<int, FSharpFunc<int, string>> Invoke(int arg30)
            {
                FSharpFunc<int, FSharpFunc<int, string>> next = this.Inner.Invoke(arg30);
                return new CurriedIntFunc2(next);
            }
        }
    
        /// <summary>
        /// Four ints still to come. With CurriedStringFunc5 it forms the chain string → int → int →
        /// int → int → string, each Invoke taking one argument. Example:
        /// f.Invoke("x").Invoke(1).Invoke(2).Invoke(3).Invoke(4) produces text only at the last
        /// call; stopping earlier leaves a function.
        /// </summary>
        [Serializable]
        internal sealed class CurriedIntFunc4 : FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Inner;
            [DebuggerNonUserCode]
            internal CurriedIntFunc4(FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> inner)
            {
                this.Inner = inner;
            }
            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> Invoke(int arg20)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>> next = this.Inner.Invoke(arg20);
                return new CurriedIntFunc3(next);
            }
        }
    
        /// <summary>
        /// Head of the int chain: takes the string argument first and wraps the remainder in
        /// CurriedIntFunc4.
        /// </summary>
        [Serializable]
        internal sealed class CurriedStringFunc5 : FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> Inner;
            [DebuggerNonUserCode]
            internal CurriedStringFunc5(FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>>> inner)
            {
                this.Inner = inner;
            }
            public override FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> Invoke(string arg10)
            {
                FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, FSharpFunc<int, string>>>> next = this.Inner.Invoke(arg10);
                return new CurriedIntFunc4(next);
            }
        }
    
        /// <summary>
        /// Chooser for a key/value pair: Some(value) when the key equals name ignoring case and the
        /// value is non-null, otherwise None (null). Example: name "width" with pair ("Width", 3)
        /// gives Some(3), while ("Width", null) gives None, so a scan moves on to later pairs.
        /// </summary>
        [Serializable]
        internal sealed class JsonPropertyKeyMatcher : FSharpFunc<KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode>, FSharpOption<global::System.Text.Json.Nodes.JsonNode>>
        {
            public string name;
            [DebuggerNonUserCode]
            internal JsonPropertyKeyMatcher(string name)
            {
                this.name = name;
            }
            public override FSharpOption<global::System.Text.Json.Nodes.JsonNode> Invoke(KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode> kv)
            {
                if (string.Equals(kv.Key, this.name, StringComparison.OrdinalIgnoreCase))
                {
                    var value = kv.Value;
                    // The 0/1 flag only records whether the value is present; a JSON null value
                    // counts as absent.
                    var objektType = value != null ? 0 : 1;
                    if (objektType == 0)
                    {
                        return FSharpOption<global::System.Text.Json.Nodes.JsonNode>.Some(kv.Value);
                    }
                    return null;
                }
                return null;
            }
        }
    
        /// <summary>
        /// Looks up a property by name in the captured object and tolerates differences in key
        /// case.
        /// </summary>
        [Serializable]
        internal sealed class JsonObjectPropertyFinder : FSharpFunc<string, FSharpOption<global::System.Text.Json.Nodes.JsonNode>>
        {
            public global::System.Text.Json.Nodes.JsonObject obj;
            [DebuggerNonUserCode]
            internal JsonObjectPropertyFinder(global::System.Text.Json.Nodes.JsonObject obj)
            {
                this.obj = obj;
            }
            public override FSharpOption<global::System.Text.Json.Nodes.JsonNode> Invoke(string name)
            {
                global::System.Text.Json.Nodes.JsonNode found;
                // Fast path: a direct lookup that finds a non-null value returns it as is.
                if (this.obj.TryGetPropertyValue(name, out found))
                {
                    global::System.Text.Json.Nodes.JsonNode value = found;
                    var objektType = value != null ? 0 : 1;
                    if (objektType == 0)
                    {
                        return FSharpOption<global::System.Text.Json.Nodes.JsonNode>.Some(found);
                    }
                    // A key that exists but holds JSON null falls through to the scan, so a
                    // differently cased key with a real value can still win. For example, {"id":
                    // null, "ID": 7} with name "id" yields 7.
                    return SeqModule.TryPick<KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode>, global::System.Text.Json.Nodes.JsonNode>(new JsonPropertyKeyMatcher(name), this.obj);
                }
                // When the direct lookup misses, all properties are scanned in order and the first
                // case-insensitive key with a non-null value is taken; None if there is none.
                return SeqModule.TryPick<KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode>, global::System.Text.Json.Nodes.JsonNode>(new JsonPropertyKeyMatcher(name), this.obj);
            }
        }
    
        /// <summary>
        /// Turns a text token into Some(double), or None when the token is not a number.
        /// </summary>
        [Serializable]
        internal sealed class NumberTokenParser : FSharpFunc<string, FSharpOption<double>>
        {
            [DebuggerNonUserCode]
            internal NumberTokenParser()
            {
            }
            public override FSharpOption<double> Invoke(string tok)
            {
                double parsed;
                // Trim plus NumberStyles.Float accepts surrounding spaces, a leading sign, a
                // decimal point and an exponent, all read with invariant culture: " -1.5e2 " gives
                // Some(-150.0). Thousands separators are not allowed, so "1,5" gives None. The
                // token must be non-null because Trim is called on it.
                if (double.TryParse(tok.Trim(), global::System.Globalization.NumberStyles.Float, global::System.Globalization.CultureInfo.InvariantCulture, out parsed))
                {
                    return FSharpOption<double>.Some(parsed);
                }
                return null;
            }
            /// <summary>
            /// Holds no state, so one shared instance serves every caller.
            /// </summary>
            internal static readonly NumberTokenParser Instance = new NumberTokenParser();
        }
    
        /// <summary>
        /// Wraps tryGetFloatNode as an F# function value so collection helpers can take it; the
        /// result is exactly what that method returns for the node.
        /// </summary>
        [Serializable]
        internal sealed class FloatNodeReader : FSharpFunc<global::System.Text.Json.Nodes.JsonNode, FSharpOption<double>>
        {
            [DebuggerNonUserCode]
            internal FloatNodeReader()
            {
            }
            public override FSharpOption<double> Invoke(global::System.Text.Json.Nodes.JsonNode n)
            {
                return AasType2Model.tryGetFloatNode(n);
            }
            internal static readonly FloatNodeReader Instance = new FloatNodeReader();
        }
    
        /// <summary>
        /// Math.Abs as a function value: -2.5 gives 2.5, and NaN stays NaN.
        /// </summary>
        [Serializable]
        internal sealed class AbsoluteValue : FSharpFunc<double, double>
        {
            [DebuggerNonUserCode]
            internal AbsoluteValue()
            {
            }
            public override double Invoke(double value)
            {
                return Math.Abs(value);
            }
            internal static readonly AbsoluteValue Instance = new AbsoluteValue();
        }
    
        /// <summary>
        /// Identity on an optional six-double box: Some returns the same Some, and None stays None.
        /// </summary>
        [Serializable]
        internal sealed class AabbCandidateSelector : FSharpFunc<FSharpOption<Tuple<double, double, double, double, double, double>>, FSharpOption<Tuple<double, double, double, double, double, double>>>
        {
            [DebuggerNonUserCode]
            internal AabbCandidateSelector()
            {
            }
            public override FSharpOption<Tuple<double, double, double, double, double, double>> Invoke(FSharpOption<Tuple<double, double, double, double, double, double>> x)
            {
                return x;
            }
            internal static readonly AabbCandidateSelector Instance = new AabbCandidateSelector();
        }
    
        /// <summary>
        /// Last step of a six-string curried chain: passes the final string to the wrapped function
        /// and returns its result.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncWrapper6 : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
            [DebuggerNonUserCode]
            internal StringFuncWrapper6(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }
            public override string Invoke(string arg60)
            {
                return this.Inner.Invoke(arg60);
            }
        }
    
        /// <summary>
        /// Each wrapper in this chain applies one string to its inner function and wraps what
        /// remains in the next wrapper, down to StringFuncWrapper6.
        /// </summary>
        [Serializable]
        internal sealed class StringFuncWrapper5 : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;
            [DebuggerNonUserCode]
            internal StringFuncWrapper5(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }
            public override FSharpFunc<string, string> Invoke(string arg50)
            {
                FSharpFunc<string, string> next = this.Inner.Invoke(arg50);
                return new StringFuncWrapper6(next);
            }
        }
    
        [Serializable]
        internal sealed class StringFuncWrapper4 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Inner;
            [DebuggerNonUserCode]
            internal StringFuncWrapper4(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner)
            {
                this.Inner = inner;
            }
            public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg40)
            {
                FSharpFunc<string, FSharpFunc<string, string>> next = this.Inner.Invoke(arg40);
                return new StringFuncWrapper5(next);
            }
        }
    
        [Serializable]
        internal sealed class StringFuncWrapper3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Inner;
            [DebuggerNonUserCode]
            internal StringFuncWrapper3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> inner)
            {
                this.Inner = inner;
            }
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg30)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> next = this.Inner.Invoke(arg30);
                return new StringFuncWrapper4(next);
            }
        }
    
        [Serializable]
        internal sealed class StringFuncWrapper2 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Inner;
            [DebuggerNonUserCode]
            internal StringFuncWrapper2(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> inner)
            {
                this.Inner = inner;
            }
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> Invoke(string arg20)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> next = this.Inner.Invoke(arg20);
                return new StringFuncWrapper3(next);
            }
        }
    
        /// <summary>
        /// Entry of a curried function taking six strings in turn: BoundsFormatter →
        /// StringFuncWrapper2 → 3 → 4 → 5 → 6 → string. Six Invoke calls with strings a to f give
        /// the inner function's result for (a, b, c, d, e, f). Fewer calls give a function, not
        /// text.
        /// </summary>
        [Serializable]
        internal sealed class BoundsFormatter : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> Inner;
            [DebuggerNonUserCode]
            internal BoundsFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> inner)
            {
                this.Inner = inner;
            }
            public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> Invoke(string arg10)
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>> next = this.Inner.Invoke(arg10);
                return new StringFuncWrapper2(next);
            }
        }
    
        /// <summary>
        /// For the captured work, accepts a JSON object only when MatchesWorkById holds and then
        /// returns tryExtractExplicitSweptAabb(o); otherwise None. A non-matching object and a
        /// matching one without an extractable box both yield None, so a TryPick scan goes on to
        /// the next object.
        /// </summary>
        [Serializable]
        internal sealed class ExplicitSweptAabbExtractor : FSharpFunc<global::System.Text.Json.Nodes.JsonObject, FSharpOption<Tuple<double, double, double, double, double, double>>>
        {
            public Melronor.Ir.IrWork w;
            [DebuggerNonUserCode]
            internal ExplicitSweptAabbExtractor(Melronor.Ir.IrWork w)
            {
                this.w = w;
            }
            public override FSharpOption<Tuple<double, double, double, double, double, double>> Invoke(global::System.Text.Json.Nodes.JsonObject o)
            {
                if (AasType2Model.MatchesWorkById(this.w, o))
                {
                    return AasType2Model.tryExtractExplicitSweptAabb(o);
                }
                return null;
            }
        }
    
        /// <summary>
        /// Looser second-pass version with the same extraction; an object is accepted when
        /// MatchesWorkByIdOrSystem holds.
        /// </summary>
        [Serializable]
        internal sealed class ExplicitSweptAabbFallbackExtractor : FSharpFunc<global::System.Text.Json.Nodes.JsonObject, FSharpOption<Tuple<double, double, double, double, double, double>>>
        {
            public Melronor.Ir.IrWork w;
            [DebuggerNonUserCode]
            internal ExplicitSweptAabbFallbackExtractor(Melronor.Ir.IrWork w)
            {
                this.w = w;
            }
            public override FSharpOption<Tuple<double, double, double, double, double, double>> Invoke(global::System.Text.Json.Nodes.JsonObject o)
            {
                if (AasType2Model.MatchesWorkByIdOrSystem(this.w, o))
                {
                    return AasType2Model.tryExtractExplicitSweptAabb(o);
                }
                return null;
            }
        }
    
        /// <summary>
        /// Last step of a two-string curried function: returns the inner result for the given
        /// string.
        /// </summary>
        [Serializable]
        internal sealed class StringTransformTail : FSharpFunc<string, string>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, string> Inner;
            [DebuggerNonUserCode]
            internal StringTransformTail(FSharpFunc<string, string> inner)
            {
                this.Inner = inner;
            }
            public override string Invoke(string arg20)
            {
                return this.Inner.Invoke(arg20);
            }
        }
    
        /// <summary>
        /// First step: applies one string and wraps the rest in StringTransformTail.
        /// SceneAabbKeyBuilder uses it to feed the work id and the bounds text into the "%s:%s"
        /// format.
        /// </summary>
        [Serializable]
        internal sealed class StringTransformHead : FSharpFunc<string, FSharpFunc<string, string>>
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            public FSharpFunc<string, FSharpFunc<string, string>> Inner;
            [DebuggerNonUserCode]
            internal StringTransformHead(FSharpFunc<string, FSharpFunc<string, string>> inner)
            {
                this.Inner = inner;
            }
            public override FSharpFunc<string, string> Invoke(string arg10)
            {
                FSharpFunc<string, string> next = this.Inner.Invoke(arg10);
                return new StringTransformTail(next);
            }
        }
    
        /// <summary>
        /// Builds a key string for one work from the first candidate JSON object that both matches
        /// the work and carries an explicit swept AABB; None when no candidate qualifies.
        /// </summary>
        [Serializable]
        internal sealed class SceneAabbKeyBuilder : FSharpFunc<Melronor.Ir.IrWork, FSharpOption<string>>
        {
            public FSharpList<global::System.Text.Json.Nodes.JsonObject> candidateObjs;
            [DebuggerNonUserCode]
            internal SceneAabbKeyBuilder(FSharpList<global::System.Text.Json.Nodes.JsonObject> candidateObjs)
            {
                this.candidateObjs = candidateObjs;
            }
            public override FSharpOption<string> Invoke(Melronor.Ir.IrWork w)
            {
                // An id match anywhere in the list wins over an earlier object that matches only
                // by system, because the fallback scan runs only when the id scan finds nothing.
                FSharpOption<Tuple<double, double, double, double, double, double>> byId = ListModule.TryPick<global::System.Text.Json.Nodes.JsonObject, Tuple<double, double, double, double, double, double>>(new ExplicitSweptAabbExtractor(w), this.candidateObjs);
                FSharpOption<Tuple<double, double, double, double, double, double>> objA;
                if (byId == null)
                {
                    objA = ListModule.TryPick<global::System.Text.Json.Nodes.JsonObject, Tuple<double, double, double, double, double, double>>(new ExplicitSweptAabbFallbackExtractor(w), this.candidateObjs);
                }
                else
                {
                    objA = byId;
                }
                FSharpOption<Tuple<double, double, double, double, double, double>> aabb = objA;
                // When neither pass found a box, this empty branch falls through to return None
                // below.
                if (aabb == null)
                {
                }
                else
                {
                    Tuple<double, double, double, double, double, double> arg00 = aabb.Value;
                    // "%s:%s" yields a curried two-string formatter, and the six doubles go
                    // through FormatBounds first. Example: w.Id "W7" with FormatBounds returning
                    // "B" gives Some("W7:B").
                    FSharpFunc<string, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s:%s"));
                    return FSharpOption<string>.Some(FSharpFunc<string, string>.InvokeFast<string>(new StringTransformHead(format), w.Id, AasType2Model.FormatBounds(arg00.Item1, arg00.Item2, arg00.Item3, arg00.Item4, arg00.Item5, arg00.Item6)));
                }
                return null;
            }
        }
    
        /// <summary>
        /// Matches a work whose SystemName equals sn by ordinal, case-sensitive comparison; two
        /// nulls also count as equal.
        /// </summary>
        [Serializable]
        internal sealed class SystemNameMatcher : FSharpFunc<Melronor.Ir.IrWork, bool>
        {
            public string sn;
            [DebuggerNonUserCode]
            internal SystemNameMatcher(string sn)
            {
                this.sn = sn;
            }
            public override bool Invoke(Melronor.Ir.IrWork w)
            {
                return string.Equals(w.SystemName, this.sn);
            }
        }
    
        /// <summary>
        /// Keeps a property only when its key is absent from defaultAutoWorkKeys.
        /// </summary>
        [Serializable]
        internal sealed class NonAutoWorkKeyFilter : FSharpFunc<KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode>, bool>
        {
            public FSharpSet<string> defaultAutoWorkKeys;
            [DebuggerNonUserCode]
            internal NonAutoWorkKeyFilter(FSharpSet<string> defaultAutoWorkKeys)
            {
                this.defaultAutoWorkKeys = defaultAutoWorkKeys;
            }
            public override bool Invoke(KeyValuePair<string, global::System.Text.Json.Nodes.JsonNode> kv)
            {
                // Membership in an F# string set uses ordinal comparison, so a key that differs
                // from a set entry only in case is kept.
                return !SetModule.Contains<string>(kv.Key, this.defaultAutoWorkKeys);
            }
        }
    
        /// <summary>
        /// Matches a work whose MintedIds.SceneNodeId equals s exactly (ordinal, case-sensitive);
        /// MintedIds must be non-null.
        /// </summary>
        [Serializable]
        internal sealed class SceneNodeIdMatcher : FSharpFunc<Melronor.Ir.IrWork, bool>
        {
            public string s;
            [DebuggerNonUserCode]
            internal SceneNodeIdMatcher(string s)
            {
                this.s = s;
            }
            public override bool Invoke(Melronor.Ir.IrWork w)
            {
                return string.Equals(w.MintedIds.SceneNodeId, this.s);
            }
        }
    
        /// <summary>
        /// Two-argument function value over MatchesTargetSystem. The optimized closure base lets
        /// callers pass both arguments in one call instead of one at a time. It holds no state, so
        /// a single shared Instance is used.
        /// </summary>
        [Serializable]
        internal sealed class InstanceFilters : OptimizedClosures.FSharpFunc<string, global::System.Text.Json.Nodes.JsonObject, bool>
        {
            [DebuggerNonUserCode]
            internal InstanceFilters()
            {
            }
            public override bool Invoke(string targetSys, global::System.Text.Json.Nodes.JsonObject o)
            {
                return AasType2Model.MatchesTargetSystem(targetSys, o);
            }
            internal static readonly InstanceFilters Instance = new InstanceFilters();
        }
    
        /// <summary>
        /// Accepts a system name sn when idStr equals either sn or "Twin_" + sn, both compared
        /// ignoring case.
        /// </summary>
        [Serializable]
        internal sealed class IdOrTwinSystemNameMatcher : FSharpFunc<string, bool>
        {
            public string idStr;
            [DebuggerNonUserCode]
            internal IdOrTwinSystemNameMatcher(string idStr)
            {
                this.idStr = idStr;
            }
            public override bool Invoke(string sn)
            {
                // Example: idStr "PUMP" matches sn "Pump" here directly, while idStr "twin_pump"
                // fails here and matches the prefixed form in the next check.
                if (string.Equals(this.idStr, sn, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
                return string.Equals(this.idStr, "Twin_" + sn, StringComparison.OrdinalIgnoreCase);
            }
        }
    
        /// <summary>
        /// Predicate over JSON objects: returns IsUnassignedInstance(allSysNames, o) for the
        /// captured list of system names.
        /// </summary>
        [Serializable]
        internal sealed class AnySystemNameMatcher : FSharpFunc<global::System.Text.Json.Nodes.JsonObject, bool>
        {
            public FSharpList<string> allSysNames;
            [DebuggerNonUserCode]
            internal AnySystemNameMatcher(FSharpList<string> allSysNames)
            {
                this.allSysNames = allSysNames;
            }
            public override bool Invoke(global::System.Text.Json.Nodes.JsonObject o)
            {
                return AasType2Model.IsUnassignedInstance(this.allSysNames, o);
            }
        }
    }

}
