/*
 * Holds one authored work as an immutable record of eighteen values: ids and names for the work,
 * its system and its flow, a duration in milliseconds, an initial-finished flag, three predicate
 * strings, a source range, and arrays of interlocks, calls, dimensions, token writes, reaching
 * products and dropped inputs. The constructor stores every argument as given, and the read-only
 * properties hand the stored values back unchanged. Ordering, equality and hashing are structural.
 * Each walks the fields in declaration order, except hashing, which runs in reverse. Strings
 * compare ordinally, scalars by value, and arrays and the range through FSharp.Core's generic
 * helpers or the range's own methods. Adding or removing a field means touching the constructor,
 * both CompareTo overloads, both typed Equals overloads and GetHashCode(IEqualityComparer)
 * together, or equal records could hash or order differently.
 */
namespace Melronor.Core
{
    /// <summary>
    /// Authoring work summary: when/while/skip_when predicates, interlocks,
    /// calls, source range, dimensions, token writes, reaching products
    /// and dropped inputs.
    /// </summary>
    [global::System.Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class AuthoringWork : global::System.IEquatable<global::Melronor.Core.AuthoringWork>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Core.AuthoringWork>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Backing fields are hidden from the debugger so only the properties show. Each is
        /// readonly, assigned once in the constructor, and read directly by the comparison,
        /// equality and hash members rather than through the properties.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::System.String idField;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::System.String nameField;
        /// <summary>
        /// The six id and name strings are never checked for null or empty here. Every comparison,
        /// equality and hash step below tolerates null, with null ordering before any string and
        /// hashing as 0.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::System.String systemIdField;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::System.String systemNameField;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::System.String flowIdField;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::System.String flowNameField;
        /// <summary>
        /// No range is enforced, so zero or negative durations are stored as given. CompareTo
        /// orders them with &lt; and &gt;, and GetHashCode adds the raw value.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly int durationMsField;
        /// <summary>
        /// CompareTo orders false before true, and GetHashCode folds it in as 1 or 0.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly bool initialFinishedField;
        /// <summary>
        /// The three predicate strings are kept as raw text and nothing in this type parses them.
        /// Two records whose predicates differ only in spacing or case are therefore unequal and
        /// order by code unit.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::System.String whenField;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::System.String whileField;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::System.String skipWhenField;
        /// <summary>
        /// The array fields keep references to the caller's arrays, and readonly fixes only the
        /// reference. Changing an element later, through the original argument or through a
        /// property, changes what Equals, CompareTo and GetHashCode report for this record. That
        /// includes records already used as keys in a hash set or dictionary.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Melronor.Core.AuthoringInterlock[] interlocksField;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Melronor.Core.AuthoringCall[] callsField;
        /// <summary>
        /// Ordering, equality and hashing of this field are delegated to AuthoringRange's own
        /// CompareTo, Equals and GetHashCode overloads, the comparer-taking ones where a comparer
        /// is in play.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Melronor.Core.AuthoringRange sourceRangeField;
        /// <summary>
        /// Compared and hashed element by element through FSharp.Core's generic array support, so
        /// two distinct arrays holding the same integers count as equal.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::System.Int32[] dimensionsField;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Melronor.Core.AuthoringTokenWrite[] tokenWritesField;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::System.String[] reachingProductsField;
        [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal readonly global::Melronor.Core.AuthoringDroppedInput[] droppedInputsField;

        /// <summary>
        /// Tells the trimmer to keep all public and non-public fields and properties of this type
        /// whenever this constructor is kept, so reflection-based readers such as the %+A formatter
        /// in ToString still find them.
        /// </summary>
        [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Core.AuthoringWork))]
        public AuthoringWork(global::System.String id, global::System.String name, global::System.String systemId, global::System.String systemName, global::System.String flowId, global::System.String flowName, global::System.Int32 durationMs, global::System.Boolean initialFinished, global::System.String when, global::System.String @while, global::System.String skipWhen, global::Melronor.Core.AuthoringInterlock[] interlocks, global::Melronor.Core.AuthoringCall[] calls, global::Melronor.Core.AuthoringRange sourceRange, global::System.Int32[] dimensions, global::Melronor.Core.AuthoringTokenWrite[] tokenWrites, global::System.String[] reachingProducts, global::Melronor.Core.AuthoringDroppedInput[] droppedInputs)
        {
            // Arguments are stored without validation or copying. The assignment order follows the
            // parameter order, which the CompilationMapping sequence numbers 0 to 17 on the
            // properties also follow.
            this.idField = id;
            this.nameField = name;
            this.systemIdField = systemId;
            this.systemNameField = systemName;
            this.flowIdField = flowId;
            this.flowNameField = flowName;
            this.durationMsField = durationMs;
            this.initialFinishedField = initialFinished;
            this.whenField = when;
            this.whileField = @while;
            this.skipWhenField = skipWhen;
            this.interlocksField = interlocks;
            this.callsField = calls;
            this.sourceRangeField = sourceRange;
            this.dimensionsField = dimensions;
            this.tokenWritesField = tokenWrites;
            this.reachingProductsField = reachingProducts;
            this.droppedInputsField = droppedInputs;
        }

