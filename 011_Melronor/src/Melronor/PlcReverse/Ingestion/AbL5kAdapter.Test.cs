/*
 * Helpers for reading Logix L5K text exports: named regex properties, a parse-state union that
 * records which section the current line belongs to, qualification of program-scoped symbols,
 * recursive resolution of alias tags down to I/O addresses, and public "Test" entry points that
 * expose single steps for testing. parseFile checks that the path exists and is not too large,
 * then hands off to ParseL5kFile. QualifyProgramSymbol records names into a program-to-names
 * dictionary. ResolveAliasIo reads that same dictionary, and SymbolQualifier reads a set of names
 * that it is given. Names must therefore be recorded before operands or aliases that refer to them
 * are resolved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Control;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ingestion
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class AbL5kAdapter
    {
        /// <summary>
        /// Each rx* property reads the shared pattern from Patterns.LogixPatterns on every access,
        /// so this class keeps no Regex instances of its own; the short names used elsewhere in the
        /// adapter resolve through these properties.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex rxController => Patterns.LogixPatterns.ControllerHeaderPattern;

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex rxProcType => Patterns.LogixPatterns.ProcessorTypePattern;

        /// <summary>
        /// rxTagB is bound to the tag-declaration pattern and rxTagA to the data-type declaration
        /// pattern, so the letter suffixes do not follow that order; check the right-hand side
        /// before swapping one for the other.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex rxTagB => Patterns.LogixPatterns.TagDeclarationPattern;

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex rxTagA => Patterns.LogixPatterns.DataTypeDeclarationPattern;

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex rxAliasIo => Patterns.LogixPatterns.LocalIoAliasPattern;

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex rxAliasSymbol => Patterns.LogixPatterns.AliasOfPattern;

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex rxDescription => Patterns.LogixPatterns.DescriptionPattern;

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex rxProgram => Patterns.LogixPatterns.ProgramHeaderPattern;

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex rxRoutine => Patterns.LogixPatterns.RoutineHeaderPattern;

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex rxAoi => Patterns.LogixPatterns.AoiHeaderPattern;

        /// <summary>
        /// rxRungLine is backed by the note-line pattern rather than the rung-instruction pattern;
        /// parseRungLineTest below returns its first capture group.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex rxRungLine => Patterns.LogixPatterns.NoteLinePattern;

        [CompilationMapping(SourceConstructFlags.Value)]
        internal static Regex rxRungInstr => Patterns.LogixPatterns.RungInstructionPattern;

        /// <summary>
        /// Seven-case union keyed by _tag: 0 TopLevel, 1 TagSection(program), 2 InProgram(name), 3
        /// InRoutine(program, name), 4 InDatatype, 5 InAoi, 6 InModule. Cases without data are
        /// shared singletons of the base class, and cases with data are subclasses. Equality,
        /// ordering and hashing all look at the tag first and then at the string fields, compared
        /// ordinally.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.SumType | SourceConstructFlags.NonPublicRepresentation)]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
        internal class ParseState : IEquatable<ParseState>, IStructuralEquatable, IComparable<ParseState>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// Case for the tag section; tag 1. It carries the name of the program that owns the
            /// tags.
            /// </summary>
            [Serializable]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            [SpecialName]
            [DebuggerTypeProxy(typeof(TagSectionDebugView))]
            internal class TagSection : ParseState
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string _program;

                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [DebuggerNonUserCode]
                internal string program
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _program;
                    }
                }

                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ParseState))]
                [DebuggerNonUserCode]
                internal TagSection(string _program) : base(1)
                {
                    this._program = _program;
                }
            }

            /// <summary>
            /// Case for being inside a program body; tag 2. It holds the program name.
            /// </summary>
            [Serializable]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            [SpecialName]
            [DebuggerTypeProxy(typeof(InProgramDebugView))]
            internal class InProgram : ParseState
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string _name;

                [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
                [DebuggerNonUserCode]
                internal string name
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _name;
                    }
                }

                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ParseState))]
                [DebuggerNonUserCode]
                internal InProgram(string _name) : base(2)
                {
                    this._name = _name;
                }
            }

            /// <summary>
            /// Case for being inside a routine; tag 3. It keeps both the owning program and the
            /// routine name, and comparisons check the program before the name.
            /// </summary>
            [Serializable]
            [DebuggerDisplay("{__DebugDisplay(),nq}")]
            [SpecialName]
            [DebuggerTypeProxy(typeof(InRoutineDebugView))]
            internal class InRoutine : ParseState
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string _program;

                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal readonly string _name;

                [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
                [DebuggerNonUserCode]
                internal string program
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _program;
                    }
                }

                [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
                [DebuggerNonUserCode]
                internal string name
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _name;
                    }
                }

                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ParseState))]
                [DebuggerNonUserCode]
                internal InRoutine(string _program, string _name) : base(3)
                {
                    this._program = _program;
                    this._name = _name;
                }
            }

            /// <summary>
            /// Debugger proxies: each proxy exposes the backing fields of one data-carrying case,
            /// so inspecting a state shows its program or name instead of the hidden _ fields. The
            /// DebuggerTypeProxy attributes on the cases point here.
            /// </summary>
            [SpecialName]
            internal class TagSectionDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal TagSection _obj;

                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ParseState))]
                [DebuggerNonUserCode]
                public TagSectionDebugView(TagSection obj)
                {
                    _obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
                [DebuggerNonUserCode]
                public string program
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _obj._program;
                    }
                }
            }

            [SpecialName]
            internal class InProgramDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal InProgram _obj;

                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ParseState))]
                [DebuggerNonUserCode]
                public InProgramDebugView(InProgram obj)
                {
                    _obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
                [DebuggerNonUserCode]
                public string name
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _obj._name;
                    }
                }
            }

            [SpecialName]
            internal class InRoutineDebugView
            {
                [DebuggerBrowsable(DebuggerBrowsableState.Never)]
                internal InRoutine _obj;

                [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ParseState))]
                [DebuggerNonUserCode]
                public InRoutineDebugView(InRoutine obj)
                {
                    _obj = obj;
                }

                [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
                [DebuggerNonUserCode]
                public string program
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _obj._program;
                    }
                }

                [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
                [DebuggerNonUserCode]
                public string name
                {
                    [DebuggerNonUserCode]
                    get
                    {
                        return _obj._name;
                    }
                }
            }

            /// <summary>
            /// The four data-free cases are each created once here, and TopLevel, InDatatype, InAoi
            /// and InModule always return these same instances. For these cases, reference equality
            /// and Equals give the same answer.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly ParseState _unique_TopLevel = new ParseState(0);

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly ParseState _unique_InDatatype = new ParseState(4);

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly ParseState _unique_InAoi = new ParseState(5);

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static readonly ParseState _unique_InModule = new ParseState(6);

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ParseState))]
            [DebuggerNonUserCode]
            internal ParseState(int _tag)
            {
                this._tag = _tag;
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static ParseState TopLevel
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
                [DebuggerNonUserCode]
                get
                {
                    return _unique_TopLevel;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsTopLevel
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 0;
                }
            }

            /// <summary>
            /// Every call allocates a new TagSection, unlike the data-free cases, so two states for
            /// the same program must be compared with Equals and not by reference.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            [DebuggerNonUserCode]
            internal static ParseState NewTagSection(string _program)
            {
                return new TagSection(_program);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsTagSection
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 1;
                }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            [DebuggerNonUserCode]
            internal static ParseState NewInProgram(string _name)
            {
                return new InProgram(_name);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsInProgram
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 2;
                }
            }

            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            [DebuggerNonUserCode]
            internal static ParseState NewInRoutine(string _program, string _name)
            {
                return new InRoutine(_program, _name);
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsInRoutine
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 3;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static ParseState InDatatype
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
                [DebuggerNonUserCode]
                get
                {
                    return _unique_InDatatype;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsInDatatype
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 4;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static ParseState InAoi
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
                [DebuggerNonUserCode]
                get
                {
                    return _unique_InAoi;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsInAoi
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 5;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal static ParseState InModule
            {
                [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
                [DebuggerNonUserCode]
                get
                {
                    return _unique_InModule;
                }
            }

            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal bool IsInModule
            {
                [DebuggerNonUserCode]
                get
                {
                    return Tag == 6;
                }
            }

            /// <summary>
            /// All Is* properties and the switch statements below dispatch on this value rather
            /// than on type tests.
            /// </summary>
            [DebuggerNonUserCode]
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal int Tag
            {
                [DebuggerNonUserCode]
                get
                {
                    return _tag;
                }
            }

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _tag;

            /// <summary>
            /// Used by the DebuggerDisplay attribute; it formats the state through the FSharp.Core
            /// printf "%+0.8A" specifier, while ToString uses plain "%+A".
            /// </summary>
            [SpecialName]
            [DebuggerNonUserCode]
            internal object __DebugDisplay()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ParseState, string>>(new PrintfFormat<FSharpFunc<ParseState, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ParseState, string>>(new PrintfFormat<FSharpFunc<ParseState, string>, Unit, string, string, ParseState>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Orders by tag first, using the difference of the tags: TopLevel (0) against InModule
            /// (6) gives -6. Within the same tag, string fields are compared ordinally. For
            /// InRoutine the program decides and the name only breaks ties, so ("A","Z") sorts
            /// before ("B","A"). A null argument sorts below any state and returns 1.
            /// </summary>
            public int CompareTo(ParseState obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num = _tag;
                        int num2 = obj._tag;
                        if (num == num2)
                        {
                            switch (Tag)
                            {
                                case 1:
                                    {
                                        TagSection tagSection = (TagSection)this;
                                        TagSection tagSection2 = (TagSection)obj;
                                        return string.CompareOrdinal(tagSection._program, tagSection2._program);
                                    }
                                case 2:
                                    {
                                        InProgram inProgram = (InProgram)this;
                                        InProgram inProgram2 = (InProgram)obj;
                                        return string.CompareOrdinal(inProgram._name, inProgram2._name);
                                    }
                                case 3:
                                    {
                                        InRoutine inRoutine = (InRoutine)this;
                                        InRoutine inRoutine2 = (InRoutine)obj;
                                        int num3 = string.CompareOrdinal(inRoutine._program, inRoutine2._program);
                                        if (num3 < 0)
                                        {
                                            return num3;
                                        }
                                        if (num3 > 0)
                                        {
                                            return num3;
                                        }
                                        return string.CompareOrdinal(inRoutine._name, inRoutine2._name);
                                    }
                                // Data-free cases with equal tags are the same case, so they
                                // compare as 0.
                                default:
                                    return 0;
                            }
                        }
                        return num - num2;
                    }
                    return 1;
                }
                if (obj != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// Uses a direct cast, so an argument that is not a ParseState throws
            /// InvalidCastException; null casts through and yields 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((ParseState)obj);
            }

            /// <summary>
            /// Applies the same tag-then-ordinal rules as CompareTo(ParseState), including the cast
            /// that throws on a foreign type.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                ParseState parseState = (ParseState)obj;
                if (this != null)
                {
                    if ((ParseState)obj != null)
                    {
                        int num = _tag;
                        int num2 = parseState._tag;
                        if (num == num2)
                        {
                            switch (Tag)
                            {
                                case 1:
                                    {
                                        TagSection tagSection = (TagSection)this;
                                        TagSection tagSection2 = (TagSection)parseState;
                                        return string.CompareOrdinal(tagSection._program, tagSection2._program);
                                    }
                                case 2:
                                    {
                                        InProgram inProgram = (InProgram)this;
                                        InProgram inProgram2 = (InProgram)parseState;
                                        return string.CompareOrdinal(inProgram._name, inProgram2._name);
                                    }
                                case 3:
                                    {
                                        InRoutine inRoutine = (InRoutine)this;
                                        InRoutine inRoutine2 = (InRoutine)parseState;
                                        int num3 = string.CompareOrdinal(inRoutine._program, inRoutine2._program);
                                        if (num3 < 0)
                                        {
                                            return num3;
                                        }
                                        if (num3 > 0)
                                        {
                                            return num3;
                                        }
                                        return string.CompareOrdinal(inRoutine._name, inRoutine2._name);
                                    }
                                default:
                                    return 0;
                            }
                        }
                        return num - num2;
                    }
                    return 1;
                }
                if ((ParseState)obj != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// Hashing is done by ComputeStateHash, which uses only the tag and the string fields,
            /// the same inputs Equals checks, so equal states hash alike.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if (this != null)
                {
                    return AbL5kAdapter.ComputeStateHash(this, null);
                }
                return 0;
            }

            /// <summary>
            /// Sealed so that subclasses cannot break the pairing of Equals and GetHashCode that
            /// dictionaries and sets keyed on ParseState rely on.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Field comparison uses string.Equals, which is ordinal and case-sensitive:
            /// InProgram("Main") and InProgram("main") are not equal. Two null fields are equal.
            /// </summary>
            internal bool Equals(ParseState obj, IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num = _tag;
                        int num2 = obj._tag;
                        if (num == num2)
                        {
                            switch (Tag)
                            {
                                case 1:
                                    {
                                        TagSection tagSection = (TagSection)this;
                                        TagSection tagSection2 = (TagSection)obj;
                                        return string.Equals(tagSection._program, tagSection2._program);
                                    }
                                case 2:
                                    {
                                        InProgram inProgram = (InProgram)this;
                                        InProgram inProgram2 = (InProgram)obj;
                                        return string.Equals(inProgram._name, inProgram2._name);
                                    }
                                // An InRoutine matches only when both the program and the name
                                // match; if the program differs, the name is not checked.
                                case 3:
                                    {
                                        InRoutine inRoutine = (InRoutine)this;
                                        InRoutine inRoutine2 = (InRoutine)obj;
                                        if (string.Equals(inRoutine._program, inRoutine2._program))
                                        {
                                            return string.Equals(inRoutine._name, inRoutine2._name);
                                        }
                                        return false;
                                    }
                                default:
                                    return true;
                            }
                        }
                        return false;
                    }
                    return false;
                }
                return (ParseState)obj == null;
            }

            /// <summary>
            /// Any argument that is not a ParseState, null included, gives false; otherwise the
            /// typed overload decides.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                ParseState parseState = this;
                ParseState parseState2 = obj as ParseState;
                if (parseState2 != null)
                {
                    return parseState.Equals(parseState2, comp);
                }
                return false;
            }

            /// <summary>
            /// Same rules as the comparer overload. States with different tags are never equal,
            /// even when their string fields match.
            /// </summary>
            public bool Equals(ParseState obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num = _tag;
                        int num2 = obj._tag;
                        if (num == num2)
                        {
                            switch (Tag)
                            {
                                case 1:
                                    {
                                        TagSection tagSection = (TagSection)this;
                                        TagSection tagSection2 = (TagSection)obj;
                                        return string.Equals(tagSection._program, tagSection2._program);
                                    }
                                case 2:
                                    {
                                        InProgram inProgram = (InProgram)this;
                                        InProgram inProgram2 = (InProgram)obj;
                                        return string.Equals(inProgram._name, inProgram2._name);
                                    }
                                case 3:
                                    {
                                        InRoutine inRoutine = (InRoutine)this;
                                        InRoutine inRoutine2 = (InRoutine)obj;
                                        if (string.Equals(inRoutine._program, inRoutine2._program))
                                        {
                                            return string.Equals(inRoutine._name, inRoutine2._name);
                                        }
                                        return false;
                                    }
                                default:
                                    return true;
                            }
                        }
                        return false;
                    }
                    return false;
                }
                return (ParseState)obj == null;
            }

            /// <summary>
            /// Converts with "as", so objects of other types give false instead of throwing, unlike
            /// CompareTo(object).
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                ParseState parseState = obj as ParseState;
                if (parseState != null)
                {
                    return Equals(parseState);
                }
                return false;
            }
        }

        /// <summary>
        /// Function object that turns an operand that refers to a program-scoped symbol into its
        /// "Program:&lt;program&gt;.&lt;operand&gt;" form. It reads names.contents on every Invoke,
        /// so replacing the set inside the ref cell after construction changes the results of later
        /// calls.
        /// </summary>
        [Serializable]
        internal sealed class SymbolQualifier : FSharpFunc<string, string>
        {
            public string program;

            public FSharpRef<HashSet<string>> names;

            [DebuggerNonUserCode]
            internal SymbolQualifier(string program, FSharpRef<HashSet<string>> names)
            {
                this.program = program;
                this.names = names;
            }

            public override string Invoke(string operand)
            {
                // Takes the leading identifier greedily, so the character after it, if any, is
                // never a letter, digit or underscore.
                Match match = Regex.Match(operand, "^[A-Za-z_][A-Za-z0-9_]*");
                if (match.Success && names.contents.Contains(match.Value))
                {
                    bool flag;
                    // Qualifies only when the identifier is the whole operand or is followed by
                    // '.' or '['. With program "Main" and names {"Pump"}: "Pump" becomes
                    // "Program:Main.Pump", "Pump[2].Run" becomes "Program:Main.Pump[2].Run", and
                    // "Pump:1" stays as it is.
                    if (match.Length != operand.Length && operand[match.Length] != '.')
                    {
                        flag = operand[match.Length] == '[';
                    }
                    else
                    {
                        flag = true;
                    }
                    if (flag)
                    {
                        return "Program:" + program + "." + operand;
                    }
                }
                // Operands that start with a digit or symbol, identifiers missing from the set,
                // and identifiers followed by any other character are all returned unchanged.
                return operand;
            }
        }

        /// <summary>
        /// Seeds the hash with the tag, then mixes in each string field as num = C + (fieldHash +
        /// (num &lt;&lt; 6) + (num &gt;&gt; 2)), where C is a fixed constant and a null field
        /// counts as 0. For example, TagSection(null) gives C + 64, that is -1640531463.
        /// </summary>
        internal static int ComputeStateHash(ParseState @this, Unit unitVar)
        {
            int num = 0;
            switch (@this.Tag)
            {
                // TopLevel breaks out to the final return and hashes to 0; tags 4 to 6 fall
                // through the same way and hash to their tag.
                case 0:
                    break;
                case 1:
                    {
                        ParseState.TagSection tagSection = (ParseState.TagSection)@this;
                        num = 1;
                        int num2 = -1640531527;
                        string program = tagSection._program;
                        int hashCode;
                        if (program != null)
                        {
                            hashCode = program.GetHashCode();
                        }
                        else
                        {
                            hashCode = 0;
                        }
                        num = num2 + (hashCode + ((num << 6) + (num >> 2)));
                        return num;
                    }
                case 2:
                    {
                        ParseState.InProgram inProgram = (ParseState.InProgram)@this;
                        num = 2;
                        int num3 = -1640531527;
                        string program = inProgram._name;
                        int hashCode2;
                        if (program != null)
                        {
                            hashCode2 = program.GetHashCode();
                        }
                        else
                        {
                            hashCode2 = 0;
                        }
                        num = num3 + (hashCode2 + ((num << 6) + (num >> 2)));
                        return num;
                    }
                // InRoutine mixes in the name first and the program second, so swapping the two
                // values generally changes the hash; Equals still compares them field by field.
                case 3:
                    {
                        ParseState.InRoutine inRoutine = (ParseState.InRoutine)@this;
                        num = 3;
                        int num4 = -1640531527;
                        string program = inRoutine._name;
                        int hashCode3;
                        if (program != null)
                        {
                            hashCode3 = program.GetHashCode();
                        }
                        else
                        {
                            hashCode3 = 0;
                        }
                        num = num4 + (hashCode3 + ((num << 6) + (num >> 2)));
                        int num5 = -1640531527;
                        program = inRoutine._program;
                        int hashCode4;
                        if (program != null)
                        {
                            hashCode4 = program.GetHashCode();
                        }
                        else
                        {
                            hashCode4 = 0;
                        }
                        num = num5 + (hashCode4 + ((num << 6) + (num >> 2)));
                        return num;
                    }
            }
            return @this._tag;
        }

        /// <summary>
        /// Splits n around position i and drops the character at i. For "Motor_Run" with i = 5: the
        /// left end is clamped to 4, giving Substring(0, 5) = "Motor", and the right part starts at
        /// 6 with length 3, giving "Run". A part whose computed length is 0 or less becomes the
        /// empty string.
        /// </summary>
        internal static Tuple<string, string> SplitAroundIndex(string n, int i, Unit unitVar)
        {
            int num = i - 1;
            int length = n.Length;
            int num2;
            if (num < 0 + length)
            {
                num2 = num;
            }
            else
            {
                // Clamps the end of the left part to the last character when i reaches past the
                // string.
                num2 = 0 + length - 1;
            }
            int num3 = num2;
            int num4 = num3 - 0 + 1;
            string item;
            if (num4 <= 0)
            {
                item = string.Empty;
            }
            else
            {
                item = n.Substring(0, num4);
            }
            num = i + 1;
            length = n.Length;
            int num5;
            if (num >= 0)
            {
                num5 = num;
            }
            else
            {
                // Clamps the start of the right part to 0. If i is the last index, length2 is 0,
                // so "Motor_" yields ("Motor", "").
                num5 = 0;
            }
            num3 = num5;
            num4 = 0 + length - 1;
            int length2 = num4 - num3 + 1;
            string item2;
            if (length2 <= 0)
            {
                item2 = string.Empty;
            }
            else
            {
                item2 = n.Substring(num3, length2);
            }
            return new Tuple<string, string>(item, item2);
        }

        /// <summary>
        /// Splits a trimmed name at its last underscore into a (base, suffix) pair. Blank input
        /// gives ("_unnamed", ""), and "Valve_Open" gives ("Valve", "Open").
        /// </summary>
        internal static Tuple<string, string> splitAliasApi(string name)
        {
            string text = name.Trim();
            if (string.Equals(text, ""))
            {
                return new Tuple<string, string>("_unnamed", "");
            }
            int num = text.LastIndexOf('_');
            // The switch value is num + 1. Case 0 means there is no underscore and case 1 means
            // the only last underscore is at index 0; both keep the whole text with an empty
            // suffix, so "_Run" stays ("_Run", "").
            switch (num - -1)
            {
                case 0:
                    return new Tuple<string, string>(text, "");
                case 1:
                    return new Tuple<string, string>(text, "");
                default:
                    return SplitAroundIndex(text, num, null);
            }
        }

        /// <summary>
        /// Maps the IoKind tag to text: 0 gives "Out", 2 gives "Memory", and every other tag, 1
        /// included, gives "In". toIoKindTest below uses the same mapping, so tests can compare
        /// plain strings.
        /// </summary>
        public static string inferIoKindFromAddrTest(string addr)
        {
            IoKind ioKind = inferIoKindFromAddr(addr);
            switch (ioKind.Tag)
            {
                case 0:
                    return "Out";
                case 2:
                    return "Memory";
                default:
                    return "In";
            }
        }

        public static string toIoKindTest(string kind)
        {
            IoKind ioKind = toIoKind(kind);
            switch (ioKind.Tag)
            {
                case 0:
                    return "Out";
                case 2:
                    return "Memory";
                default:
                    return "In";
            }
        }

        /// <summary>
        /// Returns the first capture group of the note-line pattern with surrounding whitespace
        /// trimmed, or "" when the line does not match.
        /// </summary>
        public static string parseRungLineTest(string line)
        {
            Match match = rxRungLine.Match(line);
            if (match.Success)
            {
                ReadOnlySpan<char> readOnlySpan = MemoryExtensions.Trim(((Capture)match.Groups[1]).ValueSpan);
                return readOnlySpan.ToString();
            }
            return "";
        }

        /// <summary>
        /// Records name as a symbol of program and returns "Program:&lt;program&gt;.&lt;name&gt;",
        /// for example ("Main", "Pump") gives "Program:Main.Pump". An empty program returns the
        /// name as it is and records nothing, which keeps controller-scope names unqualified.
        /// </summary>
        internal static string QualifyProgramSymbol(Dictionary<string, HashSet<string>> programSymbols, string program, string name)
        {
            if (string.Equals(program, ""))
            {
                return name;
            }
            if (programSymbols.ContainsKey(program))
            {
            }
            else
            {
                // The set is ordinal and case-sensitive, so "Pump" and "pump" are recorded as
                // different symbols.
                programSymbols[program] = new HashSet<string>(StringComparer.Ordinal);
            }
            // Add leaves a duplicate in place and returns false; the qualified name is returned
            // either way.
            bool flag = programSymbols[program].Add(name);
            return "Program:" + program + "." + name;
        }

        /// <summary>
        /// Follows alias chains until it reaches an I/O address and returns (address, kind), or
        /// null (None) when the chain ends without one. aliasTargets maps an alias to (owning
        /// program, target text). bySymbol supplies the addresses of tags that are not aliases.
        /// visited stops cycles.
        /// </summary>
        internal static FSharpOption<Tuple<string, IoKind>> ResolveAliasIo(Dictionary<string, HashSet<string>> programSymbols, Dictionary<string, Tuple<string, string>> aliasTargets, Dictionary<string, NormalizedTag> bySymbol, string name, FSharpSet<string> visited)
        {
            // Stops once the chain has 64 entries or when name has already been seen, so an alias
            // cycle such as A to B to A ends as None instead of recursing forever.
            if (visited.Count >= 64 || visited.Contains(name))
            {
                return null;
            }
            Tuple<string, string> value = null;
            if (aliasTargets.TryGetValue(name, out value))
            {
                string item = value.Item2;
                string item2 = value.Item1;
                // A target that already holds an ":I", ":O" or ":C" segment, followed by '.' or
                // the end of the text, counts as a direct address. For example, "Local:2:O.Data.3"
                // matches ":O." and is returned with toIoKind("O"), unless it starts with
                // "Program:".
                Match match = Regex.Match(item, ":(I|O|C)(?:\\.|$)");
                if (match.Success && !item.StartsWith("Program:", StringComparison.Ordinal))
                {
                    return FSharpOption<Tuple<string, IoKind>>.Some(new Tuple<string, IoKind>(item, toIoKind(((Capture)match.Groups[1]).Value)));
                }
                Match match2 = Regex.Match(item, "^[A-Za-z_][A-Za-z0-9_]*");
                // Qualifies the target only when the alias belongs to a program and that program
                // has recorded the target's leading identifier; otherwise the target is looked up
                // unqualified, at controller scope.
                bool flag = !string.Equals(item2, "") && match2.Success && programSymbols.ContainsKey(item2) && programSymbols[item2].Contains(match2.Value);
                string text = (flag ? ("Program:" + item2 + "." + item) : item);
                // Keeps just the base symbol, with an optional "Program:X." prefix, so member and
                // bit suffixes are removed before the lookup: "Program:Main.B.1" becomes
                // "Program:Main.B".
                string value2 = Regex.Match(text, "^(?:Program:[A-Za-z_][A-Za-z0-9_]*\\.)?[A-Za-z_][A-Za-z0-9_]*").Value;
                // visited.Add returns a new immutable set, so the caller's set is left unchanged.
                FSharpOption<Tuple<string, IoKind>> fSharpOption = ResolveAliasIo(programSymbols, aliasTargets, bySymbol, value2, visited.Add(name));
                if (fSharpOption != null)
                {
                    FSharpOption<Tuple<string, IoKind>> fSharpOption2 = fSharpOption;
                    IoKind item3 = fSharpOption2.Value.Item2;
                    string item4 = fSharpOption2.Value.Item1;
                    // Puts back the suffix that was removed earlier. If alias A targets "B.1" in
                    // program Main and "Program:Main.B" resolves to "Local:1:I.Data", the result
                    // is "Local:1:I.Data.1" with B's kind.
                    return FSharpOption<Tuple<string, IoKind>>.Some(new Tuple<string, IoKind>(item4 + text.Substring(value2.Length), item3));
                }
                return null;
            }
            NormalizedTag value3 = null;
            // Reached only for names that are not aliases; a tag whose address is empty counts as
            // unresolved and gives None.
            if (bySymbol.TryGetValue(name, out value3) && !string.Equals(value3.address, ""))
            {
                NormalizedTag item5 = value3;
                return FSharpOption<Tuple<string, IoKind>>.Some(new Tuple<string, IoKind>(item5.address, item5.ioKind));
            }
            return null;
        }

        /// <summary>
        /// Returns Error when the path does not exist or the file is larger than the size cap;
        /// otherwise it returns whatever ParseL5kFile produces.
        /// </summary>
        public static FSharpResult<LsplcParseResult, string> parseFile(string path)
        {
            bool flag;
            if (!File.Exists(path))
            {
                flag = false;
            }
            else
            {
                flag = true;
            }
            if (!flag)
            {
                return FSharpResult<LsplcParseResult, string>.NewError("파일이 없습니다: " + path);
            }
            long length = new FileInfo(path).Length;
            // The cap is 209715200 bytes (200 × 1048576), and a file of exactly that size is still
            // accepted. The message shows both sizes in whole MB by integer division, so 300000000
            // bytes is shown as 286.
            if (length > 209715200)
            {
                return FSharpResult<LsplcParseResult, string>.NewError(PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<long, int>>("L5K 파일이 너무 큽니다: %P() MB (상한 %P() MB)", new object[2]
                {
                    length / 1048576,
                    209715200 / 1048576
                }, null)));
            }
            return ParseL5kFile(path, null);
        }

        /// <summary>
        /// Returns false for the section's own boundary lines, meaning exactly "TAG", anything
        /// starting with "TAG " and anything starting with "END_TAG", and true for everything else.
        /// So "Motor : BOOL;" and even "TAGS" give true, while "END_TAG;" gives false.
        /// </summary>
        public static bool tagSectionGuardTest(string trimmed)
        {
            bool flag;
            if (!string.Equals(trimmed, "TAG"))
            {
                flag = !trimmed.StartsWith("TAG ");
            }
            else
            {
                flag = false;
            }
            if (!flag)
            {
                return false;
            }
            return !trimmed.StartsWith("END_TAG");
        }

        /// <summary>
        /// On a match, returns (group 1, built address, group 3). The address has the form
        /// "Local:&lt;g2&gt;:&lt;g3&gt;.Data&lt;[g4]&gt;&lt;g5&gt;", for example g2 "3", g3 "I", no
        /// g4 and g5 ".5" give "Local:3:I.Data.5".
        /// </summary>
        public static Tuple<string, string, string> parseAliasIoLineTest(string line)
        {
            Match match = rxAliasIo.Match(line);
            if (match.Success)
            {
                GroupCollection groups = match.Groups;
                string value = ((Capture)groups[1]).Value;
                string value2 = ((Capture)groups[2]).Value;
                string value3 = ((Capture)groups[3]).Value;
                string text2;
                if (((Group)groups[4]).Success)
                {
                    string text = ((Capture)groups[4]).Value;
                    text2 = text;
                }
                else
                {
                    text2 = "";
                }
                string text3 = text2;
                string text4;
                // Brackets are added only when group 4 captured text that is not empty, so an
                // index is never written as "[]".
                if (string.Equals(text3, ""))
                {
                    text4 = "";
                }
                else
                {
                    text4 = "[" + text3 + "]";
                }
                string text5 = text4;
                return new Tuple<string, string, string>(value, PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string, Unit, string, string, Tuple<string, string, string, string>>("Local:%P():%P().Data%P()%P()", new object[4]
                {
                    value2,
                    value3,
                    text5,
                    ((Capture)groups[5]).Value
                }, null)), value3);
            }
            // A line that does not match gives three empty strings rather than null, so callers
            // can check for "" without a null test.
            return new Tuple<string, string, string>("", "", "");
        }
    }
}
