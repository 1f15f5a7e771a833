/*
 * Sorts one PLC bit name into a BitKind: first by exact lookup in the configured step-sequence
 * symbols, then through classifyByPatterns. The regex properties and defaultOptions only forward
 * to static fields of ClassifierPatterns2, so the first read of any of them builds every shared
 * pattern at once. Options holds a memory-area offset and the symbol list, and compares, hashes
 * and prints structurally in the F# manner, ordering by offset before symbols. SplitNeighbours
 * cuts a name at one index into the text before and the text after it.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.RegularExpressions;

#pragma warning disable CS8618, CS0168, CS1591

namespace Melronor.PlcReverse.Classifier;

[global::Microsoft.FSharp.Core.RequireQualifiedAccess]
public static partial class Step7Classifier
{
  /// <summary>
  /// Like the other pattern properties, this returns the same static readonly instance on every
  /// read and never builds a new Regex.
  /// </summary>
  internal static Regex step7OutRx
  {
    get
    {
      return global::Patterns.ClassifierPatterns2.Step7OutRegex;
    }
  }

  internal static Regex step7InRx
  {
    get
    {
      return global::Patterns.ClassifierPatterns2.Step7InRegex;
    }
  }

  internal static Regex iecOutRx
  {
    get
    {
      return global::Patterns.ClassifierPatterns2.IecOutRegex;
    }
  }

  internal static Regex iecInRx
  {
    get
    {
      return global::Patterns.ClassifierPatterns2.IecInRegex;
    }
  }

  internal static Regex dbOutRx
  {
    get
    {
      return global::Patterns.ClassifierPatterns2.DbOutRegex;
    }
  }

  internal static Regex dbInRx
  {
    get
    {
      return global::Patterns.ClassifierPatterns2.DbInRegex;
    }
  }

  internal static Regex memRx
  {
    get
    {
      return global::Patterns.ClassifierPatterns2.MemoryRegex;
    }
  }

  internal static Regex sfcStepRx
  {
    get
    {
      return global::Patterns.ClassifierPatterns2.SfcStepRegex;
    }
  }

  internal static Regex sfcTransRx
  {
    get
    {
      return global::Patterns.ClassifierPatterns2.SfcTransitionRegex;
    }
  }

  /// <summary>
  /// Offset 0 and an empty symbol array, so under these options isStepSequenceSymbol is false for
  /// every name.
  /// </summary>
  public static Melronor.PlcReverse.Classifier.Step7Classifier.Options defaultOptions
  {
    get
    {
      return global::Patterns.ClassifierPatterns2.DefaultOptions;
    }
  }

  /// <summary>
  /// Compares bit with every configured symbol using ordinal, case-insensitive equality, so "s1"
  /// matches a symbol "S1", and duplicate entries change nothing. Both bit and the array must be
  /// non-null, and default(Options) leaves the array null.
  /// </summary>
  public static bool isStepSequenceSymbol(Options opts, string bit)
  {
    bool found = false;
    string[] ts = opts.StepSequenceSymbols;
    for (int i = 0; i < ts.Length; i++)
    {
      string s = ts[i];
      if (!found && bit.Equals(s, StringComparison.OrdinalIgnoreCase))
      {
        found = true;
      }
    }
    return found;
  }

  /// <summary>
  /// Returns a kind, two optional strings and a number, where null stands for F# None. A null or
  /// empty name gives Unknown with 0.0, and a configured step-sequence symbol gives Internal with
  /// 0.9. Any other name is passed to classifyByPatterns with a null second argument.
  /// </summary>
  public static Tuple<BitKind, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>, double> classifyBit(Options opts, string bit)
  {
    if (string.IsNullOrEmpty(bit))
    {
      return new Tuple<BitKind, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>, double>(BitKind.Unknown, null, null, 0d);
    }
    if (global::Melronor.PlcReverse.Classifier.Step7Classifier.isStepSequenceSymbol(opts, bit))
    {
      return new Tuple<BitKind, global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>, double>(BitKind.Internal, null, null, .9d);
    }
    return global::Melronor.PlcReverse.Classifier.Step7Classifier.classifyByPatterns(bit, null);
  }

  /// <summary>
  /// Returns the text before idx and the text after it, leaving out the character at idx. Both
  /// parts are always Some, possibly holding an empty string. For "DB1.DBX" and idx 3 the result is
  /// "DB1" and "DBX".
  /// </summary>
  internal static Tuple<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>> SplitNeighbours(string bit, int idx, global::Microsoft.FSharp.Core.Unit unitVar)
  {
    string a;
    int prevStart = idx - 1;
    int l1 = bit.Length;
    int a1 = 0 + l1;
    // Clamps the last kept index to the end of the string, so an idx past the end keeps the whole
    // string. With idx 0 this is -1, which gives an empty prefix.
    int endIdx1 = prevStart < a1 ? prevStart : a1 - 1;
    int fd0 = endIdx1 - 0 + 1;
    a = fd0 <= 0 ? "" : bit.Substring(0, fd0);
    string c;
    int nextEnd = idx + 1;
    int l2 = bit.Length;
    // A negative idx starts the suffix at 0 and returns the whole string, while an idx at or past
    // the last character gives an empty suffix.
    int start = nextEnd < 0 ? 0 : nextEnd;
    int endIdx2 = 0 + l2 - 1;
    int fd = endIdx2 - start + 1;
    c = fd <= 0 ? "" : bit.Substring(start, fd);
    return new Tuple<global::Microsoft.FSharp.Core.FSharpOption<string>, global::Microsoft.FSharp.Core.FSharpOption<string>>(global::Microsoft.FSharp.Core.FSharpOption<string>.Some(a), global::Microsoft.FSharp.Core.FSharpOption<string>.Some(c));
  }

  [global::System.Serializable]
  public struct Options : global::System.IEquatable<Options>, global::System.IComparable<Options>, global::System.IComparable, global::System.Collections.IStructuralEquatable, global::System.Collections.IStructuralComparable
  {
    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int memAreaOffset;

    [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string[] stepSequenceSymbols;

    public readonly int MemAreaOffset
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return memAreaOffset;
      }
    }

    public readonly string[] StepSequenceSymbols
    {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get
      {
        return stepSequenceSymbols;
      }
    }

    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.PlcReverse.Classifier.Step7Classifier.Options))]
    public Options(int memAreaOffset, string[] stepSequenceSymbols)
    {
      this.memAreaOffset = memAreaOffset;
      this.stepSequenceSymbols = stepSequenceSymbols;
    }

    public override string ToString()
    {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Classifier.Step7Classifier.Options, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.PlcReverse.Classifier.Step7Classifier.Options, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.PlcReverse.Classifier.Step7Classifier.Options>("%+A")).Invoke(this);
    }

    public int CompareTo(Options obj)
    {
      int num;
      global::System.Collections.IComparer comp = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
      // Offsets decide first, and the symbol arrays are compared with F# generic comparison only
      // when the offsets are equal.
      num = memAreaOffset == obj.memAreaOffset ? 0 : (memAreaOffset < obj.memAreaOffset ? -1 : 1);
      if (num < 0)
      {
        return num;
      }
      else if (num > 0)
      {
        return num;
      }
      else
      {
        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer, stepSequenceSymbols, obj.stepSequenceSymbols);
      }
    }

    public int CompareTo(object obj)
    {
      // Unboxes obj, so any argument that is not a boxed Options throws instead of returning a
      // result.
      return CompareTo((Options)obj);
    }

    public int CompareTo(object obj, global::System.Collections.IComparer comp)
    {
      var vcO = (Options)obj;
      int r;
      r = memAreaOffset == vcO.memAreaOffset ? 0 : (memAreaOffset < vcO.memAreaOffset ? -1 : 1);
      if (r < 0)
      {
        return r;
      }
      else if (r > 0)
      {
        return r;
      }
      else
      {
        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<string[]>(comp, stepSequenceSymbols, vcO.stepSequenceSymbols);
      }
    }

    public int GetHashCode(global::System.Collections.IEqualityComparer comp)
    {
      int x = 0;
      // Mixes the symbol hash first and then the offset, each step adding the constant, the value
      // and shifts of the previous x. Because x starts at 0, the first step is just the constant
      // plus the array hash.
      x = ((-1640531527 + global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<string[]>(comp, stepSequenceSymbols)) + (((x << 6) + (x >> 2)))) | 0;
      x = ((-1640531527 + memAreaOffset) + (((x << 6) + (x >> 2)))) | 0;
      return x;
    }

    public override int GetHashCode()
    {
      return GetHashCode(global::Microsoft.FSharp.Core.LanguagePrimitives.GenericEqualityComparer);
    }

    public bool Equals(Options obj, global::System.Collections.IEqualityComparer comp)
    {
      if (memAreaOffset == obj.memAreaOffset)
      {
        // Compares the arrays element by element with the supplied comparer, so two distinct
        // arrays holding the same strings are equal.
        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<string[]>(comp, stepSequenceSymbols, obj.stepSequenceSymbols);
      }
      else
      {
        return false;
      }
    }

    public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
    {
      if (obj is Options)
      {
        var vcO = (Options)obj;
        return Equals(vcO, comp);
      }
      else
      {
        return false;
      }
    }

    public bool Equals(Options obj)
    {
      if (memAreaOffset == obj.memAreaOffset)
      {
        // Uses F# equivalence-relation equality, which compares the arrays element by element
        // without a comparer from the caller.
        return global::Microsoft.FSharp.Core.LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<string[]>(stepSequenceSymbols, obj.stepSequenceSymbols);
      }
      else
      {
        return false;
      }
    }

    public override bool Equals(object obj)
    {
      if (obj is Options)
      {
        return Equals((Options)obj);
      }
      else
      {
        return false;
      }
    }
  }
}
