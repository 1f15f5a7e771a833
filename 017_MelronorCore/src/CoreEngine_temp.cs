/*
 * Helpers for quick-fix edits and source text, written as F# function objects and records. Two
 * debugger views expose the fields of a replace edit and an insert-after edit as plain properties.
 * Small function objects split (line, edit) pairs, pull (line, text) out of insert-after edits,
 * and order such pairs by line from highest to lowest; these share the same tuple shapes, so an
 * output of one fits the input of the next. Other helpers turn each character of a regex match
 * into a space, except newlines, which keeps text length and line breaks intact. SourceToken is an
 * eight-field record whose equality compares every field.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class CoreEngine
{
    public abstract partial class QuickFixEdit
    {
        internal partial class dp
        {
            /// <summary>
            /// Wraps one replace edit so its line, fromText and toText appear as properties.
            /// DynamicDependency tells the trimmer to keep QuickFixEdit's fields and properties,
            /// which these getters and the debugger read.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CoreEngine.QuickFixEdit))]
            [DebuggerNonUserCode]
            public dp(CoreEngine.QuickFixEdit.QuickFixReplace obj)
            {
                this._obj = obj;
            }

            /// <summary>
            /// The mapping pairs (case 0, field 0 to 2) tie each property to its slot in the
            /// replace case, in the order line, fromText, toText.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public int line => _obj._line;

            [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
            [DebuggerNonUserCode]
            public string fromText => _obj._fromText;

            [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
            [DebuggerNonUserCode]
            public string toText => _obj._toText;
        }

        /// <summary>
        /// Debugger view of an insert-after edit. It works like the replace view above but uses
        /// case 1 and has only the two fields line and text.
        /// </summary>
        [SpecialName]
        internal class QuickFixInsertAfterView
        {
            /// <summary>
            /// Hidden from the debugger, so only the line and text properties show when an edit is
            /// inspected.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal CoreEngine.QuickFixEdit.QuickFixInsertAfter _obj;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CoreEngine.QuickFixEdit))]
            [DebuggerNonUserCode]
            public QuickFixInsertAfterView(CoreEngine.QuickFixEdit.QuickFixInsertAfter obj)
            {
                this._obj = obj;
            }

            /// <summary>
            /// Case 1, field 0 and field 1 mark these getters as the insert-after case's line and
            /// text slots.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public int line => _obj._line;

            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [DebuggerNonUserCode]
            public string text => _obj._text;
        }
    }

    /// <summary>
    /// Innermost forwarding layer: it passes the final string straight to clo3 and returns that
    /// result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class IntStringStringCurryLast : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> clo3;

        [DebuggerNonUserCode]
        internal IntStringStringCurryLast(FSharpFunc<string, string> clo3) : base()
        {
            this.clo3 = clo3;
        }

        public override string Invoke(string arg30)
        {
            return this.clo3.Invoke(arg30);
        }
    }

    [Serializable]
    internal sealed class IntStringStringCurryMid : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> clo2;

        [DebuggerNonUserCode]
        internal IntStringStringCurryMid(FSharpFunc<string, FSharpFunc<string, string>> clo2) : base()
        {
            this.clo2 = clo2;
        }

        /// <summary>
        /// Applies the second argument, then wraps the resulting one-argument function so that the
        /// last step also goes through a wrapper object.
        /// </summary>
        public override FSharpFunc<string, string> Invoke(string arg20)
        {
            FSharpFunc<string, string> clo3 = this.clo2.Invoke(arg20);
            return new IntStringStringCurryLast(clo3);
        }
    }

    /// <summary>
    /// Outermost layer of a three-argument function (int, string, string). Calling
    /// Invoke(5).Invoke("a").Invoke("b") gives the same string as calling clo1 with those
    /// arguments, with a new wrapper object made at each of the first two steps.
    /// </summary>
    [Serializable]
    internal sealed class IntStringStringCurry : FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> clo1;

        [DebuggerNonUserCode]
        internal IntStringStringCurry(FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, string>>> clo1) : base()
        {
            this.clo1 = clo1;
        }

        /// <summary>
        /// Applies the int first; the returned Mid wrapper then takes the two strings.
        /// </summary>
        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(int arg10)
        {
            FSharpFunc<string, FSharpFunc<string, string>> clo2 = this.clo1.Invoke(arg10);
            return new IntStringStringCurryMid(clo2);
        }
    }

    /// <summary>
    /// Last layer of the two-argument chain; it forwards the string to clo2 unchanged.
    /// </summary>
    [Serializable]
    internal sealed class IntStringCurryLast : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> clo2;

        [DebuggerNonUserCode]
        internal IntStringCurryLast(FSharpFunc<string, string> clo2) : base()
        {
            this.clo2 = clo2;
        }

        public override string Invoke(string arg20)
        {
            return this.clo2.Invoke(arg20);
        }
    }

    /// <summary>
    /// Two-argument (int, string) version of the same forwarding pattern: Invoke(n) returns a
    /// wrapper, and that wrapper applies the string.
    /// </summary>
    [Serializable]
    internal sealed class IntStringCurry : FSharpFunc<int, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<int, FSharpFunc<string, string>> clo1;

        [DebuggerNonUserCode]
        internal IntStringCurry(FSharpFunc<int, FSharpFunc<string, string>> clo1) : base()
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, string> Invoke(int arg10)
        {
            FSharpFunc<string, string> clo2 = this.clo1.Invoke(arg10);
            return new IntStringCurryLast(clo2);
        }
    }

    /// <summary>
    /// Projection from a (line, edit) pair to its edit, dropping the line. A single shared Instance
    /// serves every caller.
    /// </summary>
    [Serializable]
    internal sealed class SelectEdit : FSharpFunc<Tuple<int, CoreEngine.QuickFixEdit>, CoreEngine.QuickFixEdit>
    {
        [DebuggerNonUserCode]
        internal SelectEdit() : base()
        {
        }

        public override CoreEngine.QuickFixEdit Invoke(Tuple<int, CoreEngine.QuickFixEdit> tupledArg)
        {
            return tupledArg.Item2;
        }

        internal static readonly CoreEngine.SelectEdit Instance = new CoreEngine.SelectEdit();
    }

    /// <summary>
    /// Projection from a (line, edit) pair to its line, the counterpart of SelectEdit.
    /// </summary>
    [Serializable]
    internal sealed class SelectLine : FSharpFunc<Tuple<int, CoreEngine.QuickFixEdit>, int>
    {
        [DebuggerNonUserCode]
        internal SelectLine() : base()
        {
        }

        public override int Invoke(Tuple<int, CoreEngine.QuickFixEdit> tupledArg)
        {
            return tupledArg.Item1;
        }

        internal static readonly CoreEngine.SelectLine Instance = new CoreEngine.SelectLine();
    }

    /// <summary>
    /// Two-argument comparer for (line, text) pairs that orders pairs by line, highest first. The
    /// text is ignored, so pairs with equal lines compare as 0.
    /// </summary>
    [Serializable]
    internal sealed class CompareLineDescending : OptimizedClosures.FSharpFunc<Tuple<int, string>, Tuple<int, string>, int>
    {
        [DebuggerNonUserCode]
        internal CompareLineDescending() : base()
        {
        }

        /// <summary>
        /// The locals are crossed on purpose: a_line takes b's line and b_line takes a's. This
        /// reverses the natural order. For a = (3, x) and b = (7, y), a_line is 7 and b_line is 3,
        /// so the result is 1 and a sorts after b.
        /// </summary>
        public override int Invoke(Tuple<int, string> a, Tuple<int, string> b)
        {
            int a_line = b.Item1;
            int b_line = a.Item1;
            // Computes the sign as (greater) minus (less), giving -1, 0 or 1. Unlike b.Item1 -
            // a.Item1, it cannot overflow, for example with int.MaxValue against -1.
            return (a_line > b_line ? 1 : 0) - (a_line < b_line ? 1 : 0);
        }

        internal static readonly CoreEngine.CompareLineDescending Instance = new CoreEngine.CompareLineDescending();
    }

    /// <summary>
    /// Chooser that keeps only insert-after edits and turns each into a (line, text) pair. Every
    /// other edit case yields no value.
    /// </summary>
    [Serializable]
    internal sealed class TryInsertAfter : FSharpFunc<CoreEngine.QuickFixEdit, FSharpOption<Tuple<int, string>>>
    {
        [DebuggerNonUserCode]
        internal TryInsertAfter() : base()
        {
        }

        public override FSharpOption<Tuple<int, string>> Invoke(CoreEngine.QuickFixEdit _arg1)
        {
            // A type test rather than a tag check: any other QuickFixEdit case falls through to
            // the empty result.
            if (_arg1 is CoreEngine.QuickFixEdit.QuickFixInsertAfter)
            {
                CoreEngine.QuickFixEdit.QuickFixInsertAfter insertAfter = (CoreEngine.QuickFixEdit.QuickFixInsertAfter)_arg1;
                string text = insertAfter._text;
                int line = insertAfter._line;
                return FSharpOption<Tuple<int, string>>.Some(new Tuple<int, string>(line, text));
            }
            else
            {
                // Null is how the F# runtime represents None for FSharpOption, so callers must
                // test with the option API rather than read .Value.
                return null;
            }
        }

        internal static readonly CoreEngine.TryInsertAfter Instance = new CoreEngine.TryInsertAfter();
    }

    [Serializable]
    internal sealed class BlankChar : FSharpFunc<char, char>
    {
        [DebuggerNonUserCode]
        internal BlankChar() : base()
        {
        }

        /// <summary>
        /// Keeps '\n' and maps every other character, including '\r' and tabs, to a space. The
        /// output is as long as the input and keeps its line breaks, so offsets and line numbers
        /// computed on the blanked text still match the original.
        /// </summary>
        public override char Invoke(char c)
        {
            if (c == '\n')
            {
                return '\n';
            }
            else
            {
                return ' ';
            }
        }

        internal static readonly CoreEngine.BlankChar Instance = new CoreEngine.BlankChar();
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class BlankOutsideString
    {
        /// <summary>
        /// Regex evaluator that keeps matches starting with a double quote and blanks the rest. The
        /// quoted text survives, while other matched spans become spaces.
        /// </summary>
        internal static string Invoke(Match m)
        {
            // Only the first character is checked, with ordinal comparison. A match such as "abc
            // with no closing quote is still returned whole.
            if (m.Value.StartsWith("\"", StringComparison.Ordinal))
            {
                return m.Value;
            }
            else
            {
                return StringModule.Map(BlankChar.Instance, m.Value);
            }
        }
    }

    [Serializable]
    internal sealed class IsDigitChar : FSharpFunc<char, bool>
    {
        [DebuggerNonUserCode]
        internal IsDigitChar() : base()
        {
        }

        /// <summary>
        /// char.IsDigit is true for every Unicode decimal digit, not just '0' to '9'. An
        /// Arabic-Indic digit three therefore passes too.
        /// </summary>
        public override bool Invoke(char c)
        {
            return char.IsDigit(c);
        }

        internal static readonly CoreEngine.IsDigitChar Instance = new CoreEngine.IsDigitChar();
    }

    /// <summary>
    /// Last layer of a four-string function; it forwards the fourth argument to clo4 and returns
    /// its result unchanged.
    /// </summary>
    [Serializable]
    internal sealed class FourStringCurryLast : FSharpFunc<string, string>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, string> clo4;

        [DebuggerNonUserCode]
        internal FourStringCurryLast(FSharpFunc<string, string> clo4) : base()
        {
            this.clo4 = clo4;
        }

        public override string Invoke(string arg40)
        {
            return this.clo4.Invoke(arg40);
        }
    }

    /// <summary>
    /// Third layer: it applies the third string and wraps the resulting function in the last layer.
    /// </summary>
    [Serializable]
    internal sealed class FourStringCurryInner : FSharpFunc<string, FSharpFunc<string, string>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, string>> clo3;

        [DebuggerNonUserCode]
        internal FourStringCurryInner(FSharpFunc<string, FSharpFunc<string, string>> clo3) : base()
        {
            this.clo3 = clo3;
        }

        public override FSharpFunc<string, string> Invoke(string arg30)
        {
            FSharpFunc<string, string> clo4 = this.clo3.Invoke(arg30);
            return new FourStringCurryLast(clo4);
        }
    }

    /// <summary>
    /// Second layer: it applies the second string and wraps the resulting two-argument function in
    /// the third layer.
    /// </summary>
    [Serializable]
    internal sealed class FourStringCurryMid : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2;

        [DebuggerNonUserCode]
        internal FourStringCurryMid(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2) : base()
        {
            this.clo2 = clo2;
        }

        public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg20)
        {
            FSharpFunc<string, FSharpFunc<string, string>> clo3 = this.clo2.Invoke(arg20);
            return new FourStringCurryInner(clo3);
        }
    }

    /// <summary>
    /// Outermost layer of a four-string function. A full call
    /// f.Invoke(a).Invoke(b).Invoke(c).Invoke(d) gives clo1's result for a, b, c, d, with a wrapper
    /// made after each of the first three arguments.
    /// </summary>
    [Serializable]
    internal sealed class FourStringCurry : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1;

        [DebuggerNonUserCode]
        internal FourStringCurry(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> clo1) : base()
        {
            this.clo1 = clo1;
        }

        public override FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> Invoke(string arg10)
        {
            FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> clo2 = this.clo1.Invoke(arg10);
            return new FourStringCurryMid(clo2);
        }
    }

    [Serializable]
    internal sealed class BlankCommentChar : FSharpFunc<char, char>
    {
        [DebuggerNonUserCode]
        internal BlankCommentChar() : base()
        {
        }

        /// <summary>
        /// Same mapping as BlankChar: newlines stay and every other character becomes a space, so
        /// the length and line count of the text do not change.
        /// </summary>
        public override char Invoke(char c)
        {
            if (c == '\n')
            {
                return '\n';
            }
            else
            {
                return ' ';
            }
        }

        internal static readonly CoreEngine.BlankCommentChar Instance = new CoreEngine.BlankCommentChar();
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [SpecialName]
    [CompilationMapping(SourceConstructFlags.Closure)]
    internal static class BlankMatch
    {
        /// <summary>
        /// Blanks the whole match with no quote exception, so a matched span disappears from the
        /// text while every line keeps its place.
        /// </summary>
        internal static string Invoke(Match m)
        {
            return StringModule.Map(BlankCommentChar.Instance, m.Value);
        }
    }

    /// <summary>
    /// Immutable eight-field token record. Equality compares every field, while ordering and
    /// hashing go to the helpers compareSourceTokens, compareSourceTokensStructural and
    /// hashSourceToken.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SourceToken : IEquatable<SourceToken>, IStructuralEquatable, IComparable<SourceToken>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string kind;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string val;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int offset;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int length;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int line;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int column;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int endLine;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal int endColumn;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Kind
        {
            [DebuggerNonUserCode]
            get
            {
                return this.kind;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Val
        {
            [DebuggerNonUserCode]
            get
            {
                return this.val;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public int Offset
        {
            [DebuggerNonUserCode]
            get
            {
                return this.offset;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public int Length
        {
            [DebuggerNonUserCode]
            get
            {
                return this.length;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public int Line
        {
            [DebuggerNonUserCode]
            get
            {
                return this.line;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public int Column
        {
            [DebuggerNonUserCode]
            get
            {
                return this.column;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public int EndLine
        {
            [DebuggerNonUserCode]
            get
            {
                return this.endLine;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public int EndColumn
        {
            [DebuggerNonUserCode]
            get
            {
                return this.endColumn;
            }
        }

        /// <summary>
        /// Stores the eight values exactly as given, with no checks. Length and the end position
        /// are not compared with val, nor end against start.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(CoreEngine.SourceToken))]
        public SourceToken(string kind, string val, int offset, int length, int line, int column, int endLine, int endColumn)
        {
            this.kind = kind;
            this.val = val;
            this.offset = offset;
            this.length = length;
            this.line = line;
            this.column = column;
            this.endLine = endLine;
            this.endColumn = endColumn;
        }

        /// <summary>
        /// Formats the record with F# structured %+A printing, which lists each field by name.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<CoreEngine.SourceToken, string>>(new PrintfFormat<FSharpFunc<SourceToken, string>, Unit, string, string, SourceToken>("%+A")).Invoke(this);
        }

        /// <summary>
        /// A null argument sorts before any token: it returns 1 when obj is null and 0 only when
        /// both sides are null. Two non-null tokens are ordered by compareSourceTokens.
        /// </summary>
        public int CompareTo(SourceToken obj)
        {
            if (this is null)
            {
                if (obj is null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else if (obj is null)
            {
                return 1;
            }
            else
            {
                return compareSourceTokens(this, (SourceToken)obj);
            }
        }

        /// <summary>
        /// Casts the argument first. Passing an object that is not a SourceToken throws
        /// InvalidCastException rather than returning an ordering.
        /// </summary>
        public int CompareTo(object obj)
        {
            return this.CompareTo((SourceToken)obj);
        }

        /// <summary>
        /// The comparer comp is not passed to compareSourceTokensStructural; only the two tokens
        /// are. The null ordering matches the typed CompareTo.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            SourceToken x = (SourceToken)obj;
            if (this is null)
            {
                if ((SourceToken)obj is null)
                {
                    return 0;
                }
                else
                {
                    return -1;
                }
            }
            else if ((SourceToken)obj is null)
            {
                return 1;
            }
            else
            {
                return compareSourceTokensStructural(this, x);
            }
        }

        /// <summary>
        /// comp is not used. A non-null token is hashed by hashSourceToken alone.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this is null)
            {
                return 0;
            }
            else
            {
                return hashSourceToken(this);
            }
        }

        /// <summary>
        /// Sends the default hash through the structural overload with F#'s generic comparer. Both
        /// paths reach hashSourceToken, so they give the same value.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The comparer is ignored here as well: strings use string.Equals, which is ordinal and
        /// case-sensitive, and ints use ==. Fields are checked in the order kind, val, offset,
        /// length, line, column, endLine, endColumn, and the first mismatch returns false.
        /// </summary>
        public bool Equals(CoreEngine.SourceToken obj, IEqualityComparer comp)
        {
            if (this is null)
            {
                if (obj is null)
                {
                    return true;
                }
                return false;
            }
            else if (obj is null)
            {
                return false;
            }
            else if (string.Equals(this.kind, ((CoreEngine.SourceToken)obj).kind))
            {
                if (string.Equals(this.val, ((CoreEngine.SourceToken)obj).val))
                {
                    if (this.offset == ((CoreEngine.SourceToken)obj).offset)
                    {
                        if (this.length == ((CoreEngine.SourceToken)obj).length)
                        {
                            if (this.line == ((CoreEngine.SourceToken)obj).line)
                            {
                                if (this.column == ((CoreEngine.SourceToken)obj).column)
                                {
                                    if (this.endLine == ((CoreEngine.SourceToken)obj).endLine)
                                    {
                                        return this.endColumn == ((CoreEngine.SourceToken)obj).endColumn;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// A null argument or one that is not a SourceToken gives false; otherwise the
        /// field-by-field check above decides.
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            SourceToken self = this;
            SourceToken other = obj as SourceToken;
            return !(other is null) && self.Equals(other, comp);
        }

        /// <summary>
        /// Same field order and rules as the structural overload, without a comparer argument. Two
        /// tokens that differ only in endColumn are unequal.
        /// </summary>
        public bool Equals(SourceToken obj)
        {
            if (this is null)
            {
                if (obj is null)
                {
                    return true;
                }
                return false;
            }
            else if (obj is null)
            {
                return false;
            }
            else if (string.Equals(this.kind, obj.kind))
            {
                if (string.Equals(this.val, obj.val))
                {
                    if (this.offset == obj.offset)
                    {
                        if (this.length == obj.length)
                        {
                            if (this.line == obj.line)
                            {
                                if (this.column == obj.column)
                                {
                                    if (this.endLine == obj.endLine)
                                    {
                                        return this.endColumn == obj.endColumn;
                                    }
                                    return false;
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Untyped entry point: anything that is not a SourceToken, null included, is unequal.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            SourceToken other = obj as SourceToken;
            return !(other is null) && this.Equals(other);
        }
    }

    [Serializable]
    internal sealed partial class eo : FSharpFunc<string, string>
    {
        /// <summary>
        /// Name-to-index bindings. The same map is used on every call and is never changed here.
        /// </summary>
        public FSharpMap<string, int> bindings;

        [DebuggerNonUserCode]
        internal eo(FSharpMap<string, int> bindings) : base()
        {
            this.bindings = bindings;
        }

        /// <summary>A bound index name becomes its value; any other text stays as it is.</summary>
        public override string Invoke(string name)
        {
            // Builds a new SubstituteIndex over the same bindings on each call, so each call
            // allocates one object and no state carries over between calls.
            return new GuardExpressions.SubstituteIndex(bindings).Invoke(name);
        }
    }
}
