/// <summary>
/// DS → AAS emit (reference resolver, JVal JSON serializer)
/// </summary>
namespace Melronor.Aas
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using System.Text.RegularExpressions;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Core;
    using Microsoft.FSharp.Core.CompilerServices;
    /// <summary>
    /// F# module Melronor.Aas.Ds2AasSubmodel1
    /// </summary>
    public static partial class Ds2AasSubmodel1
    {
            /// <summary>
            /// Reads, edits and prints JSON trees of JVal values, and resolves AAS model references
            /// and concept names within them. The small property helpers (tryJProp, jStr, jArr)
            /// underlie the rest. fieldsOfElement and ChildElementsOf use them to reach an
            /// element's children. resolveModelReference walks a key list from an environment's
            /// top-level lists down through those children, and MatchesFormSpec combines that walk
            /// with concept-name lookup to test an element against a compact form string. Name
            /// shortening uses the abbreviation table to keep IEC short names within 18 characters,
            /// and AppendJson writes any JVal tree as two-space-indented JSON text.
            /// </summary>
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpMap<string, string> iecShortNameAbbrevMap
        {
            // Abbreviation table read from SchemaTables.AbbreviationMap; CompactIecName looks
            // words up in it by their lower-cased form and uses the mapped text in place of the
            // word.
            get
            {
                return global::AasRepositoryHelpers.SchemaTables.AbbreviationMap;
            }
        }
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpSet<string> iecStopWords
        {
            // Returns SchemaTables.KnownNames as a set of strings.
            get
            {
                return global::AasRepositoryHelpers.SchemaTables.KnownNames;
            }
        }
            [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Value)]
        internal static FSharpList<string> IecWordList
        {
            // Returns SchemaTables.StopWords as an ordered list.
            get
            {
                return global::AasRepositoryHelpers.SchemaTables.StopWords;
            }
        }

        /// <summary>
        /// Gives None (null) for any JVal that is not an object, so callers can probe scalars and
        /// arrays without a type check. For objects, TryPick returns the first entry's result that
        /// the FindValueByKey chooser yields for the key.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
        public static FSharpOption<JVal> tryJProp(string key, JVal j)
        {
            if (j.Tag == JVal.Tags.JObj)
            {
                var a = (JVal.JObj)j;
                return global::Microsoft.FSharp.Collections.ListModule.TryPick<Tuple<string, JVal>, JVal>(new FindValueByKey(key), a.item);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the property through jProp and requires a JStr. Any other tag fails through F#'s
        /// printf-and-fail helper with a message naming the key. Use tryJStr where absence is
        /// allowed.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
        public static string jStr(string key, JVal j)
        {
            var a = jProp(key, j);
            if (a.Tag == JVal.Tags.JStr)
            {
                return ((JVal.JStr)a).item;
            }
            else
            {
                var a_1 = new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("Expected string property '%s'");
                return global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThenFail<FSharpFunc<string, string>, string>(a_1).Invoke(key);
            }
        }

        /// <summary>
        /// Gives None both when the key is missing and when its value is not a string; the two
        /// cases cannot be told apart.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
        public static FSharpOption<string> tryJStr(string key, JVal j)
        {
            var a = tryJProp(key, j);
            if (a != null)
            {
                var b = a;
                if (b.Value.Tag == JVal.Tags.JStr)
                {
                    var c = ((JVal.JStr)b.Value).item;
                    return FSharpOption<string>.Some(c);
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Lenient array read: a missing key and a non-array value both give the empty list.
        /// Callers such as resolveModelReference then treat "no array" like "empty array".
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
        public static FSharpList<JVal> jArr(string key, JVal j)
        {
            var a = tryJProp(key, j);
            if (a != null)
            {
                var b = a;
                if (b.Value.Tag == JVal.Tags.JArr)
                {
                    var c = ((JVal.JArr)b.Value).item;
                    return c;
                }
                else
                {
                    return FSharpList<JVal>.Empty;
                }
            }
            else
            {
                return FSharpList<JVal>.Empty;
            }
        }

        /// <summary>
        /// Returns a new object and leaves the input list as it is. An existing key has its value
        /// replaced in place, so entry order is kept. A new key is appended at the end, so the
        /// written JSON lists it last. Non-object inputs come back unchanged, with no error.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1, 1 })]
        public static JVal setJProp(string key, JVal value, JVal j)
        {
            if (j.Tag == JVal.Tags.JObj)
            {
                var a = (JVal.JObj)j;
                var xs = a.item;
                if (global::Microsoft.FSharp.Collections.ListModule.Exists<Tuple<string, JVal>>(new MatchesKey(key), xs))
                {
                    var a_1 = global::Microsoft.FSharp.Collections.ListModule.Map<Tuple<string, JVal>, Tuple<string, JVal>>(new PropertyValueReplacer(key, value), xs);
                    return JVal.NewJObj(a_1);
                }
                else
                {
                    var xs_1 = Operators.op_Append<Tuple<string, JVal>>(xs, FSharpList<Tuple<string, JVal>>.Cons(new Tuple<string, JVal>(key, value), FSharpList<Tuple<string, JVal>>.Empty));
                    return JVal.NewJObj(xs_1);
                }
            }
            else
            {
                return j;
            }
        }

        /// <summary>
        /// Counts container nesting. Each array or object adds 1 to the largest depth among its
        /// children, as computed by ArrayDepthMapper or EntryDepthSelector. Scalars count 0. An
        /// empty container has no child depths and so gives 1 + 0 = 1.
        /// </summary>
        public static int jsonContainerDepth(JVal v)
        {
            if (v.Tag == JVal.Tags.JArr)
            {
                var a = (JVal.JArr)v;
                var l = a.item;
                var node = 1;
                var list = global::Microsoft.FSharp.Collections.ListModule.Map<JVal, int>(ArrayDepthMapper.Instance, l);
                var n = global::Microsoft.FSharp.Collections.ListModule.IsEmpty<int>(list) ? 0 : global::Microsoft.FSharp.Collections.ListModule.Max<int>(list);
                return node + n;
            }
            else if (v.Tag == JVal.Tags.JObj)
            {
                var a = (JVal.JObj)v;
                var m = a.item;
                var node = 1;
                var list = global::Microsoft.FSharp.Collections.ListModule.Map<Tuple<string, JVal>, int>(EntryDepthSelector.Instance, m);
                var n = global::Microsoft.FSharp.Collections.ListModule.IsEmpty<int>(list) ? 0 : global::Microsoft.FSharp.Collections.ListModule.Max<int>(list);
                return node + n;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Writes v recursively, placing each child on its own line indented by two spaces per
        /// level. The caller has already written the indentation in front of v itself. Example at
        /// indent 0: an array of true and false becomes "[\n  true,\n  false\n]". A tag other than
        /// the four handled here appends nothing.
        /// </summary>
        internal static void AppendJson(StringBuilder sb, int indent, JVal v)
        {
            var indentStr = global::Microsoft.FSharp.Core.StringModule.Replicate(indent, "  ");
            var childIndentStr = global::Microsoft.FSharp.Core.StringModule.Replicate(indent + 1, "  ");
            if (v.Tag == JVal.Tags.JStr)
            {
                var s = ((JVal.JStr)v).item;
                sb.Append(jsonEscapeString(s));
            }
            else if (v.Tag == JVal.Tags.JBool)
            {
                var b = ((JVal.JBool)v).item;
                var a_2 = sb;
                string s;
                if (b)
                {
                    s = "true";
                }
                else
                {
                    s = "false";
                }
                a_2.Append(s);
            }
            else if (v.Tag == JVal.Tags.JArr)
            {
                var a = (JVal.JArr)v;
                // An F# list is empty exactly when TailOrNull is null, so empty containers print
                // compactly as [] on one line.
                if (a.item.TailOrNull == null)
                {
                    sb.Append("[]");
                }
                else
                {
                    var xs = a.item;
                    sb.Append("[\n");
                    // Counts the elements written so far. The comma separator goes before every
                    // element except the first, so there is no trailing comma.
                    var first = 0;
                    var xs_1 = xs;
                    var xs_2 = xs_1.TailOrNull;
                    // The loop stops at the empty-list node, whose TailOrNull is null, so it
                    // visits each real element once.
                    while (xs_2 != null)
                    {
                        var x = xs_1.HeadOrDefault;
                        var i = first;
                        if (i > 0)
                        {
                            sb.Append(",\n");
                        }
                        sb.Append(childIndentStr);
                        AppendJson(sb, indent + 1, x);
                        first = first + 1;
                        xs_1 = xs_2;
                        xs_2 = xs_1.TailOrNull;
                    }
                    // The closing bracket drops back to the parent's indent, not the child's.
                    sb.Append("\n").Append(indentStr).Append("]");
                }
            }
            else if (v.Tag == JVal.Tags.JObj)
            {
                var a = (JVal.JObj)v;
                if (a.item.TailOrNull == null)
                {
                    sb.Append("{}");
                }
                else
                {
                    sb.Append("{\n");
                    var first = 0;
                    var xs = a.item;
                    var xs_1 = xs;
                    var xs_2 = xs_1.TailOrNull;
                    while (xs_2 != null)
                    {
                        var tupledArg = xs_1.HeadOrDefault;
                        var i = first;
                        var k = tupledArg.Item1;
                        var x = tupledArg.Item2;
                        if (i > 0)
                        {
                            sb.Append(",\n");
                        }
                        // Keys go through the same escaping as string values, so quotes or control
                        // characters in an idShort stay valid JSON.
                        sb.Append(childIndentStr).Append(jsonEscapeString(k)).Append(": ");
                        AppendJson(sb, indent + 1, x);
                        first = first + 1;
                        xs_1 = xs_2;
                        xs_2 = xs_1.TailOrNull;
                    }
                    sb.Append("\n").Append(indentStr).Append("}");
                }
            }
        }

        /// <summary>
        /// Only the first entry of "keys" is read; any further keys are ignored. A missing,
        /// non-array or empty "keys" gives None, and so does a first key without a string "value".
        /// The mapping is tried in order: the conceptById table first, then the fixed
        /// SequenceControlData identifiers, then stripping ConceptPrefix, LegacySmtConceptPrefixV1
        /// and LegacyConceptPrefixV2. The first that matches wins.
        /// </summary>
        public static FSharpOption<string> tryConceptNameOfSemantic(JVal sem)
        {
            var a = tryJProp("keys", sem);
            if (a != null)
            {
                var a_1 = a;
                if (a_1.Value.Tag == JVal.Tags.JArr)
                {
                    var a_2 = (JVal.JArr)a_1.Value;
                    if (a_2.item.TailOrNull != null)
                    {
                        var single = a_2.item.HeadOrDefault;
                        var a_3 = tryJStr("value", single);
                        if (a_3 == null)
                        {
                            return null;
                        }
                        else
                        {
                            var a_4 = a_3;
                            var s = a_4.Value;
                            var a_5 = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, string>(s, conceptById);
                            if (a_5 == null)
                            {
                                bool isSmt;
                                // Several identifiers for the SequenceControlData submodel, under
                                // both the version 1 and version 2 forms, all map to the same
                                // concept name.
                                if (string.Equals(s, "urn:melronor:aas:submodel:SequenceControlData:1:0") || string.Equals(s, "https://vallezo.com/smt/SequenceControlData/1/0") || string.Equals(s, "https://vallezo.com/smt/SequenceControlData/1/0/SequenceControlData"))
                                {
                                    isSmt = true;
                                }
                                else
                                {
                                    isSmt = string.Equals(s, "https://vallezo.com/smt/SequenceControlData/2/0/SequenceControlData");
                                }
                                if (isSmt)
                                {
                                    return FSharpOption<string>.Some("SequenceControlData");
                                }
                                else if (s.StartsWith(ConceptPrefix, StringComparison.Ordinal))
                                {
                                    return FSharpOption<string>.Some(s.Substring(ConceptPrefix.Length));
                                }
                                else if (s.StartsWith(LegacySmtConceptPrefixV1, StringComparison.Ordinal))
                                {
                                    return FSharpOption<string>.Some(s.Substring(LegacySmtConceptPrefixV1.Length));
                                }
                                else if (s.StartsWith(LegacyConceptPrefixV2, StringComparison.Ordinal))
                                {
                                    return FSharpOption<string>.Some(s.Substring(LegacyConceptPrefixV2.Length));
                                }
                                else
                                {
                                    return null;
                                }
                            }
                            else
                            {
                                var a_6 = a_5;
                                return FSharpOption<string>.Some(a_6.Value);
                            }
                        }
                    }
                    else
                    {
                        return null;
                    }
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Strict form of tryConceptNameOfSemantic. When no name can be found, it throws the
        /// MELRONOR-C005 error quoting the first key's value.
        /// </summary>
        public static string conceptNameOfSemantic(JVal sem)
        {
            var a = tryConceptNameOfSemantic(sem);
            if (a == null)
            {
                var keys = jArr("keys", sem);
                var v = jStr("value", keys.Head);
                var msg = string.Concat("MELRONOR-C005 Unexpected semanticId: ", v);
                throw new InvalidOperationException(msg);
            }
            else
            {
                var a_1 = a;
                return a_1.Value;
            }
        }

        /// <summary>
        /// Builds a short name in stages. First the text is split on _ - . space and /, with empty
        /// pieces dropped. Each piece is expanded by NameSplitter and the results are concatenated
        /// into one word list. Each word then becomes its abbreviation, or gets its first letter
        /// upper-cased, and the words are joined. If the join still exceeds 18 characters, every
        /// word is cut to 3 characters. For example, Motor, Speed, Setpoint and Value (23
        /// characters) become "MotSpeSetVal".
        /// </summary>
        internal static string CompactIecName(string s, Unit unitVar)
        {
            var a_1 = global::Microsoft.FSharp.Collections.ArrayModule.Collect<string, string>(NameSplitter.Instance, s.Split(new[] { '_', '-', '.', ' ', '/' }, StringSplitOptions.RemoveEmptyEntries));
            string[] tuple;
            // NonEmptyWordFilter is applied only when there are more than two words. If it would
            // remove every word, the unfiltered list is kept, so the name never loses all its
            // parts here.
            if (a_1.Length > 2)
            {
                var a_2 = global::Microsoft.FSharp.Collections.ArrayModule.Filter<string>(NonEmptyWordFilter.Instance, a_1);
                if (a_2.Length > 0)
                {
                    tuple = a_2;
                }
                else
                {
                    tuple = a_1;
                }
            }
            else
            {
                tuple = a_1;
            }
            var array = tuple;
            var array_1 = new string[array.Length];
            for (var i = 0; i < array_1.Length; ++i)
            {
                var array_2 = array_1;
                var index = i;
                var w = array[i];
                var a_3 = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, string>(w.ToLowerInvariant(), iecShortNameAbbrevMap);
                string tupledArg_1;
                if (a_3 == null)
                {
                    // Only a lower-case first letter is changed. Words starting with a digit or an
                    // upper-case letter are kept as they are, and the rest of each word is never
                    // lower-cased.
                    if ((w.Length > 0) && char.IsLower(w[0]))
                    {
                        var a_4 = char.ToUpperInvariant(w[0]);
                        var w0 = a_4;
                        tupledArg_1 = w0.ToString() + w.Substring(1);
                    }
                    else
                    {
                        tupledArg_1 = w;
                    }
                }
                else
                {
                    var a_5 = a_3;
                    tupledArg_1 = a_5.Value;
                }
                array_2[index] = tupledArg_1;
            }
            var candidate = string.Concat(array_1);
            // 18 characters is the length limit used throughout. An empty join (no words) falls
            // through to the truncation stage below.
            if ((candidate.Length >= 1) && (candidate.Length <= 18))
            {
                return candidate;
            }
            else
            {
                var array_10 = new string[array_1.Length];
                for (var i = 0; i < array_10.Length; ++i)
                {
                    var array_11 = array_10;
                    var index = i;
                    var c = array_1[i];
                    int tupledArg_2;
                    if (c.Length > 3)
                    {
                        tupledArg_2 = 3;
                    }
                    else
                    {
                        tupledArg_2 = c.Length;
                    }
                    array_11[index] = c.Substring(0, tupledArg_2);
                }
                var candidate_1 = string.Concat(array_10);
                if ((candidate_1.Length >= 1) && (candidate_1.Length <= 18))
                {
                    return candidate_1;
                }
                else if (candidate_1.Length > 18)
                {
                    return candidate_1.Substring(0, 18);
                }
                else
                {
                    // Reached only when the stems join to an empty string. The name then falls
                    // back to the first up to 18 characters of the input text itself.
                    var a_6 = s.Length;
                    int tupledArg_3;
                    if (18 < a_6)
                    {
                        tupledArg_3 = 18;
                    }
                    else
                    {
                        tupledArg_3 = a_6;
                    }
                    return s.Substring(0, tupledArg_3);
                }
            }
        }

        /// <summary>
        /// Returns a name of at most 18 characters, using "Concept" for null, empty or blank input.
        /// A trimmed name that already fits is returned unchanged, so only longer names get
        /// abbreviated or capitalised. A 20-character name goes through CompactIecName.
        /// </summary>
        public static string toIecShortName(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
            {
                return "Concept";
            }
            else
            {
                var s = raw.Trim();
                if (s.Length <= 18)
                {
                    return s;
                }
                else
                {
                    return CompactIecName(s, null);
                }
            }
        }

        /// <summary>
        /// Maps a form string to an IEC 61360 data type by exact, case-sensitive comparison.
        /// xs:boolean becomes BOOLEAN, xs:int and xs:long become INTEGER_COUNT, and xs:float and
        /// xs:decimal become REAL_MEASURE. Every other form, including "P(typed)", non-property
        /// forms and null, becomes STRING.
        /// </summary>
        internal static string iec61360DataTypeOfForm(string form)
        {
            if (string.Equals(form, "P(xs:boolean)"))
            {
                return "BOOLEAN";
            }
            else if (string.Equals(form, "P(xs:int)") || string.Equals(form, "P(xs:long)"))
            {
                return "INTEGER_COUNT";
            }
            else if (string.Equals(form, "P(xs:float)") || string.Equals(form, "P(xs:decimal)"))
            {
                return "REAL_MEASURE";
            }
            else
            {
                return "STRING";
            }
        }

        /// <summary>
        /// Indexes an element's children by idShort. A "submodelElements" array is preferred. When
        /// that key is missing or not an array, a "value" array is used, and otherwise there are no
        /// children. A child without a string idShort makes jStr fail, and a repeated idShort
        /// throws "Duplicate idShort". So the map has exactly one entry per child.
        /// </summary>
        public static FSharpMap<string, JVal> fieldsOfElement(JVal element)
        {
            FSharpList<JVal> list;
            var a = tryJProp("submodelElements", element);
            FSharpList<JVal> xs;
            if (a != null)
            {
                var a_1 = a;
                if (a_1.Value.Tag == JVal.Tags.JArr)
                {
                    var xs_1 = ((JVal.JArr)a_1.Value).item;
                    xs = xs_1;
                }
                else
                {
                    var a_2 = tryJProp("value", element);
                    if (a_2 != null)
                    {
                        var a_3 = a_2;
                        if (a_3.Value.Tag == JVal.Tags.JArr)
                        {
                            var xs_2 = ((JVal.JArr)a_3.Value).item;
                            xs = xs_2;
                        }
                        else
                        {
                            xs = FSharpList<JVal>.Empty;
                        }
                    }
                    else
                    {
                        xs = FSharpList<JVal>.Empty;
                    }
                }
                list = xs;
            }
            else
            {
                var a_2 = tryJProp("value", element);
                if (a_2 != null)
                {
                    var a_3 = a_2;
                    if (a_3.Value.Tag == JVal.Tags.JArr)
                    {
                        var xs_2 = ((JVal.JArr)a_3.Value).item;
                        xs = xs_2;
                    }
                    else
                    {
                        xs = FSharpList<JVal>.Empty;
                    }
                }
                else
                {
                    xs = FSharpList<JVal>.Empty;
                }
                list = xs;
            }
            var m = MapModule.Empty<string, JVal>();
            var xs_3 = list;
            var xs_4 = xs_3.TailOrNull;
            while (xs_4 != null)
            {
                var o = xs_3.HeadOrDefault;
                var k = jStr("idShort", o);
                if (m.ContainsKey(k))
                {
                    var msg = string.Concat("Duplicate idShort: ", k);
                    throw new InvalidOperationException(msg);
                }
                else
                {
                    m = m.Add(k, o);
                    xs_3 = xs_4;
                    xs_4 = xs_3.TailOrNull;
                }
            }
            return m;
        }

        /// <summary>
        /// Walks a ModelReference through the environment and returns the element it names. It
        /// throws an InvalidOperationException with a MELRONOR-C008 message on any failure. The
        /// first key selects a top-level object by id. Each later key steps into a child: by
        /// idShort, or by position when the current element is a SubmodelElementList. Example:
        /// (Submodel, sm1), then (SubmodelElementList, Steps), then (Property, 2) returns the third
        /// item of Steps.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
        public static JVal resolveModelReference(JVal environment, JVal reference)
        {
            if (!string.Equals(jStr("type", reference), "ModelReference"))
            {
                throw new InvalidOperationException("MELRONOR-C008 Expected ModelReference");
            }
            else
            {
                var keys = jArr("keys", reference);
                if (keys.TailOrNull == null)
                {
                    throw new InvalidOperationException("MELRONOR-C008 Empty ModelReference keys");
                }
                else
                {
                    // Id index over the three top-level lists, built on every call. Indexing by
                    // assignment means a repeated id keeps the last object seen: submodels are
                    // read first, then shells, then concept descriptions. Every listed object must
                    // have a string "id", or jStr fails.
                    var dict = new Dictionary<string, JVal>(StringComparer.Ordinal);
                    var roots = (FSharpList<string>.Cons("submodels", (FSharpList<string>.Cons("assetAdministrationShells", (FSharpList<string>.Cons("conceptDescriptions", FSharpList<string>.Empty))))));
                    var xs = roots;
                    var xs_1 = xs.TailOrNull;
                    while (xs_1 != null)
                    {
                        var rootField = xs.HeadOrDefault;
                        var xs_2 = jArr(rootField, environment);
                        var xs_3 = xs_2.TailOrNull;
                        while (xs_3 != null)
                        {
                            var o = xs_2.HeadOrDefault;
                            var id = jStr("id", o);
                            dict[id] = o;
                            xs_2 = xs_3;
                            xs_3 = xs_2.TailOrNull;
                        }
                        xs = xs_1;
                        xs_1 = xs.TailOrNull;
                    }
                    var r0 = keys.Head;
                    JVal starting;
                    var foundFirst = dict.TryGetValue(jStr("value", r0), out starting);
                    if (!foundFirst)
                    {
                        var msg = string.Concat("MELRONOR-C008 Unresolved root ModelReference: ", jStr("value", r0));
                        throw new InvalidOperationException(msg);
                    }
                    else if (!string.Equals(jStr("modelType", starting), jStr("type", r0)))
                    {
                        throw new InvalidOperationException("MELRONOR-C008 Reference key type mismatch");
                    }
                    else
                    {
                        var cur = starting;
                        var ks = keys.Tail;
                        var ks_1 = ks.TailOrNull;
                        while (ks_1 != null)
                        {
                            var key = ks.HeadOrDefault;
                            var v = jStr("value", key);
                            var ty = jStr("type", key);
                            if (string.Equals(jStr("modelType", cur), "SubmodelElementList"))
                            {
                                // List positions must be plain decimal numbers without a sign or
                                // leading zeros, so "01" and "-1" are rejected as invalid rather
                                // than read as numbers. A digit string too large for an int fails
                                // inside ParseInt32 instead of producing the out-of-bounds
                                // message.
                                if (Regex.IsMatch(v, "^(?:0|[1-9][0-9]*)$"))
                                {
                                    var idx = global::Microsoft.FSharp.Core.LanguagePrimitives.ParseInt32(v);
                                    // Positions index the list's "value" array. F# list indexing
                                    // walks from the head, so this costs time proportional to the
                                    // index.
                                    var elements = jArr("value", cur);
                                    if ((idx < 0) || (idx >= elements.Length))
                                    {
                                        var v_2 = string.Concat("MELRONOR-C008 SML index out of bounds: ", v);
                                        throw new InvalidOperationException(v_2);
                                    }
                                    else
                                    {
                                        cur = elements[idx];
                                    }
                                }
                                else
                                {
                                    var v_1 = string.Concat("MELRONOR-C008 Invalid SML index: ", v);
                                    throw new InvalidOperationException(v_1);
                                }
                            }
                            else
                            {
                                var fields = fieldsOfElement(cur);
                                var a = MapModule.TryFind<string, JVal>(v, fields);
                                if (a == null)
                                {
                                    var msg = string.Concat("MELRONOR-C008 Missing field in ModelReference path: ", v);
                                    throw new InvalidOperationException(msg);
                                }
                                else
                                {
                                    var a_1 = a;
                                    cur = a_1.Value;
                                }
                            }
                            // Every step, whether by index or by idShort, must land on an element
                            // whose modelType equals that key's "type".
                            if (!string.Equals(jStr("modelType", cur), ty))
                            {
                                throw new InvalidOperationException("MELRONOR-C008 Reference key type mismatch");
                            }
                            else
                            {
                                ks = ks_1;
                                ks_1 = ks.TailOrNull;
                            }
                        }
                        return cur;
                    }
                }
            }
        }

        /// <summary>
        /// Turns (type, value) pairs into the key array used by references, keeping their order.
        /// Each pair becomes an object written with "type" before "value". For example,
        /// ("Submodel","sm1") becomes {"type": "Submodel", "value": "sm1"}. This is the shape
        /// resolveModelReference reads back.
        /// </summary>
        public static JVal keysToJArr(FSharpList<Tuple<string, string>> path)
        {
            var lc = default(ListCollector<JVal>);
            var xs = path;
            var xs_1 = xs.TailOrNull;
            while (xs_1 != null)
            {
                var tupledArg = xs.HeadOrDefault;
                var v = tupledArg.Item2;
                var t = tupledArg.Item1;
                lc.Add(JVal.NewJObj(FSharpList<Tuple<string, JVal>>.Cons(new Tuple<string, JVal>("type", JVal.NewJStr(t)), FSharpList<Tuple<string, JVal>>.Cons(new Tuple<string, JVal>("value", JVal.NewJStr(v)), FSharpList<Tuple<string, JVal>>.Empty))));
                xs = xs_1;
                xs_1 = xs.TailOrNull;
            }
            return JVal.NewJArr(lc.Close());
        }

        /// <summary>
        /// Checks an element against a form string. "P(x)" requires a Property whose valueType
        /// equals x, and "P(typed)" accepts any valueType that is a key of ds2ByXsd. "RE→A|B"
        /// requires a ReferenceElement whose target's concept name is A or B. "SML&lt;X&gt;"
        /// requires a SubmodelElementList whose item concept is X. "SMC" and "R(typed)" name
        /// SubmodelElementCollection and Range. Any other form must equal the modelType exactly.
        /// </summary>
        internal static bool MatchesFormSpec(JVal environment, JVal o, string form)
        {
            var mt = jStr("modelType", o);
            if (form.StartsWith("P(", StringComparison.Ordinal))
            {
                // Drops the leading "P(" and the trailing character, so "P(xs:int)" gives
                // "xs:int". The closing parenthesis itself is not checked.
                var xsd = form.Substring(2, form.Length - 3);
                if (!string.Equals(mt, "Property"))
                {
                    return false;
                }
                else if (string.Equals(xsd, "typed"))
                {
                    return global::Microsoft.FSharp.Collections.MapModule.ContainsKey<string, string>(jStr("valueType", o), ds2ByXsd);
                }
                else
                {
                    return string.Equals(jStr("valueType", o), xsd);
                }
            }
            else if (form.StartsWith("RE→", StringComparison.Ordinal))
            {
                // The reference is resolved and its concept looked up before the modelType test.
                // So an element without a resolvable "value" reference, or with an unknown
                // semanticId, throws instead of returning false.
                var r = resolveModelReference(environment, jProp("value", o));
                var cn = conceptNameOfSemantic(jProp("semanticId", r));
                // "RE→" is three UTF-16 characters, so Substring(3) leaves the allowed names.
                // "RE→Step|Transition" gives the set {Step, Transition}.
                var f = global::Microsoft.FSharp.Collections.SetModule.OfArray<string>(form.Substring(3).Split('|'));
                if (!string.Equals(mt, "ReferenceElement"))
                {
                    return false;
                }
                else
                {
                    return f.Contains(cn);
                }
            }
            else if (form.StartsWith("SML<", StringComparison.Ordinal))
            {
                // As with references, the list's semanticIdListElement must resolve to a concept
                // name before the modelType is checked, or conceptNameOfSemantic throws.
                var cn = conceptNameOfSemantic(jProp("semanticIdListElement", o));
                if (!string.Equals(mt, "SubmodelElementList"))
                {
                    return false;
                }
                else
                {
                    // Takes the text between "SML<" and the final character, so "SML<Step>"
                    // compares against "Step".
                    var il = form.Substring(4, form.Length - 5);
                    return string.Equals(cn, il);
                }
            }
            else
            {
                string a;
                if (string.Equals(form, "SMC"))
                {
                    a = "SubmodelElementCollection";
                }
                else if (string.Equals(form, "R(typed)"))
                {
                    a = "Range";
                }
                else
                {
                    a = form;
                }
                return string.Equals(mt, a);
            }
        }

        /// <summary>
        /// Children of a Submodel come from "submodelElements", and those of any other element from
        /// a "value" array. Unlike fieldsOfElement, there is no fallback between the two and no
        /// idShort check. A missing or non-array value gives the empty list.
        /// </summary>
        internal static FSharpList<JVal> ChildElementsOf(JVal o)
        {
            if (string.Equals(jStr("modelType", o), "Submodel"))
            {
                return jArr("submodelElements", o);
            }
            else
            {
                var a = tryJProp("value", o);
                if (a != null)
                {
                    var a_1 = a;
                    if (a_1.Value.Tag == JVal.Tags.JArr)
                    {
                        var xs = ((JVal.JArr)a_1.Value).item;
                        return xs;
                    }
                    else
                    {
                        return FSharpList<JVal>.Empty;
                    }
                }
                else
                {
                    return FSharpList<JVal>.Empty;
                }
            }
        }
    }
}
