using System;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas;

public static partial class Ds2AasSubmodel1 {
  /// <summary>
  /// The four cases of JVal, each holding its payload in Item, and their tag numbers.
  /// </summary>
  public abstract partial class JVal {
    public static class Tags {
      public const int JObj = 0;
      public const int JArr = 1;
      public const int JStr = 2;
      public const int JBool = 3;
    }

    [Serializable]
    public class JObj : JVal {
      internal readonly FSharpList<Tuple<string, JVal>> item;
      internal JObj(FSharpList<Tuple<string, JVal>> item) : base(0) { this.item = item; }
      [CompilationMapping(SourceConstructFlags.Field, 0, 0)]
      public FSharpList<Tuple<string, JVal>> Item => item;
    }

    [Serializable]
    public class JArr : JVal {
      internal readonly FSharpList<JVal> item;
      internal JArr(FSharpList<JVal> item) : base(1) { this.item = item; }
      [CompilationMapping(SourceConstructFlags.Field, 1, 0)]
      public FSharpList<JVal> Item => item;
    }

    [Serializable]
    public class JStr : JVal {
      internal readonly string item;
      internal JStr(string item) : base(2) { this.item = item; }
      [CompilationMapping(SourceConstructFlags.Field, 2, 0)]
      public string Item => item;
    }

    [Serializable]
    public class JBool : JVal {
      internal readonly bool item;
      internal JBool(bool item) : base(3) { this.item = item; }
      [CompilationMapping(SourceConstructFlags.Field, 3, 0)]
      public bool Item => item;
    }

    public bool Equals(JVal obj) => Equals(obj, LanguagePrimitives.GenericEqualityComparer);

    public override bool Equals(object obj) => obj is JVal other && Equals(other);
  }
}
