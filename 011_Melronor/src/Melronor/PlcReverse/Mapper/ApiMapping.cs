/*
 * Holds an immutable record made of a name and two ordered keyword lists, one for outputs and one
 * for inputs, and gives it value equality, hashing and ordering over those three fields. Ordering
 * and equality check the fields in the same order (name, then output keywords, then input
 * keywords) and stop at the first difference. The fields are set only by the constructor and are
 * exposed through read-only properties.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace Melronor.PlcReverse.Mapper {
  [Serializable]
  [CompilationMapping(SourceConstructFlags.RecordType)]
  public sealed class ApiMapping : IEquatable<ApiMapping>, IStructuralEquatable, IComparable<ApiMapping>, IComparable, IStructuralComparable {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal string name;
    /// <summary>
    /// List order is significant. Both Equals and CompareTo walk the lists element by element, so
    /// the same keywords in a different order make a different record.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> outputKeywords;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    internal FSharpList<string> inputKeywords;
    [CompilationMapping(SourceConstructFlags.Field, 0)]
    public string Name {
      [DebuggerNonUserCode]
      get { return name; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 1)]
    public FSharpList<string> OutputKeywords {
      [DebuggerNonUserCode]
      get { return outputKeywords; }
    }
    [CompilationMapping(SourceConstructFlags.Field, 2)]
    public FSharpList<string> InputKeywords {
      [DebuggerNonUserCode]
      get { return inputKeywords; }
    }
    [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(ApiMapping))]
    public ApiMapping(string name, FSharpList<string> outputKeywords, FSharpList<string> inputKeywords) {
      this.name = name;
      this.outputKeywords = outputKeywords;
      this.inputKeywords = inputKeywords;
    }
    public override string ToString() {
      // The "%+A" format prints the record structurally, with field names and list contents.
      return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<ApiMapping, string>, Unit, string, string, ApiMapping>("%+A")).Invoke(this);
    }
    public int CompareTo(ApiMapping obj) {
      if (this != null) {
        if (obj != null) {
          int num;
          IComparer comparer = LanguagePrimitives.GenericComparer;
          // Ordinal comparison works on UTF-16 code units, so "Zeta" sorts before "alpha" because
          // 'Z' (90) is below 'a' (97). The result can be any negative or positive number, not
          // only -1 or 1, and it is returned unchanged.
          num = string.CompareOrdinal(name, obj.name);
          if (num < 0) {
            return num;
          }
          if (num > 0) {
            return num;
          }
          comparer = LanguagePrimitives.GenericComparer;
          int num2;
          FSharpList<string> fSharpList = outputKeywords;
          FSharpList<string> fSharpList2 = obj.outputKeywords;
          // Lists compare lexicographically, element by element, and a list that is a prefix of
          // another sorts first, so ["a"] comes before ["a"; "b"].
          num2 = fSharpList.CompareTo(fSharpList2, comparer);
          if (num2 < 0) {
            return num2;
          }
          if (num2 > 0) {
            return num2;
          }
          comparer = LanguagePrimitives.GenericComparer;
          fSharpList = inputKeywords;
          fSharpList2 = obj.inputKeywords;
          return fSharpList.CompareTo(fSharpList2, comparer);
        }
        // A non-null record sorts after null, and two nulls compare as equal below.
        return 1;
      }
      if (obj != null) {
        return -1;
      }
      return 0;
    }
    public int CompareTo(object obj) {
      // The cast throws InvalidCastException for any other type. A null argument passes the cast
      // and yields 1.
      return CompareTo((ApiMapping)obj);
    }
    /// <summary>
    /// Uses the same field order as the typed overload, but the lists are compared with the
    /// caller's comparer. The name is still compared ordinally.
    /// </summary>
    public int CompareTo(object obj, IComparer comp) {
      ApiMapping apiMapping = (ApiMapping)obj;
      if (this != null) {
        if (apiMapping != null) {
          int num = string.CompareOrdinal(name, apiMapping.name);
          if (num < 0) {
            return num;
          }
          if (num > 0) {
            return num;
          }
          int num2;
          FSharpList<string> fSharpList = outputKeywords;
          FSharpList<string> fSharpList2 = apiMapping.outputKeywords;
          num2 = fSharpList.CompareTo(fSharpList2, comp);
          if (num2 < 0) {
            return num2;
          }
          if (num2 > 0) {
            return num2;
          }
          fSharpList = inputKeywords;
          fSharpList2 = apiMapping.inputKeywords;
          return fSharpList.CompareTo(fSharpList2, comp);
        }
        return 1;
      }
      if (apiMapping != null) {
        return -1;
      }
      return 0;
    }
    public int GetHashCode(IEqualityComparer comp) {
      if (this != null) {
        int num = 0;
        // Each step computes num = -1640531527 + h + (num << 6) + (num >> 2), folding in input
        // keywords first, then output keywords, then the name. In the first step num is 0, so the
        // result is -1640531527 + hash(inputKeywords). Overflow wraps in the default unchecked
        // context.
        num = -1640531527 + (inputKeywords.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        num = -1640531527 + (outputKeywords.GetHashCode(comp) + ((num << 6) + (num >> 2)));
        int num2 = -1640531527;
        string text = name;
        int num3;
        if (text == null) {
          num3 = 0;
        } else {
          num3 = text.GetHashCode();
        }
        num = num2 + (num3 + ((num << 6) + (num >> 2)));
        return num;
      }
      return 0;
    }
    public sealed override int GetHashCode() {
      return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
    }
    public bool Equals(ApiMapping obj, IEqualityComparer comp) {
      if (this != null) {
        if (obj != null) {
          // string.Equals here is ordinal and case-sensitive, so "Read" and "read" differ.
          if (string.Equals(name, obj.name)) {
            FSharpList<string> fSharpList = outputKeywords;
            FSharpList<string> fSharpList2 = obj.outputKeywords;
            if (fSharpList.Equals(fSharpList2, comp)) {
              fSharpList = inputKeywords;
              fSharpList2 = obj.inputKeywords;
              return fSharpList.Equals(fSharpList2, comp);
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }
    public bool Equals(object obj, IEqualityComparer comp) {
      ApiMapping apiMapping = this;
      // A null or differently typed argument gives false. The typed overload, by contrast, only
      // ever sees an ApiMapping.
      ApiMapping apiMapping2 = obj as ApiMapping;
      if (apiMapping2 != null) {
        return apiMapping.Equals(apiMapping2, comp);
      }
      return false;
    }
    public bool Equals(ApiMapping obj) {
      if (this != null) {
        if (obj != null) {
          if (string.Equals(name, obj.name)) {
            // List equality needs the same length and equal strings at each position.
            if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(outputKeywords, obj.outputKeywords)) {
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(inputKeywords, obj.inputKeywords);
            }
            return false;
          }
          return false;
        }
        return false;
      }
      return obj == null;
    }
    public sealed override bool Equals(object obj) {
      ApiMapping apiMapping = obj as ApiMapping;
      if (apiMapping != null) {
        return Equals(apiMapping);
      }
      return false;
    }
  }
}
