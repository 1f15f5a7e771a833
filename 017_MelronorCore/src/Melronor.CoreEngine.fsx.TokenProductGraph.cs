/*
 * Records, for each work target, which inputs were dropped for each field, and helps read token
 * fields and work products. A DroppedInputRecorder wraps one shared dictionary. Applying it to a
 * (system, flow option, target) key, then a field name, then a list of inputs passes through
 * DroppedFieldAdapter and DroppedListAdapter to DroppedInputAppender, which creates nested entries
 * on first use and appends. TokenFieldOfReference extracts the field from a two-segment token
 * reference, and WorkProductLookup picks the info of a work whose key matches after brackets are
 * stripped.
 */
using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text.RegularExpressions;

namespace Melronor.Core
{
    public static partial class CoreEngine
    {
        [Serializable]
        internal sealed partial class DroppedInputAppender : OptimizedClosures.FSharpFunc<string, IEnumerable<string>, Unit>
        {
            /// <summary>
            /// Shared with the recorder that created this appender, so entries for all keys
            /// accumulate in one dictionary.
            /// </summary>
            public Dictionary<Tuple<string, FSharpOption<string>, string>, Dictionary<string, List<string>>> droppedMap;
            public Tuple<string, FSharpOption<string>, string> key;

            internal DroppedInputAppender(Dictionary<Tuple<string, FSharpOption<string>, string>, Dictionary<string, List<string>>> droppedMap, Tuple<string, FSharpOption<string>, string> key)
            {
                this.droppedMap = droppedMap;
                this.key = key;
            }

            /// <summary>Appends the dropped inputs of one field under this appender's key.</summary>
            public override Unit Invoke(string field, IEnumerable<string> inputs)
            {
                // The inner dictionary and the list are both created on first use for a key and
                // field; later calls reuse them.
                if (!droppedMap.TryGetValue(key, out Dictionary<string, List<string>> byField))
                {
                    byField = new Dictionary<string, List<string>>();
                    droppedMap[key] = byField;
                }
                if (!byField.TryGetValue(field, out List<string> dropped))
                {
                    dropped = new List<string>();
                    byField[field] = dropped;
                }
                // Inputs are appended, not merged, so repeated calls keep earlier values and any
                // duplicates.
                dropped.AddRange(inputs);
                // F# represents Unit as null, so this returns unit.
                return null;
            }
        }

        /// <summary>
        /// Passes a List&lt;string&gt; to the wrapped append function, which takes
        /// IEnumerable&lt;string&gt;.
        /// </summary>
        [Serializable]
        internal sealed class DroppedListAdapter : FSharpFunc<List<string>, Unit>
        {
            public FSharpFunc<IEnumerable<string>, Unit> append;

            internal DroppedListAdapter(FSharpFunc<IEnumerable<string>, Unit> append)
            {
                this.append = append;
            }

            public override Unit Invoke(List<string> values)
            {
                return append.Invoke(values);
            }
        }

        /// <summary>
        /// Curried step for the field name: it fixes the field on the two-argument appender and
        /// returns a list adapter for the remaining inputs.
        /// </summary>
        [Serializable]
        internal sealed class DroppedFieldAdapter : FSharpFunc<string, FSharpFunc<List<string>, Unit>>
        {
            public FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>> appendForField;

            internal DroppedFieldAdapter(FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>> appendForField)
            {
                this.appendForField = appendForField;
            }

            public override FSharpFunc<List<string>, Unit> Invoke(string fieldName)
            {
                // Applying only the first argument of the two-argument appender gives a function
                // that later calls Invoke(field, inputs).
                FSharpFunc<IEnumerable<string>, Unit> append = appendForField.Invoke(fieldName);
                return new DroppedListAdapter(append);
            }
        }

        /// <summary>
        /// Entry point of the chain. For key (S, Some F, T), field f and list xs, the three
        /// applications end with droppedMap[(S, Some F, T)][f] gaining xs.
        /// </summary>
        [Serializable]
        internal sealed class DroppedInputRecorder : FSharpFunc<Tuple<string, FSharpOption<string>, string>, FSharpFunc<string, FSharpFunc<List<string>, Unit>>>
        {
            public Dictionary<Tuple<string, FSharpOption<string>, string>, Dictionary<string, List<string>>> droppedMap;

