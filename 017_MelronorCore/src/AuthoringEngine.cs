/*
 * Turns the token stream of authoring source into call records, flow edges and diagnostics.
 * Declaration marks system, flow and work blocks as spans of token indexes, and
 * innermostDeclaration and enclosingScope map a token index back to the names of the system and
 * flow that enclose it. readCallSources walks a work body one statement at a time, skipping
 * property and guard statements, and uses readCall to collect CallSource entries that share one
 * token cursor and one statement counter. ToAuthoringCall then joins each CallSource to its
 * resolved callee through resolveCalleeOrReport and to the work's call bindings for predecessors
 * and interlocks. projectEdges resolves flow endpoints through resolveWorkId, and checkCallCycles
 * runs a depth-first search over the finished works; all of these append to one shared diagnostics
 * list, and some checks first look at what that list already holds.
 */
namespace Melronor.Core
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Text.Json;
    using System.Text.RegularExpressions;
    using Microsoft.FSharp.Collections;
    using Microsoft.FSharp.Control;
    using Microsoft.FSharp.Core;

    public static partial class AuthoringEngine
    {
        /// <summary>
        /// A declared block located by token indexes, not character offsets. kind holds values that
        /// callers test, such as "system", "flow" and "work". start is the first token of the
        /// declaration, bodyStart is the token that opens its body, and finish is the exclusive
        /// upper index that body scans stop before. Equality, hashing and ordering all cover every
        /// one of the five fields.
        /// </summary>
        internal sealed class Declaration : global::System.IEquatable<Melronor.Core.AuthoringEngine.Declaration>, global::System.Collections.IStructuralEquatable, global::System.IComparable<Melronor.Core.AuthoringEngine.Declaration>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            internal readonly string _kind;

            internal readonly string _name;

            /// <summary>
            /// This is a token index. workDeclarationOffset reads tokens[start].Offset to turn it
            /// into a character position, and MatchesWorkPath and MatchesWork pass it to
            /// enclosingScope to find the blocks around this declaration.
            /// </summary>
            internal readonly int _start;

            /// <summary>
            /// Token index of the body opener. readCallSources scans a body only when this token is
            /// "{", and its cursor starts at the index just after it. EnclosesAt treats the opener
            /// as outside the body because its test is strictly greater.
            /// </summary>
            internal readonly int _bodyStart;

            /// <summary>
            /// Exclusive upper token bound. Body scans run while index &lt; finish, and EnclosesAt
            /// needs finish &gt; at, so the token at finish is never inside the block.
            /// </summary>
            internal readonly int _finish;

            internal string kind
            {
                get
                {
                    return this._kind;
                }
            }

            internal string name
            {
                get
                {
                    return this._name;
                }
            }

            internal int start
            {
                get
                {
                    return this._start;
                }
            }

            internal int bodyStart
            {
                get
                {
                    return this._bodyStart;
                }
            }

            internal int finish
            {
                get
                {
                    return this._finish;
                }
            }

            internal Declaration(string kind, string name, int start, int bodyStart, int finish)
            {
                this._kind = kind;
                this._name = name;
                this._start = start;
                this._bodyStart = bodyStart;
                this._finish = finish;
            }

            /// <summary>
            /// The F# "%+A" format renders the record structurally, showing its field values. The
            /// string is meant for diagnostics and debugging and is not parsed anywhere in this
            /// class.
            /// </summary>
            public override string ToString()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.AuthoringEngine.Declaration, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.AuthoringEngine.Declaration, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Core.AuthoringEngine.Declaration>("%+A")).Invoke(this);
            }

            /// <summary>
            /// The order is kind, then name (both ordinal), then start, bodyStart and finish. A
            /// negative kind result returns at once. Any other kind result goes to
            /// compareDeclarationFrom, which returns a positive value unchanged and compares the
            /// remaining fields on zero. Example: kinds "flow" and "work" give a negative result,
            /// so flow declarations sort before work declarations whatever their positions. A null
            /// side sorts below a non-null one, and two nulls compare equal.
            /// </summary>
            public int CompareTo(global::Melronor.Core.AuthoringEngine.Declaration obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num;
                        num = string.CompareOrdinal(kind, obj.kind);
                        if (num < 0)
                        {
                            return num;
                        }
                        return AuthoringEngine.compareDeclarationFrom(this, obj, num, null);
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
            /// The direct cast throws InvalidCastException when obj is a non-null value of another
            /// type. A null obj reaches the typed overload, and a non-null instance compares
            /// greater than it.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((global::Melronor.Core.AuthoringEngine.Declaration)obj);
            }

            /// <summary>
            /// The comparer argument is never read, so this gives the same order as
            /// CompareTo(Declaration). The only difference is that the tie-break goes through
            /// compareDeclarationFromWith, which has the same body.
            /// </summary>
            public int CompareTo(object obj, global::System.Collections.IComparer comp)
            {
                global::Melronor.Core.AuthoringEngine.Declaration dcl = (global::Melronor.Core.AuthoringEngine.Declaration)obj;
                if (this != null)
                {
                    if ((global::Melronor.Core.AuthoringEngine.Declaration)obj != null)
                    {
                        int num = string.CompareOrdinal(kind, dcl.kind);
                        if (num < 0)
                        {
                            return num;
                        }
                        return AuthoringEngine.compareDeclarationFromWith(this, dcl, num, null);
                    }
                    return 1;
                }
                if ((global::Melronor.Core.AuthoringEngine.Declaration)obj != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// The hash folds finish, bodyStart, start, name and kind in that order. Each step
            /// computes -1640531527 + (field + ((h &lt;&lt; 6) + (h &gt;&gt; 2))), starting from h
            /// = 0, and a null string adds 0. Example: the first step with finish 0 gives
            /// -1640531527 + (0 + 0) = -1640531527. Sums that go past the int range wrap in C#'s
            /// default unchecked context. The comparer argument is not used.
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    num = -1640531527 + (finish + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (bodyStart + ((num << 6) + (num >> 2)));
                    num = -1640531527 + (start + ((num << 6) + (num >> 2)));
                    int num2 = -1640531527;
                    string text = name;
                    int hashCode;
                    if (text == null)
                    {
                        hashCode = 0;
                    }
                    else
                    {
                        hashCode = text.GetHashCode();
                    }
                    num = num2 + (hashCode + ((num << 6) + (num >> 2)));
                    int num3 = -1640531527;
                    text = kind;
                    int hashCode2;
                    if (text == null)
                    {
                        hashCode2 = 0;
                    }
                    else
                    {
                        hashCode2 = text.GetHashCode();
                    }
                    num = num3 + (hashCode2 + ((num << 6) + (num >> 2)));
                    return num;
                }
                return 0;
            }

            /// <summary>
            /// This goes through the comparer overload, which ignores the comparer. The hash
            /// therefore depends only on the five fields, which matches what both Equals overloads
            /// compare.
            /// </summary>
            public sealed override int GetHashCode()
            {
                return this.GetHashCode((global::System.Collections.IEqualityComparer)global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Fieldwise equality, using string.Equals for kind and name and == for the three
            /// indexes. The checks stop at the first field that differs. The comparer is not
            /// consulted. A null this equals only a null obj.
            /// </summary>
            internal bool Equals(global::Melronor.Core.AuthoringEngine.Declaration obj, global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(kind, obj.kind))
                        {
                            if (string.Equals(name, obj.name))
                            {
                                if (start == obj.start)
                                {
                                    if (bodyStart == obj.bodyStart)
                                    {
                                        return finish == obj.finish;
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
                return !(obj != null);
            }

            /// <summary>
            /// Returns false for null or for any object that is not a Declaration, and otherwise
            /// uses the typed fieldwise comparison.
            /// </summary>
            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
            {
                global::Melronor.Core.AuthoringEngine.Declaration obj2 = this;
                global::Melronor.Core.AuthoringEngine.Declaration dcl = obj as global::Melronor.Core.AuthoringEngine.Declaration;
                if (dcl != null)
                {
                    return obj2.Equals(dcl, comp);
                }
                return false;
            }

            /// <summary>
            /// This is the same fieldwise test as the comparer overload, so every equality path
            /// agrees with GetHashCode.
            /// </summary>
            public bool Equals(global::Melronor.Core.AuthoringEngine.Declaration obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(kind, obj.kind))
                        {
                            if (string.Equals(name, obj.name))
                            {
                                if (start == obj.start)
                                {
                                    if (bodyStart == obj.bodyStart)
                                    {
                                        return finish == obj.finish;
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
                return !(obj != null);
            }

            /// <summary>
            /// The as-cast turns a foreign type or null into false without throwing, unlike
            /// CompareTo(object).
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                global::Melronor.Core.AuthoringEngine.Declaration obj2 = obj as global::Melronor.Core.AuthoringEngine.Declaration;
                if (obj2 != null)
                {
                    return this.Equals(obj2);
                }
                return false;
            }
        }
        /// <summary>
        /// A value record of four strings. Ordering compares them ordinally in the order id,
        /// system, name, target, equality uses string.Equals on all four, and the hash folds them
        /// in reverse order with the same mixing step Declaration uses.
        /// </summary>
        internal sealed class Api : global::System.IEquatable<Melronor.Core.AuthoringEngine.Api>, global::System.Collections.IStructuralEquatable, global::System.IComparable<Melronor.Core.AuthoringEngine.Api>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            internal readonly string _id;

            internal readonly string _system;

            internal readonly string _name;

            internal readonly string _target;

            internal string id
            {
                get
                {
                    return this._id;
                }
            }

            internal string system
            {
                get
                {
                    return this._system;
                }
            }

            internal string name
            {
                get
                {
                    return this._name;
                }
            }

            internal string target
            {
                get
                {
                    return this._target;
                }
            }

            internal Api(string id, string system, string name, string target)
            {
                this._id = id;
                this._system = system;
                this._name = name;
                this._target = target;
            }

            public override string ToString()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.AuthoringEngine.Api, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.AuthoringEngine.Api, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Core.AuthoringEngine.Api>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Lexicographic over the four fields: the first field whose ordinal comparison is
            /// non-zero decides. Example: id "a" against id "b" returns a negative value before
            /// system is read. string.CompareOrdinal places a null string before any non-null one,
            /// and a null Api before any instance.
            /// </summary>
            public int CompareTo(global::Melronor.Core.AuthoringEngine.Api obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        int num;
                        num = string.CompareOrdinal(id, obj.id);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        int num2 = string.CompareOrdinal(system, obj.system);
                        if (num2 < 0)
                        {
                            return num2;
                        }
                        if (num2 > 0)
                        {
                            return num2;
                        }
                        int num3 = string.CompareOrdinal(name, obj.name);
                        if (num3 < 0)
                        {
                            return num3;
                        }
                        if (num3 > 0)
                        {
                            return num3;
                        }
                        return string.CompareOrdinal(target, obj.target);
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
            /// The direct cast throws on a non-null object of another type. A null obj compares as
            /// less than this instance.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((global::Melronor.Core.AuthoringEngine.Api)obj);
            }

            /// <summary>
            /// The comparer is not used, so this ordering is identical to CompareTo(Api).
            /// </summary>
            public int CompareTo(object obj, global::System.Collections.IComparer comp)
            {
                global::Melronor.Core.AuthoringEngine.Api api = (global::Melronor.Core.AuthoringEngine.Api)obj;
                if (this != null)
                {
                    if ((global::Melronor.Core.AuthoringEngine.Api)obj != null)
                    {
                        int num = string.CompareOrdinal(id, api.id);
                        if (num < 0)
                        {
                            return num;
                        }
                        if (num > 0)
                        {
                            return num;
                        }
                        int num2 = string.CompareOrdinal(system, api.system);
                        if (num2 < 0)
                        {
                            return num2;
                        }
                        if (num2 > 0)
                        {
                            return num2;
                        }
                        int num3 = string.CompareOrdinal(name, api.name);
                        if (num3 < 0)
                        {
                            return num3;
                        }
                        if (num3 > 0)
                        {
                            return num3;
                        }
                        return string.CompareOrdinal(target, api.target);
                    }
                    return 1;
                }
                if ((global::Melronor.Core.AuthoringEngine.Api)obj != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// The hash mixes target, name, system and id in that order, each with -1640531527 +
            /// (hash + ((h &lt;&lt; 6) + (h &gt;&gt; 2))), and a null string contributes 0. The
            /// comparer is ignored.
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    int num = 0;
                    int num2 = -1640531527;
                    string text = target;
                    int hashCode;
                    if (text == null)
                    {
                        hashCode = 0;
                    }
                    else
                    {
                        hashCode = text.GetHashCode();
                    }
                    num = num2 + (hashCode + ((num << 6) + (num >> 2)));
                    int num3 = -1640531527;
                    text = name;
                    int hashCode2;
                    if (text == null)
                    {
                        hashCode2 = 0;
                    }
                    else
                    {
                        hashCode2 = text.GetHashCode();
                    }
                    num = num3 + (hashCode2 + ((num << 6) + (num >> 2)));
                    int num4 = -1640531527;
                    text = system;
                    int hashCode3;
                    if (text == null)
                    {
                        hashCode3 = 0;
                    }
                    else
                    {
                        hashCode3 = text.GetHashCode();
                    }
                    num = num4 + (hashCode3 + ((num << 6) + (num >> 2)));
                    int num5 = -1640531527;
                    text = id;
                    int hashCode4;
                    if (text == null)
                    {
                        hashCode4 = 0;
                    }
                    else
                    {
                        hashCode4 = text.GetHashCode();
                    }
                    num = num5 + (hashCode4 + ((num << 6) + (num >> 2)));
                    return num;
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                return this.GetHashCode((global::System.Collections.IEqualityComparer)global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Compares all four strings with string.Equals in declaration order. A null receiver
            /// equals only a null argument.
            /// </summary>
            internal bool Equals(global::Melronor.Core.AuthoringEngine.Api obj, global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(id, obj.id))
                        {
                            if (string.Equals(system, obj.system))
                            {
                                if (string.Equals(name, obj.name))
                                {
                                    return string.Equals(target, obj.target);
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return !(obj != null);
            }

            /// <summary>
            /// A non-Api or null argument is false. Anything else goes to the typed comparison,
            /// which ignores comp.
            /// </summary>
            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
            {
                global::Melronor.Core.AuthoringEngine.Api api = this;
                global::Melronor.Core.AuthoringEngine.Api api2 = obj as global::Melronor.Core.AuthoringEngine.Api;
                if (api2 != null)
                {
                    return api.Equals(api2, comp);
                }
                return false;
            }

            /// <summary>
            /// This matches the comparer overload field for field, so the two equality entry points
            /// cannot disagree.
            /// </summary>
            public bool Equals(global::Melronor.Core.AuthoringEngine.Api obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        if (string.Equals(id, obj.id))
                        {
                            if (string.Equals(system, obj.system))
                            {
                                if (string.Equals(name, obj.name))
                                {
                                    return string.Equals(target, obj.target);
                                }
                                return false;
                            }
                            return false;
                        }
                        return false;
                    }
                    return false;
                }
                return !(obj != null);
            }

            /// <summary>
            /// The as-cast avoids an exception for foreign types and returns false instead.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                global::Melronor.Core.AuthoringEngine.Api obj2 = obj as global::Melronor.Core.AuthoringEngine.Api;
                if (obj2 != null)
                {
                    return this.Equals(obj2);
                }
                return false;
            }
        }

        /// <summary>
        /// One call read from a work body. target is the raw qualified name text, quotes and
        /// indexes included. first and last are the token indexes of the first and last consumed
        /// tokens. group numbers the body statement the call came from. relation is "parallel" for
        /// calls before the first "&gt;" in a statement and "&gt;" after it. reuse marks a trailing
        /// "reuse completed". whenText and whileText are source slices from the call's block, and
        /// interlocks holds its interlock clauses.
        /// </summary>
        internal sealed class CallSource : global::System.IEquatable<Melronor.Core.AuthoringEngine.CallSource>, global::System.Collections.IStructuralEquatable, global::System.IComparable<Melronor.Core.AuthoringEngine.CallSource>, global::System.IComparable, global::System.Collections.IStructuralComparable
        {
            internal readonly string _target;

            internal readonly int _first;

            internal readonly int _last;

            internal readonly int _group;

            internal readonly string _relation;

            internal readonly bool _reuse;

            internal readonly string _whenText;

            internal readonly string _whileText;

            /// <summary>
            /// This array comes from List.ToArray in readCall, or from whatever array a caller
            /// passes in. Equality and hashing compare it structurally through F# generic equality,
            /// not by reference.
            /// </summary>
            internal readonly AuthoringInterlock[] _interlocks;

            internal string target
            {
                get
                {
                    return this._target;
                }
            }

            internal int first
            {
                get
                {
                    return this._first;
                }
            }

            internal int last
            {
                get
                {
                    return this._last;
                }
            }

            internal int group
            {
                get
                {
                    return this._group;
                }
            }

            internal string relation
            {
                get
                {
                    return this._relation;
                }
            }

            internal bool reuse
            {
                get
                {
                    return this._reuse;
                }
            }

            internal string whenText
            {
                get
                {
                    return this._whenText;
                }
            }

            internal string whileText
            {
                get
                {
                    return this._whileText;
                }
            }

            internal AuthoringInterlock[] interlocks
            {
                get
                {
                    return this._interlocks;
                }
            }

            internal CallSource(string target, int first, int last, int group, string relation, bool reuse, string whenText, string whileText, AuthoringInterlock[] interlocks)
            {
                this._target = target;
                this._first = first;
                this._last = last;
                this._group = group;
                this._relation = relation;
                this._reuse = reuse;
                this._whenText = whenText;
                this._whileText = whileText;
                this._interlocks = interlocks;
            }

            public override string ToString()
            {
                return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.AuthoringEngine.CallSource, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Core.AuthoringEngine.CallSource, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Core.AuthoringEngine.CallSource>("%+A")).Invoke(this);
            }

            /// <summary>
            /// Only null handling happens here. compareCallSource orders target, first, last and
            /// group, and compareCallSourceTail compares the rest.
            /// </summary>
            public int CompareTo(global::Melronor.Core.AuthoringEngine.CallSource obj)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        return AuthoringEngine.compareCallSource(this, obj, null);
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
            /// Like the other types, the direct cast throws for a non-null object of another type.
            /// </summary>
            public int CompareTo(object obj)
            {
                return this.CompareTo((global::Melronor.Core.AuthoringEngine.CallSource)obj);
            }

            /// <summary>
            /// Unlike the typed overload, this passes comp down, and it is used only when comparing
            /// the interlocks arrays.
            /// </summary>
            public int CompareTo(object obj, global::System.Collections.IComparer comp)
            {
                global::Melronor.Core.AuthoringEngine.CallSource obj2 = (global::Melronor.Core.AuthoringEngine.CallSource)obj;
                if (this != null)
                {
                    if ((global::Melronor.Core.AuthoringEngine.CallSource)obj != null)
                    {
                        return AuthoringEngine.compareCallSourceWith(comp, this, obj2, null);
                    }
                    return 1;
                }
                if ((global::Melronor.Core.AuthoringEngine.CallSource)obj != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// Null receivers hash to 0. Otherwise hashCallSource mixes every field, and comp
            /// applies to the interlocks array.
            /// </summary>
            public int GetHashCode(global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    return AuthoringEngine.hashCallSource(comp, this, null);
                }
                return 0;
            }

            public sealed override int GetHashCode()
            {
                return this.GetHashCode((global::System.Collections.IEqualityComparer)global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// equalsCallSourceWith does no null check of its own, so the obj != null test here is
            /// what guards it.
            /// </summary>
            internal bool Equals(global::Melronor.Core.AuthoringEngine.CallSource obj, global::System.Collections.IEqualityComparer comp)
            {
                if (this != null)
                {
                    if (obj != null)
                    {
                        return AuthoringEngine.equalsCallSourceWith(this, obj, comp, null);
                    }
                    return false;
                }
                return !(obj != null);
            }

            public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
            {
                global::Melronor.Core.AuthoringEngine.CallSource obj2 = obj as global::Melronor.Core.AuthoringEngine.CallSource;
                if (obj2 != null)
                {
                    return this.Equals(obj2, comp);
                }
                return false;
            }

            /// <summary>
            /// equalsCallSource returns false for a null obj, which covers the null-argument case
            /// for a non-null receiver.
            /// </summary>
            public bool Equals(global::Melronor.Core.AuthoringEngine.CallSource obj)
            {
                if (this != null)
                {
                    return AuthoringEngine.equalsCallSource(this, obj, null);
                }
                return !(obj != null);
            }

            /// <summary>
            /// A non-CallSource or null argument yields false. Anything else uses the comparer-free
            /// structural equality.
            /// </summary>
            public sealed override bool Equals(object obj)
            {
                global::Melronor.Core.AuthoringEngine.CallSource obj2 = obj as global::Melronor.Core.AuthoringEngine.CallSource;
                if (obj2 != null)
                {
                    return this.Equals(obj2);
                }
                return false;
            }
        }

        /// <summary>
        /// This is the second half of Declaration ordering. n is the kind comparison, which the
        /// caller has already ensured is not negative, so a positive n ends the comparison and zero
        /// moves on to name, start, bodyStart and finish. Integer fields use (a &gt; b) - (a &lt;
        /// b), which yields only -1, 0 or 1 and cannot overflow the way a - b could. Example: start
        /// 3 against 7 gives 0 - 1 = -1.
        /// </summary>
        internal static int compareDeclarationFrom(global::Melronor.Core.AuthoringEngine.Declaration @this, global::Melronor.Core.AuthoringEngine.Declaration obj, int n, global::Microsoft.FSharp.Core.Unit unitVar1)
        {
            if (n > 0)
            {
                return n;
            }
            int num;
            num = string.CompareOrdinal(@this.name, obj.name);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2;
            int num3 = @this.start;
            int num4 = obj.start;
            num2 = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            num4 = @this.bodyStart;
            int num5 = obj.bodyStart;
            num3 = ((num4 > num5) ? 1 : 0) - ((num4 < num5) ? 1 : 0);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            num5 = @this.finish;
            int num6 = obj.finish;
            return ((num5 > num6) ? 1 : 0) - ((num5 < num6) ? 1 : 0);
        }

        /// <summary>
        /// The body is identical to compareDeclarationFrom. It serves the comparer-taking
        /// CompareTo, which has no comparer to pass on, so both entry points give the same order.
        /// </summary>
        internal static int compareDeclarationFromWith(global::Melronor.Core.AuthoringEngine.Declaration @this, global::Melronor.Core.AuthoringEngine.Declaration objTemp, int n, global::Microsoft.FSharp.Core.Unit unitVar1)
        {
            if (n > 0)
            {
                return n;
            }
            int num = string.CompareOrdinal(@this.name, objTemp.name);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2;
            int num3 = @this.start;
            int num4 = objTemp.start;
            num2 = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            num4 = @this.bodyStart;
            int num5 = objTemp.bodyStart;
            num3 = ((num4 > num5) ? 1 : 0) - ((num4 < num5) ? 1 : 0);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            num5 = @this.finish;
            int num6 = objTemp.finish;
            return ((num5 > num6) ? 1 : 0) - ((num5 < num6) ? 1 : 0);
        }

        /// <summary>
        /// Continues CallSource ordering after target, first, last and group are equal. It compares
        /// relation ordinally, then reuse with false before true (0 - 1 = -1), then whenText and
        /// whileText. Last come the interlocks arrays, through F#'s generic comparer.
        /// </summary>
        internal static int compareCallSourceTail(global::Melronor.Core.AuthoringEngine.CallSource @this, global::Melronor.Core.AuthoringEngine.CallSource obj, global::Microsoft.FSharp.Core.Unit unitVar1)
        {
            int num;
            num = string.CompareOrdinal(@this.relation, obj.relation);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2;
            bool flag = @this.reuse;
            bool flag2 = obj.reuse;
            num2 = ((flag ? 1 : 0) - (flag2 ? 1 : 0));
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3 = string.CompareOrdinal(@this.whenText, obj.whenText);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            int num4 = string.CompareOrdinal(@this.whileText, obj.whileText);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            // Structural comparison of the AuthoringInterlock arrays with the global generic
            // comparer. Only the With variant lets a caller supply a different comparer.
            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Melronor.Core.AuthoringInterlock[]>((global::System.Collections.IComparer)global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, @this.interlocks, obj.interlocks);
        }

        /// <summary>
        /// The primary CallSource order is target text, then the first, last and group indexes.
        /// Sorting by this places calls with the same target together, in source order when they
        /// come from one body.
        /// </summary>
        internal static int compareCallSource(global::Melronor.Core.AuthoringEngine.CallSource @this, global::Melronor.Core.AuthoringEngine.CallSource obj, global::Microsoft.FSharp.Core.Unit unitVar1)
        {
            int num;
            num = string.CompareOrdinal(@this.target, obj.target);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2;
            int num3 = @this.first;
            int num4 = obj.first;
            // (a > b) - (a < b) keeps the result at -1, 0 or 1. Example: first 12 against first 5
            // gives 1 - 0 = 1.
            num2 = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            num4 = @this.last;
            int num5 = obj.last;
            num3 = ((num4 > num5) ? 1 : 0) - ((num4 < num5) ? 1 : 0);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            num5 = @this.group;
            int num6 = obj.group;
            num4 = ((num5 > num6) ? 1 : 0) - ((num5 < num6) ? 1 : 0);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            return AuthoringEngine.compareCallSourceTail(@this, obj, null);
        }

        /// <summary>
        /// Same field order as compareCallSourceTail, except that the interlocks arrays are
        /// compared with the caller's comparer.
        /// </summary>
        internal static int compareCallSourceTailWith(global::System.Collections.IComparer comp, global::Melronor.Core.AuthoringEngine.CallSource @this, global::Melronor.Core.AuthoringEngine.CallSource objTemp, global::Microsoft.FSharp.Core.Unit unitVar1)
        {
            int num = string.CompareOrdinal(@this.relation, objTemp.relation);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2;
            bool flag = @this.reuse;
            bool flag2 = objTemp.reuse;
            num2 = ((flag ? 1 : 0) - (flag2 ? 1 : 0));
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3 = string.CompareOrdinal(@this.whenText, objTemp.whenText);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            int num4 = string.CompareOrdinal(@this.whileText, objTemp.whileText);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<global::Melronor.Core.AuthoringInterlock[]>(comp, @this.interlocks, objTemp.interlocks);
        }

        /// <summary>
        /// Same field order as compareCallSource, except that comp is carried through to
        /// compareCallSourceTailWith.
        /// </summary>
        internal static int compareCallSourceWith(global::System.Collections.IComparer comp, global::Melronor.Core.AuthoringEngine.CallSource @this, global::Melronor.Core.AuthoringEngine.CallSource objTemp, global::Microsoft.FSharp.Core.Unit unitVar1)
        {
            int num = string.CompareOrdinal(@this.target, objTemp.target);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2;
            int num3 = @this.first;
            int num4 = objTemp.first;
            num2 = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            num4 = @this.last;
            int num5 = objTemp.last;
            num3 = ((num4 > num5) ? 1 : 0) - ((num4 < num5) ? 1 : 0);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            num5 = @this.group;
            int num6 = objTemp.group;
            num4 = ((num5 > num6) ? 1 : 0) - ((num5 < num6) ? 1 : 0);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            return AuthoringEngine.compareCallSourceTailWith(comp, @this, objTemp, null);
        }

        /// <summary>
        /// The hash mixes fields in reverse of the comparison order: interlocks, whileText,
        /// whenText, reuse (as 0 or 1), relation, group, last, first, target. Each step is
        /// -1640531527 + (value + ((h &lt;&lt; 6) + (h &gt;&gt; 2))), and a null string contributes
        /// 0. comp is used only for the interlocks array, so the result agrees with
        /// equalsCallSourceWith when the same comparer is given.
        /// </summary>
        internal static int hashCallSource(global::System.Collections.IEqualityComparer comp, global::Melronor.Core.AuthoringEngine.CallSource @this, global::Microsoft.FSharp.Core.Unit unitVar1)
        {
            int num = 0;
            num = -1640531527 + (global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<global::Melronor.Core.AuthoringInterlock[]>(comp, @this.interlocks) + ((num << 6) + (num >> 2)));
            int num2 = -1640531527;
            string text = @this.whileText;
            int hashCode;
            if (text == null)
            {
                hashCode = 0;
            }
            else
            {
                hashCode = text.GetHashCode();
            }
            num = num2 + (hashCode + ((num << 6) + (num >> 2)));
            int num3 = -1640531527;
            text = @this.whenText;
            int hashCode2;
            if (text == null)
            {
                hashCode2 = 0;
            }
            else
            {
                hashCode2 = text.GetHashCode();
            }
            num = num3 + (hashCode2 + ((num << 6) + (num >> 2)));
            num = -1640531527 + ((@this.reuse ? 1 : 0) + ((num << 6) + (num >> 2)));
            int num4 = -1640531527;
            text = @this.relation;
            int hashCode3;
            if (text == null)
            {
                hashCode3 = 0;
            }
            else
            {
                hashCode3 = text.GetHashCode();
            }
            num = num4 + (hashCode3 + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.group + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.last + ((num << 6) + (num >> 2)));
            num = -1640531527 + (@this.first + ((num << 6) + (num >> 2)));
            int num5 = -1640531527;
            text = @this.target;
            int hashCode4;
            if (text == null)
            {
                hashCode4 = 0;
            }
            else
            {
                hashCode4 = text.GetHashCode();
            }
            num = num5 + (hashCode4 + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Compares every field in the same order as the comparison. Strings use string.Equals, and
        /// the interlocks arrays use comp structurally. There is no null check, so callers must
        /// pass a non-null obj; the CallSource Equals overload does that check before calling.
        /// </summary>
        internal static bool equalsCallSourceWith(global::Melronor.Core.AuthoringEngine.CallSource @this, global::Melronor.Core.AuthoringEngine.CallSource obj, global::System.Collections.IEqualityComparer comp, global::Microsoft.FSharp.Core.Unit unitVar1)
        {
            if (string.Equals(@this.target, obj.target))
            {
                if (@this.first == obj.first)
                {
                    if (@this.last == obj.last)
                    {
                        if (@this.group == obj.group)
                        {
                            if (string.Equals(@this.relation, obj.relation))
                            {
                                if (@this.reuse == obj.reuse)
                                {
                                    if (string.Equals(@this.whenText, obj.whenText))
                                    {
                                        if (string.Equals(@this.whileText, obj.whileText))
                                        {
                                            return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<global::Melronor.Core.AuthoringInterlock[]>(comp, @this.interlocks, obj.interlocks);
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
            return false;
        }

        /// <summary>
        /// This null-safe variant returns false for a null obj. Its final check uses F#'s ER
        /// generic equality on the interlocks arrays, which compares them element by element.
        /// </summary>
        internal static bool equalsCallSource(global::Melronor.Core.AuthoringEngine.CallSource @this, global::Melronor.Core.AuthoringEngine.CallSource obj, global::Microsoft.FSharp.Core.Unit unitVar1)
        {
            if (obj != null)
            {
                if (string.Equals(@this.target, obj.target))
                {
                    if (@this.first == obj.first)
                    {
                        if (@this.last == obj.last)
                        {
                            if (@this.group == obj.group)
                            {
                                if (string.Equals(@this.relation, obj.relation))
                                {
                                    if (@this.reuse == obj.reuse)
                                    {
                                        if (string.Equals(@this.whenText, obj.whenText))
                                        {
                                            if (string.Equals(@this.whileText, obj.whileText))
                                            {
                                                return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<global::Melronor.Core.AuthoringInterlock[]>(@this.interlocks, obj.interlocks);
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
                return false;
            }
            return false;
        }

        /// <summary>
        /// Name text for one token. STR tokens lose their double quotes at both ends through Trim,
        /// which removes every leading and trailing quote, and escape sequences inside are not
        /// decoded. Other tokens, such as IDENT, are returned as written.
        /// </summary>
        internal static string name(global::Melronor.Core.CoreEngine.SourceToken token)
        {
            if (string.Equals(token.kind, "STR"))
            {
                return token.Val.Trim('"');
            }
            return token.Val;
        }

        /// <summary>
        /// Builds an editor range from token first to token last, clamping both indexes into
        /// 0..tokens.Length-1. Example: 10 tokens with first = -2 and last = 99 use tokens 0 and 9.
        /// With no tokens at all it returns the position 1:1-1:1, so callers never index an empty
        /// array.
        /// </summary>
        internal static AuthoringRange range(string source, global::Melronor.Core.CoreEngine.SourceToken[] tokens, int first, int last)
        {
            if (tokens.Length == 0)
            {
                return new AuthoringRange(1, 1, 1, 1);
            }
            int lastIndex = tokens.Length - 1;
            int firstIndex = (first < lastIndex) ? first : lastIndex;
            global::Melronor.Core.CoreEngine.SourceToken token = tokens[(0 < firstIndex) ? firstIndex : 0];
            int endIndex = (last < lastIndex) ? last : lastIndex;
            global::Melronor.Core.CoreEngine.SourceToken token2 = tokens[(0 < endIndex) ? endIndex : 0];
            return new AuthoringRange(token.line, token.Column, token2.endLine, token2.endColumn);
        }

        /// <summary>
        /// Returns (line, column, endLine, endColumn) for the token that covers the character
        /// offset. If no token covers it, for example when the offset falls in whitespace between
        /// tokens, it returns positionOf's line l and column c as a one-column span (l, c, l, c +
        /// 1).
        /// </summary>
        internal static global::System.Tuple<int, int, int, int> tokenRangeAt(string source, global::Melronor.Core.CoreEngine.SourceToken[] tokens, int offset)
        {
            global::System.Tuple<int, int> tuple = GuardExpressions.positionOf(source, offset);
            int item = tuple.Item1;
            int item2 = tuple.Item2;
            // TryFind returns the first covering token in array order, and TokenCovers treats a
            // zero-length token as covering one character.
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.CoreEngine.SourceToken> fSharpOption = global::Microsoft.FSharp.Collections.ArrayModule.TryFind<global::Melronor.Core.CoreEngine.SourceToken>(new AuthoringEngine.TokenCovers(offset), tokens);
            if (fSharpOption == null)
            {
                return new global::System.Tuple<int, int, int, int>(item, item2, item, item2 + 1);
            }
            global::Melronor.Core.CoreEngine.SourceToken value = fSharpOption.Value;
            return new global::System.Tuple<int, int, int, int>(value.line, value.Column, value.endLine, value.endColumn);
        }

        /// <summary>
        /// Copies every field of d into a new AuthoringDiagnostic and places prefix directly before
        /// the message, with no separator, so the caller must put any spacing inside prefix.
        /// </summary>
        internal static void addPrefixedDiagnostic(global::System.Collections.Generic.List<AuthoringDiagnostic> diags, string prefix, global::Melronor.Core.Diagnostic d)
        {
            diags.Add(new AuthoringDiagnostic(d.Code, d.SpecCode, d.Severity, prefix + d.Message, d.Path, d.Line, d.Column, d.EndLine, d.EndColumn, d.FixHint));
        }

        /// <summary>
        /// Keeps declarations of the given kind whose body strictly surrounds token index at, sorts
        /// them by start in descending order, and returns the first one. The result is the one that
        /// starts latest, which is the innermost when the blocks nest. Example: systems with start
        /// 0 (body 2..100) and start 10 (body 12..50) at index 20 both match, and the one at 10 is
        /// returned. None means no such block encloses the index.
        /// </summary>
        internal static FSharpOption<Declaration> innermostDeclaration(Declaration[] allDecls, string kind, int at)
        {
            Declaration[] matches = ArrayModule.Filter<Declaration>(new AuthoringEngine.EnclosesAt(kind, at), allDecls);
            return ArrayModule.TryHead<Declaration>(ArrayModule.SortWith<Declaration>(AuthoringEngine.ByStartDescending.Instance, matches));
        }

        /// <summary>
        /// Returns (systemName, flowName) for token index at, using "" for a level with no
        /// enclosing declaration. workPath then drops an empty flow segment, so work outside any
        /// flow gets a two-part path.
        /// </summary>
        internal static global::System.Tuple<string, string> enclosingScope(global::Melronor.Core.AuthoringEngine.Declaration[] allDecls, int at)
        {
            FSharpOption<Declaration> systemDecl = AuthoringEngine.innermostDeclaration(allDecls, "system", at);
            string result;
            if (systemDecl != null)
            {
                result = systemDecl.Value.name;
            }
            else
            {
                result = "";
            }
            FSharpOption<Declaration> flowDecl = AuthoringEngine.innermostDeclaration(allDecls, "flow", at);
            string result2;
            if (flowDecl != null)
            {
                result2 = flowDecl.Value.name;
            }
            else
            {
                result2 = "";
            }
            return new global::System.Tuple<string, string>(result, result2);
        }

        /// <summary>
        /// Joins scope names with dots and leaves out an empty flow. Example: ("S", "", "W") gives
        /// "S.W" and ("S", "F", "W") gives "S.F.W". sys is not checked, so an empty system name
        /// produces ".W".
        /// </summary>
        internal static string workPath(string sys, string flow, string work)
        {
            if (string.Equals(flow, ""))
            {
                return sys + "." + work;
            }
            return sys + "." + flow + "." + work;
        }

        /// <summary>
        /// Reads a dotted name starting at token index at and returns the name with the index of
        /// the first token it did not consume. If the first token is neither a non-reserved IDENT
        /// nor a STR, the name is empty and the returned index equals at, which readCall treats as
        /// failure. Example: tokens A [ 1 ] . B read as "A[1].B". A trailing "." with no segment
        /// after it is still consumed.
        /// </summary>
        internal static global::System.Tuple<string, int> readQualifiedName(global::Melronor.Core.CoreEngine.SourceToken[] tokens, global::Melronor.Core.SdfDocument sdf, global::System.Collections.Generic.Dictionary<int, int> brackets, int at)
        {
            int i = at;
            global::System.Collections.Generic.List<string> list = new global::System.Collections.Generic.List<string>();
            bool flag = true;
            // Which words are reserved depends on sdf.LanguageVersion, so one identifier can read
            // as a name segment in one language version and stop the name in another.
            while (i < tokens.Length && flag && (string.Equals(tokens[i].kind, "IDENT") && !global::Melronor.Core.CoreEngine.isReservedKeyword(sdf.LanguageVersion, tokens[i].Val) || string.Equals(tokens[i].kind, "STR")))
            {
                string text = AuthoringEngine.name(tokens[i]);
                i++;
                // Every token from "[" up to and including the index cuv returns for it is
                // appended as raw text, so the name keeps spelled indexes, and STR tokens inside
                // keep their quotes.
                if (i < tokens.Length && string.Equals(tokens[i].Val, "["))
                {
                    int num = cuv(brackets, i);
                    int num2 = i;
                    int num3 = num;
                    if (num3 >= num2)
                    {
                        do
                        {
                            string text2 = text;
                            string str = tokens[num2].Val;
                            num2++;
                            text = text2 + str;
                        }
                        while (num2 != num3 + 1);
                    }
                    // The cursor moves just past the bracket group, to where a "." may continue
                    // the name.
                    i = num + 1;
                }
                list.Add(text);
                if (i < tokens.Length && string.Equals(tokens[i].Val, "."))
                {
                    i++;
                }
                else
                {
                    flag = false;
                }
            }
            return new global::System.Tuple<string, int>(string.Join(".", list), i);
        }

        /// <summary>
        /// Slices the source exactly as written, from the first token's offset to the end of the
        /// last token, so spacing and comments between tokens are kept. It returns "" when first
        /// &gt; last, which happens when a when, while or interlock clause has no expression
        /// tokens, or when first lies past the token array.
        /// </summary>
        internal static string sourceText(string source, global::Melronor.Core.CoreEngine.SourceToken[] tokens, int first, int last)
        {
            if (first > last || first >= tokens.Length)
            {
                return "";
            }
            int pos = tokens[first].Offset;
            int num = tokens[last].Offset + tokens[last].Length;
            return source.Substring(pos, num - pos);
        }

        /// <summary>
        /// Maps a raw endpoint reference to a declared work id. Bracketed indexes are removed
        /// first. The candidates are then tried in order: the scoped path, system-qualified, and as
        /// written. Example: sys "S", flow "F", raw "A[2]" gives "S.F.A", "S.A", "A", and the first
        /// one that is declared wins. If none is declared, a unique prefix/suffix match is the
        /// fallback.
        /// </summary>
        internal static global::Microsoft.FSharp.Core.FSharpOption<string> resolveWorkId(global::Microsoft.FSharp.Collections.FSharpSet<string> declaredWorkIds, string sys, string flow, string raw)
        {
            // Removes every "[...]" group, not just trailing ones. Example: "A[1].B[2]" becomes
            // "A.B".
            string input = global::System.Text.RegularExpressions.Regex.Replace(raw, "\\[[^\\]]*\\]", "");
            // Distinct removes the repeat that appears when flow is "", because workPath then
            // returns the same "S.A" as the second candidate.
            global::Microsoft.FSharp.Collections.FSharpList<string> fSharpList = global::Microsoft.FSharp.Collections.ListModule.Filter<string>(new AuthoringEngine.IsDeclaredWork(declaredWorkIds), global::Microsoft.FSharp.Collections.ListModule.Distinct<string>(global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(AuthoringEngine.workPath(sys, flow, input), global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(sys + "." + input, global::Microsoft.FSharp.Collections.FSharpList<string>.Cons(input, global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)))));
            // A non-null TailOrNull means the filtered list is non-empty, and its head is the
            // highest-priority declared candidate.
            if (fSharpList.TailOrNull != null)
            {
                return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(fSharpList.HeadOrDefault);
            }
            global::Microsoft.FSharp.Core.FSharpRef<string> fSharpRef = new global::Microsoft.FSharp.Core.FSharpRef<string>(null);
            global::Microsoft.FSharp.Core.FSharpRef<string> fSharpRef2 = new global::Microsoft.FSharp.Core.FSharpRef<string>(null);
            // A reference with exactly one dot is read as prefix.suffix. Anything else, including
            // deeper paths, searches under the current system for ids ending in the whole input.
            string[] array = input.Split('.', global::System.StringSplitOptions.None);
            if (array.Length == 2)
            {
                fSharpRef.contents = array[0];
                fSharpRef2.contents = array[1];
            }
            else
            {
                fSharpRef.contents = sys;
                fSharpRef2.contents = input;
            }
            // The FSharpRef cells are read by MatchesPrefixSuffix, which matches ids that start
            // with prefix + "." and end with "." + suffix. Example: prefix "S" and suffix "W"
            // match both "S.W" and "S.F.W".
            array = global::Microsoft.FSharp.Collections.SeqModule.ToArray<string>(global::Microsoft.FSharp.Collections.SeqModule.Filter<string>(new AuthoringEngine.MatchesPrefixSuffix(fSharpRef, fSharpRef2), declaredWorkIds));
            // Only a single match resolves. Zero matches and several matches both return None, so
            // an ambiguous short name is never bound to one arbitrary work.
            if (array.Length == 1)
            {
                return global::Microsoft.FSharp.Core.FSharpOption<string>.Some(array[0]);
            }
            return null;
        }
        /// <summary>
        /// Removes up to dimCount trailing "[digits]" groups, one per pass. Example: "W[1][2]" with
        /// 2 becomes "W", and with 1 it becomes "W[1]". A non-numeric index such as "[i]" stops the
        /// stripping, and a dimCount of 0 or less returns n unchanged.
        /// </summary>
        internal static string stripTrailingIndexes(string n, int dimCount)
        {
            string input = n;
            int num = 1;
            int num2 = dimCount;
            if (num2 >= num)
            {
                do
                {
                    input = global::System.Text.RegularExpressions.Regex.Replace(input, "\\[\\d+\\]$", "");
                    num++;
                }
                while (num != num2 + 1);
            }
            return input;
        }

        /// <summary>
        /// Finds the name under which the resolved work is listed. It looks up the system by name,
        /// then the flow's works (or the system's own works when there is no flow), and matches on
        /// Uid or Name. If that fails, it strips the system-instance prefix from the work name and
        /// tries again with index-aware matching. If nothing matches, it returns the stripped text
        /// itself.
        /// </summary>
        internal static string resolveWorkText(global::Melronor.Core.SdfDocument sdf, global::Melronor.Core.SystemDecl targetSystem, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.FlowDecl> targetFlow, global::Melronor.Core.WorkDecl targetWork)
        {
            FSharpOption<SystemDecl> systemDecl = ListModule.TryFind<SystemDecl>(new AuthoringEngine.SameSystem(targetSystem), sdf.Project.Systems);
            FSharpList<WorkDecl> list;
            if (systemDecl == null)
            {
                // If the system is not found the candidate list is empty, so both lookups below
                // fail and the method returns after_sys.
                list = FSharpList<WorkDecl>.Empty;
            }
            else if (targetFlow == null)
            {
                list = systemDecl.Value.Works;
            }
            else
            {
                FSharpOption<FlowDecl> flowDecl = ListModule.TryFind<FlowDecl>(new AuthoringEngine.SameFlow(targetFlow.Value), systemDecl.Value.Flows);
                // A flow that is missing from the found system also produces an empty list instead
                // of falling back to the system's works.
                list = (flowDecl != null) ? flowDecl.Value.Works : FSharpList<WorkDecl>.Empty;
            }
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.WorkDecl> fSharpOption2 = global::Microsoft.FSharp.Collections.ListModule.TryFind<global::Melronor.Core.WorkDecl>(new AuthoringEngine.SameWork(targetWork), list);
            if (fSharpOption2 != null)
            {
                return fSharpOption2.Value.Name;
            }
            string after_sys;
            // An empty TailOrNull means the system has no dimensions, so the work name cannot
            // carry a system-instance prefix and is used as it is.
            if (targetSystem.Dimensions.TailOrNull == null)
            {
                after_sys = targetWork.Name;
            }
            else
            {
                // Strips a leading system name followed by one or more numeric indexes and a dot.
                // Example: system "Cell" and work name "Cell[0][1].Load" give "Load". Regex.Escape
                // makes characters in the system name match literally.
                after_sys = global::System.Text.RegularExpressions.Regex.Replace(targetWork.Name, "^" + global::System.Text.RegularExpressions.Regex.Escape(targetSystem.Name) + "(?:\\[\\d+\\])+\\.", "");
            }
            // MatchesAfterSys also accepts a dimensioned work whose name equals after_sys with its
            // trailing indexes removed, so "Load[3]" can still find the work declared as "Load".
            fSharpOption2 = global::Microsoft.FSharp.Collections.ListModule.TryFind<global::Melronor.Core.WorkDecl>(new AuthoringEngine.MatchesAfterSys(after_sys), list);
            if (fSharpOption2 != null)
            {
                return fSharpOption2.Value.Name;
            }
            return after_sys;
        }

        /// <summary>
        /// Adapts CoreEngine.resolveWorkCallReference for authoring. An empty flow becomes None,
        /// and an error passes through unchanged. On success the call gets the path
        /// workPath(system, flow or "", work text) and the fourth result item, and the fifth and
        /// sixth items are dropped. Tag 0 is the Ok case of FSharpResult.
        /// </summary>
        internal static global::Microsoft.FSharp.Core.FSharpResult<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>>, global::System.Tuple<string, string, bool>> resolveCallee(global::Melronor.Core.SdfDocument sdf, string sys, string flow, string ownerUid, int callIndex, string raw)
        {
            global::Microsoft.FSharp.Core.FSharpOption<string> flow2;
            if (string.Equals(flow, ""))
            {
                flow2 = null;
            }
            else
            {
                flow2 = global::Microsoft.FSharp.Core.FSharpOption<string>.Some(flow);
            }
            global::Microsoft.FSharp.Core.FSharpResult<global::System.Tuple<global::Melronor.Core.SystemDecl, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.FlowDecl>, global::Melronor.Core.WorkDecl, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<string>>, global::System.Tuple<string, string, bool>> fSharpResult2 = global::Melronor.Core.CoreEngine.resolveWorkCallReference(sdf, sys, flow2, ownerUid, callIndex, raw);
            if (fSharpResult2.Tag != 0)
            {
                return global::Microsoft.FSharp.Core.FSharpResult<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>>, global::System.Tuple<string, string, bool>>.NewError(fSharpResult2.ErrorValue);
            }
            global::System.Tuple<global::Melronor.Core.SystemDecl, global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.FlowDecl>, global::Melronor.Core.WorkDecl, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Collections.FSharpList<string>> resultValue = fSharpResult2.ResultValue;
            global::Melronor.Core.SystemDecl item = resultValue.Item1;
            global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.FlowDecl> item2 = resultValue.Item2;
            global::Melronor.Core.WorkDecl item3 = resultValue.Item3;
            global::Microsoft.FSharp.Core.FSharpOption<string> item4 = resultValue.Item4;
            // The work segment comes from resolveWorkText, not from the WorkDecl's Name, so
            // instance prefixes and indexes are normalized the same way for every call.
            string after_sys = AuthoringEngine.resolveWorkText(sdf, item, item2, item3);
            string systemName = item.Name;
            string result;
            if (item2 != null)
            {
                result = item2.Value.name;
            }
            else
            {
                result = "";
            }
            return global::Microsoft.FSharp.Core.FSharpResult<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>>, global::System.Tuple<string, string, bool>>.NewOk(new global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>>(AuthoringEngine.workPath(systemName, result, after_sys), item4));
        }

        /// <summary>
        /// Character offset of the work declaration whose enclosing system, flow and name build
        /// exactly path. When no work matches it returns 0, which puts any diagnostic at the start
        /// of the source.
        /// </summary>
        internal static int workDeclarationOffset(global::Melronor.Core.CoreEngine.SourceToken[] tokens, global::Melronor.Core.AuthoringEngine.Declaration[] allDecls, global::Melronor.Core.AuthoringEngine.Declaration[] workDecls, string path)
        {
            FSharpOption<Declaration> found = ArrayModule.TryFind<Declaration>(new AuthoringEngine.MatchesWorkPath(allDecls, path), workDecls);
            if (found != null)
            {
                return tokens[found.Value.start].Offset;
            }
            return 0;
        }

        /// <summary>
        /// Reports a failed rvelteria at most once per source line. An error already on that line
        /// suppresses the new one. When the resolver flags the binding as unsupported, the code
        /// becomes DS2-E017 and the unsupported feature is recorded even if the diagnostic was
        /// suppressed.
        /// </summary>
        internal static global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>>> resolveCalleeOrReport(string source, global::System.Collections.Generic.List<AuthoringDiagnostic> diags, global::System.Collections.Generic.HashSet<string> unsupported, global::Melronor.Core.CoreEngine.SourceToken[] tokens, global::Melronor.Core.SdfDocument sdf, string sys, string flow, string ownerUid, int callIndex, string raw, string path, int offset)
        {
            // In the error payload, Item1 is the code, Item2 is the text given to cuu where other
            // callers pass their message, and Item3 flags an unsupported binding. Tag 1 is
            // FSharpResult's Error case.
            global::Microsoft.FSharp.Core.FSharpResult<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>>, global::System.Tuple<string, string, bool>> fSharpResult = AuthoringEngine.resolveCallee(sdf, sys, flow, ownerUid, callIndex, raw);
            if (fSharpResult.Tag == 1)
            {
                bool item = fSharpResult.ErrorValue.Item3;
                string errLine = fSharpResult.ErrorValue.Item2;
                string item2 = fSharpResult.ErrorValue.Item1;
                // Only the line number is used, because suppression is decided per line and the
                // column plays no part.
                global::System.Tuple<int, int> tuple = GuardExpressions.positionOf(source, offset);
                int item3 = tuple.Item1;
                string el;
                if (item)
                {
                    el = "DS2-E017";
                }
                else
                {
                    el = item2;
                }
                string code = el;
                // The scan covers every diagnostic gathered so far in this run, including ones
                // added by unrelated checks on the same line.
                bool flag = global::Microsoft.FSharp.Collections.SeqModule.Exists<AuthoringDiagnostic>(new AuthoringEngine.ErrorOnLine(item3), diags);
                if (!flag)
                {
                    AuthoringEngine.cuu(source, diags, tokens, code, "error", errLine, path, offset);
                }
                if (item)
                {
                    unsupported.Add("정확한 Call 결박을 제공하지 못한 모델의 실행");
                }
                // Every failure returns None, so ToAuthoringCall stores an empty callee uid and
                // path for that call.
                return null;
            }
            System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>> resultValue = fSharpResult.ResultValue;
            return global::Microsoft.FSharp.Core.FSharpOption<global::System.Tuple<string, global::Microsoft.FSharp.Core.FSharpOption<string>>>.Some(resultValue);
        }

        /// <summary>
        /// Lists the seven causal operator spellings. isCallStatement accepts a statement whose
        /// second token is one of them, so a chain such as A &gt; B is read as calls.
        /// </summary>
        internal static bool isCausalOperator(string v)
        {
            return string.Equals(v, ">") || string.Equals(v, "=>") || string.Equals(v, "|>") || string.Equals(v, ">|") || string.Equals(v, "=|>") || string.Equals(v, "<|>") || string.Equals(v, "->");
        }

        /// <summary>
        /// Scans forward from the token after startIdx, keeping a bracket depth for "[" "(" against
        /// "]" ")". The depth is clamped at zero, so a stray closer does not go negative. The scan
        /// stops at the first top-level ";", "{", "}" or "=". It returns true only if it stopped on
        /// ";" or "{" before d.finish. Examples: "A &gt; B;" is true, "x = 1;" is false because of
        /// "=", and a statement that reaches "}" or runs off the body end is false.
        /// </summary>
        internal static bool endsAsCallStatement(global::Melronor.Core.CoreEngine.SourceToken[] tokens, global::Melronor.Core.AuthoringEngine.Declaration d, int startIdx, global::Microsoft.FSharp.Core.Unit unitVar1)
        {
            int num = startIdx + 1;
            int num2 = 0;
            bool flag = false;
            bool flag2 = false;
            while (!flag2 && num < d.finish)
            {
                string text = tokens[num].Val;
                if (string.Equals(text, "[") || string.Equals(text, "("))
                {
                    num2++;
                    num++;
                }
                else if (string.Equals(text, "]") || string.Equals(text, ")"))
                {
                    num2 = Math.Max(0, num2 - 1);
                    num++;
                }
                else
                {
                    if (num2 == 0 && (string.Equals(text, ";") || string.Equals(text, "{") || string.Equals(text, "}")))
                    {
                        flag2 = true;
                    }
                    else if (num2 == 0 && string.Equals(text, "="))
                    {
                        flag = true;
                        flag2 = true;
                    }
                    else
                    {
                        num++;
                    }
                }
            }
            return !flag && flag2 && num < d.finish && !string.Equals(tokens[num].Val, "}");
        }

        /// <summary>
        /// Decides whether the statement at startIdx reads as a call. The second token must be ".",
        /// "[", ";", "reuse", "{" or a causal operator; otherwise the answer is false at once.
        /// "properties {" counts as a call only if the block starts with one of
        /// callGuardStartKeywords. Every other case is decided by endsAsCallStatement.
        /// </summary>
        internal static bool isCallStatement(global::Melronor.Core.CoreEngine.SourceToken[] tokens, global::Melronor.Core.AuthoringEngine.Declaration d, global::Microsoft.FSharp.Collections.FSharpSet<string> callGuardStartKeywords, int startIdx)
        {
            // A statement that needs a second token but would reach d.finish cannot be a call.
            if (startIdx + 1 >= d.finish)
            {
                return false;
            }
            string text = tokens[startIdx].Val;
            string text2 = tokens[startIdx + 1].Val;
            if (!string.Equals(text2, ".") && !string.Equals(text2, "[") && !string.Equals(text2, ";") && !string.Equals(text2, "reuse") && !string.Equals(text2, "{") && !AuthoringEngine.isCausalOperator(text2))
            {
                return false;
            }
            // This is the only branch that ignores endsAsCallStatement. It looks at the single
            // token after "{" to tell a call block from a property block.
            if (string.Equals(text2, "{") && string.Equals(text, "properties"))
            {
                return startIdx + 2 < d.finish && global::Microsoft.FSharp.Collections.SetModule.Contains<string>(tokens[startIdx + 2].Val, callGuardStartKeywords);
            }
            return AuthoringEngine.endsAsCallStatement(tokens, d, startIdx, null);
        }

        /// <summary>
        /// Reads one call at the shared cursor i and appends it to result. It returns false, after
        /// passing an AUTHORING-CALL error to cuu and moving i forward by one, when no name can be
        /// read. Otherwise it reads an optional "reuse completed" and an optional "{...}" block.
        /// Inside the block, when and while capture expression text, interlock captures an
        /// expression and an optional string reason, and other keywords are checked against an
        /// allowed set. On return, i points at the first token after the call.
        /// </summary>
        internal static bool readCall(string source, global::System.Collections.Generic.List<AuthoringDiagnostic> diags, global::Melronor.Core.CoreEngine.SourceToken[] tokens, global::Melronor.Core.SdfDocument sdf, global::System.Collections.Generic.Dictionary<int, int> brackets, global::Melronor.Core.AuthoringEngine.Declaration d, global::System.Collections.Generic.List<global::Melronor.Core.AuthoringEngine.CallSource> result, global::Microsoft.FSharp.Core.FSharpRef<int> i, global::Microsoft.FSharp.Core.FSharpRef<int> group, string rel)
        {
            global::System.Tuple<string, int> tuple = AuthoringEngine.readQualifiedName(tokens, sdf, brackets, i.contents);
            string item = tuple.Item1;
            int item2 = tuple.Item2;
            if (item2 == i.contents)
            {
                AuthoringEngine.cuu(source, diags, tokens, "AUTHORING-CALL", "error", "호출 대상을 해석할 수 없습니다.", d.name, tokens[i.contents].Offset);
                // Moving past the bad token guarantees progress, so the caller's loops cannot spin
                // on the same index.
                i.contents++;
                return false;
            }
            int first = i.contents;
            i.contents = item2;
            bool flag = false;
            // Both tokens must lie inside the body. "reuse" without "completed" is not consumed
            // and is left for the caller, where it ends the chain.
            if (i.contents + 1 < d.finish && string.Equals(tokens[i.contents].Val, "reuse") && string.Equals(tokens[i.contents + 1].Val, "completed"))
            {
                flag = true;
                i.contents += 2;
            }
            string text = "";
            string text2 = "";
            List<AuthoringInterlock> list = new List<AuthoringInterlock>();
            if (i.contents < d.finish && string.Equals(tokens[i.contents].Val, "{"))
            {
                // num is the index cuv gives for the opening brace. The statements in between are
                // read as keyword, tokens, ";".
                int num = cuv(brackets, i.contents);
                for (int j = i.contents + 1; j < num; j++)
                {
                    string text3 = tokens[j].Val;
                    int num2 = j + 1;
                    // This moves j onto the statement's ";", or to num if there is none. The for
                    // loop's j++ then steps past it to the next statement's keyword.
                    while (j < num && !string.Equals(tokens[j].Val, ";"))
                    {
                        j++;
                    }
                    if (string.Equals(text3, "when"))
                    {
                        // The expression runs from the token after the keyword up to the token
                        // before ";". Example: "when X > 0;" captures "X > 0" exactly as written.
                        text = AuthoringEngine.sourceText(source, tokens, num2, j - 1);
                    }
                    else if (string.Equals(text3, "while"))
                    {
                        text2 = AuthoringEngine.sourceText(source, tokens, num2, j - 1);
                    }
                    else if (string.Equals(text3, "interlock"))
                    {
                        int last;
                        string func;
                        // A string literal right before ";" is taken as the reason and left out of
                        // the expression. Example: interlock X > 0 "door"; gives expression "X >
                        // 0" and reason door.
                        if (j - 1 >= num2 && string.Equals(tokens[j - 1].kind, "STR"))
                        {
                            string s;
                            try
                            {
                                // JSON string decoding unescapes sequences such as \". If the
                                // literal is not valid JSON, the catch falls back to trimming
                                // quotes, so a malformed reason never aborts the parse.
                                s = JsonSerializer.Deserialize<string>(tokens[j - 1].Val, (JsonSerializerOptions)null);
                            }
                            catch (Exception)
                            {
                                s = tokens[j - 1].Val.Trim('"');
                            }
                            string s2 = s;
                            last = j - 2;
                            func = s2;
                        }
                        else
                        {
                            last = j - 1;
                            func = "";
                        }
                        string text4 = AuthoringEngine.sourceText(source, tokens, num2, last);
                        // An interlock with only a reason, or with nothing at all, has an empty
                        // expression and is dropped without a diagnostic.
                        if (!string.Equals(text4, ""))
                        {
                            list.Add(new AuthoringInterlock(text4, func));
                        }
                    }
                    else if (!global::Microsoft.FSharp.Collections.SetModule.Contains<string>(text3, new global::Microsoft.FSharp.Collections.FSharpSet<string>(global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("output", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("input", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("contact", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("action", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("sensing", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty))))))))
                    {
                        // output, input, contact, action and sensing are accepted without being
                        // stored. Any other keyword is reported with the keyword filled into the
                        // message, at the offset of that keyword's token (num2 - 1).
                        AuthoringEngine.cuu(source, diags, tokens, "AUTHORING-CALL", "error", global::Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<global::Microsoft.FSharp.Core.FSharpFunc<string, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<string, string>, global::Microsoft.FSharp.Core.Unit, string, string, string>("호출 블록에서 '%s' 구문을 해석할 수 없습니다.")).Invoke(text3), d.name, tokens[num2 - 1].Offset);
                    }
                }
                // The cursor moves past the closing brace, so last below points at that brace.
                i.contents = num + 1;
            }
            // last is i - 1, the final consumed token: the closing brace, "completed", or the last
            // token of the name. group and relation come from the caller's current statement
            // state.
            result.Add(new global::Melronor.Core.AuthoringEngine.CallSource(item, first, i.contents - 1, group.contents, rel, flag, text, text2, list.ToArray()));
            return true;
        }

        /// <summary>
        /// Collects every call in the body of work declaration d. A body whose token at bodyStart
        /// is not "{" yields an empty array. Each statement is either skipped as a guard or
        /// property statement, or read as a chain of calls joined by "&gt;" with optional
        /// parenthesized comma lists. Each chain statement advances the group number by one.
        /// </summary>
        internal static global::Melronor.Core.AuthoringEngine.CallSource[] readCallSources(string source, global::System.Collections.Generic.List<AuthoringDiagnostic> diags, global::Melronor.Core.CoreEngine.SourceToken[] tokens, global::Melronor.Core.SdfDocument sdf, global::System.Collections.Generic.Dictionary<int, int> brackets, global::Melronor.Core.AuthoringEngine.Declaration d)
        {
            global::System.Collections.Generic.List<global::Melronor.Core.AuthoringEngine.CallSource> list = new global::System.Collections.Generic.List<global::Melronor.Core.AuthoringEngine.CallSource>();
            // The FSharpRef cells let readCall advance the same cursor, and read the same group
            // number, that this loop uses.
            global::Microsoft.FSharp.Core.FSharpRef<int> fSharpRef = new global::Microsoft.FSharp.Core.FSharpRef<int>(d.bodyStart + 1);
            global::Microsoft.FSharp.Core.FSharpRef<int> fSharpRef2 = new global::Microsoft.FSharp.Core.FSharpRef<int>(0);
            // Statements that open with one of these words are skipped as non-call statements
            // without further checks.
            global::Microsoft.FSharp.Collections.FSharpSet<string> callGuardStartKeywords = new global::Microsoft.FSharp.Collections.FSharpSet<string>(global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("duration", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("action", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("sensing", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("when", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("while", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("skip", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("token", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("input", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("output", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("contact", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))))))));
            // These words start a non-call statement unless isCallStatement says the statement is
            // shaped like a call, so a work named, say, "alias" can still be called as "alias;".
            global::Microsoft.FSharp.Collections.FSharpSet<string> fSharpSet = new global::Microsoft.FSharp.Collections.FSharpSet<string>(global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("skip_when", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("RequiredCapability", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("CandidatePool", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("properties", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("alias", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("push", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("yield", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("out", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("in", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("io", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))))))));
            // This set is handed to isCallStatement. It only matters there for the "properties {"
            // case, where it lists the keywords that mark a call block.
            global::Microsoft.FSharp.Collections.FSharpSet<string> fSharpSet2 = new global::Microsoft.FSharp.Collections.FSharpSet<string>(global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("when", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("while", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("interlock", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("output", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("input", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("contact", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("action", global::Microsoft.FSharp.Collections.FSharpList<string>.Cons("sensing", global::Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))))));
            while (string.Equals(tokens[d.bodyStart].Val, "{") && fSharpRef.contents < d.finish)
            {
                int contents = fSharpRef.contents;
                string text = tokens[fSharpRef.contents].Val;
                bool flag;
                if (string.Equals(text, "interlock"))
                {
                    // In language version "ds2/v2" a bare "interlock;" is a non-call statement. A
                    // keyword at the very end of the body is always treated as a non-call. Other
                    // interlock statements are calls only when isCallStatement accepts them.
                    if (fSharpRef.contents + 1 >= d.finish || (string.Equals(tokens[fSharpRef.contents + 1].Val, ";") && string.Equals(sdf.LanguageVersion, "ds2/v2")))
                    {
                        flag = true;
                    }
                    else
                    {
                        flag = !AuthoringEngine.isCallStatement(tokens, d, fSharpSet2, fSharpRef.contents);
                    }
                }
                else
                {
                    flag = false;
                }
                bool flag2;
                if (global::Microsoft.FSharp.Collections.SetModule.Contains<string>(text, fSharpSet))
                {
                    flag2 = !AuthoringEngine.isCallStatement(tokens, d, fSharpSet2, fSharpRef.contents);
                }
                else
                {
                    flag2 = false;
                }
                bool flag3 = flag2;
                if (global::Microsoft.FSharp.Collections.SetModule.Contains<string>(text, callGuardStartKeywords) || flag3 || flag)
                {
                    // A property block is skipped to just past its matching brace, along with one
                    // optional ";" after it.
                    if (string.Equals(tokens[fSharpRef.contents].Val, "properties") && fSharpRef.contents + 1 < d.finish && string.Equals(tokens[fSharpRef.contents + 1].Val, "{"))
                    {
                        fSharpRef.contents = cuv(brackets, fSharpRef.contents + 1) + 1;
                        if (fSharpRef.contents < d.finish && string.Equals(tokens[fSharpRef.contents].Val, ";"))
                        {
                            fSharpRef.contents++;
                        }
                    }
                    else
                    {
                        // Skips to the statement's ";" and jumps over any nested "{...}" group as
                        // a whole, so a ";" inside braces does not end the statement. The
                        // increment after the loop steps past the ";".
                        while (fSharpRef.contents < d.finish && !string.Equals(tokens[fSharpRef.contents].Val, ";"))
                        {
                            global::Microsoft.FSharp.Core.FSharpRef<int> fSharpRef3 = fSharpRef;
                            int contents2;
                            if (string.Equals(tokens[fSharpRef.contents].Val, "{"))
                            {
                                contents2 = cuv(brackets, fSharpRef.contents) + 1;
                            }
                            else
                            {
                                contents2 = fSharpRef.contents + 1;
                            }
                            fSharpRef3.contents = contents2;
                        }
                        fSharpRef.contents++;
                    }
                }
                else
                {
                    // A call chain begins with relation "parallel" and switches to ">" after the
                    // first ">". Example: "A > (B, C);" gives A as parallel and B and C as ">",
                    // all with the same group, and the group then advances by one.
                    string text2 = "parallel";
                    bool flag4 = true;
                    while (flag4 && fSharpRef.contents < d.finish)
                    {
                        // Inside parentheses, calls are read until ")" or until a call fails or is
                        // not followed by ",". A matching ")" is consumed only if the cursor is
                        // actually on it.
                        if (string.Equals(tokens[fSharpRef.contents].Val, "("))
                        {
                            fSharpRef.contents++;
                            bool flag5 = true;
                            while (flag5 && fSharpRef.contents < d.finish && !string.Equals(tokens[fSharpRef.contents].Val, ")"))
                            {
                                if (!AuthoringEngine.readCall(source, diags, tokens, sdf, brackets, d, list, fSharpRef, fSharpRef2, text2))
                                {
                                    flag5 = false;
                                }
                                else if (fSharpRef.contents < d.finish && string.Equals(tokens[fSharpRef.contents].Val, ","))
                                {
                                    fSharpRef.contents++;
                                }
                                else
                                {
                                    flag5 = false;
                                }
                            }
                            if (fSharpRef.contents < d.finish && string.Equals(tokens[fSharpRef.contents].Val, ")"))
                            {
                                fSharpRef.contents++;
                            }
                        }
                        else if (!AuthoringEngine.readCall(source, diags, tokens, sdf, brackets, d, list, fSharpRef, fSharpRef2, text2))
                        {
                            flag4 = false;
                        }
                        // The chain continues only through a literal ">". Other causal operators
                        // accepted by isCallStatement end the chain here, and the progress guard
                        // below skips what remains.
                        if (flag4 && fSharpRef.contents < d.finish && string.Equals(tokens[fSharpRef.contents].Val, ">"))
                        {
                            text2 = ">";
                            fSharpRef.contents++;
                        }
                        else
                        {
                            flag4 = false;
                        }
                    }
                    if (fSharpRef.contents < d.finish && string.Equals(tokens[fSharpRef.contents].Val, ";"))
                    {
                        fSharpRef.contents++;
                    }
                    // The group advances after every chain statement, even one where no call was
                    // read. Group numbers therefore count statements, not calls.
                    fSharpRef2.contents++;
                }
                // The progress guard forces at least one token of movement per iteration, so a
                // statement that consumes nothing cannot loop forever.
                if (fSharpRef.contents <= contents)
                {
                    fSharpRef.contents = contents + 1;
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Adds one AuthoringEdge for each source × target pair whose two references both resolve
        /// through resolveWorkId. Pairs with an unresolved end are dropped without a diagnostic.
        /// Every edge records the declared sizes of both endpoint lists and its source's drop flag,
        /// so the group can be rebuilt from any one edge.
        /// </summary>
        internal static void projectEdges<TIndex>(global::Microsoft.FSharp.Collections.FSharpSet<string> declaredWorkIds, global::System.Collections.Generic.List<AuthoringEdge> projectedEdges, global::Melronor.Core.SystemDecl sys, string flowName, string flowId, TIndex index, string op, global::Microsoft.FSharp.Collections.FSharpList<global::System.Tuple<string, bool>> sourceItems, global::Microsoft.FSharp.Collections.FSharpList<string> targetRefs)
        {
            object obj = index;
            string arg;
            // IFormattable values such as int are formatted with the invariant culture, so the
            // edge ids do not change with the machine's locale.
            if (obj is global::System.IFormattable formattable)
            {
                string text = formattable.ToString(null, global::System.Globalization.CultureInfo.InvariantCulture);
                arg = text ?? "";
            }
            else if (obj == null)
            {
                arg = "";
            }
            else
            {
                string text2 = index.ToString();
                arg = text2 ?? "";
            }
            // Example: flowId "S.F" and index 3 give edgeBase "S.F.edge3", and every edge from
            // this call shares that base.
            string edgeBase = flowId + ".edge" + arg;
            foreach (global::System.Tuple<string, bool> head in sourceItems)
            {
                bool item = head.Item2;
                string item2 = head.Item1;
                foreach (string head2 in targetRefs)
                {
                    global::Microsoft.FSharp.Core.FSharpOption<string> fSharpOption = AuthoringEngine.resolveWorkId(declaredWorkIds, sys.Name, flowName, item2);
                    global::Microsoft.FSharp.Core.FSharpOption<string> fSharpOption2 = AuthoringEngine.resolveWorkId(declaredWorkIds, sys.Name, flowName, head2);
                    if (fSharpOption != null && fSharpOption2 != null)
                    {
                        // The suffix is the shared list's total count, not a position within this
                        // group. If the list already holds 5 edges, two new edges get
                        // "S.F.edge3.5" and "S.F.edge3.6".
                        int count = projectedEdges.Count;
                        projectedEdges.Add(new AuthoringEdge(edgeBase + "." + count.ToString(null, global::System.Globalization.CultureInfo.InvariantCulture), fSharpOption.Value, fSharpOption2.Value, op, edgeBase, sourceItems.Length, targetRefs.Length, item));
                    }
                }
            }
        }

        /// <summary>
        /// Depth-first search over callee work ids. visiting holds the current path and visited
        /// holds finished ids. Meeting an id already on the path means a cycle. The cycle error is
        /// passed to cuu unless hasCoreCallCycleError is set, and the search then backs out without
        /// exploring further. Calls with an empty workId, and ids that are not in byId, end their
        /// branch.
        /// </summary>
        internal static void checkCallCycles(string source, global::System.Collections.Generic.List<AuthoringDiagnostic> diags, global::Melronor.Core.CoreEngine.SourceToken[] tokens, global::Melronor.Core.AuthoringEngine.Declaration[] allDecls, global::Melronor.Core.AuthoringEngine.Declaration[] workDecls, bool hasCoreCallCycleError, global::Microsoft.FSharp.Collections.FSharpMap<string, AuthoringWork> byId, global::System.Collections.Generic.HashSet<string> visiting, global::System.Collections.Generic.HashSet<string> visited, string id)
        {
            if (visiting.Contains(id))
            {
                // When an error for the same cycle is already known elsewhere, it is not reported
                // twice, but the branch is still cut here.
                if (!hasCoreCallCycleError)
                {
                    AuthoringEngine.cuu(source, diags, tokens, "AUTHORING-CALL-CYCLE", "error", "내부 호출이 다시 자기 자신으로 돌아오는 순환이 있습니다.", id, AuthoringEngine.workDeclarationOffset(tokens, allDecls, workDecls, id));
                }
                return;
            }
            // Because each id is expanded at most once, shared callees are not searched again and
            // the whole search stays linear in works plus calls.
            if (!visited.Contains(id))
            {
                visiting.Add(id);
                global::Microsoft.FSharp.Core.FSharpOption<AuthoringWork> fSharpOption = global::Microsoft.FSharp.Collections.MapModule.TryFind<string, AuthoringWork>(id, byId);
                if (fSharpOption != null)
                {
                    global::Melronor.Core.AuthoringWork value = fSharpOption.Value;
                    global::Melronor.Core.AuthoringCall[] calls = value.calls;
                    for (int i = 0; i < calls.Length; i++)
                    {
                        global::Melronor.Core.AuthoringCall authoringCall = calls[i];
                        if (!string.Equals(authoringCall.workId, ""))
                        {
                            AuthoringEngine.checkCallCycles(source, diags, tokens, allDecls, workDecls, hasCoreCallCycleError, byId, visiting, visited, authoringCall.workId);
                        }
                    }
                }
                // The id leaves the path set only after all its callees are done. A later call to
                // it from elsewhere is then not taken for a cycle.
                visiting.Remove(id);
                visited.Add(id);
            }
        }

        /// <summary>
        /// Comparer for SortWith that compares b.start with a.start, giving descending order by
        /// start. Example: starts 5 and 9 compare as (9 &gt; 5) - (9 &lt; 5) = 1, so 9 comes first.
        /// </summary>
        internal sealed class ByStartDescending : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<AuthoringEngine.Declaration, AuthoringEngine.Declaration, int>
        {
            internal ByStartDescending()
            {
            }

            public override int Invoke(global::Melronor.Core.AuthoringEngine.Declaration a, global::Melronor.Core.AuthoringEngine.Declaration b)
            {
                int start = b.start;
                int start2 = a.start;
                return ((start > start2) ? 1 : 0) - ((start < start2) ? 1 : 0);
            }

            internal static readonly AuthoringEngine.ByStartDescending Instance = new AuthoringEngine.ByStartDescending();
        }

        /// <summary>
        /// Predicate that keeps declarations whose kind is exactly "work", using ordinal
        /// comparison.
        /// </summary>
        internal sealed class IsWork : global::Microsoft.FSharp.Core.FSharpFunc<AuthoringEngine.Declaration, bool>
        {
            internal IsWork()
            {
            }

            public override bool Invoke(global::Melronor.Core.AuthoringEngine.Declaration d)
            {
                return string.Equals(d.kind, "work");
            }

            internal static readonly AuthoringEngine.IsWork Instance = new AuthoringEngine.IsWork();
        }

        /// <summary>
        /// Tests whether a character offset falls in [Offset, Offset + max(1, Length)). A
        /// zero-length token still covers its own position. Example: Offset 10 and Length 3 cover
        /// 10, 11 and 12.
        /// </summary>
        internal sealed class TokenCovers : global::Microsoft.FSharp.Core.FSharpFunc<CoreEngine.SourceToken, bool>
        {
            public int offset;

            internal TokenCovers(int offset)
            {
                this.offset = offset;
            }

            public override bool Invoke(global::Melronor.Core.CoreEngine.SourceToken t)
            {
                if (offset >= t.Offset)
                {
                    int num = offset;
                    int pos = t.Offset;
                    int num2;
                    if (1 < t.Length)
                    {
                        num2 = t.Length;
                    }
                    else
                    {
                        num2 = 1;
                    }
                    return num < pos + num2;
                }
                return false;
            }
        }

        /// <summary>
        /// Tests a character for the line-feed character only. A carriage return is not treated as
        /// a line break.
        /// </summary>
        internal sealed class IsNewline : global::Microsoft.FSharp.Core.FSharpFunc<char, bool>
        {
            internal IsNewline()
            {
            }

            public override bool Invoke(char y)
            {
                return '\n' == y;
            }

            internal static readonly AuthoringEngine.IsNewline Instance = new AuthoringEngine.IsNewline();
        }

        /// <summary>
        /// True for a declaration of the captured kind whose body strictly surrounds token index
        /// at, meaning bodyStart &lt; at &lt; finish. The opener itself and the finish index do not
        /// count.
        /// </summary>
        internal sealed class EnclosesAt : global::Microsoft.FSharp.Core.FSharpFunc<AuthoringEngine.Declaration, bool>
        {
            public string kind;

            public int at;

            internal EnclosesAt(string kind, int at)
            {
                this.kind = kind;
                this.at = at;
            }

            public override bool Invoke(global::Melronor.Core.AuthoringEngine.Declaration d)
            {
                return string.Equals(d.kind, kind) && d.bodyStart < at && d.finish > at;
            }
        }

        /// <summary>
        /// Converts a product summary into an AuthoringProduct, converting its fields one by one
        /// with ToProductField and keeping their order.
        /// </summary>
        internal sealed class ToProduct : global::Microsoft.FSharp.Core.FSharpFunc<CoreEngine.ProductSummary, AuthoringProduct>
        {
            internal ToProduct()
            {
            }

            public override AuthoringProduct Invoke(global::Melronor.Core.CoreEngine.ProductSummary p)
            {
                return new AuthoringProduct(p.name, global::Microsoft.FSharp.Collections.ListModule.ToArray<AuthoringProductField>(global::Microsoft.FSharp.Collections.ListModule.Map<CoreEngine.ProductFieldSummary, AuthoringProductField>(AuthoringEngine.ToProductField.Instance, p.fields)));
            }

            internal static readonly AuthoringEngine.ToProduct Instance = new AuthoringEngine.ToProduct();
        }

        /// <summary>
        /// Copies name, type name and the repeated flag. A missing applied type reference becomes
        /// "", so the field is never null.
        /// </summary>
        internal sealed class ToProductField : global::Microsoft.FSharp.Core.FSharpFunc<CoreEngine.ProductFieldSummary, AuthoringProductField>
        {
            internal ToProductField()
            {
            }

            public override AuthoringProductField Invoke(global::Melronor.Core.CoreEngine.ProductFieldSummary f)
            {
                string name = f.name;
                string typeName = f.typeName;
                bool repeated = f.repeated;
                global::Microsoft.FSharp.Core.FSharpOption<string> fSharpOption = f.appliedTypeReference;
                string value;
                if (fSharpOption != null)
                {
                    value = fSharpOption.Value;
                }
                else
                {
                    value = "";
                }
                return new AuthoringProductField(name, typeName, repeated, value);
            }

            internal static readonly AuthoringEngine.ToProductField Instance = new AuthoringEngine.ToProductField();
        }

        /// <summary>
        /// Converts the summary's F# lists of diagnostic types and initializers to arrays in the
        /// same order, together with name and position.
        /// </summary>
        internal sealed class ToTokenField : global::Microsoft.FSharp.Core.FSharpFunc<CoreEngine.TokenFieldSummary, AuthoringTokenField>
        {
            internal ToTokenField()
            {
            }

            public override AuthoringTokenField Invoke(global::Melronor.Core.CoreEngine.TokenFieldSummary tf)
            {
                return new AuthoringTokenField(tf.name, tf.position, global::Microsoft.FSharp.Collections.ListModule.ToArray<string>(tf.diagnosticType), global::Microsoft.FSharp.Collections.ListModule.ToArray<string>(tf.initializers));
            }

            internal static readonly AuthoringEngine.ToTokenField Instance = new AuthoringEngine.ToTokenField();
        }

        /// <summary>
        /// Matches flows by name only, with ordinal string equality on the lowercase name property.
        /// </summary>
        internal sealed class SameFlow : global::Microsoft.FSharp.Core.FSharpFunc<FlowDecl, bool>
        {
            public FlowDecl tf;

            internal SameFlow(FlowDecl tf)
            {
                this.tf = tf;
            }

            public override bool Invoke(FlowDecl f)
            {
                return string.Equals(f.name, tf.name);
            }
        }

        /// <summary>
        /// Matches systems by Name only, so two distinct declarations that share a name cannot be
        /// told apart here.
        /// </summary>
        internal sealed class SameSystem : global::Microsoft.FSharp.Core.FSharpFunc<SystemDecl, bool>
        {
            public SystemDecl targetSystem;

            internal SameSystem(SystemDecl targetSystem)
            {
                this.targetSystem = targetSystem;
            }

            public override bool Invoke(SystemDecl s)
            {
                return string.Equals(s.Name, targetSystem.Name);
            }
        }

        /// <summary>
        /// True when the declaration's enclosing system and flow, joined with its own name through
        /// workPath, gives exactly path. workDeclarationOffset uses it to locate a work by id.
        /// </summary>
        internal sealed class MatchesWorkPath : global::Microsoft.FSharp.Core.FSharpFunc<AuthoringEngine.Declaration, bool>
        {
            public AuthoringEngine.Declaration[] allDecls;

            public string path;

            internal MatchesWorkPath(AuthoringEngine.Declaration[] allDecls, string path)
            {
                this.allDecls = allDecls;
                this.path = path;
            }

            public override bool Invoke(global::Melronor.Core.AuthoringEngine.Declaration d)
            {
                global::System.Tuple<string, string> tuple = AuthoringEngine.enclosingScope(allDecls, d.start);
                string item = tuple.Item1;
                string item2 = tuple.Item2;
                return string.Equals(AuthoringEngine.workPath(item, item2, d.name), path);
            }
        }

        /// <summary>
        /// Matches when either the Uid or the Name is equal, so a declaration that only shares a
        /// name with the target still counts as the same work.
        /// </summary>
        internal sealed class SameWork : global::Microsoft.FSharp.Core.FSharpFunc<WorkDecl, bool>
        {
            public WorkDecl targetWork;

            internal SameWork(WorkDecl targetWork)
            {
                this.targetWork = targetWork;
            }

            public override bool Invoke(WorkDecl dw)
            {
                return string.Equals(dw.Uid, targetWork.Uid) || string.Equals(dw.Name, targetWork.Name);
            }
        }

        /// <summary>
        /// Accepts an exact name match. For a work with dimensions, it also accepts afterSys once
        /// as many trailing numeric indexes as the work has dimensions are removed. Example: a
        /// one-dimension work "Load" matches "Load[3]".
        /// </summary>
        internal sealed class MatchesAfterSys : global::Microsoft.FSharp.Core.FSharpFunc<WorkDecl, bool>
        {
            public string afterSys;

            internal MatchesAfterSys(string afterSys)
            {
                this.afterSys = afterSys;
            }

            public override bool Invoke(WorkDecl dw)
            {
                return string.Equals(dw.Name, afterSys) || (dw.Dimensions.TailOrNull != null && string.Equals(AuthoringEngine.stripTrailingIndexes(afterSys, dw.Dimensions.Length), dw.Name));
            }
        }

        /// <summary>
        /// Ordinal test that an id starts with prefix + "." and ends with "." + suffix. Both values
        /// are read from the FSharpRef cells when the test runs.
        /// </summary>
        internal sealed class MatchesPrefixSuffix : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            public global::Microsoft.FSharp.Core.FSharpRef<string> prefix;

            public global::Microsoft.FSharp.Core.FSharpRef<string> suffix;

            internal MatchesPrefixSuffix(global::Microsoft.FSharp.Core.FSharpRef<string> prefix, global::Microsoft.FSharp.Core.FSharpRef<string> suffix)
            {
                this.prefix = prefix;
                this.suffix = suffix;
            }

            public override bool Invoke(string id)
            {
                return id.StartsWith(prefix.contents + ".", global::System.StringComparison.Ordinal) && id.EndsWith("." + suffix.contents, global::System.StringComparison.Ordinal);
            }
        }

        /// <summary>
        /// Membership test against the captured set of declared work ids, using the set's ordinal
        /// string ordering.
        /// </summary>
        internal sealed class IsDeclaredWork : global::Microsoft.FSharp.Core.FSharpFunc<string, bool>
        {
            public global::Microsoft.FSharp.Collections.FSharpSet<string> declaredWorkIds;

            internal IsDeclaredWork(global::Microsoft.FSharp.Collections.FSharpSet<string> declaredWorkIds)
            {
                this.declaredWorkIds = declaredWorkIds;
            }

            public override bool Invoke(string c)
            {
                return global::Microsoft.FSharp.Collections.SetModule.Contains<string>(c, declaredWorkIds);
            }
        }

        /// <summary>
        /// Returns the call source at index, or None when the index is negative or past the end, so
        /// callers can probe predecessor indexes without bounds errors.
        /// </summary>
        internal sealed class CallSourceAt : global::Microsoft.FSharp.Core.FSharpFunc<int, global::Microsoft.FSharp.Core.FSharpOption<AuthoringEngine.CallSource>>
        {
            public global::Melronor.Core.AuthoringEngine.CallSource[] callSources;

            internal CallSourceAt(global::Melronor.Core.AuthoringEngine.CallSource[] callSources)
            {
                this.callSources = callSources;
            }

            public override global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.AuthoringEngine.CallSource> Invoke(int index)
            {
                if (index >= 0 && index < callSources.Length)
                {
                    return global::Microsoft.FSharp.Core.FSharpOption<global::Melronor.Core.AuthoringEngine.CallSource>.Some(callSources[index]);
                }
                return null;
            }
        }



        /// <summary>
        /// Predicate used by resolveCalleeOrReport. It matches an existing diagnostic whose line
        /// equals the line positionOf gave for the failing call's offset.
        /// </summary>
        internal sealed class ErrorOnLine : global::Microsoft.FSharp.Core.FSharpFunc<AuthoringDiagnostic, bool>
        {
            public int errLine;

            internal ErrorOnLine(int errLine)
            {
                this.errLine = errLine;
            }

            public override bool Invoke(AuthoringDiagnostic d)
            {
                // Only error severity counts, so warnings on the line do not suppress a rvelteria
                // error.
                return string.Equals(d.severity, "error") && d.line == errLine;
            }
        }

        /// <summary>
        /// True for a declaration whose enclosing system name, enclosing flow name and own name all
        /// equal those of the given system, flow and work. A work outside any flow matches only
        /// when flowName is "".
        /// </summary>
        internal sealed class MatchesWork : global::Microsoft.FSharp.Core.FSharpFunc<AuthoringEngine.Declaration, bool>
        {
            public global::Melronor.Core.AuthoringEngine.Declaration[] allDecls;

            public SystemDecl sys;

            public string flowName;

            public WorkDecl w;

            internal MatchesWork(global::Melronor.Core.AuthoringEngine.Declaration[] allDecls, SystemDecl sys, string flowName, WorkDecl w)
            {
                this.allDecls = allDecls;
                this.sys = sys;
                this.flowName = flowName;
                this.w = w;
            }

            public override bool Invoke(global::Melronor.Core.AuthoringEngine.Declaration d)
            {
                global::System.Tuple<string, string> tuple = AuthoringEngine.enclosingScope(allDecls, d.start);
                string item = tuple.Item1;
                string item2 = tuple.Item2;
                return string.Equals(item, sys.Name) && string.Equals(item2, flowName) && string.Equals(d.name, w.Name);
            }
        }

        /// <summary>
        /// Keeps bindings whose CallIndex equals the captured call position. ToAuthoringCall uses
        /// the binding only if exactly one matches.
        /// </summary>
        internal sealed class BindingAtIndex : global::Microsoft.FSharp.Core.FSharpFunc<CallBindingDecl, bool>
        {
            public int index;

            internal BindingAtIndex(int index)
            {
                this.index = index;
            }

            public override bool Invoke(CallBindingDecl binding)
            {
                return binding.CallIndex == index;
            }
        }

        /// <summary>
        /// A predecessor index is valid only within 0..projectedCallSources.Length-1, so a binding
        /// cannot point at a call that was not read from the source.
        /// </summary>
        internal sealed class IsValidPredecessor : global::Microsoft.FSharp.Core.FSharpFunc<int, bool>
        {
            public global::Melronor.Core.AuthoringEngine.CallSource[] projectedCallSources;

            internal IsValidPredecessor(global::Melronor.Core.AuthoringEngine.CallSource[] projectedCallSources)
            {
                this.projectedCallSources = projectedCallSources;
            }

            public override bool Invoke(int predecessor)
            {
                return predecessor >= 0 && predecessor < projectedCallSources.Length;
            }
        }

        /// <summary>
        /// Matches error-severity diagnostics with code DS2-E018. Warnings with the same code do
        /// not match.
        /// </summary>
        internal sealed class IsUnresolvedCallError : global::Microsoft.FSharp.Core.FSharpFunc<AuthoringDiagnostic, bool>
        {
            internal IsUnresolvedCallError()
            {
            }

            public override bool Invoke(AuthoringDiagnostic d)
            {
                return string.Equals(d.code, "DS2-E018") && string.Equals(d.severity, "error");
            }

            internal static readonly AuthoringEngine.IsUnresolvedCallError Instance = new AuthoringEngine.IsUnresolvedCallError();
        }

        /// <summary>
        /// Projects an endpoint item to its reference text.
        /// </summary>
        internal sealed class EndpointLabel : global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, string>
        {
            internal EndpointLabel()
            {
            }

            public override string Invoke(EndpointItem e)
            {
                return e.Ref;
            }

            internal static readonly AuthoringEngine.EndpointLabel Instance = new AuthoringEngine.EndpointLabel();
        }

        /// <summary>
        /// Pairs an endpoint's reference with whether its role is DropRole. That is the (reference,
        /// drop) shape projectEdges expects for its source items.
        /// </summary>
        internal sealed class EndpointLabelAndDrop : global::Microsoft.FSharp.Core.FSharpFunc<EndpointItem, global::System.Tuple<string, bool>>
        {
            internal EndpointLabelAndDrop()
            {
            }

            public override global::System.Tuple<string, bool> Invoke(EndpointItem e)
            {
                string label = e.Ref;
                EndpointRole role = e.Role;
                EndpointRole end = EndpointRole.DropRole;
                return new global::System.Tuple<string, bool>(label, role.Equals(end, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer));
            }

            internal static readonly AuthoringEngine.EndpointLabelAndDrop Instance = new AuthoringEngine.EndpointLabelAndDrop();
        }

        /// <summary>
        /// Keeps causal links whose operator is anything other than PureStart, comparing with F#'s
        /// generic equality.
        /// </summary>
        internal sealed class IsNotPureStart : global::Microsoft.FSharp.Core.FSharpFunc<CausalLink, bool>
        {
            internal IsNotPureStart()
            {
            }

            public override bool Invoke(CausalLink l)
            {
                CausalOp op = l.op;
                CausalOp pureStart = CausalOp.PureStart;
                return !op.Equals(pureStart, global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
            }

            internal static readonly AuthoringEngine.IsNotPureStart Instance = new AuthoringEngine.IsNotPureStart();
        }

        /// <summary>
        /// Maps an interlock declaration to its expression and reason, using "" when there is no
        /// reason. This is the same conversion as BindingInterlock.
        /// </summary>
        internal sealed class DeclInterlock : global::Microsoft.FSharp.Core.FSharpFunc<InterlockDecl, AuthoringInterlock>
        {
            internal DeclInterlock()
            {
            }

            public override AuthoringInterlock Invoke(InterlockDecl ilk)
            {
                string name = ilk.Expr;
                global::Microsoft.FSharp.Core.FSharpOption<string> fSharpOption = ilk.ReasonOpt;
                string value;
                if (fSharpOption != null)
                {
                    value = fSharpOption.Value;
                }
                else
                {
                    value = "";
                }
                return new AuthoringInterlock(name, value);
            }

            internal static readonly AuthoringEngine.DeclInterlock Instance = new AuthoringEngine.DeclInterlock();
        }

        /// <summary>
        /// Same conversion as DeclInterlock. ToAuthoringCall uses it for interlocks that come from
        /// a call binding.
        /// </summary>
        internal sealed class BindingInterlock : global::Microsoft.FSharp.Core.FSharpFunc<InterlockDecl, AuthoringInterlock>
        {
            internal BindingInterlock()
            {
            }

            public override AuthoringInterlock Invoke(InterlockDecl ilk)
            {
                string name = ilk.Expr;
                global::Microsoft.FSharp.Core.FSharpOption<string> fSharpOption = ilk.ReasonOpt;
                string value;
                if (fSharpOption != null)
                {
                    value = fSharpOption.Value;
                }
                else
                {
                    value = "";
                }
                return new AuthoringInterlock(name, value);
            }

            internal static readonly AuthoringEngine.BindingInterlock Instance = new AuthoringEngine.BindingInterlock();
        }

        /// <summary>
        /// Copies a token assignment's field name and expression text into an AuthoringTokenWrite.
        /// </summary>
        internal sealed class ToTokenWrite : global::Microsoft.FSharp.Core.FSharpFunc<TokenAssignOp, AuthoringTokenWrite>
        {
            internal ToTokenWrite()
            {
            }

            public override AuthoringTokenWrite Invoke(TokenAssignOp op)
            {
                return new AuthoringTokenWrite(op.Field, op.ExprText);
            }

            internal static readonly AuthoringEngine.ToTokenWrite Instance = new AuthoringEngine.ToTokenWrite();
        }

        /// <summary>
        /// Copies the work name and turns the product list into an array in the same order.
        /// </summary>
        internal sealed class ToDroppedInput : global::Microsoft.FSharp.Core.FSharpFunc<CoreEngine.DroppedInputSummary, AuthoringDroppedInput>
        {
            internal ToDroppedInput()
            {
            }

            public override AuthoringDroppedInput Invoke(global::Melronor.Core.CoreEngine.DroppedInputSummary d)
            {
                return new AuthoringDroppedInput(d.WorkName, global::Microsoft.FSharp.Collections.ListModule.ToArray<string>(d.Products));
            }

            internal static readonly AuthoringEngine.ToDroppedInput Instance = new AuthoringEngine.ToDroppedInput();
        }

        /// <summary>
        /// Projects a dimension declaration to its Size.
        /// </summary>
        internal sealed class DimensionIndex : global::Microsoft.FSharp.Core.FSharpFunc<DimensionDecl, int>
        {
            internal DimensionIndex()
            {
            }

            public override int Invoke(DimensionDecl d)
            {
                return d.Size;
            }

            internal static readonly AuthoringEngine.DimensionIndex Instance = new AuthoringEngine.DimensionIndex();
        }

        /// <summary>
        /// Builds the final AuthoringCall for one parsed call of work w, using the work id, scope
        /// and shared diagnostics captured in the fields. The index argument serves three purposes:
        /// it is the CallIndex used to find bindings, the callIndex given to the resolver, and the
        /// number in the call's uid.
        /// </summary>
        internal sealed class ToAuthoringCall : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<int, AuthoringEngine.CallSource, AuthoringCall>
        {
            public string source;

            public global::System.Collections.Generic.List<AuthoringDiagnostic> diags;

            public global::System.Collections.Generic.HashSet<string> unsupported;

            public global::Melronor.Core.CoreEngine.SourceToken[] tokens;

            public global::Melronor.Core.SdfDocument sdf;

            public SystemDecl sys;

            public string flowName;

            public WorkDecl w;

            public string id;

            public global::Melronor.Core.AuthoringEngine.CallSource[] projectedCallSources;

            internal ToAuthoringCall(string source, global::System.Collections.Generic.List<AuthoringDiagnostic> diags, global::System.Collections.Generic.HashSet<string> unsupported, global::Melronor.Core.CoreEngine.SourceToken[] tokens, global::Melronor.Core.SdfDocument sdf, SystemDecl sys, string flowName, WorkDecl w, string id, global::Melronor.Core.AuthoringEngine.CallSource[] projectedCallSources)
            {
                this.source = source;
                this.diags = diags;
                this.unsupported = unsupported;
                this.tokens = tokens;
                this.sdf = sdf;
                this.sys = sys;
                this.flowName = flowName;
                this.w = w;
                this.id = id;
                this.projectedCallSources = projectedCallSources;
            }

            /// <summary>
            /// Resolves the callee, picks the call binding, checks the binding's predecessors,
            /// chooses the interlocks, and then builds uids for the call and its predecessors. Each
            /// failure adds a diagnostic but still returns a call, with empty or fallback values,
            /// so the call list keeps one entry per call source.
            /// </summary>
            public override AuthoringCall Invoke(int index, global::Melronor.Core.AuthoringEngine.CallSource c)
            {
                // Resolution problems are reported against the work id at the offset of the call's
                // first token. Because of the per-line suppression, a second failing call on the
                // same line is not reported.
                FSharpOption<Tuple<string, FSharpOption<string>>> resolved = AuthoringEngine.resolveCalleeOrReport(source, diags, unsupported, tokens, sdf, sys.Name, flowName, w.Uid, index, c.target, id, tokens[c.first].Offset);
                FSharpList<CallBindingDecl> bindings = ListModule.Filter<CallBindingDecl>(new AuthoringEngine.BindingAtIndex(index), w.CallBindings);
                FSharpOption<CallBindingDecl> binding;
                // A binding is trusted only if it is the single one at this index and names the
                // same target text. Duplicates or a target mismatch leave the call unbound.
                if (!bindings.IsEmpty && bindings.Tail.IsEmpty && string.Equals(bindings.Head.TargetRef, c.target))
                {
                    binding = FSharpOption<CallBindingDecl>.Some(bindings.Head);
                }
                else
                {
                    binding = null;
                }
                int[] predecessors;
                // ForAll is true for an empty list, so a binding with no predecessors passes, and
                // the call gets no predecessors without an error.
                if (binding != null && ListModule.ForAll<int>(new AuthoringEngine.IsValidPredecessor(projectedCallSources), binding.Value.PredecessorCallIndices))
                {
                    predecessors = ListModule.ToArray<int>(binding.Value.PredecessorCallIndices);
                }
                else
                {
                    // A missing binding or an out-of-range predecessor produces
                    // AUTHORING-CALL-DAG, and the call gets no predecessors instead of partly
                    // wrong ones.
                    AuthoringEngine.cuu(source, diags, tokens, "AUTHORING-CALL-DAG", "error", "내부 호출의 정규 선행 관계를 정확히 결박하지 못했습니다. 원문 전체를 다시 분석하세요.", id, tokens[c.first].Offset);
                    predecessors = Array.Empty<int>();
                }
                AuthoringInterlock[] interlocks;
                // Interlocks from the binding win only when it has at least one. Otherwise the
                // interlocks parsed from the call's own block are kept.
                if (binding != null && !binding.Value.Interlocks.IsEmpty)
                {
                    interlocks = ListModule.ToArray<AuthoringInterlock>(ListModule.Map<InterlockDecl, AuthoringInterlock>(AuthoringEngine.BindingInterlock.Instance, binding.Value.Interlocks));
                }
                else
                {
                    interlocks = c.interlocks;
                }
                // Example: id "S.F.W" and index 2 give "S.F.W.call2". The invariant culture keeps
                // the digits free of locale formatting.
                string uid = id + ".call" + index.ToString(null, CultureInfo.InvariantCulture);
                string calleeUid = (resolved != null) ? resolved.Value.Item1 : "";
                FSharpOption<string> calleePathOption = (resolved != null) ? resolved.Value.Item2 : null;
                string calleePath = (calleePathOption != null) ? calleePathOption.Value : "";
                // The range spans from the call's first token to its last consumed token, which
                // includes a call block or "reuse completed" when present.
                AuthoringRange callRange = AuthoringEngine.range(source, tokens, c.first, c.last);
                string[] predecessorUids = new string[predecessors.Length];
                // Predecessor uids use the same "<id>.call<n>" scheme, so they match the uids of
                // the calls they refer to. Example: predecessors [0, 1] give "S.F.W.call0" and
                // "S.F.W.call1".
                for (int i = 0; i < predecessorUids.Length; i++)
                {
                    predecessorUids[i] = id + ".call" + predecessors[i].ToString(null, CultureInfo.InvariantCulture);
                }
                return new AuthoringCall(uid, c.target, c.target, calleeUid, calleePath, c.reuse, index, c.group, c.relation, c.whenText, c.whileText, interlocks, callRange, predecessors, predecessorUids);
            }
        }

        /// <summary>
        /// Two-argument ordinal string equality as an F# function value, reused through the shared
        /// Instance.
        /// </summary>
        internal sealed class StringEquals : global::Microsoft.FSharp.Core.OptimizedClosures.FSharpFunc<string, string, bool>
        {
            internal StringEquals()
            {
            }

            public override bool Invoke(string x, string y)
            {
                return string.Equals(x, y);
            }

            internal static readonly AuthoringEngine.StringEquals Instance = new AuthoringEngine.StringEquals();
        }
    }
}
