/*
 * Defines the Edge node of the guard expression tree, exposes the Set node's third field, and
 * declares a record that pairs a parsed expression with its first token, plus an exception that
 * carries a Problem. Parsed compares, hashes and checks equality over its two fields, and hands
 * each field's work to that field's own CompareTo, GetHashCode and Equals. ParseFailure counts as
 * equal only to another ParseFailure whose Data0 is equal. Both types build their text with F#
 * structured "%+A" formatting.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core;

public static partial class GuardExpressions
{
   /// <summary>
   /// Generic representation of source guard expressions and their parsed structure.
   /// </summary>
   public abstract partial class Expr
   {
      public partial class Set
      {
         public FSharpList<Expr> Item3 => item3;
      }

      [Serializable]
      public class Edge : Expr
      {
         internal readonly Token item1;
         internal readonly string item2;
         internal readonly Expr item3;

         /// <summary>
         /// Passes 6 to the Expr base constructor and stores the three values as given, without
         /// checking them.
         /// </summary>
         internal Edge(Token item1, string item2, Expr item3) : base(6)
         {
            this.item1 = item1;
            this.item2 = item2;
            this.item3 = item3;
         }

         public Token Item1 => item1;
         public string Item2 => item2;
         public Expr Item3 => item3;
      }
   }

   /// <summary>
   /// A top-level context that contains the parsed expression and the first token of the expression.
   /// </summary>
   [Serializable]
   [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
   public sealed class Parsed : IEquatable<Parsed>, IStructuralEquatable, IComparable<Parsed>, IComparable, IStructuralComparable
   {
      internal Expr expression;
      internal Token firstToken;

      public Parsed(Expr expression, Token firstToken)
      {
         this.expression = expression;
         this.firstToken = firstToken;
      }

      public Expr Expression => expression;
      public Token FirstToken => firstToken;

      /// <summary>
      /// The text comes from F# structured printing with "%+A", so it shows the field contents
      /// rather than a hand-written layout.
      /// </summary>
      public override string ToString() =>
         ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<Parsed, string>>(
            new PrintfFormat<FSharpFunc<Parsed, string>, Unit, string, string, Parsed>("%+A")).Invoke(this);

      public int CompareTo(Parsed obj) => CompareTo(obj, LanguagePrimitives.GenericComparer);

      public int CompareTo(object obj) => CompareTo((Parsed)obj);

      /// <summary>
      /// A non-Parsed argument throws InvalidCastException on the cast, and a null argument makes
      /// this instance rank greater. The order is lexicographic: expression decides unless it gives
      /// 0, and only then is firstToken compared.
      /// </summary>
      public int CompareTo(object obj, IComparer comp)
      {
         var other = (Parsed)obj;
         if (other == null)
            return 1;
         var result = expression.CompareTo(other.expression, comp);
         if (result != 0)
            return result;
         return firstToken.CompareTo(other.firstToken, comp);
      }

      /// <summary>
      /// Fields are mixed firstToken first, then expression. Each step adds the constant, the field
      /// hash and the previous hash shifted both ways. Starting from 0, the first step gives the
      /// constant plus the token hash.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
         var hash = 0;
         hash = -1640531527 + (firstToken.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
         hash = -1640531527 + (expression.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
         return hash;
      }

      public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

      /// <summary>
      /// Both fields must match under comp, and a null argument gives false.
      /// </summary>
      public bool Equals(Parsed obj, IEqualityComparer comp) =>
         obj != null && expression.Equals(obj.expression, comp) && firstToken.Equals(obj.firstToken, comp);

      public bool Equals(object obj, IEqualityComparer comp) => obj is Parsed other && Equals(other, comp);

      /// <summary>
      /// Uses each field's default Equals instead of a supplied comparer.
      /// </summary>
      public bool Equals(Parsed obj) =>
         obj != null && expression.Equals(obj.expression) && firstToken.Equals(obj.firstToken);

      public override bool Equals(object obj) => obj is Parsed other && Equals(other);
   }

   [Serializable]
   [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Exception)]
   internal partial class ParseFailure : Exception, IStructuralEquatable
   {
      internal Problem data0;

      internal ParseFailure(Problem data0)
      {
         this.data0 = data0;
      }

      internal ParseFailure()
      {
      }

      /// <summary>
      /// Serialization constructor: only the base Exception state is restored from info.
      /// </summary>
      protected ParseFailure(SerializationInfo info, StreamingContext context) : base(info, context)
      {
      }

      internal Problem Data0 => data0;

      /// <summary>
      /// The message is the structured rendering of the exception, so it reflects Data0 rather than
      /// fixed text.
      /// </summary>
      public override string Message =>
         ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ParseFailure, string>>(
            new PrintfFormat<FSharpFunc<ParseFailure, string>, Unit, string, string, ParseFailure>("%+A")).Invoke(this);

      /// <summary>
      /// Applies the same mixing step as Parsed, but over the single Data0 field.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
         var hash = 0;
         hash = -1640531527 + (Data0.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
         return hash;
      }

      public override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

      internal bool Equals(Exception obj, IEqualityComparer comp) =>
         obj is ParseFailure other && Data0.Equals(other.Data0, comp);

      /// <summary>
      /// Non-Exception objects are unequal. Exceptions go to the Exception overload, which further
      /// requires a ParseFailure.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp) => obj is Exception exception && Equals(exception, comp);

      internal bool Equals(Exception obj) => obj is ParseFailure other && Data0.Equals(other.Data0);
   }
}
