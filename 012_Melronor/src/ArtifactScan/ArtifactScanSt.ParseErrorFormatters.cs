/*
 * Gives StToken an ordering, equality and hashing over four fields, and defines small function
 * objects that split curried functions into one-argument steps. Comparison walks Kind3, then Text3
 * by ordinal, then Line2, then Column, and stops at the first difference. Equality checks the same
 * four fields, and hashing folds them into one integer. The overloads that take an IComparer or
 * IEqualityComparer pass it only to Kind3; the parameterless ones use the default or F# generic
 * comparers. Each multi-argument function class applies its stored function to one argument and
 * wraps the returned function in a single-argument forwarder, so f.Invoke(a).Invoke(b) ends in the
 * stored function's result for a and b.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Text.Json;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using Microsoft.FSharp.Core;

namespace Melronor.ArtifactScan
{
  public static partial class ArtifactScanSt
  {
    internal sealed partial class StToken : IEquatable<StToken>, System.Collections.IStructuralEquatable, IComparable<StToken>, IComparable, System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Orders by Kind3 through F# generic comparison, then Text3, then Line2, then Column, and
      /// returns the first nonzero result. A null argument sorts before any token, so it gets 1
      /// here.
      /// </summary>
      public int CompareTo(StToken obj)
      {
        if ((this) != null)
        {
          if ((obj) != null)
          {
            int c;
            // Kind3 goes through its structural CompareTo with F#'s generic comparer, the same
            // path the IComparer overload takes with a caller-supplied comparer.
            IComparer comparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            StTokenKind kind = Kind3;
            StTokenKind otherKind = obj.Kind3;
            c = kind.CompareTo((object)otherKind, comparer);
            if (c < 0) return c;
            else if (c > 0) return c;
            // Ordinal comparison uses UTF-16 code units and ignores culture, so "B" sorts before
            // "a", and a null Text3 sorts before any non-null text. Only the sign of d is used.
            int d = global::System.String.CompareOrdinal(Text3, obj.Text3);
            if (d < 0) return d;
            else if (d > 0) return d;
            int line = Line2;
            int otherLine = obj.Line2;
            int e = line > otherLine ? 1 : (line < otherLine) ? (-1) : 0;
            if (e < 0) return e;
            else if (e > 0) return e;
            int column = Column;
            int otherColumn = obj.Column;
            // Column is the last key, so two tokens with the same kind, text and line differ only
            // here; 0 means all four keys matched.
            int f = column > otherColumn ? 1 : (column < otherColumn) ? (-1) : 0;
            return f;
          }
          else
          {
            return 1;
          }
        }
        else
        {
          if ((obj) != null)
          {
            return (-1);
          }
          else
          {
            return 0;
          }
        }
      }
      
      /// <summary>
      /// Non-generic IComparable entry. The cast throws InvalidCastException for an object that is
      /// not an StToken, while null casts to null and the typed overload returns 1 for it.
      /// </summary>
      public int CompareTo(object obj)
      {
        return this.CompareTo((StToken)obj);
      }
      
      /// <summary>
      /// Same key order as the typed overload, but the caller's comparer is handed to Kind3 instead
      /// of F#'s generic comparer. Text3, Line2 and Column are compared the same way whatever
      /// comparer is given.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp)
      {
        // As in the IComparable overload, a non-StToken obj makes this cast throw.
        StToken x = (StToken)obj;
        if ((this) != null)
        {
          if (((StToken)obj) != null)
          {
            int c;
            StTokenKind kind = Kind3;
            StTokenKind otherKind = x.Kind3;
            c = kind.CompareTo((object)otherKind, comp);
            if (c < 0) return c;
            else if (c > 0) return c;
            int d = global::System.String.CompareOrdinal(Text3, x.Text3);
            if (d < 0) return d;
            else if (d > 0) return d;
            int line = Line2;
            int otherLine = x.Line2;
            int e = line > otherLine ? 1 : (line < otherLine) ? (-1) : 0;
            if (e < 0) return e;
            else if (e > 0) return e;
            int column = Column;
            int otherColumn = x.Column;
            int f = column > otherColumn ? 1 : (column < otherColumn) ? (-1) : 0;
            return f;
          }
          else
          {
            return 1;
          }
        }
        else
        {
          if (((StToken)obj) != null)
          {
            return (-1);
          }
          else
          {
            return 0;
          }
        }
      }
      
      /// <summary>
      /// Folds Column, Line2, Text3 and Kind3 into one int, in that order, starting from 0. Each
      /// step adds the field's hash to the running value shifted left six plus the running value
      /// shifted right two, then adds a fixed constant. Only Kind3's hash uses comp.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp)
      {
        if ((this) != null)
        {
          int hc = 0;
          // With hc still 0, this step reduces to the constant plus Column; for Column 4 that is
          // -1640531523. Later steps can exceed the int range, which wraps in C#'s default
          // unchecked context rather than throwing.
          hc = -1640531527 + (Column + ((hc << 6) + (hc >> 2)));
          hc = -1640531527 + (Line2 + ((hc << 6) + (hc >> 2)));
          // A null Text3 contributes 0. The text hash comes from String.GetHashCode, not from
          // comp.
          hc = -1640531527 + ((Text3 == null ? 0 : Text3.GetHashCode()) + ((hc << 6) + (hc >> 2)));
          hc = -1640531527 + (Kind3.GetHashCode(comp) + ((hc << 6) + (hc >> 2)));
          return hc;
        }
        else
        {
          return 0;
        }
      }
      
      /// <summary>
      /// The default hash hands F#'s generic equality comparer to the comparer-aware overload, so
      /// Kind3 is hashed the structural way.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      
      /// <summary>
      /// Kind3 is tested with comp, then Text3, Line2 and Column with ordinary equality. Any
      /// mismatch, or a null obj, yields false.
      /// </summary>
      internal bool Equals(StToken obj, global::System.Collections.IEqualityComparer comp)
      {
        if ((this) != null)
        {
          if ((obj) != null)
          {
            StTokenKind kind = Kind3;
            StTokenKind otherKind = obj.Kind3;
            if (kind.Equals(otherKind, comp))
            {
              // The static String.Equals compares ordinally and treats two null texts as equal, so
              // tokens without text can still match.
              if (global::System.String.Equals(Text3, obj.Text3))
              {
                if (Line2 == obj.Line2)
                {
                  return Column == obj.Column;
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
          return (obj) == null;
        }
      }
      
      /// <summary>
      /// Anything that is not an StToken, including null, is unequal. Otherwise the check defers to
      /// the internal comparer-aware overload.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
        StToken self = this;
        StToken x = obj as StToken;
        if ((object)x != null)
        {
          return self.Equals(x, comp);
        }
        else
        {
          return false;
        }
      }
      
      /// <summary>
      /// Typed equality with the same field order as the comparer-aware overload, except that Kind3
      /// uses its own Equals rather than a supplied comparer. A null obj gives false.
      /// </summary>
      public bool Equals(StToken obj)
      {
        if ((this) != null)
        {
          if ((obj) != null)
          {
            if (Kind3.Equals(obj.Kind3))
            {
              if (global::System.String.Equals(Text3, obj.Text3))
              {
                if (Line2 == obj.Line2)
                {
                  return Column == obj.Column;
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
          return (obj) == null;
        }
      }
      
      /// <summary>
      /// The 'as' cast turns null or another type into false before the typed Equals runs. It is
      /// sealed, like the GetHashCode override above.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        StToken x = obj as StToken;
        if ((object)x != null)
        {
          StToken y = (StToken)x;
          return this.Equals(y);
        }
        else
        {
          return false;
        }
      }
    }
    /// <summary>
    /// Forwards its string straight to InnerFunc and returns that result unchanged.
    /// InvalidIdentMessage returns this type for its second argument. Being marked Serializable, it
    /// can pass through the runtime serializers only if InnerFunc's object is serializable too.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncWrapperOne : global::Microsoft.FSharp.Core.FSharpFunc<string,string>
    {
      /// <summary>
      /// Public and mutable: assigning a new function changes what later Invoke calls forward to.
      /// The debugger hides it from variable windows.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<string, string> InnerFunc;
    
      /// <summary>
      /// The debugger steps over this under Just My Code. innerFunc is stored as given with no null
      /// check, so a null value fails only when Invoke runs.
      /// </summary>
      [DebuggerNonUserCode]
      internal StringFuncWrapperOne(FSharpFunc<string, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(string value)
      {
        return this.InnerFunc.Invoke(value);
      }
    }
    /// <summary>
    /// Splits a two-string curried function. Invoke(a) calls OuterFunc once with a and wraps the
    /// returned function in StringFuncWrapperOne, so Invoke(a).Invoke(b) gives OuterFunc's result
    /// for a then b. Nothing is cached, and each Invoke reapplies OuterFunc.
    /// </summary>
    [Serializable]
    internal sealed class InvalidIdentMessage : global::Microsoft.FSharp.Core.FSharpFunc<string,FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
    
      [DebuggerNonUserCode]
      internal InvalidIdentMessage(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      /// <summary>
      /// A new wrapper is built on every call, so two partial applications with the same string are
      /// distinct objects.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> inner = this.OuterFunc.Invoke(value);
        return new StringFuncWrapperOne(inner);
      }
    }
    /// <summary>
    /// Same forwarding as StringFuncWrapperOne; ReservedWordMessage returns this type for its
    /// second string.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncWrapperTwo : global::Microsoft.FSharp.Core.FSharpFunc<string,string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<string, string> InnerFunc;
    
      [DebuggerNonUserCode]
      internal StringFuncWrapperTwo(FSharpFunc<string, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(string value)
      {
        return this.InnerFunc.Invoke(value);
      }
    }
    /// <summary>
    /// Two-string currying in the same steps as InvalidIdentMessage; it returns
    /// StringFuncWrapperTwo instead.
    /// </summary>
    [Serializable]
    internal sealed class ReservedWordMessage : global::Microsoft.FSharp.Core.FSharpFunc<string,FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;
    
      [DebuggerNonUserCode]
      internal ReservedWordMessage(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> inner = this.OuterFunc.Invoke(value);
        return new StringFuncWrapperTwo(inner);
      }
    }
    /// <summary>
    /// Forwards an int to InnerFunc and returns its string; StringIntFuncCurryOne hands these out.
    /// </summary>
    [Serializable]
    internal sealed class IntFuncWrapperOne : global::Microsoft.FSharp.Core.FSharpFunc<int,string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<int, string> InnerFunc;
    
      [DebuggerNonUserCode]
      internal IntFuncWrapperOne(FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(int value)
      {
        return this.InnerFunc.Invoke(value);
      }
    }
    /// <summary>
    /// Takes the string first and the int second. Invoke(s) applies OuterFunc to s and wraps the
    /// int-to-string result in IntFuncWrapperOne. For s and 7, the final string is
    /// OuterFunc.Invoke(s).Invoke(7).
    /// </summary>
    [Serializable]
    internal sealed class StringIntFuncCurryOne : global::Microsoft.FSharp.Core.FSharpFunc<string,FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;
    
      [DebuggerNonUserCode]
      internal StringIntFuncCurryOne(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> inner = this.OuterFunc.Invoke(value);
        return new IntFuncWrapperOne(inner);
      }
    }
    /// <summary>
    /// Int forwarder that CharIntFuncCurry returns.
    /// </summary>
    [Serializable]
    internal sealed class IntFuncWrapperTwo : global::Microsoft.FSharp.Core.FSharpFunc<int,string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<int, string> InnerFunc;
    
      [DebuggerNonUserCode]
      internal IntFuncWrapperTwo(FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(int value)
      {
        return this.InnerFunc.Invoke(value);
      }
    }
    /// <summary>
    /// Same two-step split as the string-int classes, but the first argument is a char. Invoke(c)
    /// runs OuterFunc on c and wraps the int-taking result in IntFuncWrapperTwo.
    /// </summary>
    [Serializable]
    internal sealed class CharIntFuncCurry : global::Microsoft.FSharp.Core.FSharpFunc<char,FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<char, FSharpFunc<int, string>> OuterFunc;
    
      [DebuggerNonUserCode]
      internal CharIntFuncCurry(FSharpFunc<char, FSharpFunc<int, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      public override FSharpFunc<int, string> Invoke(char value)
      {
        FSharpFunc<int, string> inner = this.OuterFunc.Invoke(value);
        return new IntFuncWrapperTwo(inner);
      }
    }
    /// <summary>
    /// Int forwarder returned by StringIntFuncCurryTwo.
    /// </summary>
    [Serializable]
    internal sealed class IntFuncWrapperThree : global::Microsoft.FSharp.Core.FSharpFunc<int,string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<int, string> InnerFunc;
    
      [DebuggerNonUserCode]
      internal IntFuncWrapperThree(FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(int value)
      {
        return this.InnerFunc.Invoke(value);
      }
    }
    /// <summary>
    /// String-then-int currying in the same steps as StringIntFuncCurryOne; the wrapper here is
    /// IntFuncWrapperThree.
    /// </summary>
    [Serializable]
    internal sealed class StringIntFuncCurryTwo : global::Microsoft.FSharp.Core.FSharpFunc<string,FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;
    
      [DebuggerNonUserCode]
      internal StringIntFuncCurryTwo(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> inner = this.OuterFunc.Invoke(value);
        return new IntFuncWrapperThree(inner);
      }
    }
    /// <summary>
    /// Int forwarder returned by StringIntFuncCurryThree.
    /// </summary>
    [Serializable]
    internal sealed class IntFuncWrapperFour : global::Microsoft.FSharp.Core.FSharpFunc<int,string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<int, string> InnerFunc;
    
      [DebuggerNonUserCode]
      internal IntFuncWrapperFour(FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(int value)
      {
        return this.InnerFunc.Invoke(value);
      }
    }
    /// <summary>
    /// String-then-int currying; Invoke applies OuterFunc to the string and wraps the result in
    /// IntFuncWrapperFour.
    /// </summary>
    [Serializable]
    internal sealed class StringIntFuncCurryThree : global::Microsoft.FSharp.Core.FSharpFunc<string,FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;
    
      [DebuggerNonUserCode]
      internal StringIntFuncCurryThree(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> inner = this.OuterFunc.Invoke(value);
        return new IntFuncWrapperFour(inner);
      }
    }
    /// <summary>
    /// Int forwarder returned by StringIntFuncCurryFour.
    /// </summary>
    [Serializable]
    internal sealed class IntFuncWrapperFive : global::Microsoft.FSharp.Core.FSharpFunc<int,string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<int, string> InnerFunc;
    
      [DebuggerNonUserCode]
      internal IntFuncWrapperFive(FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(int value)
      {
        return this.InnerFunc.Invoke(value);
      }
    }
    /// <summary>
    /// String-then-int currying whose partial result is an IntFuncWrapperFive.
    /// </summary>
    [Serializable]
    internal sealed class StringIntFuncCurryFour : global::Microsoft.FSharp.Core.FSharpFunc<string,FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;
    
      [DebuggerNonUserCode]
      internal StringIntFuncCurryFour(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> inner = this.OuterFunc.Invoke(value);
        return new IntFuncWrapperFive(inner);
      }
    }
    /// <summary>
    /// Int forwarder returned by StringIntFuncCurryFive.
    /// </summary>
    [Serializable]
    internal sealed class IntFuncWrapperSix : global::Microsoft.FSharp.Core.FSharpFunc<int,string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<int, string> InnerFunc;
    
      [DebuggerNonUserCode]
      internal IntFuncWrapperSix(FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(int value)
      {
        return this.InnerFunc.Invoke(value);
      }
    }
    /// <summary>
    /// String-then-int currying whose partial result is an IntFuncWrapperSix.
    /// </summary>
    [Serializable]
    internal sealed class StringIntFuncCurryFive : global::Microsoft.FSharp.Core.FSharpFunc<string,FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;
    
      [DebuggerNonUserCode]
      internal StringIntFuncCurryFive(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> inner = this.OuterFunc.Invoke(value);
        return new IntFuncWrapperSix(inner);
      }
    }
    /// <summary>
    /// Int forwarder returned by StringIntFuncCurrySix.
    /// </summary>
    [Serializable]
    internal sealed class IntFuncWrapperSeven : global::Microsoft.FSharp.Core.FSharpFunc<int,string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<int, string> InnerFunc;
    
      [DebuggerNonUserCode]
      internal IntFuncWrapperSeven(FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(int value)
      {
        return this.InnerFunc.Invoke(value);
      }
    }
    /// <summary>
    /// String-then-int currying whose partial result is an IntFuncWrapperSeven.
    /// </summary>
    [Serializable]
    internal sealed class StringIntFuncCurrySix : global::Microsoft.FSharp.Core.FSharpFunc<string,FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;
    
      [DebuggerNonUserCode]
      internal StringIntFuncCurrySix(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> inner = this.OuterFunc.Invoke(value);
        return new IntFuncWrapperSeven(inner);
      }
    }
    /// <summary>
    /// Int forwarder returned by StringIntFuncCurrySeven.
    /// </summary>
    [Serializable]
    internal sealed class IntFuncWrapperEight : global::Microsoft.FSharp.Core.FSharpFunc<int,string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<int, string> InnerFunc;
    
      [DebuggerNonUserCode]
      internal IntFuncWrapperEight(FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(int value)
      {
        return this.InnerFunc.Invoke(value);
      }
    }
    /// <summary>
    /// String-then-int currying whose partial result is an IntFuncWrapperEight. Like the others, it
    /// calls OuterFunc anew on every Invoke.
    /// </summary>
    [Serializable]
    internal sealed class StringIntFuncCurrySeven : global::Microsoft.FSharp.Core.FSharpFunc<string,FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;
    
      [DebuggerNonUserCode]
      internal StringIntFuncCurrySeven(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      public override FSharpFunc<int, string> Invoke(string value)
      {
        FSharpFunc<int, string> inner = this.OuterFunc.Invoke(value);
        return new IntFuncWrapperEight(inner);
      }
    }
    /// <summary>
    /// String forwarder that IntRangeErrorFormatter returns for its second argument.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncWrapperThree : global::Microsoft.FSharp.Core.FSharpFunc<string,string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<string, string> InnerFunc;
    
      [DebuggerNonUserCode]
      internal StringFuncWrapperThree(FSharpFunc<string, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(string value)
      {
        return this.InnerFunc.Invoke(value);
      }
    }
    /// <summary>
    /// The first argument is a 64-bit long and the second a string. Invoke(n) applies OuterFunc to
    /// n and wraps the string-to-string result in StringFuncWrapperThree. An int from a C# caller
    /// widens to long implicitly.
    /// </summary>
    [Serializable]
    internal sealed class IntRangeErrorFormatter : global::Microsoft.FSharp.Core.FSharpFunc<long,FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<long, FSharpFunc<string, string>> OuterFunc;
    
      [DebuggerNonUserCode]
      internal IntRangeErrorFormatter(FSharpFunc<long, FSharpFunc<string, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      public override FSharpFunc<string, string> Invoke(long value)
      {
        FSharpFunc<string, string> inner = this.OuterFunc.Invoke(value);
        return new StringFuncWrapperThree(inner);
      }
    }
    /// <summary>
    /// Last step of the three-string chain that CoercionErrorFormatter builds; it passes the third
    /// string to InnerFunc.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncWrapperFour : global::Microsoft.FSharp.Core.FSharpFunc<string,string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<string, string> InnerFunc;
    
      [DebuggerNonUserCode]
      internal StringFuncWrapperFour(FSharpFunc<string, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(string value)
      {
        return this.InnerFunc.Invoke(value);
      }
    }
    /// <summary>
    /// Middle step of that chain: it applies its stored function to the second string and wraps
    /// what comes back in StringFuncWrapperFour. Its field is called InnerFunc even though it holds
    /// a two-level function.
    /// </summary>
    [Serializable]
    internal sealed class StringStringFuncCurry : global::Microsoft.FSharp.Core.FSharpFunc<string,FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<string, FSharpFunc<string, string>> InnerFunc;
    
      [DebuggerNonUserCode]
      internal StringStringFuncCurry(FSharpFunc<string, FSharpFunc<string, string>> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override FSharpFunc<string, string> Invoke(string value)
      {
        FSharpFunc<string, string> inner = this.InnerFunc.Invoke(value);
        return new StringFuncWrapperFour(inner);
      }
    }
    /// <summary>
    /// Three-string chain. Invoke(a) gives a StringStringFuncCurry, whose Invoke(b) gives a
    /// StringFuncWrapperFour, whose Invoke(c) returns OuterFunc's result for a, b and c. Each level
    /// runs only when its own argument arrives.
    /// </summary>
    [Serializable]
    internal sealed class CoercionErrorFormatter : global::Microsoft.FSharp.Core.FSharpFunc<string,FSharpFunc<string, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> OuterFunc;
    
      [DebuggerNonUserCode]
      internal CoercionErrorFormatter(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string value)
      {
        // OuterFunc runs here with just the first string. The function it returns is kept for the
        // second string and is not called yet.
        FSharpFunc<string, FSharpFunc<string, string>> inner = this.OuterFunc.Invoke(value);
        return new StringStringFuncCurry(inner);
      }
    }
    /// <summary>
    /// String forwarder returned by StringPairPartialApplier.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncWrapperFive : global::Microsoft.FSharp.Core.FSharpFunc<string,string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<string, string> InnerFunc;
    
      [DebuggerNonUserCode]
      internal StringFuncWrapperFive(FSharpFunc<string, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(string value)
      {
        return this.InnerFunc.Invoke(value);
      }
    }
    [Serializable]
    internal sealed partial class StringPairPartialApplier : global::Microsoft.FSharp.Core.FSharpFunc<string,FSharpFunc<string, string>>
    {
      /// <summary>
      /// Holds the two-string function. It is named Inner but plays the same role as OuterFunc in
      /// the other two-step classes.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)] public FSharpFunc<string, FSharpFunc<string, string>> Inner;
    
      [DebuggerNonUserCode]
      internal StringPairPartialApplier(FSharpFunc<string, FSharpFunc<string, string>> inner)
      {
        this.Inner = inner;
      }

      /// <summary>
      /// Does in one expression what InvalidIdentMessage does in two: it applies Inner to the first
      /// string and wraps the result in StringFuncWrapperFive.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string value)
      {
        return new StringFuncWrapperFive(this.Inner.Invoke(value));
      }
    }
  }
}