        /// <summary>
        /// The sequence number gives this property's position among the record's fields.
        /// FSharp.Core reflection uses these numbers to pair fields with constructor parameters, so
        /// they must stay in step with the constructor's parameter order.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public global::System.String id
        {
            // Marked as non-user code so debuggers can step over these one-line getters.
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return this.idField; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public global::System.String name
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return this.nameField; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public global::System.String systemId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return this.systemIdField; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public global::System.String systemName
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return this.systemNameField; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public global::System.String flowId
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return this.flowIdField; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public global::System.String flowName
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return this.flowNameField; }
        }

        /// <summary>
        /// The getter returns the stored int directly, with no unit conversion.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public global::System.Int32 durationMs
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return this.durationMsField; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
        public global::System.Boolean initialFinished
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return this.initialFinishedField; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
        public global::System.String when
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return this.whenField; }
        }

        /// <summary>
        /// Verbatim identifier because while is a C# keyword; C# callers must write record.@while
        /// to read it.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
        public global::System.String @while
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return this.whileField; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 10)]
        public global::System.String skipWhen
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return this.skipWhenField; }
        }

        /// <summary>
        /// Returns the stored array itself, not a copy, so callers share it with this record.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 11)]
        public global::Melronor.Core.AuthoringInterlock[] interlocks
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return this.interlocksField; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 12)]
        public global::Melronor.Core.AuthoringCall[] calls
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return this.callsField; }
        }

        /// <summary>
        /// Returns the stored AuthoringRange exactly as it was passed to the constructor.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 13)]
        public global::Melronor.Core.AuthoringRange sourceRange
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return this.sourceRangeField; }
        }

        /// <summary>
        /// Shared with the caller like the other arrays; writing to an element alters this record's
        /// equality and hash.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 14)]
        public global::System.Int32[] dimensions
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return this.dimensionsField; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 15)]
        public global::Melronor.Core.AuthoringTokenWrite[] tokenWrites
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return this.tokenWritesField; }
        }

        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 16)]
        public global::System.String[] reachingProducts
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return this.reachingProductsField; }
        }

        /// <summary>
        /// Last field in declaration order. It decides CompareTo and Equals only when all seventeen
        /// earlier fields tie, but it is the first value folded into the hash.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 17)]
        public global::Melronor.Core.AuthoringDroppedInput[] droppedInputs
        {
            [global::System.Diagnostics.DebuggerNonUserCode]
            get { return this.droppedInputsField; }
        }

        /// <summary>
        /// Formats through FSharp.Core's %+A structured printer, which builds text by reflecting
        /// over the record's fields and nested values. The output is meant for display and logs,
        /// not for parsing back or for use as a key.
        /// </summary>
        public override global::System.String ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.AuthoringWork, global::System.String>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.AuthoringWork, global::System.String>, global::Microsoft.FSharp.Core.Unit, global::System.String, global::System.String, global::Melronor.Core.AuthoringWork>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders records lexicographically by field in declaration order and returns the first
        /// nonzero step result. The id dominates, and droppedInputs matters only when every earlier
        /// field ties. Nested arrays use FSharp.Core's GenericComparer. Only the sign of the result
        /// is meaningful, because string steps return CompareOrdinal's raw value.
        /// </summary>
        public int CompareTo(global::Melronor.Core.AuthoringWork obj)
        {
            if (this == null)
            {
                return (obj == null) ? 0 : -1;
            }
            else if (obj == null)
            {
                // A null argument sorts before any existing record, so this instance compares
                // greater and the result is 1.
                return 1;
            }
            else
            {
                int c;
                global::System.Collections.IComparer gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                // CompareOrdinal compares UTF-16 code units numerically and treats null as less
                // than any string, including the empty one. For example, id "B" against "a" is
                // negative because 'B' is 66 and 'a' is 97, which is the opposite of a
                // case-insensitive culture sort.
                c = string.CompareOrdinal(this.idField, obj.idField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                // Reached only when the ids are equal; the name then breaks the tie, with the same
                // ordinal rules.
                c = string.CompareOrdinal(this.nameField, obj.nameField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                // System and flow ids and names follow the same tie-breaking pattern, each step
                // consulted only when all earlier fields tie.
                c = string.CompareOrdinal(this.systemIdField, obj.systemIdField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                c = string.CompareOrdinal(this.systemNameField, obj.systemNameField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                c = string.CompareOrdinal(this.flowIdField, obj.flowIdField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                c = string.CompareOrdinal(this.flowNameField, obj.flowNameField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                // Using < and > instead of subtracting keeps the result correct at the extremes.
                // Durations int.MinValue and 1 give -1 here, while int.MinValue - 1 would overflow
                // rather than yield a negative number.
                c = ((this.durationMsField < obj.durationMsField) ? -1 : ((this.durationMsField > obj.durationMsField) ? 1 : 0));
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                // false orders before true: (true, false) gives 1, (false, true) gives -1, and
                // matching flags give 0 so the predicates are consulted next.
                c = (this.initialFinishedField ? (obj.initialFinishedField ? 0 : 1) : (obj.initialFinishedField ? -1 : 0));
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                // Predicate strings are ordered ordinally as text, so a null predicate sorts
                // before an empty one and both sort before any written condition.
                c = string.CompareOrdinal(this.whenField, obj.whenField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                c = string.CompareOrdinal(this.whileField, obj.whileField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                c = string.CompareOrdinal(this.skipWhenField, obj.skipWhenField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                // Arrays go through FSharp.Core generic comparison. It looks at their contents
                // structurally, using each element type's own ordering, rather than at the array
                // references.
                c = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Melronor.Core.AuthoringInterlock[]>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, this.interlocksField, obj.interlocksField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                c = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Melronor.Core.AuthoringCall[]>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, this.callsField, obj.callsField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                gcomp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                // The range orders itself and is handed the generic comparer, so any nested values
                // inside it use the same comparer as the arrays here.
                c = this.sourceRangeField.CompareTo((object)obj.sourceRangeField, gcomp);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                // The int dimensions array is compared by content, so two separately allocated
                // arrays with the same numbers tie and pass the decision to tokenWrites.
                c = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::System.Int32[]>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, this.dimensionsField, obj.dimensionsField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                c = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Melronor.Core.AuthoringTokenWrite[]>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, this.tokenWritesField, obj.tokenWritesField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                c = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::System.String[]>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, this.reachingProductsField, obj.reachingProductsField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                // Final field: its result is returned as is, so a 0 from here means every one of
                // the eighteen fields tied.
                return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Melronor.Core.AuthoringDroppedInput[]>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, this.droppedInputsField, obj.droppedInputsField);
            }
        }

        /// <summary>
        /// The cast throws InvalidCastException when obj is some other type. A null obj casts to
        /// null and reaches the branch that returns 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((global::Melronor.Core.AuthoringWork)obj);
        }

        /// <summary>
        /// Entry point for structural comparison with a caller-supplied comparer. It uses the same
        /// field order as the typed overload, but comp is passed to the array and range steps, so a
        /// custom comparer changes only how nested values order. The nine string fields always
        /// compare ordinally whatever comp is.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            // The cast throws InvalidCastException for a non-AuthoringWork argument. Null passes
            // the cast and is handled just below.
            var tupledArg = (global::Melronor.Core.AuthoringWork)obj;
            if (this == null)
            {
                return (tupledArg == null) ? 0 : -1;
            }
            else if (tupledArg == null)
            {
                // As in the typed overload, a null argument makes this record the greater one.
                return 1;
            }
            else
            {
                var x = this;
                var y = tupledArg;
                // String steps ignore comp and call CompareOrdinal directly, so passing a
                // culture-aware comparer does not make ids sort by culture.
                var c = string.CompareOrdinal(x.idField, y.idField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                c = string.CompareOrdinal(x.nameField, y.nameField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                c = string.CompareOrdinal(x.systemIdField, y.systemIdField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                c = string.CompareOrdinal(x.systemNameField, y.systemNameField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                c = string.CompareOrdinal(x.flowIdField, y.flowIdField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                c = string.CompareOrdinal(x.flowNameField, y.flowNameField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                // The same overflow-free comparison as the typed overload, for the same reason.
                c = ((x.durationMsField < y.durationMsField) ? -1 : ((x.durationMsField > y.durationMsField) ? 1 : 0));
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                c = (x.initialFinishedField ? (y.initialFinishedField ? 0 : 1) : (y.initialFinishedField ? -1 : 0));
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                c = string.CompareOrdinal(x.whenField, y.whenField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                c = string.CompareOrdinal(x.whileField, y.whileField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                c = string.CompareOrdinal(x.skipWhenField, y.skipWhenField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                // From here on comp is threaded into each nested comparison, so elements of these
                // arrays are ordered by whatever comparer the caller supplied.
                c = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Melronor.Core.AuthoringInterlock[]>(comp, x.interlocksField, y.interlocksField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                c = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Melronor.Core.AuthoringCall[]>(comp, x.callsField, y.callsField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                // The range receives comp so its own fields order consistently with the arrays
                // around it.
                c = x.sourceRangeField.CompareTo((object)y.sourceRangeField, comp);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                c = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::System.Int32[]>(comp, x.dimensionsField, y.dimensionsField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                c = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Melronor.Core.AuthoringTokenWrite[]>(comp, x.tokenWritesField, y.tokenWritesField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                c = global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::System.String[]>(comp, x.reachingProductsField, y.reachingProductsField);
                if (c < 0)
                {
                    return c;
                }

                if (c > 0)
                {
                    return c;
                }

                // Last field; its result is returned unchanged, so 0 means full structural
                // equality under comp.
                return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Melronor.Core.AuthoringDroppedInput[]>(comp, x.droppedInputsField, y.droppedInputsField);
            }
        }

        /// <summary>
        /// Folds every field into one int, starting from num = 0. Each step computes num = K + h +
        /// (num &lt;&lt; 6) + (num &gt;&gt; 2), where K is the constant written as -1640531527 and
        /// h is the field's hash. Fields are folded from droppedInputs back to id, so id is mixed
        /// in last. Null strings contribute 0, durationMs adds its raw value, and initialFinished
        /// adds 1 or 0.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                return 0;
            }
            else
            {
                int num = 0;
                // With num still 0 the shift terms add nothing, so after this step num is simply K
                // plus the hash of droppedInputs.
                num = ((int)-1640531527) + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Melronor.Core.AuthoringDroppedInput[]>(comp, this.droppedInputsField) + ((num << 6) + (num >> 2));
                // From here on the previous num feeds the next step. The >> on an int is
                // arithmetic, so a negative num keeps its sign bit when shifted right by 2.
                num = ((int)-1640531527) + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.String[]>(comp, this.reachingProductsField) + ((num << 6) + (num >> 2));
                num = ((int)-1640531527) + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Melronor.Core.AuthoringTokenWrite[]>(comp, this.tokenWritesField) + ((num << 6) + (num >> 2));
                num = ((int)-1640531527) + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::System.Int32[]>(comp, this.dimensionsField) + ((num << 6) + (num >> 2));
                // The range hashes itself with comp, mirroring how Equals delegates the range
                // check to it.
                num = ((int)-1640531527) + ((global::Melronor.Core.AuthoringRange)this.sourceRangeField).GetHashCode(comp) + ((num << 6) + (num >> 2));
                num = ((int)-1640531527) + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Melronor.Core.AuthoringCall[]>(comp, this.callsField) + ((num << 6) + (num >> 2));
                num = ((int)-1640531527) + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Melronor.Core.AuthoringInterlock[]>(comp, this.interlocksField) + ((num << 6) + (num >> 2));
                // The nine string fields use string.GetHashCode and ignore comp, matching Equals,
                // which compares them with ordinal string.Equals whatever comparer is given.
                num = ((int)-1640531527) + ((this.skipWhenField == null) ? 0 : this.skipWhenField.GetHashCode()) + ((num << 6) + (num >> 2));
                num = ((int)-1640531527) + ((this.whileField == null) ? 0 : this.whileField.GetHashCode()) + ((num << 6) + (num >> 2));
                num = ((int)-1640531527) + ((this.whenField == null) ? 0 : this.whenField.GetHashCode()) + ((num << 6) + (num >> 2));
                num = ((int)-1640531527) + (this.initialFinishedField ? 1 : 0) + ((num << 6) + (num >> 2));
                // The raw duration is added directly. For example, 100 and 101 with everything
                // else equal differ by 1 at this step, and the later shift-and-add steps spread
                // that difference across the final value.
                num = ((int)-1640531527) + this.durationMsField + ((num << 6) + (num >> 2));
                num = ((int)-1640531527) + ((this.flowNameField == null) ? 0 : this.flowNameField.GetHashCode()) + ((num << 6) + (num >> 2));
                num = ((int)-1640531527) + ((this.flowIdField == null) ? 0 : this.flowIdField.GetHashCode()) + ((num << 6) + (num >> 2));
                num = ((int)-1640531527) + ((this.systemNameField == null) ? 0 : this.systemNameField.GetHashCode()) + ((num << 6) + (num >> 2));
                num = ((int)-1640531527) + ((this.systemIdField == null) ? 0 : this.systemIdField.GetHashCode()) + ((num << 6) + (num >> 2));
                num = ((int)-1640531527) + ((this.nameField == null) ? 0 : this.nameField.GetHashCode()) + ((num << 6) + (num >> 2));
                num = ((int)-1640531527) + ((this.idField == null) ? 0 : this.idField.GetHashCode()) + ((num << 6) + (num >> 2));
                // Equal records always produce equal results, because every field that Equals
                // compares is folded in here with a matching rule.
                return num;
            }
        }

        /// <summary>
        /// Uses FSharp.Core's GenericEqualityComparer so the hash agrees with the parameterless
        /// Equals, which checks the same eighteen fields with the same structural rules.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks fields in declaration order and stops at the first mismatch. Passing the very
        /// same instance returns true at once without reading any field. Strings use static
        /// string.Equals, which is ordinal and treats two nulls as equal. comp reaches only the
        /// array and range checks.
        /// </summary>
        public bool Equals(global::Melronor.Core.AuthoringWork obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                return (obj == null) ? true : false;
            }
            else if (!object.ReferenceEquals(this, obj))
            {
                if (obj == null)
                {
                    // A null argument is never equal to an existing record.
                    return false;
                }
                else if (!string.Equals(this.idField, obj.idField))
                {
                    return false;
                }
                else if (!string.Equals(this.nameField, obj.nameField))
                {
                    return false;
                }
                else if (!string.Equals(this.systemIdField, obj.systemIdField))
                {
                    return false;
                }
                else if (!string.Equals(this.systemNameField, obj.systemNameField))
                {
                    return false;
                }
                else if (!string.Equals(this.flowIdField, obj.flowIdField))
                {
                    return false;
                }
                else if (!string.Equals(this.flowNameField, obj.flowNameField))
                {
                    return false;
                }
                else if (this.durationMsField != obj.durationMsField)
                {
                    // Durations must match exactly, with no tolerance.
                    return false;
                }
                else if (this.initialFinishedField != obj.initialFinishedField)
                {
                    return false;
                }
                else if (!string.Equals(this.whenField, obj.whenField))
                {
                    return false;
                }
                else if (!string.Equals(this.whileField, obj.whileField))
                {
                    return false;
                }
                else if (!string.Equals(this.skipWhenField, obj.skipWhenField))
                {
                    return false;
                }
                else if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Melronor.Core.AuthoringInterlock[]>(comp, this.interlocksField, obj.interlocksField))
                {
                    // Arrays are compared by content under comp, so separately allocated arrays
                    // with equal elements pass.
                    return false;
                }
                else if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Melronor.Core.AuthoringCall[]>(comp, this.callsField, obj.callsField))
                {
                    return false;
                }
                else if (!((global::Melronor.Core.AuthoringRange)this.sourceRangeField).Equals(obj.sourceRangeField, comp))
                {
                    // The range decides its own equality and receives comp for its nested values.
                    return false;
                }
                else if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.Int32[]>(comp, this.dimensionsField, obj.dimensionsField))
                {
                    return false;
                }
                else if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Melronor.Core.AuthoringTokenWrite[]>(comp, this.tokenWritesField, obj.tokenWritesField))
                {
                    return false;
                }
                else if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::System.String[]>(comp, this.reachingProductsField, obj.reachingProductsField))
                {
                    return false;
                }
                else
                {
                    // Last field: its equality result becomes the method's result, so true means
                    // all eighteen fields matched.
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Melronor.Core.AuthoringDroppedInput[]>(comp, this.droppedInputsField, obj.droppedInputsField);
                }
            }
            else
            {
                // Reached only when obj is this same instance, which is equal to itself by
                // definition.
                return true;
            }
        }

        /// <summary>
        /// The as-cast turns a non-AuthoringWork or null argument into null, and the method then
        /// returns false instead of throwing.
        /// </summary>
        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            var that = obj as global::Melronor.Core.AuthoringWork;
            if (that != null)
            {
                return this.Equals(that, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Same field sequence as the comparer overload, but no comparer is involved. Arrays use
        /// FSharp.Core's GenericEqualityERIntrinsic and the range its own parameterless Equals,
        /// which is the path HashSet and Dictionary reach through Equals(object).
        /// </summary>
        public bool Equals(global::Melronor.Core.AuthoringWork obj)
        {
            if (this == null)
            {
                return (obj == null) ? true : false;
            }
            else if (!object.ReferenceEquals(this, obj))
            {
                if (obj == null)
                {
                    // A null argument is unequal, matching the comparer overload.
                    return false;
                }
                else if (!string.Equals(this.idField, obj.idField))
                {
                    return false;
                }
                else if (!string.Equals(this.nameField, obj.nameField))
                {
                    return false;
                }
                else if (!string.Equals(this.systemIdField, obj.systemIdField))
                {
                    return false;
                }
                else if (!string.Equals(this.systemNameField, obj.systemNameField))
                {
                    return false;
                }
                else if (!string.Equals(this.flowIdField, obj.flowIdField))
                {
                    return false;
                }
                else if (!string.Equals(this.flowNameField, obj.flowNameField))
                {
                    return false;
                }
                else if (this.durationMsField != obj.durationMsField)
                {
                    return false;
                }
                else if (this.initialFinishedField != obj.initialFinishedField)
                {
                    return false;
                }
                else if (!string.Equals(this.whenField, obj.whenField))
                {
                    return false;
                }
                else if (!string.Equals(this.whileField, obj.whileField))
                {
                    return false;
                }
                else if (!string.Equals(this.skipWhenField, obj.skipWhenField))
                {
                    return false;
                }
                else if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Melronor.Core.AuthoringInterlock[]>(this.interlocksField, obj.interlocksField))
                {
                    return false;
                }
                else if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Melronor.Core.AuthoringCall[]>(this.callsField, obj.callsField))
                {
                    return false;
                }
                else if (!this.sourceRangeField.Equals(obj.sourceRangeField))
                {
                    // Delegates to AuthoringRange's parameterless Equals, so its rules decide this
                    // field.
                    return false;
                }
                else if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.Int32[]>(this.dimensionsField, obj.dimensionsField))
                {
                    return false;
                }
                else if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Melronor.Core.AuthoringTokenWrite[]>(this.tokenWritesField, obj.tokenWritesField))
                {
                    return false;
                }
                else if (!global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::System.String[]>(this.reachingProductsField, obj.reachingProductsField))
                {
                    return false;
                }
                else
                {
                    // The remaining arrays are compared by content; the last result is returned
                    // directly.
                    return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Melronor.Core.AuthoringDroppedInput[]>(this.droppedInputsField, obj.droppedInputsField);
                }
            }
            else
            {
                // Same-instance shortcut: identical references are equal without any field
                // comparison.
                return true;
            }
        }

        /// <summary>
        /// Overrides object equality to use the structural check, paired with the GetHashCode
        /// override so the type works as a dictionary or set key. Wrong-type or null arguments
        /// return false.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var that = obj as global::Melronor.Core.AuthoringWork;
            if (that != null)
            {
                return this.Equals(that);
            }
            else
            {
                return false;
            }
        }
    }
}
