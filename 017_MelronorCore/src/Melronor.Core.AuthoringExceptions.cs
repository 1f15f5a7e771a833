/*
 * Defines three exception types and two immutable record types that are compared by content rather
 * than by reference. Ds2SyntaxException and CallBindingUnsupportedException each carry a code
 * string and a message string, and Ds2StaticValidationException carries an F# list of Diagnostic
 * values. AuthoringRange holds a start and end line/column pair, and AuthoringDiagnostic holds a
 * code, spec code, severity, message, path, a line/column span and a fixHint string. Every type
 * renders its text with F# "%+A" formatting of itself and implements IStructuralEquatable, so
 * equal field values give equal results and equal hashes. The two records also implement
 * IComparable for sorting, and hand part of their comparison, equality and hashing to
 * Internal.RecordHelpers.
 */
namespace Melronor.Core {
    /// <summary>
    /// Exception carrying a code and a message string. Two instances are equal when both strings
    /// match ordinally, so they can be compared or kept in hash sets by content.
    /// </summary>
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Exception)]
    public class Ds2SyntaxException : System.Exception, System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// Backing field for code. It is null when the instance is built with the parameterless
        /// constructor.
        /// </summary>
        internal string syntaxCode;

        internal string syntaxMessage;

        /// <summary>
        /// Stores both strings as given without checks, and null is accepted. The base Exception
        /// receives no message, so the text callers see comes only from the Message override below.
        /// </summary>
        public Ds2SyntaxException(string code, string message)
        {
            this.syntaxCode = code;
            this.syntaxMessage = message;
        }

        /// <summary>
        /// Chains to (null, null), so both properties read null. Hashing maps null to 0 and
        /// equality treats two nulls as equal, so all instances built this way equal one another.
        /// </summary>
        public Ds2SyntaxException()
            : this(null, null)
        {
        }

        /// <summary>
        /// Deserialization constructor; it passes info and context to the base Exception.
        /// </summary>
        protected Ds2SyntaxException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// Field index 0 in the mapping attribute orders code before message, which is index 1.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string code
        {
            get
            {
                return this.syntaxCode;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string message
        {
            get
            {
                return this.syntaxMessage;
            }
        }

        public override string Message
        {
            get
            {
                // Renders the whole exception with F# "%+A" structured formatting, so the text
                // lists the field values rather than a fixed sentence. A new format object is
                // built on every read.
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Ds2SyntaxException, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Ds2SyntaxException, string>, Microsoft.FSharp.Core.Unit, string, string, Ds2SyntaxException>("%+A")).Invoke(this);
            }
        }

        /// <summary>
        /// Folds message first, then code, into an accumulator that starts at 0. Each step adds the
        /// constant, the field's hash, and the accumulator shifted left by 6 plus shifted right by
        /// 2. For example, a null message makes the first step -1640531527 + 0 + 0. The comp
        /// argument is not used, and String.GetHashCode can differ between processes on .NET Core,
        /// so these hashes are not stable across runs.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) {
            if (this is Ds2SyntaxException) {
                int num = 0;
                // A null field contributes 0 instead of calling GetHashCode. The additions wrap on
                // overflow in an unchecked context.
                num = (-1640531527 + (this.message == null ? 0 : this.message.GetHashCode()) + ((num << 6) + (num >> 2)));
                num = (-1640531527 + (this.code == null ? 0 : this.code.GetHashCode()) + ((num << 6) + (num >> 2)));
                return num;
            }
            return 0;
        }

        /// <summary>
        /// Passes the F# generic equality comparer; since the overload above ignores it, both hash
        /// paths give the same number.
        /// </summary>
        public override int GetHashCode() {
            return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Returns true only when obj is a Ds2SyntaxException whose code and message equal this
        /// instance's under ordinal String.Equals, where two nulls count as equal. A null or
        /// another exception type gives false, and comp is not consulted.
        /// </summary>
        public bool Equals(System.Exception obj, System.Collections.IEqualityComparer comp) {
            if (this is Ds2SyntaxException) {
                if (obj != null) {
                    if (obj is Ds2SyntaxException) {
                        return (System.String.Equals(((this is Ds2SyntaxException) ? this.code : null), ((obj is Ds2SyntaxException) ? ((Ds2SyntaxException)obj).code : null)) && System.String.Equals(((this is Ds2SyntaxException) ? this.message : null), ((obj is Ds2SyntaxException) ? ((Ds2SyntaxException)obj).message : null)));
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
                return (obj == null);
            }
        }

        /// <summary>
        /// The as-cast turns any non-matching object into null, so comparing with a string, for
        /// instance, returns false rather than throwing.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
            return this.Equals((obj as Ds2SyntaxException), comp);
        }

        /// <summary>
        /// Same rule as the comparer overload. Equals(object) routes here.
        /// </summary>
        public bool Equals(System.Exception obj) {
            if (this is Ds2SyntaxException) {
                if (obj != null) {
                    if (obj is Ds2SyntaxException) {
                        return (System.String.Equals(((this is Ds2SyntaxException) ? this.code : null), ((obj is Ds2SyntaxException) ? ((Ds2SyntaxException)obj).code : null)) && System.String.Equals(((this is Ds2SyntaxException) ? this.message : null), ((obj is Ds2SyntaxException) ? ((Ds2SyntaxException)obj).message : null)));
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
                return (obj == null);
            }
        }

        /// <summary>
        /// Agrees with GetHashCode, because equal code and message strings produce equal hashes.
        /// </summary>
        public override bool Equals(object obj) {
            return this.Equals((obj as Ds2SyntaxException));
        }
    }

    /// <summary>
    /// Exception carrying a list of Diagnostic values. Equality and hashing defer to the list's
    /// structural members, so two instances are equal when their lists hold equal elements in the
    /// same order.
    /// </summary>
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Exception)]
    public class Ds2StaticValidationException : System.Exception, System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// Null when the instance is built with the parameterless constructor.
        /// </summary>
        internal Microsoft.FSharp.Collections.FSharpList<Diagnostic> validationDiagnostics;

        /// <summary>
        /// Stores the list reference as given. F# lists are immutable, so the contents cannot
        /// change afterwards through this exception.
        /// </summary>
        public Ds2StaticValidationException(Microsoft.FSharp.Collections.FSharpList<Diagnostic> diagnostics)
        {
            this.validationDiagnostics = diagnostics;
        }

        public Ds2StaticValidationException()
            : this(null)
        {
        }

        protected Ds2StaticValidationException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public Microsoft.FSharp.Collections.FSharpList<Diagnostic> diagnostics
        {
            get
            {
                return this.validationDiagnostics;
            }
        }

        public override string Message
        {
            get
            {
                // Renders the exception and its diagnostics list with F# "%+A" formatting. Long
                // lists therefore produce long messages.
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<Ds2StaticValidationException, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<Ds2StaticValidationException, string>, Microsoft.FSharp.Core.Unit, string, string, Ds2StaticValidationException>("%+A")).Invoke(this);
            }
        }

        /// <summary>
        /// Performs one fold step from an accumulator of 0. The result is -1640531527 plus the
        /// list's structural hash, wrapping on overflow. comp is forwarded so that the elements
        /// hash with the caller's comparer.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) {
            if (this is Ds2StaticValidationException) {
                int num = 0;
                num = (-1640531527 + (this.diagnostics.GetHashCode(comp)) + ((num << 6) + (num >> 2)));
                return num;
            }
            return 0;
        }

        /// <summary>
        /// Supplies the F# generic equality comparer to the list hash.
        /// </summary>
        public override int GetHashCode() {
            return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares the two lists through FSharpList's structural Equals with comp forwarded, which
        /// checks length and each element in order. A null or non-matching obj gives false.
        /// </summary>
        public bool Equals(System.Exception obj, System.Collections.IEqualityComparer comp) {
            if (this is Ds2StaticValidationException) {
                if (obj != null) {
                    if (obj is Ds2StaticValidationException) {
                        return this.diagnostics.Equals(((obj is Ds2StaticValidationException) ? ((Ds2StaticValidationException)obj).diagnostics : null), comp);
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
                return (obj == null);
            }
        }

        /// <summary>
        /// The as-cast maps other types to null, which the overload above answers with false.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
            return this.Equals((obj as Ds2StaticValidationException), comp);
        }

        /// <summary>
        /// Uses the equivalence-relation mode of F# generic equality on the two lists. That mode
        /// compares them element by element, just as the comparer overload does.
        /// </summary>
        public bool Equals(System.Exception obj) {
            if (this is Ds2StaticValidationException) {
                if (obj != null) {
                    if (obj is Ds2StaticValidationException) {
                        return Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<Microsoft.FSharp.Collections.FSharpList<Diagnostic>>(((this is Ds2StaticValidationException) ? this.diagnostics : null), ((obj is Ds2StaticValidationException) ? ((Ds2StaticValidationException)obj).diagnostics : null));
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
                return (obj == null);
            }
        }

        /// <summary>
        /// Routes through the Exception overload, so it agrees with the list-based hash.
        /// </summary>
        public override bool Equals(object obj) {
            return this.Equals((obj as Ds2StaticValidationException));
        }
    }

    /// <summary>
    /// Same shape and rules as Ds2SyntaxException: a code and a message string with ordinal,
    /// content-based equality. It is a distinct type, so the as-cast gives null and an instance
    /// never equals a Ds2SyntaxException holding the same strings.
    /// </summary>
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Exception)]
    public class CallBindingUnsupportedException : System.Exception, System.Collections.IStructuralEquatable
    {
        /// <summary>
        /// Backing field for code. It is null after the parameterless constructor runs.
        /// </summary>
        internal string bindingCode;

        internal string bindingMessage;

        /// <summary>
        /// Stores both strings unchecked. The Message override below supplies the visible text.
        /// </summary>
        public CallBindingUnsupportedException(string code, string message)
        {
            this.bindingCode = code;
            this.bindingMessage = message;
        }

        /// <summary>
        /// Both fields end up null, and all instances built this way are equal and hash alike.
        /// </summary>
        public CallBindingUnsupportedException()
            : this(null, null)
        {
        }

        /// <summary>
        /// Deserialization constructor; it hands info and context to the base Exception.
        /// </summary>
        protected CallBindingUnsupportedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
        {
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string code
        {
            get
            {
                return this.bindingCode;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string message
        {
            get
            {
                return this.bindingMessage;
            }
        }

        public override string Message
        {
            get
            {
                // Produces "%+A" structured text of this exception and its two fields on every
                // read.
                return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<CallBindingUnsupportedException, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<CallBindingUnsupportedException, string>, Microsoft.FSharp.Core.Unit, string, string, CallBindingUnsupportedException>("%+A")).Invoke(this);
            }
        }

        /// <summary>
        /// Folds message, then code, using the same shift-and-add step as the other exceptions.
        /// Null contributes 0, and comp is ignored.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) {
            if (this is CallBindingUnsupportedException) {
                int num = 0;
                num = (-1640531527 + (this.message == null ? 0 : this.message.GetHashCode()) + ((num << 6) + (num >> 2)));
                num = (-1640531527 + (this.code == null ? 0 : this.code.GetHashCode()) + ((num << 6) + (num >> 2)));
                return num;
            }
            return 0;
        }

        public override int GetHashCode() {
            return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Ordinal comparison of code, then message, which short-circuits when code differs. Null
        /// or another type gives false.
        /// </summary>
        public bool Equals(System.Exception obj, System.Collections.IEqualityComparer comp) {
            if (this is CallBindingUnsupportedException) {
                if (obj != null) {
                    if (obj is CallBindingUnsupportedException) {
                        return (System.String.Equals(((this is CallBindingUnsupportedException) ? this.code : null), ((obj is CallBindingUnsupportedException) ? ((CallBindingUnsupportedException)obj).code : null)) && System.String.Equals(((this is CallBindingUnsupportedException) ? this.message : null), ((obj is CallBindingUnsupportedException) ? ((CallBindingUnsupportedException)obj).message : null)));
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
                return (obj == null);
            }
        }

        /// <summary>
        /// An object of another type becomes null here and is answered false.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
            return this.Equals((obj as CallBindingUnsupportedException), comp);
        }

        /// <summary>
        /// Same rule without a comparer; Equals(object) uses it.
        /// </summary>
        public bool Equals(System.Exception obj) {
            if (this is CallBindingUnsupportedException) {
                if (obj != null) {
                    if (obj is CallBindingUnsupportedException) {
                        return (System.String.Equals(((this is CallBindingUnsupportedException) ? this.code : null), ((obj is CallBindingUnsupportedException) ? ((CallBindingUnsupportedException)obj).code : null)) && System.String.Equals(((this is CallBindingUnsupportedException) ? this.message : null), ((obj is CallBindingUnsupportedException) ? ((CallBindingUnsupportedException)obj).message : null)));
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
                return (obj == null);
            }
        }

        /// <summary>
        /// Consistent with GetHashCode for equal code and message.
        /// </summary>
        public override bool Equals(object obj) {
            return this.Equals((obj as CallBindingUnsupportedException));
        }
    }

    /// <summary>
    /// Record of four integers marking a start and an end position. Instances are equal when all
    /// four match, and ordering is decided by Internal.RecordHelpers. The class is sealed, so the
    /// type tests below match exactly this class.
    /// </summary>
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class AuthoringRange : System.IEquatable<AuthoringRange>, System.Collections.IStructuralEquatable, System.IComparable<AuthoringRange>, System.IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Hidden from the debugger's field view; the startLine property shows the same value.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int startLineValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int startColumnValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int endLineValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int endColumnValue;

        /// <summary>
        /// No rule ties start to end: the constructor accepts any ints, including negative values
        /// or an end that lies before the start.
        /// </summary>
        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public int startLine
        {
            // The debugger steps over this getter instead of into it.
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.startLineValue;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public int startColumn
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.startColumnValue;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public int endLine
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.endLineValue;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public int endColumn
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.endColumnValue;
            }
        }

        /// <summary>
        /// DynamicDependency keeps this type's public and non-public fields and properties during
        /// trimming, so reflection-based formatting such as "%+A" still finds them.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AuthoringRange))]
        public AuthoringRange(int startLine, int startColumn, int endLine, int endColumn)
        {
            this.startLineValue = startLine;
            this.startColumnValue = startColumn;
            this.endLineValue = endLine;
            this.endColumnValue = endColumn;
        }

        public override string ToString()
        {
            // Prints the record with field names and values in F# "%+A" style.
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<AuthoringRange, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<AuthoringRange, string>, Microsoft.FSharp.Core.Unit, string, string, AuthoringRange>("%+A")).Invoke(this);
        }

        /// <summary>
        /// A null argument returns 1, so null sorts before any range. The order of two non-null
        /// ranges comes from RecordHelpers.CompareRange, called with a null comparer.
        /// </summary>
        public int CompareTo(AuthoringRange obj) {
            if (this is AuthoringRange) {
                if (obj is AuthoringRange) {
                    return Internal.RecordHelpers.CompareRange(((AuthoringRange)this), ((AuthoringRange)obj), null);
                }
                else {
                    return 1;
                }
            }
            else {
                if (obj is AuthoringRange) {
                    return -1;
                }
                else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Uses a direct cast: null becomes a null range and yields 1, while an object of another
        /// type throws InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) {
            return this.CompareTo((AuthoringRange)obj);
        }

        /// <summary>
        /// Follows the same cast and null rules as above. The comp argument is not forwarded;
        /// CompareRangeStructural receives null.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp) {
            AuthoringRange other = ((AuthoringRange)obj);
            if (this is AuthoringRange) {
                if (other is AuthoringRange) {
                    return Internal.RecordHelpers.CompareRangeStructural(((AuthoringRange)this), other, null);
                }
                else {
                    return 1;
                }
            }
            else {
                if (other is AuthoringRange) {
                    return -1;
                }
                else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Folds endColumn, endLine, startColumn and startLine in that order, the reverse of the
        /// declaration order. For example, with endColumn 7 the first step gives -1640531527 + 7 +
        /// 0 = -1640531520, and later steps mix in the shifted accumulator and wrap on overflow.
        /// Integers hash as themselves, so the result is the same in every process.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) {
            if (this is AuthoringRange) {
                int num = 0;
                num = (-1640531527 + (this is AuthoringRange ? this.endColumn : 0) + ((num << 6) + (num >> 2)));
                num = (-1640531527 + (this is AuthoringRange ? this.endLine : 0) + ((num << 6) + (num >> 2)));
                num = (-1640531527 + (this is AuthoringRange ? this.startColumn : 0) + ((num << 6) + (num >> 2)));
                num = (-1640531527 + (this is AuthoringRange ? this.startLine : 0) + ((num << 6) + (num >> 2)));
                return num;
            }
            return 0;
        }

        /// <summary>
        /// Uses the generic comparer, though the overload ignores it.
        /// </summary>
        public override sealed int GetHashCode() {
            return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks startLine, startColumn, endLine and endColumn in turn, returning false at the
        /// first mismatch. For example, (1,2,3,4) against (1,2,3,5) passes three checks and fails
        /// on endColumn. comp is not used because all fields are ints.
        /// </summary>
        public bool Equals(AuthoringRange obj, System.Collections.IEqualityComparer comp) {
            if (this is AuthoringRange) {
                if (obj != null) {
                    if ((this is AuthoringRange ? this.startLine : 0) == (obj is AuthoringRange ? obj.startLine : 0)) {
                        if ((this is AuthoringRange ? this.startColumn : 0) == (obj is AuthoringRange ? obj.startColumn : 0)) {
                            if ((this is AuthoringRange ? this.endLine : 0) == (obj is AuthoringRange ? obj.endLine : 0)) {
                                return (this is AuthoringRange ? this.endColumn : 0) == (obj is AuthoringRange ? obj.endColumn : 0);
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
                return (obj == null);
            }
        }

        /// <summary>
        /// Non-range objects become null and compare unequal.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
            return this.Equals((obj as AuthoringRange), comp);
        }

        /// <summary>
        /// Same field-by-field test without a comparer. Equals(object) routes here, matching the
        /// hash above.
        /// </summary>
        public bool Equals(AuthoringRange obj) {
            if (this is AuthoringRange) {
                if (obj != null) {
                    if ((this is AuthoringRange ? this.startLine : 0) == (obj is AuthoringRange ? obj.startLine : 0)) {
                        if ((this is AuthoringRange ? this.startColumn : 0) == (obj is AuthoringRange ? obj.startColumn : 0)) {
                            if ((this is AuthoringRange ? this.endLine : 0) == (obj is AuthoringRange ? obj.endLine : 0)) {
                                return (this is AuthoringRange ? this.endColumn : 0) == (obj is AuthoringRange ? obj.endColumn : 0);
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
                return (obj == null);
            }
        }

        /// <summary>
        /// The as-cast means a boxed non-range argument returns false rather than throwing.
        /// </summary>
        public override sealed bool Equals(object obj) {
            return this.Equals((obj as AuthoringRange));
        }
    }

    /// <summary>
    /// Record of ten values describing one diagnostic: five strings, a four-int span, and a
    /// trailing fixHint string. Ordering and equality check code (and, in CompareTo, specCode)
    /// inline, then hand the remaining fields to Internal.RecordHelpers.
    /// </summary>
    [System.Serializable]
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class AuthoringDiagnostic : System.IEquatable<AuthoringDiagnostic>, System.Collections.IStructuralEquatable, System.IComparable<AuthoringDiagnostic>, System.IComparable, System.Collections.IStructuralComparable
    {
        /// <summary>
        /// Hidden in debugger views; it is read through the code property.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string codeValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string specCodeValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string severityValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string messageValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string pathValue;

        /// <summary>
        /// Span fields are stored as four separate ints rather than as an AuthoringRange.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int lineValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int columnValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int endLineValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal int endColumnValue;

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        internal string fixHintValue;

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
        public string code
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.codeValue;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
        public string specCode
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.specCodeValue;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
        public string severity
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.severityValue;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
        public string message
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.messageValue;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
        public string path
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.pathValue;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
        public int line
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.lineValue;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
        public int column
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.columnValue;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
        public int endLine
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.endLineValue;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
        public int endColumn
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.endColumnValue;
            }
        }

        [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
        public string fixHint
        {
            [System.Diagnostics.DebuggerNonUserCodeAttribute]
            get
            {
                return this.fixHintValue;
            }
        }

        /// <summary>
        /// DynamicDependency preserves all fields and properties for reflection. The constructor
        /// stores every argument as given without validation.
        /// </summary>
        [System.Diagnostics.CodeAnalysis.DynamicDependency(System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AuthoringDiagnostic))]
        public AuthoringDiagnostic(string code, string specCode, string severity, string message, string path, int line, int column, int endLine, int endColumn, string fixHint)
        {
            this.codeValue = code;
            this.specCodeValue = specCode;
            this.severityValue = severity;
            this.messageValue = message;
            this.pathValue = path;
            this.lineValue = line;
            this.columnValue = column;
            this.endLineValue = endLine;
            this.endColumnValue = endColumn;
            this.fixHintValue = fixHint;
        }

        public override string ToString() {
            // Prints all ten fields in F# "%+A" record style.
            return Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<Microsoft.FSharp.Core.FSharpFunc<AuthoringDiagnostic, string>>(new Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<AuthoringDiagnostic, string>, Microsoft.FSharp.Core.Unit, string, string, AuthoringDiagnostic>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders first by code using String.CompareOrdinal, which compares character codes and
        /// sorts null before any non-null string. Its result can have any magnitude, so callers
        /// should test only the sign. For example, codes "E1" and "E2" give a negative result
        /// immediately, and specCode is never read. A null argument returns 1.
        /// </summary>
        public int CompareTo(AuthoringDiagnostic obj) {
            if (this is AuthoringDiagnostic) {
                if (obj is AuthoringDiagnostic) {
                    int num;
                    num = System.String.CompareOrdinal(this.codeValue, ((obj is AuthoringDiagnostic) ? obj.code : null));
                    if (num < 0) {
                        return num;
                    }
                    else if (num > 0) {
                        return num;
                    }
                    else {
                        // This step is reached only when the codes are equal. A negative specCode
                        // result is returned at once; zero or positive results go to the helper.
                        int num1 = System.String.CompareOrdinal(this.specCodeValue, ((obj is AuthoringDiagnostic) ? obj.specCode : null));
                        if (num1 < 0) {
                            return num1;
                        }
                        else {
                            // Passes num1, the specCode result, which is zero or positive here,
                            // together with both records to CompareDiagnosticRest, which produces
                            // the final order.
                            return Internal.RecordHelpers.CompareDiagnosticRest(((AuthoringDiagnostic)this), ((AuthoringDiagnostic)obj), num1, null);
                        }
                    }
                }
                else {
                    return 1;
                }
            }
            else {
                if (obj is AuthoringDiagnostic) {
                    return -1;
                }
                else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Casts directly: null yields 1, and a non-diagnostic object throws InvalidCastException.
        /// </summary>
        public int CompareTo(object obj) {
            return this.CompareTo((AuthoringDiagnostic)obj);
        }

        /// <summary>
        /// Compares only code here. Every tie on code, specCode included, is settled by
        /// CompareDiagnosticStructural, which receives null instead of comp.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp) {
            AuthoringDiagnostic other = ((AuthoringDiagnostic)obj);
            if (this is AuthoringDiagnostic) {
                if (other is AuthoringDiagnostic) {
                    int num = System.String.CompareOrdinal(this.codeValue, other.code);
                    if (num < 0) {
                        return num;
                    }
                    else if (num > 0) {
                        return num;
                    }
                    else {
                        return Internal.RecordHelpers.CompareDiagnosticStructural(((AuthoringDiagnostic)this), other, null);
                    }
                }
                else {
                    return 1;
                }
            }
            else {
                if (other is AuthoringDiagnostic) {
                    return -1;
                }
                else {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Takes the whole hash from RecordHelpers.HashDiagnostic with a null comparer; comp is not
        /// forwarded.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp) {
            if (this is AuthoringDiagnostic) {
                return Internal.RecordHelpers.HashDiagnostic(((AuthoringDiagnostic)this), null);
            }
            return 0;
        }

        /// <summary>
        /// Supplies the F# generic comparer, which the overload above does not pass on.
        /// </summary>
        public override sealed int GetHashCode() {
            return this.GetHashCode(Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares code first with ordinal String.Equals, where two nulls are equal, and returns
        /// false on a mismatch. Otherwise EqualsDiagnosticRest compares the remaining fields.
        /// </summary>
        public bool Equals(AuthoringDiagnostic obj, System.Collections.IEqualityComparer comp) {
            if (this is AuthoringDiagnostic) {
                if (obj != null) {
                    if (System.String.Equals(this.codeValue, ((obj is AuthoringDiagnostic) ? obj.code : null))) {
                        return Internal.RecordHelpers.EqualsDiagnosticRest(((AuthoringDiagnostic)this), ((AuthoringDiagnostic)obj), null);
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
                return (obj == null);
            }
        }

        /// <summary>
        /// Objects of other types become null and yield false.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp) {
            return this.Equals((obj as AuthoringDiagnostic), comp);
        }

        /// <summary>
        /// Delegates the whole comparison to RecordHelpers.EqualsDiagnostic. A null argument gives
        /// false.
        /// </summary>
        public bool Equals(AuthoringDiagnostic obj) {
            if (this is AuthoringDiagnostic) {
                if (obj != null) {
                    return Internal.RecordHelpers.EqualsDiagnostic(((AuthoringDiagnostic)this), ((AuthoringDiagnostic)obj), null);
                }
                else {
                    return false;
                }
            }
            else {
                return (obj == null);
            }
        }

        /// <summary>
        /// Equals(object) routes through the typed overload, so a boxed non-diagnostic returns
        /// false.
        /// </summary>
        public override sealed bool Equals(object obj) {
            return this.Equals((obj as AuthoringDiagnostic));
        }
    }
}
