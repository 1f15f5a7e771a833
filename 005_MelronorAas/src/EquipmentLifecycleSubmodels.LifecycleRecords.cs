/*
 * Defines record types for predictive maintenance options and for a finished lifecycle submodel,
 * each with structural equality, hashing and a printed form, plus small function objects that pass
 * curried arguments through one stage at a time. Equality and hashing read the same fields, so
 * instances work as dictionary keys and set members. A caller holding a wrapper supplies one
 * argument per Invoke, gets back a new wrapper for the next stage, and gets the final string only
 * once every argument has been given. DocumentEntryMapper stores a source hash, a list and a set
 * handed in by its creator, so its calls and the creator share that list and set.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Nodes;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Aas
{

  public static partial class EquipmentLifecycleSubmodels
  {

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed partial class PredictiveMaintenanceOptions : IEquatable<PredictiveMaintenanceOptions>, IStructuralEquatable
    {
      /// <summary>
      /// Uses the "%+A" structured format, which prints the record with its field names and values
      /// through reflection.
      /// </summary>
      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<PredictiveMaintenanceOptions, string>>(new PrintfFormat<FSharpFunc<PredictiveMaintenanceOptions, string>, Unit, string, string, PredictiveMaintenanceOptions>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Folds each field into a running value with num = -1640531527 + (fieldHash + (num &lt;&lt;
      /// 6) + (num &gt;&gt; 2)), in unchecked int arithmetic where shifts and sums wrap on
      /// overflow. The comparer is used only for the double and JsonObject fields.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          var num = 0;
          var num2 = -1640531527;
          var text = Label;
          int num3;
          if (text == null)
            num3 = 0;
          else
            num3 = ((object)text).GetHashCode();

          // Worked example: with num at 0 and a null Label, the hash is 0, so num becomes
          // -1640531527 + (0 + 0 + 0) = -1640531527.
          num = num2 + (num3 + ((num << 6) + (num >> 2)));
          // Step, Upper and Lower go through the comparer's generic hash rather than
          // double.GetHashCode, so a custom comparer changes how these fields are hashed.
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, Step) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, Upper) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<double>(comp, Lower) + ((num << 6) + (num >> 2)));
          // Enabled adds 1 when true and 0 when false before mixing.
          num = -1640531527 + ((Enabled ? 1 : 0) + ((num << 6) + (num >> 2)));
          // Metadata is mixed in last and its hash is returned directly. Changing the field order
          // changes every hash value produced.
          return -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<JsonObject>(comp, Metadata) + ((num << 6) + (num >> 2)));
        }

        return 0;
      }

      /// <summary>
      /// The parameterless hash uses the F# generic equality comparer, so JsonObject and double
      /// fields are hashed the same way as in the comparer overload.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Compares Metadata through the supplied comparer first, then Enabled, Lower, Upper, Step
      /// and Label. The &amp;&amp; chain stops at the first mismatch. The doubles are compared with
      /// ==, so a NaN in any of them makes the two records unequal under this overload.
      /// </summary>
      public bool Equals(PredictiveMaintenanceOptions obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonObject>(comp, Metadata, obj.Metadata) && (Enabled == obj.Enabled && (Lower == obj.Lower && (Upper == obj.Upper && (Step == obj.Step && string.Equals(Label, obj.Label)))));
          }

          return false;
        }

        return obj == null;
      }

      /// <summary>
      /// Any argument that is not a PredictiveMaintenanceOptions, including null, yields false
      /// without reaching the comparer.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp)
      {
        var predictiveMaintenanceOptions = this;
        var predictiveMaintenanceOptions2 = obj as PredictiveMaintenanceOptions;
        if (predictiveMaintenanceOptions2 != null)
          return predictiveMaintenanceOptions.Equals(predictiveMaintenanceOptions2, comp);

        return false;
      }


      /// <summary>
      /// Metadata is compared with F# equivalence-relation equality, and the remaining fields are
      /// left to EqualsPredictiveOptions, called with a null comparer. This path can therefore
      /// disagree with the comparer overload on the double fields.
      /// </summary>
      public bool Equals(PredictiveMaintenanceOptions obj)
      {
        if (this != null)
        {
          if (obj != null)
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<JsonObject>(Metadata, obj.Metadata) && EqualsPredictiveOptions(this, obj, null);

          return false;
        }

        return obj == null;
      }

      /// <summary>
      /// Returns false for null or for another type; otherwise it uses the typed Equals above, not
      /// the comparer overload.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        var predictiveMaintenanceOptions = obj as PredictiveMaintenanceOptions;
        if (predictiveMaintenanceOptions != null)
          return Equals(predictiveMaintenanceOptions);

        return false;
      }
    }

    /// <summary>
    /// Holds the result of building one submodel: its short id, submodel id, semantic id, JSON body
    /// and extra files. The properties only read the backing fields, which the constructor sets.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class BuiltLifecycleSubmodel : IEquatable<BuiltLifecycleSubmodel>, IStructuralEquatable
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string IdShortValue;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string SubmodelIdValue;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string SemanticIdValue;

      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal JsonObject SubmodelJsonValue;

      /// <summary>
      /// Each list entry pairs a string with a byte array. F# structural equality compares the
      /// arrays element by element, so two entries with the same bytes in different array instances
      /// are equal.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpList<Tuple<string, byte[]>> SupplementaryFilesValue;

      [CompilationMapping(SourceConstructFlags.Field, 0)]
      public string IdShort
      {
        [DebuggerNonUserCode]
        get
        {
          return IdShortValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 1)]
      public string SubmodelId
      {
        [DebuggerNonUserCode]
        get
        {
          return SubmodelIdValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 2)]
      public string SemanticId
      {
        [DebuggerNonUserCode]
        get
        {
          return SemanticIdValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 3)]
      public JsonObject SubmodelJson
      {
        [DebuggerNonUserCode]
        get
        {
          return SubmodelJsonValue;
        }
      }

      [CompilationMapping(SourceConstructFlags.Field, 4)]
      public FSharpList<Tuple<string, byte[]>> SupplementaryFiles
      {
        [DebuggerNonUserCode]
        get
        {
          return SupplementaryFilesValue;
        }
      }

      /// <summary>
      /// Keeps all fields and properties of this type from being trimmed, because the "%+A" printer
      /// in ToString finds them through reflection.
      /// </summary>
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(BuiltLifecycleSubmodel))]
      public BuiltLifecycleSubmodel(string idShort, string submodelId, string semanticId, JsonObject submodelJson, FSharpList<Tuple<string, byte[]>> supplementaryFiles)
      {
        // Stores the arguments as given, with no null checks or copying, so later changes to the
        // passed JsonObject are visible through SubmodelJson.
        IdShortValue = idShort;
        SubmodelIdValue = submodelId;
        SemanticIdValue = semanticId;
        SubmodelJsonValue = submodelJson;
        SupplementaryFilesValue = supplementaryFiles;
      }

      public override string ToString()
      {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<BuiltLifecycleSubmodel, string>>(new PrintfFormat<FSharpFunc<BuiltLifecycleSubmodel, string>, Unit, string, string, BuiltLifecycleSubmodel>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Mixes the fields in reverse declaration order: supplementary files, JSON, semantic id,
      /// submodel id, then short id. The same step formula is used as in the options record.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp)
      {
        if (this != null)
        {
          var num = 0;
          // Calls the list's own structural hash with the comparer, which reads every tuple and
          // byte array, so hashing cost grows with the total size of the files.
          num = -1640531527 + (SupplementaryFilesValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<JsonObject>(comp, SubmodelJsonValue) + ((num << 6) + (num >> 2)));
          var num2 = -1640531527;
          var text = SemanticIdValue;
          int num3;
          if (text == null)
            num3 = 0;
          else
            num3 = ((object)text).GetHashCode();

          // Null strings contribute 0, and a non-null string uses string.GetHashCode, which
          // matches the ordinal string.Equals used in equality.
          num = num2 + (num3 + ((num << 6) + (num >> 2)));
          var num4 = -1640531527;
          text = SubmodelIdValue;
          int num5;
          if (text == null)
            num5 = 0;
          else
            num5 = ((object)text).GetHashCode();

          num = num4 + (num5 + ((num << 6) + (num >> 2)));
          var num6 = -1640531527;
          text = IdShortValue;
          int num7;
          if (text == null)
            num7 = 0;
          else
            num7 = ((object)text).GetHashCode();

          return num6 + (num7 + ((num << 6) + (num >> 2)));
        }

        return 0;
      }

      public sealed override int GetHashCode()
      {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Compares the three strings first, which is cheap, before the JSON tree and the file list,
      /// so records with different ids skip the deep comparisons.
      /// </summary>
      public bool Equals(BuiltLifecycleSubmodel obj, IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            return string.Equals(IdShortValue, obj.IdShortValue) && (string.Equals(SubmodelIdValue, obj.SubmodelIdValue) && (string.Equals(SemanticIdValue, obj.SemanticIdValue) && (LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<JsonObject>(comp, SubmodelJsonValue, obj.SubmodelJsonValue) && SupplementaryFilesValue.Equals(obj.SupplementaryFilesValue, comp))));
          }

          return false;
        }

        return obj == null;
      }

      public bool Equals(object obj, IEqualityComparer comp)
      {
        var builtLifecycleSubmodel = this;
        var builtLifecycleSubmodel2 = obj as BuiltLifecycleSubmodel;
        if (builtLifecycleSubmodel2 != null)
          return builtLifecycleSubmodel.Equals(builtLifecycleSubmodel2, comp);

        return false;
      }


      /// <summary>
      /// Same field order as the comparer overload, but the JSON and the file list use F#
      /// equivalence-relation equality in place of a supplied comparer.
      /// </summary>
      public bool Equals(BuiltLifecycleSubmodel obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            return string.Equals(IdShortValue, obj.IdShortValue) && (string.Equals(SubmodelIdValue, obj.SubmodelIdValue) && (string.Equals(SemanticIdValue, obj.SemanticIdValue) && (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<JsonObject>(SubmodelJsonValue, obj.SubmodelJsonValue) && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Tuple<string, byte[]>>>(SupplementaryFilesValue, obj.SupplementaryFilesValue))));
          }

          return false;
        }

        return obj == null;
      }

      public sealed override bool Equals(object obj)
      {
        var builtLifecycleSubmodel = obj as BuiltLifecycleSubmodel;
        if (builtLifecycleSubmodel != null)
          return Equals(builtLifecycleSubmodel);

        return false;
      }
    }

    /// <summary>
    /// One stage of a curried function: it forwards an int to InnerFunc and returns that function's
    /// string unchanged.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringWrapper : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> InnerFunc;

      [DebuggerNonUserCode]
      internal IntToStringWrapper(FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(int arg20)
      {
        return InnerFunc.Invoke(arg20);
      }
    }

    [Serializable]
    internal sealed class StringToIntToStringWrapper : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;

      [DebuggerNonUserCode]
      internal StringToIntToStringWrapper(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      /// <summary>
      /// Applies the first argument, then wraps the int-to-string function that comes back, so each
      /// string argument creates a new wrapper and nothing is cached.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(string arg10)
      {
        var fSharpFunc = OuterFunc.Invoke(arg10);
        return new IntToStringWrapper(fSharpFunc);
      }
    }

    /// <summary>
    /// Same shape and behaviour as IntToStringWrapper, kept as a separate type that pairs with
    /// StringToIntToStringForwarder.
    /// </summary>
    [Serializable]
    internal sealed class IntToStringForwarder : FSharpFunc<int, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, string> InnerFunc;

      [DebuggerNonUserCode]
      internal IntToStringForwarder(FSharpFunc<int, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(int arg20)
      {
        return InnerFunc.Invoke(arg20);
      }
    }

    [Serializable]
    internal sealed class StringToIntToStringForwarder : FSharpFunc<string, FSharpFunc<int, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, string>> OuterFunc;

      [DebuggerNonUserCode]
      internal StringToIntToStringForwarder(FSharpFunc<string, FSharpFunc<int, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      /// <summary>
      /// Applies the string to OuterFunc and returns an IntToStringForwarder around the result,
      /// ready for the int argument.
      /// </summary>
      public override FSharpFunc<int, string> Invoke(string arg10)
      {
        var fSharpFunc = OuterFunc.Invoke(arg10);
        return new IntToStringForwarder(fSharpFunc);
      }
    }

    /// <summary>
    /// Last stage of a three-argument chain: it passes the final string to InnerFunc and returns
    /// that function's result.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionWrapper : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerFunc;

      [DebuggerNonUserCode]
      internal StringFunctionWrapper(FSharpFunc<string, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(string arg30)
      {
        return InnerFunc.Invoke(arg30);
      }
    }

    [Serializable]
    internal sealed class IntToStringFunctionWrapper : FSharpFunc<int, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<int, FSharpFunc<string, string>> InnerFunc;

      [DebuggerNonUserCode]
      internal IntToStringFunctionWrapper(FSharpFunc<int, FSharpFunc<string, string>> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      /// <summary>
      /// Applies the int to InnerFunc and wraps the returned string-to-string function as the third
      /// stage.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(int arg20)
      {
        var fSharpFunc = InnerFunc.Invoke(arg20);
        return new StringFunctionWrapper(fSharpFunc);
      }
    }

    /// <summary>
    /// Entry point of a string, int, string chain. Example: Invoke("a") gives an
    /// IntToStringFunctionWrapper, its Invoke(3) gives a StringFunctionWrapper, and that one's
    /// Invoke("b") returns whatever OuterFunc gives for "a", 3 and "b".
    /// </summary>
    [Serializable]
    internal sealed class FileNameFormatter : FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> OuterFunc;

      [DebuggerNonUserCode]
      internal FileNameFormatter(FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      public override FSharpFunc<int, FSharpFunc<string, string>> Invoke(string arg10)
      {
        var fSharpFunc = OuterFunc.Invoke(arg10);
        return new IntToStringFunctionWrapper(fSharpFunc);
      }
    }

    [Serializable]
    internal sealed class LanguageSubmodelBuilder : FSharpFunc<string, JsonObject>
    {
      [DebuggerNonUserCode]
      internal LanguageSubmodelBuilder()
      {
      }

      /// <summary>
      /// Passes the incoming string as the last argument to rawProp, together with an empty first
      /// argument, a null second argument, the fixed identifier string and the "xs:string" type
      /// name. l is used as given, with no checks.
      /// </summary>
      public override JsonObject Invoke(string l)
      {
        return rawProp("", null, "0173-1#02-AAO108#004/0173-1#02-AAO108#004", "xs:string", l);
      }

      /// <summary>
      /// The builder holds no state, so one shared instance serves every caller.
      /// </summary>
      internal static readonly LanguageSubmodelBuilder Instance = new LanguageSubmodelBuilder();
    }

    [Serializable]
    internal sealed class StringFunctionForwarder : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerFunc;

      [DebuggerNonUserCode]
      internal StringFunctionForwarder(FSharpFunc<string, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(string arg20)
      {
        return InnerFunc.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-stage curried function over strings. Applying the first string to OuterFunc yields a
    /// StringFunctionForwarder that waits for the second string.
    /// </summary>
    [Serializable]
    internal sealed class EnglishHashSuffixFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

      [DebuggerNonUserCode]
      internal EnglishHashSuffixFormatter(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        var fSharpFunc = OuterFunc.Invoke(arg10);
        return new StringFunctionForwarder(fSharpFunc);
      }
    }

    /// <summary>
    /// Forwards its single string to InnerFunc, like StringFunctionForwarder, but is created by
    /// KoreanHashSuffixFormatter.
    /// </summary>
    [Serializable]
    internal sealed class StringFunctionSecondForwarder : FSharpFunc<string, string>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> InnerFunc;

      [DebuggerNonUserCode]
      internal StringFunctionSecondForwarder(FSharpFunc<string, string> innerFunc)
      {
        this.InnerFunc = innerFunc;
      }

      public override string Invoke(string arg20)
      {
        return InnerFunc.Invoke(arg20);
      }
    }

    [Serializable]
    internal sealed class KoreanHashSuffixFormatter : FSharpFunc<string, FSharpFunc<string, string>>
    {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> OuterFunc;

      [DebuggerNonUserCode]
      internal KoreanHashSuffixFormatter(FSharpFunc<string, FSharpFunc<string, string>> outerFunc)
      {
        this.OuterFunc = outerFunc;
      }

      /// <summary>
      /// Applies the first string and wraps the resulting function, so the final result comes from
      /// OuterFunc given both strings in order.
      /// </summary>
      public override FSharpFunc<string, string> Invoke(string arg10)
      {
        var fSharpFunc = OuterFunc.Invoke(arg10);
        return new StringFunctionSecondForwarder(fSharpFunc);
      }
    }

    [Serializable]
    internal sealed partial class DocumentEntryMapper : OptimizedClosures.FSharpFunc<int, HandoverDocumentInput, JsonObject>
    {
      /// <summary>
      /// Captured per mapper instance. The two-argument Invoke over an index and a
      /// HandoverDocumentInput reads this value together with the list and set below.
      /// </summary>
      public string sourceSha256;

      /// <summary>
      /// The caller's list is stored by reference rather than copied, so entries this mapper adds
      /// are visible to the creator after the mapping runs.
      /// </summary>
      public List<Tuple<string, byte[]>> supplFiles;

      /// <summary>
      /// A HashSet referenced by both the mapper and its creator. One set therefore spans all
      /// documents mapped with this instance, and a name already in it is found across every call.
      /// </summary>
      public HashSet<string> usedNames;

      [DebuggerNonUserCode]
      internal DocumentEntryMapper(string sourceSha256, List<Tuple<string, byte[]>> supplFiles, HashSet<string> usedNames)
      {
        this.sourceSha256 = sourceSha256;
        this.supplFiles = supplFiles;
        this.usedNames = usedNames;
      }
    }
  }

}
