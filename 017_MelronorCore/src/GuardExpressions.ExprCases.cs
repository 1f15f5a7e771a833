/*
 * Gives the expression node types structural ordering, equality and hashing. Each node subtype
 * passes a fixed integer tag to the base constructor, and every operation first separates nodes by
 * tag, then casts both sides to that one subtype and walks its fields in declared order.
 * Comparison orders by tag, then by the first pair of fields that differs, with strings compared
 * ordinally and the other fields through the F# generic comparer. Equality and hashing take an
 * IEqualityComparer that is handed down to the fields, and the parameterless overrides supply the
 * F# generic equality comparer. Node constructors are internal and every field is readonly, so a
 * node's fields are fixed once it is built.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
  public static partial class GuardExpressions
  {
    public abstract partial class Expr : IEquatable<Expr>, IStructuralEquatable, IComparable<Expr>, IComparable, IStructuralComparable
    {
      /// <summary>
      /// Orders nodes first by kind, then field by field, returning the first nonzero result. For
      /// example, a Literal (tag 0) against a Binary (tag 3) returns 0 - 3 = -3, so literals sort
      /// ahead of every other kind.
      /// </summary>
      public int CompareTo(Expr obj)
      {
        // Any node is greater than null, so nulls come first in a sorted sequence.
        if (obj == null) return 1;
        int thisTag = _tag;
        int otherTag = obj._tag;
        // Returning the tag difference cannot overflow because the tags are small constants
        // between 0 and 6.
        if (thisTag != otherTag) return thisTag - otherTag;

        // The F# generic comparer is handed to each non-string field's own comparison.
        IComparer comparer = LanguagePrimitives.GenericComparer;
        int result;
        // Both nodes share a tag here, so each case casts both sides to the same subtype.
        switch (Tag)
        {
          case 1:
          {
            var self = (Ref)this; var other = (Ref)obj;
            return self.item.CompareTo(other.item, comparer);
          }
          case 2:
          {
            var self = (Unary)this; var other = (Unary)obj;
            if ((result = self.item1.CompareTo(other.item1, comparer)) != 0) return result;
            // String fields compare ordinally by UTF-16 code unit, independent of culture, and a
            // null string sorts before any non-null string.
            if ((result = string.CompareOrdinal(self.item2, other.item2)) != 0) return result;
            // Child expressions go through the CompareTo(object, IComparer) overload, which casts
            // and comes back into CompareTo(Expr), so nested trees are compared recursively.
            return self.item3.CompareTo((object)other.item3, comparer);
          }
          case 3:
          {
            var self = (Binary)this; var other = (Binary)obj;
            if ((result = self.item1.CompareTo(other.item1, comparer)) != 0) return result;
            if ((result = string.CompareOrdinal(self.item2, other.item2)) != 0) return result;
            if ((result = self.item3.CompareTo((object)other.item3, comparer)) != 0) return result;
            return self.item4.CompareTo((object)other.item4, comparer);
          }
          case 4:
          {
            var self = (Range)this; var other = (Range)obj;
            if ((result = self.item1.CompareTo(other.item1, comparer)) != 0) return result;
            if ((result = self.item2.CompareTo((object)other.item2, comparer)) != 0) return result;
            if ((result = self.item3.CompareTo((object)other.item3, comparer)) != 0) return result;
            return self.item4.CompareTo((object)other.item4, comparer);
          }
          case 5:
          {
            var self = (Set)this; var other = (Set)obj;
            if ((result = self.item1.CompareTo(other.item1, comparer)) != 0) return result;
            if ((result = self.item2.CompareTo((object)other.item2, comparer)) != 0) return result;
            // item3 is an F# list, compared element by element through the same comparer.
            return self.item3.CompareTo(other.item3, comparer);
          }
          case 6:
          {
            var self = (Edge)this; var other = (Edge)obj;
            if ((result = self.item1.CompareTo(other.item1, comparer)) != 0) return result;
            if ((result = string.CompareOrdinal(self.item2, other.item2)) != 0) return result;
            return self.item3.CompareTo((object)other.item3, comparer);
          }
          default:
          {
            var self = (Literal)this; var other = (Literal)obj;
            if ((result = self.item1.CompareTo(other.item1, comparer)) != 0) return result;
            return self.item2.CompareTo(other.item2, comparer);
          }
        }
      }

      /// <summary>
      /// The comp argument is not used; the call casts and delegates, so ordering always uses the
      /// F# generic comparer. A non-Expr argument throws InvalidCastException, and null yields 1.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
        return CompareTo((Expr)obj);
      }

      /// <summary>
      /// Default equality supplies the F# generic equality comparer for the fields.
      /// </summary>
      public bool Equals(Expr obj)
      {
        return Equals(obj, LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Structural equality: same node kind and equal fields, children compared with the same
      /// comparer.
      /// </summary>
      public bool Equals(Expr obj, IEqualityComparer comp)
      {
        // Null or a different kind is unequal without looking at any fields. After this check the
        // tags match, so the casts below line up.
        if (obj == null || _tag != obj._tag) return false;
        switch (Tag)
        {
          case 1:
            return comp.Equals(((Ref)this).item, ((Ref)obj).item);
          case 2:
          {
            var self = (Unary)this; var other = (Unary)obj;
            // String fields use ordinal string.Equals, matching the ordinal ordering in CompareTo,
            // while the other fields go through comp. The && operator stops at the first unequal
            // field.
            return comp.Equals(self.item1, other.item1) && string.Equals(self.item2, other.item2) && comp.Equals(self.item3, other.item3);
          }
          case 3:
          {
            var self = (Binary)this; var other = (Binary)obj;
            return comp.Equals(self.item1, other.item1) && string.Equals(self.item2, other.item2) && comp.Equals(self.item3, other.item3) && comp.Equals(self.item4, other.item4);
          }
          case 4:
          {
            var self = (Range)this; var other = (Range)obj;
            return comp.Equals(self.item1, other.item1) && comp.Equals(self.item2, other.item2) && comp.Equals(self.item3, other.item3) && comp.Equals(self.item4, other.item4);
          }
          case 5:
          {
            var self = (Set)this; var other = (Set)obj;
            return comp.Equals(self.item1, other.item1) && comp.Equals(self.item2, other.item2) && comp.Equals(self.item3, other.item3);
          }
          case 6:
          {
            var self = (Edge)this; var other = (Edge)obj;
            return comp.Equals(self.item1, other.item1) && string.Equals(self.item2, other.item2) && comp.Equals(self.item3, other.item3);
          }
          default:
          {
            var self = (Literal)this; var other = (Literal)obj;
            return comp.Equals(self.item1, other.item1) && comp.Equals(self.item2, other.item2);
          }
        }
      }

      /// <summary>
      /// This is the non-generic IComparable entry point, and the same cast rules as the overload
      /// above apply.
      /// </summary>
      public int CompareTo(object obj)
      {
        return CompareTo((Expr)obj);
      }

      /// <summary>
      /// Seeds the hash with the node's tag, then folds in the fields from last to first. Two nodes
      /// of different kinds with equal fields therefore usually hash differently.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        // Each step shifts the accumulator both ways, then adds the field hash and a fixed
        // constant. For a Ref with seed 1 and item hash h, (1 << 6) + (1 >> 2) = 64, giving
        // -1640531527 + h + 64.
        static int Combine(int acc, int h) => -1640531527 + (h + ((acc << 6) + (acc >> 2)));
        // A null string field hashes to 0 rather than throwing, which fits Equals treating two
        // nulls as equal.
        static int StringHash(string s) => s == null ? 0 : s.GetHashCode();

        int hash;
        switch (Tag)
        {
          case 1:
          {
            var self = (Ref)this;
            hash = 1;
            hash = Combine(hash, self.item.GetHashCode(comp));
            return hash;
          }
          case 2:
          {
            var self = (Unary)this;
            hash = 2;
            hash = Combine(hash, self.item3.GetHashCode(comp));
            hash = Combine(hash, StringHash(self.item2));
            hash = Combine(hash, self.item1.GetHashCode(comp));
            return hash;
          }
          case 3:
          {
            var self = (Binary)this;
            hash = 3;
            hash = Combine(hash, self.item4.GetHashCode(comp));
            hash = Combine(hash, self.item3.GetHashCode(comp));
            hash = Combine(hash, StringHash(self.item2));
            hash = Combine(hash, self.item1.GetHashCode(comp));
            return hash;
          }
          case 4:
          {
            var self = (Range)this;
            hash = 4;
            hash = Combine(hash, self.item4.GetHashCode(comp));
            hash = Combine(hash, self.item3.GetHashCode(comp));
            hash = Combine(hash, self.item2.GetHashCode(comp));
            hash = Combine(hash, self.item1.GetHashCode(comp));
            return hash;
          }
          case 5:
          {
            var self = (Set)this;
            hash = 5;
            hash = Combine(hash, self.item3.GetHashCode(comp));
            hash = Combine(hash, self.item2.GetHashCode(comp));
            hash = Combine(hash, self.item1.GetHashCode(comp));
            return hash;
          }
          case 6:
          {
            var self = (Edge)this;
            hash = 6;
            hash = Combine(hash, self.item3.GetHashCode(comp));
            hash = Combine(hash, StringHash(self.item2));
            hash = Combine(hash, self.item1.GetHashCode(comp));
            return hash;
          }
          default:
          {
            var self = (Literal)this;
            // Literal's tag is 0, so this seed follows the same tag-as-seed pattern as the other
            // cases.
            hash = 0;
            hash = Combine(hash, self.item2.GetHashCode(comp));
            hash = Combine(hash, self.item1.GetHashCode(comp));
            return hash;
          }
        }
      }

      /// <summary>
      /// Sealed so every subtype shares this structural hash, which stays consistent with the
      /// sealed Equals override below.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// A non-Expr object is never equal; otherwise the typed overload walks the fields.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        if (obj is Expr other) return Equals(other, comp);
        return false;
      }

      /// <summary>
      /// Goes through Equals(Expr), so plain object equality is structural too.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        if (obj is Expr other) return Equals(other);
        return false;
      }

      /// <summary>
      /// Literal has tag 0. The members above compare, equate and hash item1 and item2 in that
      /// order.
      /// </summary>
      public class Literal : Expr
      {
        internal readonly Token item1;
        internal readonly Value item2;
        internal Literal(Token item1, Value item2) : base(0) { this.item1 = item1; this.item2 = item2; }
        public Token Item1 => item1;
        public Value Item2 => item2;
      }

      /// <summary>
      /// Ref has tag 1 and wraps a single Reference, which is its only field in comparison and
      /// hashing.
      /// </summary>
      public class Ref : Expr
      {
        internal readonly Reference item;
        internal Ref(Reference item) : base(1) { this.item = item; }
        public Reference Item => item;
      }

      /// <summary>
      /// Unary has tag 2. Its string item2 is compared ordinally between item1 and the child
      /// expression item3.
      /// </summary>
      public class Unary : Expr
      {
        internal readonly Token item1;
        internal readonly string item2;
        internal readonly Expr item3;
        internal Unary(Token item1, string item2, Expr item3) : base(2) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        public Token Item1 => item1;
        public string Item2 => item2;
        public Expr Item3 => item3;
      }

      /// <summary>
      /// Binary has tag 3. Its two child expressions, item3 and then item4, are compared in that
      /// order after item1 and item2.
      /// </summary>
      public class Binary : Expr
      {
        internal readonly Token item1;
        internal readonly string item2;
        internal readonly Expr item3;
        internal readonly Expr item4;
        internal Binary(Token item1, string item2, Expr item3, Expr item4) : base(3) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        public Token Item1 => item1;
        public string Item2 => item2;
        public Expr Item3 => item3;
        public Expr Item4 => item4;
      }

      /// <summary>
      /// Range has tag 4 and three child expressions but no string field, so every field after
      /// item1 goes through the comparer.
      /// </summary>
      public class Range : Expr
      {
        internal readonly Token item1;
        internal readonly Expr item2;
        internal readonly Expr item3;
        internal readonly Expr item4;
        internal Range(Token item1, Expr item2, Expr item3, Expr item4) : base(4) { this.item1 = item1; this.item2 = item2; this.item3 = item3; this.item4 = item4; }
        public Token Item1 => item1;
        public Expr Item2 => item2;
        public Expr Item3 => item3;
        public Expr Item4 => item4;
      }

      public partial class Set : Expr
      {
        /// <summary>
        /// Set has tag 5. Its item3 list of expressions takes part in ordering, equality and
        /// hashing like the other fields.
        /// </summary>
        internal readonly Token item1;
        internal readonly Expr item2;
        internal readonly FSharpList<Expr> item3;
        internal Set(Token item1, Expr item2, FSharpList<Expr> item3) : base(5) { this.item1 = item1; this.item2 = item2; this.item3 = item3; }
        public Token Item1 => item1;
        public Expr Item2 => item2;
      }
    }
  }
}
