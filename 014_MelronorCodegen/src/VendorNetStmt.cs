/*
 * Models a statement value as a closed union of five case classes, VComment, VBoolCoil, VSysFunc1,
 * VSysFunc2 and VUserFbCall, each nested under the abstract VendorNetStmt and identified by an
 * integer tag fixed at construction. Values come from the static New* factories and are typed as
 * the base class. A reader checks Tag or an Is* property before casting to the case class to read
 * its fields. Equality, hashing and ordering all switch on the tag first and then walk each case's
 * fields in a fixed order. Parts of the ordering are handed to PlcExportCache.VendorComparers,
 * while debug-view classes and the F# printf-based ToString control how values look in a debugger
 * and as text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using PlcExportCache;

namespace Melronor.Codegen
{
    /// <summary>
    /// Abstract base of the union. It stores only the tag, and each case class adds its own payload
    /// fields. Every equality, hashing and comparison interface listed here is implemented in this
    /// class by switching on the tag, so adding a case means adding a branch to each of those
    /// switches.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.SumType)]
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    public abstract class VendorNetStmt : IEquatable<VendorNetStmt>, IStructuralEquatable, IComparable<VendorNetStmt>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// Case with tag 0 that carries a single string. Equality, hashing and ordering for this
        /// case look only at that string.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(VCommentDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class VComment : global::Melronor.Codegen.VendorNetStmt
        {
            /// <summary>
            /// Backing store for text. It is hidden from the debugger, so the proxy view shows the
            /// public property in its place.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _text;

            /// <summary>
            /// CompilationMapping marks this as field 0 of union case 0, which lets F# reflection
            /// and printing find the case's fields in order.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public string text => _text;

            /// <summary>
            /// Internal, so code outside the assembly has to go through NewVComment. Passing 0 to
            /// the base ties this class to Tags.VComment. DynamicDependency stops trimming from
            /// removing the base type's fields and properties.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.VendorNetStmt))]
            [DebuggerNonUserCode]
            internal VComment(string _text)
                : base(0)
            {
                this._text = _text;
            }
        }

        /// <summary>
        /// Case with tag 1 that pairs a VendorBoolTree with a target symbol string. Ordering and
        /// equality compare the tree first and the string second.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(VBoolCoilDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class VBoolCoil : global::Melronor.Codegen.VendorNetStmt
        {
            /// <summary>
            /// Ordering, equality and hashing for this case call this value's own CompareTo, Equals
            /// and GetHashCode methods rather than inspecting it here.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly VendorBoolTree _tree;

            /// <summary>
            /// May be null. Ordinal comparison, static string.Equals and the hash step all accept
            /// null, and the hash counts null as 0.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _targetSym;

            /// <summary>
            /// Mapping 1, 0 means case 1, position 0. The position order matches the order in which
            /// CompareTo visits the fields.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public VendorBoolTree tree => _tree;

            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [DebuggerNonUserCode]
            public string targetSym => _targetSym;

            /// <summary>
            /// Passes tag 1 to the base. Every switch in this class casts to VBoolCoil when it sees
            /// tag 1, so the two numbers must agree.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.VendorNetStmt))]
            [DebuggerNonUserCode]
            internal VBoolCoil(VendorBoolTree _tree, string _targetSym)
                : base(1)
            {
                this._tree = _tree;
                this._targetSym = _targetSym;
            }
        }

        /// <summary>
        /// Case with tag 2 holding the enableContacts list, a VendorSysOp1 value and four strings.
        /// Two instances are equal only if all six fields match.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(VSysFunc1DebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class VSysFunc1 : global::Melronor.Codegen.VendorNetStmt
        {
            /// <summary>
            /// List of (bool, string) pairs compared element by element in order. The same pairs in
            /// a different order therefore make two statements unequal and sort them differently.
            /// An empty list is the F# empty-list instance rather than null.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<Tuple<bool, string>> _enableContacts;

            /// <summary>
            /// Compared, tested for equality and hashed through this value's own methods, using the
            /// comparer passed in where one is given.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly VendorSysOp1 _op;

            /// <summary>
            /// _inDt, _inVal, _outDt and _outSym are compared by CompareTo and Equals in this
            /// declaration order. Each uses ordinal, case-sensitive string comparison, which
            /// accepts null.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _inDt;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _inVal;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _outDt;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _outSym;

            /// <summary>
            /// Mapping indices run from 2, 0 to 2, 5 in the same order as the fields and the
            /// constructor parameters.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<bool, string>> enableContacts => _enableContacts;

            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            [DebuggerNonUserCode]
            public VendorSysOp1 op => _op;

            [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
            [DebuggerNonUserCode]
            public string inDt => _inDt;

            [CompilationMapping(SourceConstructFlags.Field, 2, 3)]
            [DebuggerNonUserCode]
            public string inVal => _inVal;

            [CompilationMapping(SourceConstructFlags.Field, 2, 4)]
            [DebuggerNonUserCode]
            public string outDt => _outDt;

            [CompilationMapping(SourceConstructFlags.Field, 2, 5)]
            [DebuggerNonUserCode]
            public string outSym => _outSym;

            /// <summary>
            /// Stores all six arguments as given, without validation. The list reference is kept as
            /// is. Tag 2 links this class to Tags.VSysFunc1.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.VendorNetStmt))]
            [DebuggerNonUserCode]
            internal VSysFunc1(FSharpList<Tuple<bool, string>> _enableContacts, VendorSysOp1 _op, string _inDt, string _inVal, string _outDt, string _outSym)
                : base(2)
            {
                this._enableContacts = _enableContacts;
                this._op = _op;
                this._inDt = _inDt;
                this._inVal = _inVal;
                this._outDt = _outDt;
                this._outSym = _outSym;
            }
        }

        /// <summary>
        /// Case with tag 3. It matches VSysFunc1 except that it holds a VendorSysOp2 and two input
        /// strings, _in1 and _in2, in place of _inVal.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(VSysFunc2DebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class VSysFunc2 : global::Melronor.Codegen.VendorNetStmt
        {
            /// <summary>
            /// Follows the same rules as the VSysFunc1 list: order counts, and the pairs are
            /// compared and hashed element by element.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<Tuple<bool, string>> _enableContacts;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly VendorSysOp2 _op;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _inDt;

            /// <summary>
            /// _in1 and _in2 are separate positions, so swapping the two inputs produces an unequal
            /// statement that also sorts differently.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _in1;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _in2;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _outDt;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _outSym;

            /// <summary>
            /// Indices 3, 0 to 3, 6 follow field order, and Equals checks the fields in that same
            /// order.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<bool, string>> enableContacts => _enableContacts;

            [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
            [DebuggerNonUserCode]
            public VendorSysOp2 op => _op;

            [CompilationMapping(SourceConstructFlags.Field, 3, 2)]
            [DebuggerNonUserCode]
            public string inDt => _inDt;

            [CompilationMapping(SourceConstructFlags.Field, 3, 3)]
            [DebuggerNonUserCode]
            public string in1 => _in1;

            [CompilationMapping(SourceConstructFlags.Field, 3, 4)]
            [DebuggerNonUserCode]
            public string in2 => _in2;

            [CompilationMapping(SourceConstructFlags.Field, 3, 5)]
            [DebuggerNonUserCode]
            public string outDt => _outDt;

            [CompilationMapping(SourceConstructFlags.Field, 3, 6)]
            [DebuggerNonUserCode]
            public string outSym => _outSym;

            /// <summary>
            /// Tag 3 has to match Tags.VSysFunc2 and the case 3 branches below, which cast to this
            /// class without a type test.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.VendorNetStmt))]
            [DebuggerNonUserCode]
            internal VSysFunc2(FSharpList<Tuple<bool, string>> _enableContacts, VendorSysOp2 _op, string _inDt, string _in1, string _in2, string _outDt, string _outSym)
                : base(3)
            {
                this._enableContacts = _enableContacts;
                this._op = _op;
                this._inDt = _inDt;
                this._in1 = _in1;
                this._in2 = _in2;
                this._outDt = _outDt;
                this._outSym = _outSym;
            }
        }

        /// <summary>
        /// Case with tag 4 holding three strings and two binding lists. Its ordering is delegated
        /// to VendorComparers, while equality and hashing are computed in this class.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(VUserFbCallDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class VUserFbCall : global::Melronor.Codegen.VendorNetStmt
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _fbName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _instName;

            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _comment;

            /// <summary>
            /// Pairs of two strings compared as a list, so both order and repeated pairs count
            /// toward equality.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<Tuple<string, string>> _inBindings;

            /// <summary>
            /// The second element is an option. None and Some of any string are distinct, so an
            /// output without a value never equals one that has a value.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly FSharpList<Tuple<string, FSharpOption<string>>> _outBindings;

            /// <summary>
            /// Indices 4, 0 to 4, 4. Equals visits the fields in this order, while GetHashCode
            /// mixes them in reverse.
            /// </summary>
            [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
            [DebuggerNonUserCode]
            public string fbName => _fbName;

            [CompilationMapping(SourceConstructFlags.Field, 4, 1)]
            [DebuggerNonUserCode]
            public string instName => _instName;

            [CompilationMapping(SourceConstructFlags.Field, 4, 2)]
            [DebuggerNonUserCode]
            public string comment => _comment;

            [CompilationMapping(SourceConstructFlags.Field, 4, 3)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<string, string>> inBindings => _inBindings;

            [CompilationMapping(SourceConstructFlags.Field, 4, 4)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<string, FSharpOption<string>>> outBindings => _outBindings;

            /// <summary>
            /// Tag 4 ties this class to Tags.VUserFbCall and to the branches that pass case 4 to
            /// VendorComparers.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.VendorNetStmt))]
            [DebuggerNonUserCode]
            internal VUserFbCall(string _fbName, string _instName, string _comment, FSharpList<Tuple<string, string>> _inBindings, FSharpList<Tuple<string, FSharpOption<string>>> _outBindings)
                : base(4)
            {
                this._fbName = _fbName;
                this._instName = _instName;
                this._comment = _comment;
                this._inBindings = _inBindings;
                this._outBindings = _outBindings;
            }
        }

        /// <summary>Case numbers of the union, as read through Tag.</summary>
        public static class Tags
        {
            /// <summary>
            /// Each value must equal the number its case passes to the base constructor and the
            /// case label used in every switch below. Renumbering one changes how statements of
            /// different cases sort against each other.
            /// </summary>
            public const int VComment = 0;
            public const int VBoolCoil = 1;
            public const int VSysFunc1 = 2;
            public const int VSysFunc2 = 3;
            public const int VUserFbCall = 4;
        }

        /// <summary>
        /// Set once by the constructor and never changed. Every equality, hash and comparison
        /// branch reads it to decide which case class to cast to.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal readonly int _tag;

        /// <summary>
        /// Internal, so only types in this assembly can derive from the union. The five nested
        /// cases supply the only tag values 0 to 4.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.VendorNetStmt))]
        [DebuggerNonUserCode]
        internal VendorNetStmt(int _tag)
        {
            this._tag = _tag;
        }

        /// <summary>
        /// Returns the new value typed as the base class, so a caller needs Tag, IsVComment or a
        /// type test to reach text.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        public static VendorNetStmt NewVComment(string _text)
        {
            return new VComment(_text);
        }

        /// <summary>
        /// A tag test, not a type test. It matches the type because VComment is the class that
        /// passes 0 to the base.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsVComment
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag == 0;
            }
        }

        /// <summary>
        /// Stores both arguments as given. No check is made on either one.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        public static VendorNetStmt NewVBoolCoil(VendorBoolTree _tree, string _targetSym)
        {
            return new VBoolCoil(_tree, _targetSym);
        }

        /// <summary>
        /// True for VBoolCoil instances, because that class passes tag 1 to the base constructor.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsVBoolCoil
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag == 1;
            }
        }

        /// <summary>
        /// Arguments map one to one onto the VSysFunc1 fields in the same order, and none are
        /// checked.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerNonUserCode]
        public static VendorNetStmt NewVSysFunc1(FSharpList<Tuple<bool, string>> _enableContacts, VendorSysOp1 _op, string _inDt, string _inVal, string _outDt, string _outSym)
        {
            return new VSysFunc1(_enableContacts, _op, _inDt, _inVal, _outDt, _outSym);
        }

        /// <summary>
        /// Meant to be checked before casting to VSysFunc1 to read its six fields.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsVSysFunc1
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag == 2;
            }
        }

        /// <summary>
        /// Takes seven arguments in field order. inDt comes before in1 and in2, which is also the
        /// order used for comparison and equality.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
        [DebuggerNonUserCode]
        public static VendorNetStmt NewVSysFunc2(FSharpList<Tuple<bool, string>> _enableContacts, VendorSysOp2 _op, string _inDt, string _in1, string _in2, string _outDt, string _outSym)
        {
            return new VSysFunc2(_enableContacts, _op, _inDt, _in1, _in2, _outDt, _outSym);
        }

        /// <summary>
        /// True only for tag 3, that is, for VSysFunc2 instances.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsVSysFunc2
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag == 3;
            }
        }

        /// <summary>
        /// The comment string takes part in equality and hashing, so two calls that differ only in
        /// comment are unequal.
        /// </summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
        [DebuggerNonUserCode]
        public static VendorNetStmt NewVUserFbCall(string _fbName, string _instName, string _comment, FSharpList<Tuple<string, string>> _inBindings, FSharpList<Tuple<string, FSharpOption<string>>> _outBindings)
        {
            return new VUserFbCall(_fbName, _instName, _comment, _inBindings, _outBindings);
        }

        /// <summary>
        /// True only for tag 4. Ordering for these values is delegated, but this test is a plain
        /// tag check.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public bool IsVUserFbCall
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag == 4;
            }
        }

        /// <summary>
        /// Raw case number, 0 to 4 for values built by the factories. When two cases differ,
        /// CompareTo subtracts these numbers to get its result.
        /// </summary>
        [DebuggerNonUserCode]
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                return _tag;
            }
        }

        /// <summary>
        /// Backs the DebuggerDisplay attribute, with nq dropping the surrounding quotes. It formats
        /// the value with the F# %A structured printer, using its own flags, to produce the
        /// debugger's one-line summary.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<VendorNetStmt, string>>((PrintfFormat<FSharpFunc<VendorNetStmt, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<VendorNetStmt, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        }

        /// <summary>
        /// Prints the value with the F# %+A structured format, which shows the case name and its
        /// fields. The exact text comes from the F# core library's printer, not from code in this
        /// class.
        /// </summary>
        public override string ToString()
        {
            return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<VendorNetStmt, string>>((PrintfFormat<FSharpFunc<VendorNetStmt, string>, Unit, string, string>)new PrintfFormat<FSharpFunc<VendorNetStmt, string>, Unit, string, string, VendorNetStmt>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by tag first, then field by field within a case, and returns at the first
        /// non-zero result. In cases 1 to 3, nested values are compared with
        /// LanguagePrimitives.GenericComparer and strings ordinally, so culture never affects the
        /// order of those fields.
        /// </summary>
        public int CompareTo(VendorNetStmt obj)
        {
            if (this != null)
            {
                // Any instance sorts after null.
                if (obj == null)
                {
                    return 1;
                }
                // obj is known to be non-null at this point, so its tag can be read directly.
                int tag = _tag;
                int tag2 = obj._tag;
                // Fields are compared only when both sides are the same case. Otherwise the tag
                // difference below decides the result.
                if (tag == tag2)
                {
                    // Tag equals the local tag, and both sides share it, so each branch can cast
                    // both operands to the same case class without a type check.
                    switch (Tag)
                    {
                        case 0:
                            {
                                VendorNetStmt vendorNetStmt = this;
                                VComment obj2 = (VComment)vendorNetStmt;
                                VComment obj3 = (VComment)obj;
                                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                                // CompareOrdinal compares UTF-16 code units, so "B" (66) sorts
                                // before "a" (97). A null text sorts before any non-null text.
                                return string.CompareOrdinal(obj2._text, obj3._text);
                            }
                        case 1:
                            {
                                VendorNetStmt vendorNetStmt = this;
                                VBoolCoil vBoolCoil = (VBoolCoil)vendorNetStmt;
                                VBoolCoil vBoolCoil2 = (VBoolCoil)obj;
                                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                                int num;
                                VendorBoolTree tree = vBoolCoil._tree;
                                VendorBoolTree tree2 = vBoolCoil2._tree;
                                // The tree decides first. targetSym is consulted only when the
                                // trees compare equal.
                                num = tree.CompareTo(tree2, genericComparer);
                                if (num < 0)
                                {
                                    return num;
                                }
                                if (num > 0)
                                {
                                    return num;
                                }
                                genericComparer = LanguagePrimitives.GenericComparer;
                                return string.CompareOrdinal(vBoolCoil._targetSym, vBoolCoil2._targetSym);
                            }
                        case 2:
                            {
                                VendorNetStmt vendorNetStmt = this;
                                VSysFunc1 vSysFunc = (VSysFunc1)vendorNetStmt;
                                VSysFunc1 vSysFunc2 = (VSysFunc1)obj;
                                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                                int num;
                                FSharpList<Tuple<bool, string>> enableContacts = vSysFunc._enableContacts;
                                FSharpList<Tuple<bool, string>> enableContacts2 = vSysFunc2._enableContacts;
                                // Lists compare element by element, and a list that is a prefix of
                                // the other sorts first. Under the generic comparer, a pair
                                // starting with false sorts before one starting with true when the
                                // earlier pairs match.
                                num = enableContacts.CompareTo(enableContacts2, genericComparer);
                                if (num < 0)
                                {
                                    return num;
                                }
                                if (num > 0)
                                {
                                    return num;
                                }
                                genericComparer = LanguagePrimitives.GenericComparer;
                                int num2;
                                VendorSysOp1 op = vSysFunc._op;
                                VendorSysOp1 op2 = vSysFunc2._op;
                                // Reached only when the contact lists tie. A non-zero result from
                                // the op comparison is returned unchanged.
                                num2 = op.CompareTo(op2, genericComparer);
                                if (num2 < 0)
                                {
                                    return num2;
                                }
                                if (num2 > 0)
                                {
                                    return num2;
                                }
                                genericComparer = LanguagePrimitives.GenericComparer;
                                // The remaining strings are checked in the order inDt, inVal,
                                // outDt, outSym. For example, with equal lists and ops, inDt "X"
                                // on both sides and inVal "1" against "2", the result is negative
                                // and outDt and outSym are never looked at.
                                int num3 = string.CompareOrdinal(vSysFunc._inDt, vSysFunc2._inDt);
                                if (num3 < 0)
                                {
                                    return num3;
                                }
                                if (num3 > 0)
                                {
                                    return num3;
                                }
                                genericComparer = LanguagePrimitives.GenericComparer;
                                int num4 = string.CompareOrdinal(vSysFunc._inVal, vSysFunc2._inVal);
                                if (num4 < 0)
                                {
                                    return num4;
                                }
                                if (num4 > 0)
                                {
                                    return num4;
                                }
                                genericComparer = LanguagePrimitives.GenericComparer;
                                int num5 = string.CompareOrdinal(vSysFunc._outDt, vSysFunc2._outDt);
                                if (num5 < 0)
                                {
                                    return num5;
                                }
                                if (num5 > 0)
                                {
                                    return num5;
                                }
                                genericComparer = LanguagePrimitives.GenericComparer;
                                // Last field of the case, so its result, zero included, becomes
                                // the result for the whole case.
                                return string.CompareOrdinal(vSysFunc._outSym, vSysFunc2._outSym);
                            }
                        case 3:
                            {
                                VendorNetStmt vendorNetStmt = this;
                                VSysFunc2 vSysFunc3 = (VSysFunc2)vendorNetStmt;
                                VSysFunc2 vSysFunc4 = (VSysFunc2)obj;
                                IComparer genericComparer = LanguagePrimitives.GenericComparer;
                                int num;
                                FSharpList<Tuple<bool, string>> enableContacts3 = vSysFunc3._enableContacts;
                                FSharpList<Tuple<bool, string>> enableContacts4 = vSysFunc4._enableContacts;
                                // Same first two steps as case 2, with VendorSysOp2 in place of
                                // VendorSysOp1.
                                num = enableContacts3.CompareTo(enableContacts4, genericComparer);
                                if (num < 0)
                                {
                                    return num;
                                }
                                if (num > 0)
                                {
                                    return num;
                                }
                                genericComparer = LanguagePrimitives.GenericComparer;
                                int num2;
                                VendorSysOp2 op3 = vSysFunc3._op;
                                VendorSysOp2 op4 = vSysFunc4._op;
                                num2 = op3.CompareTo(op4, genericComparer);
                                if (num2 < 0)
                                {
                                    return num2;
                                }
                                if (num2 > 0)
                                {
                                    return num2;
                                }
                                // After enableContacts and op, the remaining VSysFunc2 fields are
                                // compared by global::PlcExportCache.VendorComparers.CompareSysFunc2.
                                return global::PlcExportCache.VendorComparers.CompareSysFunc2(vSysFunc3, vSysFunc4, null);
                            }
                        case 4:
                            {
                                // VUserFbCall ordering is left entirely to
                                // global::PlcExportCache.VendorComparers.CompareUserFbCalls. Any change to
                                // its fields has to be reflected there as well as in Equals and
                                // GetHashCode.
                                return global::PlcExportCache.VendorComparers.CompareUserFbCalls(this, obj, null);
                            }
                    }
                }
                // Different cases sort by tag number. A VComment (0) against a VUserFbCall (4)
                // gives 0 - 4 = -4, so a VComment sorts before every other case.
                return tag - tag2;
            }
            if (obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Casts without a type test, so an object that is not a VendorNetStmt throws
        /// InvalidCastException. A null object casts without error and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((VendorNetStmt)obj);
        }

        /// <summary>
        /// Structural overload that follows the same steps as CompareTo(VendorNetStmt). Nested
        /// values in cases 1 to 3 use the comparer supplied by the caller, and case 4 passes that
        /// comparer on to VendorComparers. String fields are still compared ordinally whatever comp
        /// is.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // Cast up front, so an argument that is not a VendorNetStmt throws here before any
            // comparison runs.
            VendorNetStmt vendorNetStmt = (VendorNetStmt)obj;
            if (this != null)
            {
                // Null sorts first here as well: any instance compared with null gives 1.
                if ((VendorNetStmt)obj == null)
                {
                    return 1;
                }
                int tag = _tag;
                int tag2 = vendorNetStmt._tag;
                if (tag == tag2)
                {
                    switch (Tag)
                    {
                        case 0:
                            {
                                VendorNetStmt vendorNetStmt2 = this;
                                VComment obj2 = (VComment)vendorNetStmt2;
                                VComment obj3 = (VComment)vendorNetStmt;
                                return string.CompareOrdinal(obj2._text, obj3._text);
                            }
                        case 1:
                            {
                                VendorNetStmt vendorNetStmt2 = this;
                                VBoolCoil vBoolCoil = (VBoolCoil)vendorNetStmt2;
                                VBoolCoil vBoolCoil2 = (VBoolCoil)vendorNetStmt;
                                int num;
                                VendorBoolTree tree = vBoolCoil._tree;
                                VendorBoolTree tree2 = vBoolCoil2._tree;
                                // comp is passed on to the tree comparison, so a caller's custom
                                // comparer can change how trees are ordered.
                                num = tree.CompareTo(tree2, comp);
                                if (num < 0)
                                {
                                    return num;
                                }
                                if (num > 0)
                                {
                                    return num;
                                }
                                return string.CompareOrdinal(vBoolCoil._targetSym, vBoolCoil2._targetSym);
                            }
                        case 2:
                            {
                                VendorNetStmt vendorNetStmt2 = this;
                                VSysFunc1 vSysFunc = (VSysFunc1)vendorNetStmt2;
                                VSysFunc1 vSysFunc2 = (VSysFunc1)vendorNetStmt;
                                int num;
                                FSharpList<Tuple<bool, string>> enableContacts = vSysFunc._enableContacts;
                                FSharpList<Tuple<bool, string>> enableContacts2 = vSysFunc2._enableContacts;
                                // Lists and tuples pass comp on to their elements, so the caller's
                                // comparer also decides how each bool and string inside the
                                // contacts compares. The top-level string fields below do not use
                                // it.
                                num = enableContacts.CompareTo(enableContacts2, comp);
                                if (num < 0)
                                {
                                    return num;
                                }
                                if (num > 0)
                                {
                                    return num;
                                }
                                int num2;
                                VendorSysOp1 op = vSysFunc._op;
                                VendorSysOp1 op2 = vSysFunc2._op;
                                num2 = op.CompareTo(op2, comp);
                                if (num2 < 0)
                                {
                                    return num2;
                                }
                                if (num2 > 0)
                                {
                                    return num2;
                                }
                                // Plain ordinal checks that do not depend on comp.
                                int num3 = string.CompareOrdinal(vSysFunc._inDt, vSysFunc2._inDt);
                                if (num3 < 0)
                                {
                                    return num3;
                                }
                                if (num3 > 0)
                                {
                                    return num3;
                                }
                                int num4 = string.CompareOrdinal(vSysFunc._inVal, vSysFunc2._inVal);
                                if (num4 < 0)
                                {
                                    return num4;
                                }
                                if (num4 > 0)
                                {
                                    return num4;
                                }
                                int num5 = string.CompareOrdinal(vSysFunc._outDt, vSysFunc2._outDt);
                                if (num5 < 0)
                                {
                                    return num5;
                                }
                                if (num5 > 0)
                                {
                                    return num5;
                                }
                                return string.CompareOrdinal(vSysFunc._outSym, vSysFunc2._outSym);
                            }
                        case 3:
                            {
                                VendorNetStmt vendorNetStmt2 = this;
                                VSysFunc2 func = (VSysFunc2)vendorNetStmt2;
                                VSysFunc2 func2 = (VSysFunc2)vendorNetStmt;
                                int num;
                                FSharpList<Tuple<bool, string>> enableContacts = func._enableContacts;
                                FSharpList<Tuple<bool, string>> enableContacts2 = func2._enableContacts;
                                num = enableContacts.CompareTo(enableContacts2, comp);
                                if (num < 0)
                                {
                                    return num;
                                }
                                if (num > 0)
                                {
                                    return num;
                                }
                                int num2;
                                VendorSysOp2 op = func._op;
                                VendorSysOp2 op2 = func2._op;
                                num2 = op.CompareTo(op2, comp);
                                if (num2 < 0)
                                {
                                    return num2;
                                }
                                if (num2 > 0)
                                {
                                    return num2;
                                }
                                // After enableContacts and op, this overload calls
                                // CompareSysFunc2Ordinal rather than the CompareSysFunc2 used by
                                // CompareTo(VendorNetStmt).
                                return global::PlcExportCache.VendorComparers.CompareSysFunc2Ordinal(func, func2, null);
                            }
                        case 4:
                            {
                                // The argument order differs from the other overload: the comparer
                                // comes first, followed by both statements.
                                return global::PlcExportCache.VendorComparers.CompareUserFbCallsWithComparer(comp, this, vendorNetStmt, null);
                            }
                    }
                }
                // Same tag-difference rule as the other overload. For example, a VSysFunc2 (3)
                // against a VBoolCoil (1) gives 3 - 1 = 2.
                return tag - tag2;
            }
            if ((VendorNetStmt)obj != null)
            {
                return -1;
            }
            return 0;
        }

        /// <summary>
        /// Starts from the tag and folds in each field with num = C + (h + ((num &lt;&lt; 6) + (num
        /// &gt;&gt; 2))), where C is -1640531527 and h is the field's hash. Fields are folded in
        /// reverse declaration order. In C#'s default unchecked context the sums wrap around
        /// instead of throwing.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this != null)
            {
                // Each case overwrites this with its own tag before mixing, so identical payloads
                // in different cases start from different seeds.
                int num = 0;
                switch (Tag)
                {
                    case 0:
                        {
                            VendorNetStmt vendorNetStmt = this;
                            VComment obj = (VComment)vendorNetStmt;
                            num = 0;
                            int num2 = -1640531527;
                            string text = obj._text;
                            int num3;
                            // A null string contributes 0, so a VComment with null text hashes to
                            // -1640531527 + (0 + (0 + 0)) = -1640531527.
                            if (text == null)
                            {
                                num3 = 0;
                            }
                            else
                            {
                                System.Object obj2 = ((System.Object)text);
                                num3 = obj2.GetHashCode();
                            }

                            num = num2 + (num3 + ((num << 6) + (num >> 2)));
                            return num;
                        }
                    case 1:
                        {
                            VendorNetStmt vendorNetStmt = this;
                            VBoolCoil vBoolCoil = (VBoolCoil)vendorNetStmt;
                            // The seed is tag 1, and (1 << 6) + (1 >> 2) = 64. With a null
                            // targetSym, the first step gives -1640531527 + 64 = -1640531463.
                            num = 1;
                            int num2 = -1640531527;
                            string text = vBoolCoil._targetSym;
                            int num3;
                            if (text == null)
                            {
                                num3 = 0;
                            }
                            else
                            {
                                System.Object obj = ((System.Object)text);
                                num3 = obj.GetHashCode();
                            }

                            num = num2 + (num3 + ((num << 6) + (num >> 2)));
                            // The tree's hash uses the comparer passed in, while targetSym above
                            // uses the string's own hash.
                            num = -1640531527 + (vBoolCoil._tree.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                            return num;
                        }
                    case 2:
                        {
                            VendorNetStmt vendorNetStmt = this;
                            VSysFunc1 vSysFunc = (VSysFunc1)vendorNetStmt;
                            // Seed 2 contributes (2 << 6) + (2 >> 2) = 128 on the first step. The
                            // order is outSym, outDt, inVal and inDt, then op and enableContacts
                            // last.
                            num = 2;
                            int num2 = -1640531527;
                            string text = vSysFunc._outSym;
                            int num3;
                            if (text == null)
                            {
                                num3 = 0;
                            }
                            else
                            {
                                System.Object obj = ((System.Object)text);
                                num3 = obj.GetHashCode();
                            }

                            num = num2 + (num3 + ((num << 6) + (num >> 2)));
                            int num4 = -1640531527;
                            string text2 = vSysFunc._outDt;
                            int num5;
                            if (text2 == null)
                            {
                                num5 = 0;
                            }
                            else
                            {
                                System.Object obj = ((System.Object)text2);
                                num5 = obj.GetHashCode();
                            }

                            num = num4 + (num5 + ((num << 6) + (num >> 2)));
                            int num6 = -1640531527;
                            string text3 = vSysFunc._inVal;
                            int num7;
                            if (text3 == null)
                            {
                                num7 = 0;
                            }
                            else
                            {
                                System.Object obj = ((System.Object)text3);
                                num7 = obj.GetHashCode();
                            }

                            num = num6 + (num7 + ((num << 6) + (num >> 2)));
                            int num8 = -1640531527;
                            string text4 = vSysFunc._inDt;
                            int num9;
                            if (text4 == null)
                            {
                                num9 = 0;
                            }
                            else
                            {
                                System.Object obj = ((System.Object)text4);
                                num9 = obj.GetHashCode();
                            }

                            num = num8 + (num9 + ((num << 6) + (num >> 2)));
                            // op and enableContacts are hashed with the comparer passed in, after
                            // the four strings.
                            num = -1640531527 + (vSysFunc._op.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (vSysFunc._enableContacts.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                            return num;
                        }
                    case 3:
                        {
                            VendorNetStmt vendorNetStmt = this;
                            VSysFunc2 vSysFunc2 = (VSysFunc2)vendorNetStmt;
                            // Seed 3 contributes (3 << 6) + (3 >> 2) = 192 on the first step. The
                            // strings follow in the order outSym, outDt, in2, in1, inDt.
                            num = 3;
                            int num2 = -1640531527;
                            string text = vSysFunc2._outSym;
                            int num3;
                            if (text == null)
                            {
                                num3 = 0;
                            }
                            else
                            {
                                System.Object obj = ((System.Object)text);
                                num3 = obj.GetHashCode();
                            }
                            num = num2 + (num3 + ((num << 6) + (num >> 2)));
                            int num4 = -1640531527;
                            string text2 = vSysFunc2._outDt;
                            int num5;
                            if (text2 == null)
                            {
                                num5 = 0;
                            }
                            else
                            {
                                System.Object obj = ((System.Object)text2);
                                num5 = obj.GetHashCode();
                            }

                            num = num4 + (num5 + ((num << 6) + (num >> 2)));
                            int num6 = -1640531527;
                            string text3 = vSysFunc2._in2;
                            int num7;
                            if (text3 == null)
                            {
                                num7 = 0;
                            }
                            else
                            {
                                System.Object obj = ((System.Object)text3);
                                num7 = obj.GetHashCode();
                            }

                            num = num6 + (num7 + ((num << 6) + (num >> 2)));
                            int num8 = -1640531527;
                            string text4 = vSysFunc2._in1;
                            int num9;
                            if (text4 == null)
                            {
                                num9 = 0;
                            }
                            else
                            {
                                System.Object obj = ((System.Object)text4);
                                num9 = obj.GetHashCode();
                            }

                            num = num8 + (num9 + ((num << 6) + (num >> 2)));
                            int num10 = -1640531527;
                            string text5 = vSysFunc2._inDt;
                            int num11;
                            if (text5 == null)
                            {
                                num11 = 0;
                            }
                            else
                            {
                                System.Object obj = ((System.Object)text5);
                                num11 = obj.GetHashCode();
                            }

                            num = num10 + (num11 + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (vSysFunc2._op.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (vSysFunc2._enableContacts.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                            return num;
                        }
                    case 4:
                        {
                            VendorNetStmt vendorNetStmt = this;
                            VUserFbCall vUserFbCall = (VUserFbCall)vendorNetStmt;
                            // Seed 4 contributes (4 << 6) + (4 >> 2) = 257. Unlike the other
                            // cases, the two lists are mixed in first, followed by comment,
                            // instName and fbName.
                            num = 4;
                            // The lists are hashed with comp, which for outBindings also covers
                            // each option value.
                            num = -1640531527 + (vUserFbCall._outBindings.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                            num = -1640531527 + (vUserFbCall._inBindings.GetHashCode(comp) + ((num << 6) + (num >> 2)));
                            int num2 = -1640531527;
                            string text = vUserFbCall._comment;
                            int num3;
                            if (text == null)
                            {
                                num3 = 0;
                            }
                            else
                            {
                                System.Object obj = ((System.Object)text);
                                num3 = obj.GetHashCode();
                            }

                            num = num2 + (num3 + ((num << 6) + (num >> 2)));
                            int num4 = -1640531527;
                            string text2 = vUserFbCall._instName;
                            int num5;
                            if (text2 == null)
                            {
                                num5 = 0;
                            }
                            else
                            {
                                System.Object obj = ((System.Object)text2);
                                num5 = obj.GetHashCode();
                            }

                            num = num4 + (num5 + ((num << 6) + (num >> 2)));
                            int num6 = -1640531527;
                            string text3 = vUserFbCall._fbName;
                            int num7;
                            if (text3 == null)
                            {
                                num7 = 0;
                            }
                            else
                            {
                                System.Object obj = ((System.Object)text3);
                                num7 = obj.GetHashCode();
                            }

                            num = num6 + (num7 + ((num << 6) + (num >> 2)));
                            return num;
                        }
                }
            }
            return 0;
        }

        /// <summary>
        /// Sealed so case classes cannot override it. It uses the F# generic equality comparer, so
        /// the result matches GetHashCode(comp) called with that comparer.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Structural equality: the tags must match, then fields are tested in declaration order
        /// and the first mismatch returns false. comp reaches the nested trees, ops and lists,
        /// while string fields use ordinal, case-sensitive string.Equals whatever comp is.
        /// </summary>
        public bool Equals(VendorNetStmt obj, IEqualityComparer comp)
        {
            if (this != null)
            {
                // No instance equals null.
                if (obj == null)
                {
                    return false;
                }
                int tag = _tag;
                int tag2 = obj._tag;
                if (tag == tag2)
                {
                    switch (Tag)
                    {
                        case 0:
                            {
                                VendorNetStmt obj4 = this;
                                VComment obj2 = (VComment)obj4;
                                VComment obj3 = (VComment)obj;
                                // Static string.Equals treats two nulls as equal and null against
                                // any non-null string as unequal.
                                return string.Equals(obj2._text, obj3._text);
                            }
                        case 1:
                            {
                                VendorNetStmt obj4 = this;
                                VBoolCoil vBoolCoil = (VBoolCoil)obj4;
                                VBoolCoil vBoolCoil2 = (VBoolCoil)obj;
                                VendorBoolTree tree = vBoolCoil._tree;
                                VendorBoolTree tree2 = vBoolCoil2._tree;
                                // targetSym is compared only when the trees are equal under comp.
                                if (tree.Equals(tree2, comp))
                                {
                                    return string.Equals(vBoolCoil._targetSym, vBoolCoil2._targetSym);
                                }
                                return false;
                            }
                        case 2:
                            {
                                VendorNetStmt vendorNetStmt = this;
                                VSysFunc1 vSysFunc = (VSysFunc1)vendorNetStmt;
                                VSysFunc1 vSysFunc2 = (VSysFunc1)obj;
                                FSharpList<Tuple<bool, string>> enableContacts = vSysFunc._enableContacts;
                                FSharpList<Tuple<bool, string>> enableContacts2 = vSysFunc2._enableContacts;
                                VendorSysOp1 op;
                                VendorSysOp1 op2;
                                // Each nested check has to pass before the next one runs. The
                                // first mismatch returns false.
                                if (enableContacts.Equals(enableContacts2, comp))
                                {
                                    op = vSysFunc._op;
                                    op2 = vSysFunc2._op;
                                    if (op.Equals(op2, comp))
                                    {
                                        if (string.Equals(vSysFunc._inDt, vSysFunc2._inDt))
                                        {
                                            if (string.Equals(vSysFunc._inVal, vSysFunc2._inVal))
                                            {
                                                if (string.Equals(vSysFunc._outDt, vSysFunc2._outDt))
                                                {
                                                    return string.Equals(vSysFunc._outSym, vSysFunc2._outSym);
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
                        case 3:
                            {
                                VendorNetStmt obj4 = this;
                                VSysFunc2 func = (VSysFunc2)obj4;
                                VSysFunc2 func2 = (VSysFunc2)obj;
                                FSharpList<Tuple<bool, string>> enableContacts = func._enableContacts;
                                FSharpList<Tuple<bool, string>> enableContacts2 = func2._enableContacts;
                                VendorSysOp2 op;
                                VendorSysOp2 op2;
                                if (enableContacts.Equals(enableContacts2, comp))
                                {
                                    op = func._op;
                                    op2 = func2._op;
                                    if (op.Equals(op2, comp))
                                    {
                                        if (string.Equals(func._inDt, func2._inDt))
                                        {
                                            if (string.Equals(func._in1, func2._in1))
                                            {
                                                if (string.Equals(func._in2, func2._in2))
                                                {
                                                    if (string.Equals(func._outDt, func2._outDt))
                                                    {
                                                        return string.Equals(func._outSym, func2._outSym);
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
                        case 4:
                            {
                                VendorNetStmt obj4 = this;
                                VUserFbCall called = (VUserFbCall)obj4;
                                VUserFbCall vUserFbCall = (VUserFbCall)obj;
                                // The three strings are checked before the binding lists, so a
                                // mismatch in fbName, instName or comment skips both list
                                // comparisons.
                                if (string.Equals(called._fbName, vUserFbCall._fbName))
                                {
                                    if (string.Equals(called._instName, vUserFbCall._instName))
                                    {
                                        if (string.Equals(called._comment, vUserFbCall._comment))
                                        {
                                            FSharpList<Tuple<string, string>> inBindings = called._inBindings;
                                            FSharpList<Tuple<string, string>> inBindings2 = vUserFbCall._inBindings;
                                            if (inBindings.Equals(inBindings2, comp))
                                            {
                                                FSharpList<Tuple<string, FSharpOption<string>>> outBindings = called._outBindings;
                                                FSharpList<Tuple<string, FSharpOption<string>>> outBindings2 = vUserFbCall._outBindings;
                                                // Options compare by case and content, so None
                                                // equals only None.
                                                return outBindings.Equals(outBindings2, comp);
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                    }
                }
                // Different cases are never equal, even when their fields hold the same strings.
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Uses an as-cast, so an argument that is not a VendorNetStmt, or null, gives false
        /// instead of throwing, unlike CompareTo(object).
        /// </summary>
        public bool Equals(object obj, IEqualityComparer comp)
        {
            VendorNetStmt vendorNetStmt = this;
            VendorNetStmt obj2 = obj as VendorNetStmt;
            if (obj2 != null)
            {
                return vendorNetStmt.Equals(obj2, comp);
            }
            return false;
        }

        /// <summary>
        /// Same checks in the same order as the comparer overload, but no comparer is involved.
        /// Trees and ops use their own Equals, and the lists go through F# generic equality.
        /// </summary>
        public bool Equals(VendorNetStmt obj)
        {
            if (this != null)
            {
                if (obj == null)
                {
                    return false;
                }
                int tag = _tag;
                int tag2 = obj._tag;
                if (tag == tag2)
                {
                    switch (Tag)
                    {
                        case 0:
                            {
                                VendorNetStmt vendorNetStmt = this;
                                VComment obj2 = (VComment)vendorNetStmt;
                                VComment obj3 = (VComment)obj;
                                return string.Equals(obj2._text, obj3._text);
                            }
                        case 1:
                            {
                                VendorNetStmt vendorNetStmt = this;
                                VBoolCoil vBoolCoil = (VBoolCoil)vendorNetStmt;
                                VBoolCoil vBoolCoil2 = (VBoolCoil)obj;
                                // Calls the tree's Equals without a comparer, unlike the
                                // structural overload above.
                                if (vBoolCoil._tree.Equals(vBoolCoil2._tree))
                                {
                                    return string.Equals(vBoolCoil._targetSym, vBoolCoil2._targetSym);
                                }
                                return false;
                            }
                        case 2:
                            {
                                VendorNetStmt vendorNetStmt = this;
                                VSysFunc1 vSysFunc = (VSysFunc1)vendorNetStmt;
                                VSysFunc1 vSysFunc2 = (VSysFunc1)obj;
                                // GenericEqualityERIntrinsic compares the lists element by element
                                // with F# structural equality, including each (bool, string)
                                // tuple.
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(vSysFunc._enableContacts, vSysFunc2._enableContacts))
                                {
                                    // The op is also compared through its Equals with no comparer,
                                    // as in the tree case.
                                    if (vSysFunc._op.Equals(vSysFunc2._op))
                                    {
                                        if (string.Equals(vSysFunc._inDt, vSysFunc2._inDt))
                                        {
                                            if (string.Equals(vSysFunc._inVal, vSysFunc2._inVal))
                                            {
                                                if (string.Equals(vSysFunc._outDt, vSysFunc2._outDt))
                                                {
                                                    return string.Equals(vSysFunc._outSym, vSysFunc2._outSym);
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
                        case 3:
                            {
                                VendorNetStmt vendorNetStmt = this;
                                VSysFunc2 vSysFunc3 = (VSysFunc2)vendorNetStmt;
                                VSysFunc2 vSysFunc4 = (VSysFunc2)obj;
                                if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(vSysFunc3._enableContacts, vSysFunc4._enableContacts))
                                {
                                    if (vSysFunc3._op.Equals(vSysFunc4._op))
                                    {
                                        if (string.Equals(vSysFunc3._inDt, vSysFunc4._inDt))
                                        {
                                            if (string.Equals(vSysFunc3._in1, vSysFunc4._in1))
                                            {
                                                if (string.Equals(vSysFunc3._in2, vSysFunc4._in2))
                                                {
                                                    if (string.Equals(vSysFunc3._outDt, vSysFunc4._outDt))
                                                    {
                                                        return string.Equals(vSysFunc3._outSym, vSysFunc4._outSym);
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
                        case 4:
                            {
                                VendorNetStmt vendorNetStmt = this;
                                VUserFbCall vUserFbCall = (VUserFbCall)vendorNetStmt;
                                VUserFbCall vUserFbCall2 = (VUserFbCall)obj;
                                if (string.Equals(vUserFbCall._fbName, vUserFbCall2._fbName))
                                {
                                    if (string.Equals(vUserFbCall._instName, vUserFbCall2._instName))
                                    {
                                        if (string.Equals(vUserFbCall._comment, vUserFbCall2._comment))
                                        {
                                            // Both binding lists go through the same F# generic
                                            // equality, which for outBindings also compares each
                                            // option.
                                            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(vUserFbCall._inBindings, vUserFbCall2._inBindings))
                                            {
                                                return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(vUserFbCall._outBindings, vUserFbCall2._outBindings);
                                            }
                                            return false;
                                        }
                                        return false;
                                    }
                                    return false;
                                }
                                return false;
                            }
                    }
                }
                return false;
            }
            return obj == null;
        }

        /// <summary>
        /// Sealed entry point used by object-based collections. An argument that is not a
        /// VendorNetStmt, or null, yields false; otherwise the call goes to Equals(VendorNetStmt).
        /// </summary>
        public sealed override bool Equals(object obj)
        {
            VendorNetStmt vendorNetStmt = obj as VendorNetStmt;
            if (vendorNetStmt != null)
            {
                return Equals(vendorNetStmt);
            }
            return false;
        }

        /// <summary>
        /// Debugger proxy for VComment, named in that class's DebuggerTypeProxy attribute. The
        /// debugger builds it from the value and shows its properties in place of the hidden
        /// fields.
        /// </summary>
        [SpecialName]
        internal class VCommentDebugView
        {
            /// <summary>
            /// Holds the case instance itself, so each property reads the instance's fields when it
            /// is accessed.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal VendorNetStmt.VComment _obj;

            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            [DebuggerNonUserCode]
            public string text => _obj._text;

            /// <summary>
            /// The debugger calls this constructor with the value being shown, so its single
            /// parameter has to stay of the case class type.
            /// </summary>
            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.VendorNetStmt))]
            [DebuggerNonUserCode]
            public VCommentDebugView(VendorNetStmt.VComment obj)
            {
                _obj = obj;
            }
        }

        /// <summary>
        /// Proxy for VBoolCoil that exposes tree and targetSym in field order.
        /// </summary>
        [SpecialName]
        internal class VBoolCoilDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal VendorNetStmt.VBoolCoil _obj;

            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            [DebuggerNonUserCode]
            public VendorBoolTree tree => _obj._tree;

            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            [DebuggerNonUserCode]
            public string targetSym => _obj._targetSym;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.VendorNetStmt))]
            [DebuggerNonUserCode]
            public VBoolCoilDebugView(VendorNetStmt.VBoolCoil obj)
            {
                _obj = obj;
            }
        }

        /// <summary>
        /// Proxy for VSysFunc1. Its six properties read the case's internal fields directly,
        /// including those hidden by DebuggerBrowsable.
        /// </summary>
        [SpecialName]
        internal class VSysFunc1DebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal VendorNetStmt.VSysFunc1 _obj;

            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<bool, string>> enableContacts => _obj._enableContacts;

            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            [DebuggerNonUserCode]
            public VendorSysOp1 op => _obj._op;

            [CompilationMapping(SourceConstructFlags.Field, 2, 2)]
            [DebuggerNonUserCode]
            public string inDt => _obj._inDt;

            [CompilationMapping(SourceConstructFlags.Field, 2, 3)]
            [DebuggerNonUserCode]
            public string inVal => _obj._inVal;

            [CompilationMapping(SourceConstructFlags.Field, 2, 4)]
            [DebuggerNonUserCode]
            public string outDt => _obj._outDt;

            [CompilationMapping(SourceConstructFlags.Field, 2, 5)]
            [DebuggerNonUserCode]
            public string outSym => _obj._outSym;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.VendorNetStmt))]
            [DebuggerNonUserCode]
            public VSysFunc1DebugView(VendorNetStmt.VSysFunc1 obj)
            {
                _obj = obj;
            }
        }

        /// <summary>
        /// Proxy for VSysFunc2 that shows all seven fields in the order of the case's mapping
        /// indices.
        /// </summary>
        [SpecialName]
        internal class VSysFunc2DebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal VendorNetStmt.VSysFunc2 _obj;

            [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<bool, string>> enableContacts => _obj._enableContacts;

            [CompilationMapping(SourceConstructFlags.Field, 3, 1)]
            [DebuggerNonUserCode]
            public VendorSysOp2 op => _obj._op;

            [CompilationMapping(SourceConstructFlags.Field, 3, 2)]
            [DebuggerNonUserCode]
            public string inDt => _obj._inDt;

            [CompilationMapping(SourceConstructFlags.Field, 3, 3)]
            [DebuggerNonUserCode]
            public string in1 => _obj._in1;

            [CompilationMapping(SourceConstructFlags.Field, 3, 4)]
            [DebuggerNonUserCode]
            public string in2 => _obj._in2;

            [CompilationMapping(SourceConstructFlags.Field, 3, 5)]
            [DebuggerNonUserCode]
            public string outDt => _obj._outDt;

            [CompilationMapping(SourceConstructFlags.Field, 3, 6)]
            [DebuggerNonUserCode]
            public string outSym => _obj._outSym;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.VendorNetStmt))]
            [DebuggerNonUserCode]
            public VSysFunc2DebugView(VendorNetStmt.VSysFunc2 obj)
            {
                _obj = obj;
            }
        }

        /// <summary>
        /// Proxy for VUserFbCall. It exposes both binding lists, so the debugger can expand them
        /// element by element.
        /// </summary>
        [SpecialName]
        internal class VUserFbCallDebugView
        {
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal VendorNetStmt.VUserFbCall _obj;

            [CompilationMapping(SourceConstructFlags.Field, 4, 0)]
            [DebuggerNonUserCode]
            public string fbName => _obj._fbName;

            [CompilationMapping(SourceConstructFlags.Field, 4, 1)]
            [DebuggerNonUserCode]
            public string instName => _obj._instName;

            [CompilationMapping(SourceConstructFlags.Field, 4, 2)]
            [DebuggerNonUserCode]
            public string comment => _obj._comment;

            [CompilationMapping(SourceConstructFlags.Field, 4, 3)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<string, string>> inBindings => _obj._inBindings;

            [CompilationMapping(SourceConstructFlags.Field, 4, 4)]
            [DebuggerNonUserCode]
            public FSharpList<Tuple<string, FSharpOption<string>>> outBindings => _obj._outBindings;

            [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Codegen.VendorNetStmt))]
            [DebuggerNonUserCode]
            public VUserFbCallDebugView(VendorNetStmt.VUserFbCall obj)
            {
                _obj = obj;
            }
        }
    }
}
