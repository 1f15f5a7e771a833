/*
 * Represents one placed element of a ladder-diagram grid as a closed set of three cases: a contact
 * at a row and column with a kind and a name, a horizontal fill that spans columns on one row, and
 * a vertical link at one row and column. Code outside this assembly builds cases only through the
 * static New* factories, because every constructor is internal. Callers then tell cases apart with
 * the Is* properties, with Tag, or with a type test on the nested classes. Each case keeps its
 * values in readonly fields set once by its constructor. Equality, hashing and ordering all branch
 * on Tag first and then compare that case's fields in a fixed order, so a sorted list groups
 * elements by case and then by row.
 */
using Microsoft.FSharp.Core;
using System;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace Melronor.PlcReverse.Ir
{
    /// <summary>
    /// Ladder diagram layout element types
    /// </summary>
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract class LdLayoutElement :
        IEquatable<LdLayoutElement>,
        IStructuralEquatable,
        IComparable<LdLayoutElement>,
        IComparable,
        IStructuralComparable
    {
        /// <summary>
        /// Backs the DebuggerDisplay attributes on the base class and on each case. It formats the
        /// element through FSharp.Core's structured %A printing, with a different format string
        /// from the one ToString uses.
        /// </summary>
        [SpecialName]
        [DebuggerNonUserCode]
        internal object __DebugDisplay() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LdLayoutElement, string>>(new PrintfFormat<FSharpFunc<LdLayoutElement, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
        /// <summary>ToString is overridden to provide structural formatting by default.</summary>
        public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LdLayoutElement, string>>(new PrintfFormat<FSharpFunc<LdLayoutElement, string>, Unit, string, string, LdLayoutElement>("%+A")).Invoke(this);
        /// <summary>
        /// DynamicDependency asks the trimmer to keep this class's fields, properties and nested
        /// types, which reflection-based %A formatting reads at run time. Because the constructor
        /// is internal, no type outside this assembly can add a case.
        /// </summary>
        [DynamicDependency(
            DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
            DynamicallyAccessedMemberTypes.PublicNestedTypes | DynamicallyAccessedMemberTypes.NonPublicNestedTypes |
            DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
            typeof(LdLayoutElement))]
        [DebuggerNonUserCode]
        internal LdLayoutElement()
        {
        }
        /// <summary>Creates a new instance of <see cref="Contact"/></summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
        [DebuggerNonUserCode]
        public static LdLayoutElement NewContact(int _row, int _col, LdContactKind _kind, string _name)
        {
            // The result is typed as the base class, so callers test IsContact or Tag, or
            // type-test for Contact, before they read its fields. No range check is made on row or
            // col, and a null name is stored as given.
            return new Contact(_row, _col, _kind, _name);
        }
        /// <summary>Gets whether this element is a <see cref="Contact"/>.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsContact
        {
            [DebuggerNonUserCode]
            get
            {
                return this is Contact;
            }
        }
        /// <summary>Creates a new instance of <see cref="HorzFill"/></summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
        [DebuggerNonUserCode]
        public static LdLayoutElement NewHorzFill(int _row, int _fromCol, int _toCol)
        {
            // fromCol and toCol are stored as given, with no check that fromCol is at most toCol.
            // Ordering and equality treat them as two separate fields.
            return new HorzFill(_row, _fromCol, _toCol);
        }
        /// <summary>Gets whether this element is a <see cref="HorzFill"/>.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsHorzFill
        {
            [DebuggerNonUserCode]
            get
            {
                return this is HorzFill;
            }
        }
        /// <summary>Creates a new instance of <see cref="VertLink"/></summary>
        [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
        [DebuggerNonUserCode]
        public static LdLayoutElement NewVertLink(int _row, int _col)
        {
            // Like the other factories, this performs no range check. Negative row or col values
            // are stored and compared like any other int.
            return new VertLink(_row, _col);
        }
        /// <summary>Gets whether this element is a <see cref="VertLink"/>.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public bool IsVertLink
        {
            [DebuggerNonUserCode]
            get
            {
                return this is VertLink;
            }
        }
        /// <summary>Gets an int value representing the case tag of the union.</summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        [DebuggerNonUserCode]
        public int Tag
        {
            [DebuggerNonUserCode]
            get
            {
                // Contact is the fallthrough case, so any instance that is neither a VertLink nor
                // a HorzFill reports 0. Example: NewVertLink(3, 4).Tag is 2 and NewHorzFill(0, 1,
                // 5).Tag is 1. These numbers match the case indexes in the CompilationMapping
                // attributes on the factories, and they set the sort order between cases.
                return this is VertLink ? 2 : this is HorzFill ? 1 : 0;
            }
        }
        /// <summary>
        /// Case 0 is a contact placed at (row, col) with a kind and a name. Its lower-case public
        /// properties read the internal readonly fields, and the base class's comparison, equality
        /// and hash members read those same fields directly.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(LdLayoutElement.ContactDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class Contact : LdLayoutElement
        {
            // New instance
            [DynamicDependency(
                DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(LdLayoutElement))]
            [DebuggerNonUserCode]
            internal Contact(int _row, int _col, LdContactKind _kind, string _name) : base()
            {
                // The fields are assigned once here and never changed afterwards, which keeps an
                // element's hash code stable while it sits in a hash set or dictionary.
                this._row = _row;
                this._col = _col;
                this._kind = _kind;
                this._name = _name;
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _row;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public int row
            {
                [DebuggerNonUserCode]
                get
                {
                    return _row;
                }
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _col;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
            public int col
            {
                [DebuggerNonUserCode]
                get
                {
                    return _col;
                }
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly LdContactKind _kind;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
            public LdContactKind kind
            {
                [DebuggerNonUserCode]
                get
                {
                    return _kind;
                }
            }
            /// <summary>
            /// The name may be null. GetHashCode maps a null name to 0, string.Equals treats two
            /// nulls as equal, and string.CompareOrdinal sorts null before any non-null name.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly string _name;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 3)]
            public string name
            {
                [DebuggerNonUserCode]
                get
                {
                    return _name;
                }
            }
        }
        /// <summary>
        /// Case 1 is a horizontal run on one row from fromCol to toCol. Both ends are stored as
        /// given, and ordering compares fromCol before toCol.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(LdLayoutElement.HorzFillDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class HorzFill : LdLayoutElement
        {
            // New instance
            [DynamicDependency(
                DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(LdLayoutElement))]
            [DebuggerNonUserCode]
            internal HorzFill(int _row, int _fromCol, int _toCol) : base()
            {
                this._row = _row;
                this._fromCol = _fromCol;
                this._toCol = _toCol;
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _row;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public int row
            {
                [DebuggerNonUserCode]
                get
                {
                    return _row;
                }
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _fromCol;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            public int fromCol
            {
                [DebuggerNonUserCode]
                get
                {
                    return _fromCol;
                }
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _toCol;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
            public int toCol
            {
                [DebuggerNonUserCode]
                get
                {
                    return _toCol;
                }
            }
        }
        /// <summary>
        /// Case 2 is a vertical link anchored at one (row, col) cell. It carries no length, so two
        /// links at the same cell are equal.
        /// </summary>
        [Serializable]
        [SpecialName]
        [DebuggerTypeProxy(typeof(LdLayoutElement.VertLinkDebugView))]
        [DebuggerDisplay("{__DebugDisplay(),nq}")]
        public class VertLink : LdLayoutElement
        {
            // New instance
            [DynamicDependency(
                DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(LdLayoutElement))]
            [DebuggerNonUserCode]
            internal VertLink(int _row, int _col) : base()
            {
                this._row = _row;
                this._col = _col;
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _row;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            public int row
            {
                [DebuggerNonUserCode]
                get
                {
                    return _row;
                }
            }
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal readonly int _col;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            public int col
            {
                [DebuggerNonUserCode]
                get
                {
                    return _col;
                }
            }
        }
        /// <summary>
        /// This is the debugger proxy named by the DebuggerTypeProxy attribute on Contact. The
        /// debugger shows these properties in place of the raw fields, and each property reads the
        /// wrapped Contact's internal field.
        /// </summary>
        [SpecialName]
        internal class ContactDebugView
        {
            // New instance
            [DynamicDependency(
                DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(LdLayoutElement))]
            [DebuggerNonUserCode]
            public ContactDebugView(LdLayoutElement.Contact obj) => _obj = obj;
            /// <summary>
            /// This holds the Contact being inspected. Its fields are readonly, so the proxy always
            /// shows the values set at construction.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal LdLayoutElement.Contact _obj;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
            public int row
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._row;
                }
            }
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 1)]
            public int col
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._col;
                }
            }
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 2)]
            public LdContactKind kind
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._kind;
                }
            }
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 0, 3)]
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
        /// This is the debugger proxy for HorzFill. It exposes row, fromCol and toCol by reading
        /// the wrapped instance's internal fields.
        /// </summary>
        [SpecialName]
        internal class HorzFillDebugView
        {
            // New instance
            [DynamicDependency(
                DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(LdLayoutElement))]
            [DebuggerNonUserCode]
            public HorzFillDebugView(LdLayoutElement.HorzFill obj) => _obj = obj;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal LdLayoutElement.HorzFill _obj;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
            public int row
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._row;
                }
            }
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 1)]
            public int fromCol
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._fromCol;
                }
            }
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 1, 2)]
            public int toCol
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._toCol;
                }
            }
        }
        /// <summary>
        /// This is the debugger proxy for VertLink. It exposes row and col by reading the wrapped
        /// instance's internal fields.
        /// </summary>
        [SpecialName]
        internal class VertLinkDebugView
        {
            // New instance
            [DynamicDependency(
                DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields |
                DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties,
                typeof(LdLayoutElement))]
            [DebuggerNonUserCode]
            public VertLinkDebugView(LdLayoutElement.VertLink obj) => _obj = obj;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal LdLayoutElement.VertLink _obj;
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
            public int row
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._row;
                }
            }
            [DebuggerNonUserCode]
            [CompilationMapping(SourceConstructFlags.Field, 2, 1)]
            public int col
            {
                [DebuggerNonUserCode]
                get
                {
                    return _obj._col;
                }
            }
        }
        /// <summary>Implements <see cref="System.IComparable"/></summary>
        public int CompareTo(LdLayoutElement obj)
        {
            // A null argument returns 1, so null ranks below every element.
            if (obj == null)
            {
                return 1;
            }
            // Elements of different cases are ordered by tag alone: Contact before HorzFill before
            // VertLink. Example: a HorzFill compared with a VertLink gives 1 - 2 = -1. The
            // subtraction cannot overflow, because Tag only returns 0, 1 or 2.
            int thisTag = this.Tag;
            int objTag = obj.Tag;
            if (thisTag != objTag)
            {
                return thisTag - objTag;
            }
            int result;
            // The tags are equal, so the casts below match the case of this. A HorzFill orders by
            // row, then fromCol, then toCol, and the first field that differs decides. Example:
            // (row 2, cols 1..5) against (row 2, cols 3..4) ties on row and returns -1 because
            // fromCol 1 is less than 3.
            if (this is HorzFill horzFill)
            {
                HorzFill otherHorzFill = (HorzFill)obj;
                result = horzFill._row.CompareTo(otherHorzFill._row);
                if (result != 0)
                {
                    return result;
                }
                result = horzFill._fromCol.CompareTo(otherHorzFill._fromCol);
                if (result != 0)
                {
                    return result;
                }
                return horzFill._toCol.CompareTo(otherHorzFill._toCol);
            }
            // A VertLink orders by row and then by col.
            if (this is VertLink vertLink)
            {
                VertLink otherVertLink = (VertLink)obj;
                result = vertLink._row.CompareTo(otherVertLink._row);
                if (result != 0)
                {
                    return result;
                }
                return vertLink._col.CompareTo(otherVertLink._col);
            }
            // This point is reached only when both sides have tag 0. Contacts order by row, then
            // col, then kind, then name.
            Contact contact = (Contact)this;
            Contact otherContact = (Contact)obj;
            result = contact._row.CompareTo(otherContact._row);
            if (result != 0)
            {
                return result;
            }
            result = contact._col.CompareTo(otherContact._col);
            if (result != 0)
            {
                return result;
            }
            // Here kind is compared through FSharp.Core's generic comparer. The
            // IStructuralComparable overload below passes its caller's comparer instead, and that
            // is the only difference between the two bodies.
            result = contact._kind.CompareTo((object)otherContact._kind, LanguagePrimitives.GenericComparer);
            if (result != 0)
            {
                return result;
            }
            // The comparison is ordinal and independent of culture. Its result can be any negative
            // or positive integer, not just -1 or 1.
            return string.CompareOrdinal(contact._name, otherContact._name);
        }

        /// <summary>Implements <see cref="System.IComparable"/></summary>
        public int CompareTo(object obj) => CompareTo((LdLayoutElement)obj);

        /// <summary>Implements <see cref="System.IStructuralComparable"/></summary>
        public int CompareTo(object obj, IComparer comp)
        {
            // obj must be null or an LdLayoutElement, because the cast throws InvalidCastException
            // for any other type. A null argument returns 1, as in the typed overload.
            LdLayoutElement other = (LdLayoutElement)obj;
            if (other == null)
            {
                return 1;
            }
            int thisTag = this.Tag;
            int otherTag = other.Tag;
            if (thisTag != otherTag)
            {
                return thisTag - otherTag;
            }
            int result;
            if (this is HorzFill horzFill)
            {
                HorzFill otherHorzFill = (HorzFill)other;
                result = horzFill._row.CompareTo(otherHorzFill._row);
                if (result != 0)
                {
                    return result;
                }
                result = horzFill._fromCol.CompareTo(otherHorzFill._fromCol);
                if (result != 0)
                {
                    return result;
                }
                return horzFill._toCol.CompareTo(otherHorzFill._toCol);
            }
            if (this is VertLink vertLink)
            {
                VertLink otherVertLink = (VertLink)other;
                result = vertLink._row.CompareTo(otherVertLink._row);
                if (result != 0)
                {
                    return result;
                }
                return vertLink._col.CompareTo(otherVertLink._col);
            }
            Contact contact = (Contact)this;
            Contact otherContact = (Contact)other;
            result = contact._row.CompareTo(otherContact._row);
            if (result != 0)
            {
                return result;
            }
            result = contact._col.CompareTo(otherContact._col);
            if (result != 0)
            {
                return result;
            }
            // The supplied comparer reaches only the kind field. Rows, columns and names compare
            // the same way whatever comp is.
            result = contact._kind.CompareTo((object)otherContact._kind, comp);
            if (result != 0)
            {
                return result;
            }
            return string.CompareOrdinal(contact._name, otherContact._name);
        }

        /// <summary>Implements <see cref="System.IStructuralEquatable"/></summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            // Each case seeds the hash with its tag, then folds in its fields from last to first
            // as hash = C + (field + (hash << 6) + (hash >> 2)), where C is the fixed constant
            // below. The arithmetic wraps on overflow in the default unchecked context.
            int hash;
            if (this is HorzFill horzFill)
            {
                hash = 1;
                // Example first step for HorzFill(row 0, fromCol 0, toCol 7): (1 << 6) + (1 >> 2)
                // = 64. Adding toCol 7 gives 71, and adding the constant gives -1640531456.
                hash = -1640531527 + (horzFill._toCol + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (horzFill._fromCol + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (horzFill._row + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            if (this is VertLink vertLink)
            {
                // The seed 2 is this case's tag, just as 1 is for HorzFill and 0 for Contact, so
                // each case starts from a different seed.
                hash = 2;
                hash = -1640531527 + (vertLink._col + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (vertLink._row + ((hash << 6) + (hash >> 2)));
                return hash;
            }
            Contact contact = (Contact)this;
            hash = 0;
            // The name is hashed with string.GetHashCode and ignores comp, while kind below uses
            // comp. A null name contributes 0.
            int nameHash = contact._name == null ? 0 : contact._name.GetHashCode();
            hash = -1640531527 + (nameHash + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (contact._kind.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (contact._col + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (contact._row + ((hash << 6) + (hash >> 2)));
            return hash;
        }
      
      /// <summary>
      /// Sealed, so every case shares this hash. It delegates to the structural overload with
      /// FSharp.Core's generic equality comparer, and that comparer is what reaches
      /// kind.GetHashCode.
      /// </summary>
      public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

      /// <summary>Implements <see cref="System.IStructuralEquatable"/></summary>
      public bool Equals(LdLayoutElement obj, IEqualityComparer comp)
      {
          // Elements with different tags are unequal without any field being compared. After this
          // check, the casts below match the case of this.
          if (obj == null || this.Tag != obj.Tag)
          {
              return false;
          }
          if (this is HorzFill horzFill)
          {
              HorzFill otherHorzFill = (HorzFill)obj;
              return horzFill._row == otherHorzFill._row && horzFill._fromCol == otherHorzFill._fromCol && horzFill._toCol == otherHorzFill._toCol;
          }
          if (this is VertLink vertLink)
          {
              VertLink otherVertLink = (VertLink)obj;
              return vertLink._row == otherVertLink._row && vertLink._col == otherVertLink._col;
          }
          // For contacts, kind is compared with comp. Rows, columns and the name ignore comp, and
          // string.Equals compares names ordinally and treats two nulls as equal.
          Contact contact = (Contact)this;
          Contact otherContact = (Contact)obj;
          return contact._row == otherContact._row
              && contact._col == otherContact._col
              && contact._kind.Equals(otherContact._kind, comp)
              && string.Equals(contact._name, otherContact._name);
      }

      /// <summary>Implements <see cref="System.IStructuralEquatable"/></summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
          // as yields null for any object that is not an LdLayoutElement. Such arguments return
          // false, as null does, instead of throwing.
          LdLayoutElement other = obj as LdLayoutElement;
          return other != null && this.Equals(other, comp);
      }
      /// <summary>Implements <see cref="System.IEquatable{T}"/></summary>
      public bool Equals(LdLayoutElement obj)
      {
          // This is the same field-by-field check as the comparer overload, except that kind uses
          // its own Equals with no comparer.
          if (obj == null || this.Tag != obj.Tag)
          {
              return false;
          }
          if (this is HorzFill horzFill)
          {
              HorzFill otherHorzFill = (HorzFill)obj;
              return horzFill._row == otherHorzFill._row && horzFill._fromCol == otherHorzFill._fromCol && horzFill._toCol == otherHorzFill._toCol;
          }
          if (this is VertLink vertLink)
          {
              VertLink otherVertLink = (VertLink)obj;
              return vertLink._row == otherVertLink._row && vertLink._col == otherVertLink._col;
          }
          Contact contact = (Contact)this;
          Contact otherContact = (Contact)obj;
          return contact._row == otherContact._row
              && contact._col == otherContact._col
              && contact._kind.Equals(otherContact._kind)
              && string.Equals(contact._name, otherContact._name);
      }

      /// <summary>
      /// Sealed. A null or non-LdLayoutElement argument fails the type test and returns false;
      /// otherwise the typed Equals decides.
      /// </summary>
      public sealed override bool Equals(object obj) => obj is LdLayoutElement && Equals((LdLayoutElement)obj);
    }
}
