/*
 * Gives value semantics (equality, ordering, hashing) and text formatting to the guard-expression
 * syntax types: Problem, the Segment and Reference records, and the Expr union base. Every record
 * compares and equates field by field in declaration order and stops at the first difference.
 * Hashing folds the same fields in reverse order. A Reference holds an F# list of Segments, so its
 * ordering and equality work by running Segment's own comparison or equality over that list. Expr
 * stores an integer case tag fixed at construction, and its static factories choose which nested
 * case class to build.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core
{
  public static partial class GuardExpressions
  {
    public sealed partial class Problem : IEquatable<Problem>, IStructuralEquatable, IComparable<Problem>, IComparable, IStructuralComparable {
      /// <summary>
      /// Two problems are equal only when Kind, Token and Message all match, checked in that order,
      /// so a Kind mismatch skips the later comparisons. Message uses ordinal string equality,
      /// under which two null messages count as equal.
      /// </summary>
      public bool Equals(Problem obj) {
        // The receiver of an instance call is never null, so the argument's nullness alone decides
        // the early exits: a null argument gives false.
        bool a = this != null;
        bool b = obj != null;
        if (a)
        {
          if (b)
          {
            bool c = Kind.Equals(obj.Kind);
            bool d;
            if (c)
            {
              d = Token.Equals(obj.Token);
            }
            else
            {
              d = false;
            };
            if (d)
            {
              return string.Equals(Message, obj.Message);
            }
            else
            {
              return false;
            };
          }
          else
          {
            return false;
          };
        }
        else
        {
          return !b;
        };
      }
      /// <summary>
      /// Any object that is not a Problem, null included, is unequal; everything else goes through
      /// the typed overload, so both entry points agree.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        Problem a = obj as Problem;
        if (a == null)
        {
          return false;
        }
        else
        {
          return Equals(a);
        };
      }
    }
    /// <summary>
    /// Record for one step of a reference: a name, a raw name, a list of index strings and a token,
    /// exposed through read-only properties. Comparison, hashing and equality all cover these four
    /// fields.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Segment : IEquatable<Segment>, IStructuralEquatable, IComparable<Segment>, IComparable, IStructuralComparable {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string name;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string rawName;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpList<string> indices;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal Token token;
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      [DebuggerNonUserCode]
      public string Name
      {
        get
        {
          return name;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      [DebuggerNonUserCode]
      public string RawName
      {
        get
        {
          return rawName;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 2)]
      [DebuggerNonUserCode]
      public FSharpList<string> Indices
      {
        get
        {
          return indices;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 3)]
      [DebuggerNonUserCode]
      public Token Token
      {
        get
        {
          return token;
        }
      }
      /// <summary>
      /// DynamicDependency keeps Segment's fields and properties from being trimmed away, which
      /// reflection-based printing such as the %A format in ToString relies on.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields|DynamicallyAccessedMemberTypes.NonPublicFields|DynamicallyAccessedMemberTypes.PublicProperties|DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Segment))]
      public Segment(string name, string rawName, FSharpList<string> indices, Token token)
      {
        this.name = name;
        this.rawName = rawName;
        this.indices = indices;
        this.token = token;
      }
      /// <summary>
      /// "%+A" prints the record structurally with its field names through F# formatting, so the
      /// text follows the field layout and changes when fields are added.
      /// </summary>
      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Segment, string>>(new PrintfFormat<FSharpFunc<Segment, string>, Unit, string, string, Segment>("%+A")).Invoke(this);
      }
      /// <summary>
      /// Orders segments lexicographically by name, rawName, indices, then token, returning at the
      /// first nonzero result. The string steps return the raw CompareOrdinal difference, so
      /// callers must test only the sign: "a" against "c" is negative but need not be -1. A null
      /// argument sorts first, so this instance gets 1.
      /// </summary>
      public int CompareTo(Segment obj) {
        bool a = this != null;
        bool b = obj != null;
        if (a)
        {
          if (b)
          {
            IComparer c;
            int d;
            // The default F# comparer is passed into the list and token comparisons so their
            // contents compare structurally; it is reassigned before each step, always to the same
            // value.
            c = LanguagePrimitives.GenericComparer;
            d = string.CompareOrdinal(name, obj.name);
            if (d < 0)
            {
              return d;
            }
            else if (d > 0)
            {
              return d;
            }
            else
            {
              c = LanguagePrimitives.GenericComparer;
              int e;
              e = string.CompareOrdinal(rawName, obj.rawName);
              if (e < 0)
              {
                return e;
              }
              else if (e > 0)
              {
                return e;
              }
              else
              {
                c = LanguagePrimitives.GenericComparer;
                int f;
                FSharpList<string> g;
                FSharpList<string> h;
                g = indices;
                h = obj.indices;
                // F# lists compare element by element, and a list that is a prefix of the other
                // sorts first, so ["1"] comes before ["1"; "2"].
                f = g.CompareTo((object)h, c);
                if (f < 0)
                {
                  return f;
                }
                else if (f > 0)
                {
                  return f;
                }
                else
                {
                  c = LanguagePrimitives.GenericComparer;
                  Token i;
                  Token j;
                  i = token;
                  j = obj.token;
                  return i.CompareTo((object)j, c);
                }
              }
            }
          }
          else
          {
            return 1;
          };
        }
        else if (b)
        {
          return -1;
        }
        else
        {
          return 0;
        };
      }
      /// <summary>
      /// The cast is direct, so an argument that is not a Segment throws InvalidCastException. Null
      /// casts to null and returns 1 through the typed overload.
      /// </summary>
      public int CompareTo(object obj)
      {
        Segment a;
        a = (Segment)obj;
        return CompareTo(a);
      }
      /// <summary>
      /// Follows the same field order as the typed CompareTo, but indices and token use the
      /// supplied comparer, so a caller's structural comparison reaches into nested values. Name
      /// and rawName still compare ordinally whatever comp is.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) {
        Segment a = (Segment)obj;
        bool b = this != null;
        bool c = (Segment)obj != null;
        if (b)
        {
          if (c)
          {
            int d;
            d = string.CompareOrdinal(name, a.name);
            if (d < 0)
            {
              return d;
            }
            else if (d > 0)
            {
              return d;
            }
            else
            {
              int e;
              e = string.CompareOrdinal(rawName, a.rawName);
              if (e < 0)
              {
                return e;
              }
              else if (e > 0)
              {
                return e;
              }
              else
              {
                int f;
                FSharpList<string> g;
                FSharpList<string> h;
                g = indices;
                h = a.indices;
                f = g.CompareTo((object)h, comp);
                if (f < 0)
                {
                  return f;
                }
                else if (f > 0)
                {
                  return f;
                }
                else
                {
                  Token i;
                  Token j;
                  i = token;
                  j = a.token;
                  return i.CompareTo((object)j, comp);
                };
              };
            };
          }
          else
          {
            return 1;
          };
        }
        else if (c)
        {
          return -1;
        }
        else
        {
          return 0;
        };
      }
      /// <summary>
      /// Folds each field hash h into an accumulator as acc = -1640531527 + (h + (acc &lt;&lt; 6) +
      /// (acc &gt;&gt; 2)), starting from 0. The fields go in reverse declaration order: token,
      /// indices, rawName, name. Overflow wraps in an unchecked context, and null strings
      /// contribute 0.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        bool a = this != null;
        if (a)
        {
          int b;
          int c;
          int d;
          b = -1640531527;
          c = 0;
          d = token.GetHashCode(comp);
          // With acc still 0 the shifts add nothing. If the token hashes to 10, for example, the
          // result is -1640531527 + 10 = -1640531517, and the indices then fold on top of that.
          c = b + (d + ((c << 6) + (c >> 2)));
          int f;
          int g;
          int h;
          f = -1640531527;
          g = c;
          h = indices.GetHashCode(comp);
          c = f + (h + ((g << 6) + (g >> 2)));
          int j;
          int k;
          string l;
          int m;
          j = -1640531527;
          k = c;
          l = rawName;
          if (l == null)
          {
            m = 0;
          }
          else
          {
            // String parts use string.GetHashCode directly rather than comp, so a custom comparer
            // affects only the token and indices parts. .NET randomizes string hashes per process,
            // so this value should not be stored across runs.
            m = l.GetHashCode();
          };
          c = j + (m + ((k << 6) + (k >> 2)));
          int n;
          int o;
          string p;
          int q;
          n = -1640531527;
          o = c;
          p = name;
          if (p == null)
          {
            q = 0;
          }
          else
          {
            q = p.GetHashCode();
          };
          c = n + (q + ((o << 6) + (o >> 2)));
          return c;
        }
        else
        {
          return 0;
        };
      }
      /// <summary>
      /// Hashes with the default F# equality comparer, so the nested list and the token hash
      /// structurally.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// Names and raw names compare with ordinal string equality and short-circuit first. Only
      /// then do indices and token go through comp. A null argument gives false.
      /// </summary>
      public bool Equals(Segment obj, IEqualityComparer comp) {
        bool a = this != null;
        bool b = obj != null;
        if (a)
        {
          if (b)
          {
            bool c = string.Equals(name, obj.name);
            if (c)
            {
              bool e = string.Equals(rawName, obj.rawName);
              bool f;
              if (e)
              {
                FSharpList<string> g;
                FSharpList<string> h;
                g = indices;
                h = obj.indices;
                f = g.Equals((object)h, comp);
              }
              else
              {
                f = false;
              };
              if (f)
              {
                Token i;
                Token j;
                i = token;
                j = obj.token;
                return i.Equals(j, comp);
              }
              else
              {
                return false;
              };
            }
            else
            {
              return false;
            };
          }
          else
          {
            return false;
          };
        }
        else
        {
          return !b;
        };
      }
      /// <summary>
      /// Anything that is not a Segment, null included, is unequal before comp is consulted.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        Segment b;
        b = this;
        Segment a;
        a = obj as Segment;
        if (a == null)
        {
          return false;
        }
        else
        {
          return b.Equals(a, comp);
        };
      }
      /// <summary>
      /// Default equality uses F# equivalence-relation equality on the index list (element by
      /// element) and the token's own Equals, with no comparer passed down.
      /// </summary>
      public bool Equals(Segment obj) {
        bool a = this != null;
        bool b = obj != null;
        if (a)
        {
          if (b)
          {
            bool c = string.Equals(name, obj.name);
            if (c)
            {
              bool e = string.Equals(rawName, obj.rawName);
              bool f;
              if (e)
              {
                f = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<string>>(indices, obj.indices);
              }
              else
              {
                f = false;
              };
              if (f)
              {
                return token.Equals(obj.token);
              }
              else
              {
                return false;
              };
            }
            else
            {
              return false;
            };
          }
          else
          {
            return false;
          };
        }
        else
        {
          return !b;
        };
      }
      /// <summary>
      /// A non-Segment or null argument is unequal; others use the typed overload so both paths
      /// agree.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        Segment a = obj as Segment;
        if (a == null)
        {
          return false;
        }
        else
        {
          return Equals(a);
        };
      }
    }
    /// <summary>
    /// Record pairing an ordered list of segments with a token. Comparison, equality and hashing
    /// look at the segments first, and the token decides only when the segment lists match.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class Reference : IEquatable<Reference>, IStructuralEquatable, IComparable<Reference>, IComparable, IStructuralComparable {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpList<Segment> segments;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal Token token;
      [CompilationMapping(SourceConstructFlags.Field, 0)]
      [DebuggerNonUserCode]
      public FSharpList<Segment> Segments
      {
        get
        {
          return segments;
        }
      }
      [CompilationMapping(SourceConstructFlags.Field, 1)]
      [DebuggerNonUserCode]
      public Token Token
      {
        get
        {
          return token;
        }
      }
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields|DynamicallyAccessedMemberTypes.NonPublicFields|DynamicallyAccessedMemberTypes.PublicProperties|DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Reference))]
      public Reference(FSharpList<Segment> segments, Token token)
      {
        this.segments = segments;
        this.token = token;
      }
      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Reference, string>>(new PrintfFormat<FSharpFunc<Reference, string>, Unit, string, string, Reference>("%+A")).Invoke(this);
      }
      /// <summary>
      /// The segment lists compare lexicographically, each element by Segment's structural
      /// comparison, so a list that is a prefix of the other sorts first. The token breaks ties,
      /// and a null argument gives 1.
      /// </summary>
      public int CompareTo(Reference obj) {
        bool a = this != null;
        bool b = obj != null;
        if (a)
        {
          if (b)
          {
            IComparer c;
            int d;
            FSharpList<Segment> e;
            FSharpList<Segment> f;
            c = LanguagePrimitives.GenericComparer;
            e = segments;
            f = obj.segments;
            d = e.CompareTo((object)f, c);
            if (d < 0)
            {
              return d;
            }
            else if (d > 0)
            {
              return d;
            }
            else
            {
              c = LanguagePrimitives.GenericComparer;
              Token g;
              Token h;
              g = token;
              h = obj.token;
              return g.CompareTo((object)h, c);
            }
          }
          else
          {
            return 1;
          };
        }
        else if (b)
        {
          return -1;
        }
        else
        {
          return 0;
        };
      }
      /// <summary>
      /// The direct cast throws InvalidCastException for an argument that is not a Reference.
      /// </summary>
      public int CompareTo(object obj)
      {
        Reference a;
        a = (Reference)obj;
        return CompareTo(a);
      }
      /// <summary>
      /// The supplied comparer is passed into both the segment list comparison and the token
      /// comparison, so it reaches each Segment's indices and token too.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) {
        Reference a = (Reference)obj;
        bool b = this != null;
        bool c = (Reference)obj != null;
        if (b)
        {
          if (c)
          {
            int d;
            FSharpList<Segment> e;
            FSharpList<Segment> f;
            e = segments;
            f = a.segments;
            d = e.CompareTo((object)f, comp);
            if (d < 0)
            {
              return d;
            }
            else if (d > 0)
            {
              return d;
            }
            else
            {
              Token g;
              Token h;
              g = token;
              h = a.token;
              return g.CompareTo((object)h, comp);
            };
          }
          else
          {
            return 1;
          };
        }
        else if (c)
        {
          return -1;
        }
        else
        {
          return 0;
        };
      }
      /// <summary>
      /// Uses the same fold as Segment's hash over two fields, token first and then segments. The
      /// segment list hash in turn draws on each Segment's hash.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        bool a = this != null;
        if (a)
        {
          int b;
          int c;
          int d;
          b = -1640531527;
          c = 0;
          d = token.GetHashCode(comp);
          c = b + (d + ((c << 6) + (c >> 2)));
          int f;
          int g;
          int h;
          f = -1640531527;
          g = c;
          h = segments.GetHashCode(comp);
          c = f + (h + ((g << 6) + (g >> 2)));
          return c;
        }
        else
        {
          return 0;
        };
      }
      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// The segment lists are compared with comp, element by element, before the token. A null
      /// argument gives false.
      /// </summary>
      public bool Equals(Reference obj, IEqualityComparer comp) {
        bool a = this != null;
        bool b = obj != null;
        if (a)
        {
          if (b)
          {
            FSharpList<Segment> c;
            FSharpList<Segment> d;
            c = segments;
            d = obj.segments;
            bool e = c.Equals((object)d, comp);
            if (e)
            {
              Token f;
              Token g;
              f = token;
              g = obj.token;
              return f.Equals(g, comp);
            }
            else
            {
              return false;
            };
          }
          else
          {
            return false;
          };
        }
        else
        {
          return !b;
        };
      }
      public bool Equals(object obj, IEqualityComparer comp)
      {
        Reference b;
        b = this;
        Reference a;
        a = obj as Reference;
        if (a == null)
        {
          return false;
        }
        else
        {
          return b.Equals(a, comp);
        };
      }
      /// <summary>
      /// F# equivalence-relation equality walks both segment lists and compares each pair with
      /// Segment's equality. The token is compared only when the lists match.
      /// </summary>
      public bool Equals(Reference obj) {
        bool a = this != null;
        bool b = obj != null;
        if (a)
        {
          if (b)
          {
            bool c = LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Segment>>(segments, obj.segments);
            if (c)
            {
              return token.Equals(obj.token);
            }
            else
            {
              return false;
            };
          }
          else
          {
            return false;
          };
        }
        else
        {
          return !b;
        };
      }
      /// <summary>
      /// A non-Reference or null argument is unequal; others use the typed overload.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        Reference a = obj as Reference;
        if (a == null)
        {
          return false;
        }
        else
        {
          return Equals(a);
        };
      }
    }
    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto)]
    [DebuggerDisplay("{__DebugDisplay(),nq}")]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public abstract partial class Expr : IEquatable<Expr>, IStructuralEquatable, IComparable<Expr>, IComparable, IStructuralComparable {
      /// <summary>
      /// Integer identifiers for the seven cases. Each Is* property tests Tag against the same
      /// number, and the CompilationMapping index on each New* factory uses it too, so all three
      /// must stay in step if cases change.
      /// </summary>
      public static class Tags
      {
        public const int Literal = 0;
        public const int Ref = 1;
        public const int Unary = 2;
        public const int Binary = 3;
        public const int Range = 4;
        public const int Set = 5;
        public const int Edge = 6;
      }
      /// <summary>
      /// Case number, set only by the internal constructor and readonly, so an Expr's case cannot
      /// change after creation. Being internal, the constructor keeps code outside the assembly
      /// from deriving new cases.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal readonly int _tag;
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields|DynamicallyAccessedMemberTypes.NonPublicFields|DynamicallyAccessedMemberTypes.PublicNestedTypes|DynamicallyAccessedMemberTypes.NonPublicNestedTypes|DynamicallyAccessedMemberTypes.PublicProperties|DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(Expr))]
      [DebuggerNonUserCode]
      internal Expr(int _tag)
      {
        this._tag = _tag;
      }
      /// <summary>
      /// Each factory returns the base Expr type, so callers see only Expr and tell cases apart
      /// through Tag or the Is* properties. The factories check none of their arguments.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
      [DebuggerNonUserCode]
      public static Expr NewLiteral(Token item1, Value item2)
      {
        return new Expr.Literal(item1, item2);
      }
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsLiteral
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 0;
        }
      }
      [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
      [DebuggerNonUserCode]
      public static Expr NewRef(Reference item)
      {
        return new Expr.Ref(item);
      }
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsRef
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 1;
        }
      }
      [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
      [DebuggerNonUserCode]
      public static Expr NewUnary(Token item1, string item2, Expr item3)
      {
        return new Expr.Unary(item1, item2, item3);
      }
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsUnary
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 2;
        }
      }
      [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
      [DebuggerNonUserCode]
      public static Expr NewBinary(Token item1, string item2, Expr item3, Expr item4)
      {
        return new Expr.Binary(item1, item2, item3, item4);
      }
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsBinary
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 3;
        }
      }
      [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
      [DebuggerNonUserCode]
      public static Expr NewRange(Token item1, Expr item2, Expr item3, Expr item4)
      {
        return new Expr.Range(item1, item2, item3, item4);
      }
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsRange
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 4;
        }
      }
      /// <summary>
      /// The Set case takes one expression and an F# list of expressions. This factory accepts any
      /// list, empty ones included.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
      [DebuggerNonUserCode]
      public static Expr NewSet(Token item1, Expr item2, FSharpList<Expr> item3)
      {
        return new Expr.Set(item1, item2, item3);
      }
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsSet
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 5;
        }
      }
      [CompilationMapping(SourceConstructFlags.UnionCase, 6)]
      [DebuggerNonUserCode]
      public static Expr NewEdge(Token item1, string item2, Expr item3)
      {
        return new Expr.Edge(item1, item2, item3);
      }
      [DebuggerNonUserCode]
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public bool IsEdge
      {
        [DebuggerNonUserCode]
        get
        {
          return Tag == 6;
        }
      }
      /// <summary>
      /// Exposes the stored case number, meant for switching against the Tags constants.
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
      /// Called by the DebuggerDisplay attribute, where "nq" drops the surrounding quotes. It
      /// formats with "%+0.8A", a different format string from the plain "%+A" that ToString uses.
      /// </summary>
      [DebuggerNonUserCode]
      [SpecialName]
      internal object __DebugDisplay()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Expr, string>>(new PrintfFormat<FSharpFunc<Expr, string>, Unit, string, string, string>("%+0.8A")).Invoke(this);
      }
      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Expr, string>>(new PrintfFormat<FSharpFunc<Expr, string>, Unit, string, string, Expr>("%+A")).Invoke(this);
      }
    }
  }
}
