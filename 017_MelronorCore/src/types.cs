/*
 * Defines two immutable record types that hold a declaration tree: a project carries its uid,
 * name, a list of active system strings, its products and whole SystemDecl values. Each system
 * carries a uid, name, kind, integer dimensions and lists of variables, observes, APIs, works,
 * unrolled works, flows, causal links, mutex pairs and zone mutexes. Both types give structural
 * equality, hashing and ordering. Ordering and equality test the first declared fields in order,
 * stop at the first difference, and hand the later fields to RecordHelpers; hashing folds in every
 * field. Because ProjectDecl holds SystemDecl values in a list, project equality and hashing rely
 * on SystemDecl's structural members.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
    /// <summary>
    /// Immutable declaration of one system: the constructor sets all thirteen values once, and they
    /// are exposed only through read-only properties. Equality, hashing and ordering are
    /// structural, so two instances built from equal values behave alike as dictionary keys or in
    /// sorted collections. Each property's CompilationMapping position matches the order the
    /// comparison chain walks: Uid, Name, Kind, Dimensions, then Variables.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class SystemDecl : IEquatable<SystemDecl>, IStructuralEquatable, IComparable<SystemDecl>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Compared first, ordinally, in both CompareTo overloads and checked first in every Equals
        /// overload, so it is the primary sort key of a system.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _uid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _name;
        /// <summary>
        /// Compared through its own CompareTo(obj, comp) and Equals(obj, comp), so SystemKind must
        /// expose those structural members for the chains below to compile and order correctly.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal SystemKind _kind;
        /// <summary>
        /// Compared as an F# list, element by element, so [1; 2] sorts before [1; 3] and the empty
        /// list sorts before any non-empty one.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<int> _dimensions;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<VariableDecl> _variables;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<ObserveDecl> _observes;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<ApiDecl> _apis;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<WorkDecl> _works;
        /// <summary>
        /// Held apart from _works and hashed as its own term, so the two lists feed separate steps
        /// of GetHashCode.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<WorkDecl> _unrolledWorks;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<FlowDecl> _flows;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<CausalLink> _links;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<MutexPair> _mutexes;
        /// <summary>
        /// Last declared field, yet the first one folded into GetHashCode, which walks the fields
        /// in reverse order.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<ZoneMutexDecl> _zoneMutexes;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Uid
        {
            [DebuggerNonUserCode]
            get
            {
                return _uid;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Name
        {
            [DebuggerNonUserCode]
            get
            {
                return _name;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public SystemKind Kind
        {
            [DebuggerNonUserCode]
            get
            {
                return _kind;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpList<int> Dimensions
        {
            [DebuggerNonUserCode]
            get
            {
                return _dimensions;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpList<VariableDecl> Variables
        {
            [DebuggerNonUserCode]
            get
            {
                return _variables;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 5)]
        public FSharpList<ObserveDecl> Observes
        {
            [DebuggerNonUserCode]
            get
            {
                return _observes;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 6)]
        public FSharpList<ApiDecl> Apis
        {
            [DebuggerNonUserCode]
            get
            {
                return _apis;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 7)]
        public FSharpList<WorkDecl> Works
        {
            [DebuggerNonUserCode]
            get
            {
                return _works;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 8)]
        public FSharpList<WorkDecl> UnrolledWorks
        {
            [DebuggerNonUserCode]
            get
            {
                return _unrolledWorks;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 9)]
        public FSharpList<FlowDecl> Flows
        {
            [DebuggerNonUserCode]
            get
            {
                return _flows;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 10)]
        public FSharpList<CausalLink> Links
        {
            [DebuggerNonUserCode]
            get
            {
                return _links;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 11)]
        public FSharpList<MutexPair> Mutexes
        {
            [DebuggerNonUserCode]
            get
            {
                return _mutexes;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 12)]
        public FSharpList<ZoneMutexDecl> ZoneMutexes
        {
            [DebuggerNonUserCode]
            get
            {
                return _zoneMutexes;
            }
        }

        /// <summary>
        /// Stores each argument as given, with no copying or validation. The lists are not checked
        /// for null, but GetHashCode and the comparer-based Equals call instance methods on them,
        /// so callers must pass empty lists rather than null to avoid a NullReferenceException.
        /// DynamicDependency keeps every field and property when the assembly is trimmed, so they
        /// stay visible to reflection, which the %A printing in ToString uses.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(SystemDecl))]
        public SystemDecl(string uid, string name, SystemKind kind, FSharpList<int> dimensions, FSharpList<VariableDecl> variables, FSharpList<ObserveDecl> observes, FSharpList<ApiDecl> apis, FSharpList<WorkDecl> works, FSharpList<WorkDecl> unrolledWorks, FSharpList<FlowDecl> flows, FSharpList<CausalLink> links, FSharpList<MutexPair> mutexes, FSharpList<ZoneMutexDecl> zoneMutexes)
        {
            _uid = uid;
            _name = name;
            _kind = kind;
            _dimensions = dimensions;
            _variables = variables;
            _observes = observes;
            _apis = apis;
            _works = works;
            _unrolledWorks = unrolledWorks;
            _flows = flows;
            _links = links;
            _mutexes = mutexes;
            _zoneMutexes = zoneMutexes;
        }

        /// <summary>
        /// Formats with F#'s %+A, which prints the record with field names and nested lists
        /// expanded, so the text grows with every declaration list the system holds.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<SystemDecl, string>, Unit, string, string, SystemDecl>("%+A")
            ).Invoke(this);
        }

        /// <summary>
        /// Orders by Uid, then Name, then Kind, Dimensions and Variables, and returns the first
        /// nonzero difference. Both strings use string.CompareOrdinal, which compares UTF-16 code
        /// units and puts null first. When all five tie, RecordHelpers.CompareSystemDeclRest
        /// settles the rest. Example: uids "A" and "a" give a negative result because 'A' (65) is
        /// below 'a' (97), whatever the current culture.
        /// </summary>
        public int CompareTo(SystemDecl obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int diff;
                    // GenericComparer is loaded again before each step. The string steps ignore
                    // it; the Kind, Dimensions and Variables steps pass it down so nested values
                    // are compared structurally.
                    System.Collections.IComparer comp = LanguagePrimitives.GenericComparer;
                    diff = string.CompareOrdinal(_uid, obj._uid);
                    if (diff < 0)
                    {
                        return diff;
                    }
                    else if (diff > 0)
                    {
                        return diff;
                    }
                    else
                    {
                        comp = LanguagePrimitives.GenericComparer;
                        int diff1 = string.CompareOrdinal(_name, obj._name);
                        if (diff1 < 0)
                        {
                            return diff1;
                        }
                        else if (diff1 > 0)
                        {
                            return diff1;
                        }
                        else
                        {
                            comp = LanguagePrimitives.GenericComparer;
                            int diff2 = _kind.CompareTo(obj._kind, comp);
                            if (diff2 < 0)
                            {
                                return diff2;
                            }
                            else if (diff2 > 0)
                            {
                                return diff2;
                            }
                            else
                            {
                                comp = LanguagePrimitives.GenericComparer;
                                int diff3 = _dimensions.CompareTo(obj._dimensions, comp);
                                if (diff3 < 0)
                                {
                                    return diff3;
                                }
                                else if (diff3 > 0)
                                {
                                    return diff3;
                                }
                                else
                                {
                                    comp = LanguagePrimitives.GenericComparer;
                                    int diff4 = _variables.CompareTo(obj._variables, comp);
                                    if (diff4 < 0)
                                    {
                                        return diff4;
                                    }
                                    else if (diff4 > 0)
                                    {
                                        return diff4;
                                    }
                                    else
                                    {
                                        // Reached only when the first five fields tie; the helper
                                        // receives both records and decides the order from the
                                        // remaining fields.
                                        return RecordHelpers.CompareSystemDeclRest(this, obj, null);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    // A non-null record sorts after a null one.
                    return 1;
                }
            }
            else
            {
                // Null against null compares equal, and null against a record sorts first, so
                // these cases mirror the return of 1 above.
                if (obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Casts directly, so an object of another type throws InvalidCastException, while null
        /// casts to a null SystemDecl and gets 1 from the typed overload.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((SystemDecl)obj);
        }

        /// <summary>
        /// Same field order as the typed overload, but every nested step uses the caller's comparer
        /// instead of GenericComparer. An outer structural comparison, such as one over a list of
        /// systems, therefore carries its comparer down into Kind, Dimensions and Variables and on
        /// into CompareSystemDeclRestWith.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            // The cast runs before the null checks, so an argument of the wrong type throws before
            // any field is compared.
            var tobj = (SystemDecl)obj;
            if (this != null)
            {
                if ((SystemDecl)obj != null)
                {
                    int diff1 = string.CompareOrdinal(_uid, tobj._uid);
                    if (diff1 < 0)
                    {
                        return diff1;
                    }
                    else if (diff1 > 0)
                    {
                        return diff1;
                    }
                    else
                    {
                        int diff2 = string.CompareOrdinal(_name, tobj._name);
                        if (diff2 < 0)
                        {
                            return diff2;
                        }
                        else if (diff2 > 0)
                        {
                            return diff2;
                        }
                        else
                        {
                            int diff3 = _kind.CompareTo(tobj._kind, comp);
                            if (diff3 < 0)
                            {
                                return diff3;
                            }
                            else if (diff3 > 0)
                            {
                                return diff3;
                            }
                            else
                            {
                                int diff4 = _dimensions.CompareTo(tobj._dimensions, comp);
                                if (diff4 < 0)
                                {
                                    return diff4;
                                }
                                else if (diff4 > 0)
                                {
                                    return diff4;
                                }
                                else
                                {
                                    int diff5 = _variables.CompareTo(tobj._variables, comp);
                                    if (diff5 < 0)
                                    {
                                        return diff5;
                                    }
                                    else if (diff5 > 0)
                                    {
                                        return diff5;
                                    }
                                    else
                                    {
                                        return RecordHelpers.CompareSystemDeclRestWith(comp, this, tobj, null);
                                    }
                                }
                            }
                        }
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if ((SystemDecl)obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Folds the fields into one int, from _zoneMutexes back to _uid. Each step adds a fixed
        /// constant C, the field's hash, and a shifted mix of the running value ((num &lt;&lt; 6) +
        /// (num &gt;&gt; 2)). With hashes h1 then h2, step one gives num = C + h1 and step two
        /// gives C + h2 + ((C + h1) &lt;&lt; 6) + ((C + h1) &gt;&gt; 2), so swapping two field
        /// values usually changes the result. Strings use their own GetHashCode, with null mapped
        /// to 0; lists and Kind hash through the supplied comparer.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                var num = 0;
                num = -1640531527 + _zoneMutexes.GetHashCode(comp) + ((num << 6) + (num >> 2));
                num = -1640531527 + _mutexes.GetHashCode(comp) + ((num << 6) + (num >> 2));
                num = -1640531527 + _links.GetHashCode(comp) + ((num << 6) + (num >> 2));
                num = -1640531527 + _flows.GetHashCode(comp) + ((num << 6) + (num >> 2));
                num = -1640531527 + _unrolledWorks.GetHashCode(comp) + ((num << 6) + (num >> 2));
                num = -1640531527 + _works.GetHashCode(comp) + ((num << 6) + (num >> 2));
                num = -1640531527 + _apis.GetHashCode(comp) + ((num << 6) + (num >> 2));
                num = -1640531527 + _observes.GetHashCode(comp) + ((num << 6) + (num >> 2));
                num = -1640531527 + _variables.GetHashCode(comp) + ((num << 6) + (num >> 2));
                num = -1640531527 + _dimensions.GetHashCode(comp) + ((num << 6) + (num >> 2));
                num = -1640531527 + _kind.GetHashCode(comp) + ((num << 6) + (num >> 2));
                num = -1640531527 + (_name == null ? 0 : _name.GetHashCode()) + ((num << 6) + (num >> 2));
                num = -1640531527 + (_uid == null ? 0 : _uid.GetHashCode()) + ((num << 6) + (num >> 2));
                return num;
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Uses F#'s generic equality comparer, so the parameterless hash is the same value the
        /// structural overload gives when F# collections hash this record with that comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Short-circuits in the order Uid, Name (ordinal string equality), Kind, Dimensions,
        /// Variables and Observes, the last four through the supplied comparer. It hands the
        /// remaining fields to EqualsSystemDeclRestWith only when all six match. Two nulls are
        /// equal, and a non-null record never equals null.
        /// </summary>
        public bool Equals(SystemDecl obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(_uid, obj._uid))
                    {
                        if (string.Equals(_name, obj._name))
                        {
                            if (_kind.Equals(obj._kind, comp))
                            {
                                if (_dimensions.Equals(obj._dimensions, comp))
                                {
                                    if (_variables.Equals(obj._variables, comp))
                                    {
                                        if (_observes.Equals(obj._observes, comp))
                                        {
                                            return RecordHelpers.EqualsSystemDeclRestWith(this, obj, comp, null);
                                        }
                                        else
                                        {
                                            return false;
                                        }
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return (obj == null);
            }
        }

        /// <summary>
        /// Any object that is not a SystemDecl, including null, gives false without throwing; a
        /// match is routed to the typed overload with the same comparer.
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            var tobj = this;
            var tobj2 = obj as SystemDecl;
            if (tobj2 != null)
            {
                return tobj.Equals(tobj2, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Checks only Uid, Name and Kind here and delegates every later field to
        /// EqualsSystemDeclRest. Unlike the comparer overload, it compares Kind with its
        /// parameterless Equals.
        /// </summary>
        public bool Equals(SystemDecl obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(_uid, obj._uid))
                    {
                        if (string.Equals(_name, obj._name))
                        {
                            if (_kind.Equals(obj._kind))
                            {
                                return RecordHelpers.EqualsSystemDeclRest(this, obj, null);
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return (obj == null);
            }
        }

        /// <summary>
        /// Routes any SystemDecl argument to the typed Equals; other types and null give false
        /// before any field is read.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var tobj = obj as SystemDecl;
            if (tobj != null)
            {
                return Equals(tobj);
            }
            else
            {
                return false;
            }
        }
    }

    /// <summary>
    /// Immutable project record holding a uid and name, a list of active system strings, the
    /// products, and whole SystemDecl values. Because Systems holds full records, equality and
    /// hashing descend into each system's contents, so their cost grows with the size of the whole
    /// declaration tree.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ProjectDecl : IEquatable<ProjectDecl>, IStructuralEquatable, IComparable<ProjectDecl>, IComparable, IStructuralComparable
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _uid;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string _name;
        /// <summary>
        /// Plain strings rather than references into Systems; nothing in this type checks that an
        /// entry names a system in that list.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<string> _activeSystems;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<ProductDecl> _products;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<SystemDecl> _systems;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Uid
        {
            [DebuggerNonUserCode]
            get
            {
                return _uid;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public string Name
        {
            [DebuggerNonUserCode]
            get
            {
                return _name;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpList<string> ActiveSystems
        {
            [DebuggerNonUserCode]
            get
            {
                return _activeSystems;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpList<ProductDecl> Products
        {
            [DebuggerNonUserCode]
            get
            {
                return _products;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 4)]
        public FSharpList<SystemDecl> Systems
        {
            [DebuggerNonUserCode]
            get
            {
                return _systems;
            }
        }

        /// <summary>
        /// Stores the five values unchanged. As with SystemDecl, the lists must be non-null because
        /// hashing and equality call methods on them.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ProjectDecl))]
        public ProjectDecl(string uid, string name, FSharpList<string> activeSystems, FSharpList<ProductDecl> products, FSharpList<SystemDecl> systems)
        {
            _uid = uid;
            _name = name;
            _activeSystems = activeSystems;
            _products = products;
            _systems = systems;
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(
                new PrintfFormat<FSharpFunc<ProjectDecl, string>, Unit, string, string, ProjectDecl>("%+A")
            ).Invoke(this);
        }

        /// <summary>
        /// Compares Uid ordinally and returns at once only when this uid sorts first. For a
        /// positive or zero difference, the value goes to CompareProjectDeclRest, which has the
        /// final say. Example: uids "P2" and "P1" give a positive difference that is handed on
        /// rather than returned here.
        /// </summary>
        public int CompareTo(ProjectDecl obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int diff;
                    System.Collections.IComparer comp = LanguagePrimitives.GenericComparer;
                    diff = string.CompareOrdinal(_uid, obj._uid);
                    if (diff < 0)
                    {
                        return diff;
                    }
                    else
                    {
                        return RecordHelpers.CompareProjectDeclRest(this, obj, diff, null);
                    }
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if (obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        public int CompareTo(object obj)
        {
            return CompareTo((ProjectDecl)obj);
        }

        /// <summary>
        /// Only the null cases are decided here, with null sorting before any record; the whole
        /// field comparison is delegated to CompareProjectDeclWith with the caller's comparer.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            var tobj = (ProjectDecl)obj;
            if (this != null)
            {
                if ((ProjectDecl)obj != null)
                {
                    return RecordHelpers.CompareProjectDeclWith(comp, this, tobj, null);
                }
                else
                {
                    return 1;
                }
            }
            else
            {
                if ((ProjectDecl)obj != null)
                {
                    return -1;
                }
                else
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Uses the same mixing steps as SystemDecl's hash, over Systems, Products, ActiveSystems,
        /// Name and Uid in that order. The Systems list hashes through the comparer, so the
        /// contents of its systems feed into the result.
        /// </summary>
        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                var num = 0;
                num = -1640531527 + _systems.GetHashCode(comp) + ((num << 6) + (num >> 2));
                num = -1640531527 + _products.GetHashCode(comp) + ((num << 6) + (num >> 2));
                num = -1640531527 + _activeSystems.GetHashCode(comp) + ((num << 6) + (num >> 2));
                num = -1640531527 + (_name == null ? 0 : _name.GetHashCode()) + ((num << 6) + (num >> 2));
                num = -1640531527 + (_uid == null ? 0 : _uid.GetHashCode()) + ((num << 6) + (num >> 2));
                return num;
            }
            else
            {
                return 0;
            }
        }

        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks every field in declaration order, using ordinal strings and comparer-based list
        /// equality, and stops at the first mismatch. No helper is involved, so adding a field
        /// means extending this chain together with the hash and both comparison paths.
        /// </summary>
        public bool Equals(ProjectDecl obj, System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(_uid, obj._uid))
                    {
                        if (string.Equals(_name, obj._name))
                        {
                            if (_activeSystems.Equals(obj._activeSystems, comp))
                            {
                                if (_products.Equals(obj._products, comp))
                                {
                                    if (_systems.Equals(obj._systems, comp))
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return (obj == null);
            }
        }

        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            var tobj = this;
            var tobj2 = obj as ProjectDecl;
            if (tobj2 != null)
            {
                return tobj.Equals(tobj2, comp);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Compares the lists with F#'s ER generic equality, under which a floating-point NaN
        /// nested inside a value equals itself, which keeps Equals reflexive. Strings are still
        /// compared ordinally, and the checks stop at the first mismatch.
        /// </summary>
        public bool Equals(ProjectDecl obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(_uid, obj._uid))
                    {
                        if (string.Equals(_name, obj._name))
                        {
                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(_activeSystems, obj._activeSystems))
                            {
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<ProductDecl>>(_products, obj._products))
                                {
                                    if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<SystemDecl>>(_systems, obj._systems))
                                    {
                                        return true;
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return (obj == null);
            }
        }

        /// <summary>
        /// Non-ProjectDecl arguments, including null, return false before any field is read; a
        /// match goes to the typed Equals.
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            var tobj = obj as ProjectDecl;
            if (tobj != null)
            {
                return Equals(tobj);
            }
            else
            {
                return false;
            }
        }
    }
}