            internal DroppedInputRecorder(Dictionary<Tuple<string, FSharpOption<string>, string>, Dictionary<string, List<string>>> droppedMap)
            {
                this.droppedMap = droppedMap;
            }

            public override FSharpFunc<string, FSharpFunc<List<string>, Unit>> Invoke(Tuple<string, FSharpOption<string>, string> key)
            {
                string systemName = key.Item1;
                FSharpOption<string> flow = key.Item2;
                string target = key.Item3;
                // The key is rebuilt from its parts; Tuple equality is structural, so it finds the
                // same dictionary entry as the original key.
                FSharpFunc<string, FSharpFunc<IEnumerable<string>, Unit>> appendForField = new DroppedInputAppender(droppedMap, new Tuple<string, FSharpOption<string>, string>(systemName, flow, target));
                return new DroppedFieldAdapter(appendForField);
            }
        }

        /// <summary>
        /// Returns Some field only for a reference of exactly two segments whose first raw name is
        /// token. For example, token.Count gives Some Count, while one segment, three segments or a
        /// different first segment give None.
        /// </summary>
        [Serializable]
        internal sealed class TokenFieldOfReference : FSharpFunc<GuardExpressions.Reference, FSharpOption<string>>
        {
            internal TokenFieldOfReference()
            {
            }

            public override FSharpOption<string> Invoke(GuardExpressions.Reference r)
            {
                FSharpList<GuardExpressions.Segment> segments = r.Segments;
                if (!segments.IsEmpty && !segments.Tail.IsEmpty)
                {
                    FSharpList<GuardExpressions.Segment> rest = segments.Tail;
                    if (rest.Tail.IsEmpty)
                    {
                        GuardExpressions.Segment first = segments.Head;
                        // The first segment is tested by RawName, but the value returned is the
                        // second segment's Name.
                        if (string.Equals(first.RawName, "token"))
                        {
                            GuardExpressions.Segment second = rest.Head;
                            return FSharpOption<string>.Some(second.Name);
                        }
                    }
                }
                return null;
            }

            internal static readonly TokenFieldOfReference Instance = new TokenFieldOfReference();
        }

        [Serializable]
        internal sealed class KeyValueToTuple : FSharpFunc<KeyValuePair<string, FSharpSet<string>>, Tuple<string, FSharpSet<string>>>
        {
            internal KeyValueToTuple()
            {
            }

            public override Tuple<string, FSharpSet<string>> Invoke(KeyValuePair<string, FSharpSet<string>> kv)
            {
                return new Tuple<string, FSharpSet<string>>(kv.Key, kv.Value);
            }

            internal static readonly KeyValueToTuple Instance = new KeyValueToTuple();
        }

        /// <summary>
        /// Chooser over (key, info) entries: yields Some info when the system name and flow option
        /// match and the target, with brackets removed, equals cleanTarget. For example, targets
        /// Load[0] and Load[1] both match Load.
        /// </summary>
        [Serializable]
        internal sealed class WorkProductLookup : FSharpFunc<Tuple<Tuple<string, FSharpOption<string>, string>, WorkProductInfo>, FSharpOption<WorkProductInfo>>
        {
            public string sysName;
            public FSharpOption<string> flowOpt;
            public string cleanTarget;

            internal WorkProductLookup(string sysName, FSharpOption<string> flowOpt, string cleanTarget)
            {
                this.sysName = sysName;
                this.flowOpt = flowOpt;
                this.cleanTarget = cleanTarget;
            }

            public override FSharpOption<WorkProductInfo> Invoke(Tuple<Tuple<string, FSharpOption<string>, string>, WorkProductInfo> entry)
            {
                Tuple<string, FSharpOption<string>, string> key = entry.Item1;
                WorkProductInfo info = entry.Item2;
                string target = key.Item3;
                string system = key.Item1;
                FSharpOption<string> flow = key.Item2;
                if (string.Equals(system, sysName)
                    && LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(flow, flowOpt)
                    && string.Equals(Regex.Replace(target, "\\[[^\\]]*\\]", ""), cleanTarget))
                {
                    return FSharpOption<WorkProductInfo>.Some(info);
                }
                return null;
            }
        }
    }
}
