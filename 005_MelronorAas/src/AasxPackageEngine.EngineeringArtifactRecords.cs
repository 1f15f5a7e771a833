/*
 * Supplies the small function objects and record types that the AASX packaging code hands to F#
 * list and sequence operations. These include predicates over package entries, XML elements,
 * reserved system declarations, error diagnostics and twin bindings for one joint. It also has
 * selectors and comparers keyed on an entry's path, name builders that turn a joint spec into its
 * Minimum, Maximum and Initial names, and wrappers that forward curried string functions one
 * argument at a time. Package entries travel as (path, bytes) tuples, and every entry closure here
 * reads only the path. The two records carry an artifact request into the engine and a provider's
 * artifact entries back out, with structural equality, hashing and, for the set, ordering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO.Compression;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Security.Cryptography;
using System.Xml.Linq;
using Melronor.Aas;
using Melronor.Codegen;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Runtime;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using static Melronor.Aas.DsAasxThumbnail;
using Melronor.Rt;

namespace Melronor.Aas {
  public static partial class AasxPackageEngine {
    internal sealed partial class CurriedStringIntClosure : FSharpFunc<string, FSharpFunc<int, string>> {
       /// <summary>
       /// Applies the stored curried function to the string argument and wraps the resulting int
       /// closure in IntToStringFunc, so the caller still supplies the int in a separate call
       /// rather than receiving a finished string here.
       /// </summary>
       public override FSharpFunc<int, string> Invoke(string arg10) {
          FSharpFunc<int, string> clo11 = this.Inner.Invoke(arg10);
          return new IntToStringFunc(clo11);
       }
    }

    /// <summary>
    /// Compares one fixed path against the path of each entry it is given, and the byte payload is
    /// ignored. The result follows StringComparer.Ordinal with the stored key on the left, so it is
    /// negative when the key sorts first: key "a/b" against "a/c" gives a negative number, and
    /// equal paths give 0. Ordinal means code-unit order without culture rules, so "Z" sorts before
    /// "a".
    /// </summary>
    [global::System.Serializable]
    internal sealed class OrdinalKeyComparer : FSharpFunc<Tuple<string, byte[]>, int> {
       /// <summary>
       /// The path every later entry is measured against; it is set once by the constructor.
       /// </summary>
       public string key;
       [global::System.Diagnostics.DebuggerNonUserCode]
       internal OrdinalKeyComparer(string key) {
          this.key = key;
       }
       public override int Invoke(Tuple<string, byte[]> tupledArg) {
          string path = tupledArg.Item1;
          byte[] _1 = tupledArg.Item2;
          return global::System.StringComparer.Ordinal.Compare(this.key, path);
       }
    }

    /// <summary>
    /// Takes an entry and returns an OrdinalKeyComparer bound to that entry's path, so comparing
    /// entries x and y runs as factory(x) and then result(y). Only Item1 of x is kept.
    /// </summary>
    [global::System.Serializable]
    internal sealed class OrdinalKeyComparerFactory : FSharpFunc<Tuple<string, byte[]>, FSharpFunc<Tuple<string, byte[]>, int>> {
       /// <summary>
       /// Holds no state, so one shared instance serves every call.
       /// </summary>
       internal static readonly OrdinalKeyComparerFactory Instance = new OrdinalKeyComparerFactory();
       [global::System.Diagnostics.DebuggerNonUserCode]
       internal OrdinalKeyComparerFactory() {
       }
       public override FSharpFunc<Tuple<string, byte[]>, int> Invoke(Tuple<string, byte[]> tupledArg) {
          string key = tupledArg.Item1;
          byte[] _1 = tupledArg.Item2;
          return new OrdinalKeyComparer(key);
       }
    }

    /// <summary>
    /// Decides each shell entirely through DsAasxThumbnail.ownsShell, wrapped as an F# function
    /// value so a list of AasShellDoc can be filtered or searched with it.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ShellExistsPredicate : FSharpFunc<AasShellDoc, bool> {
       internal static readonly ShellExistsPredicate Instance = new ShellExistsPredicate();
       [global::System.Diagnostics.DebuggerNonUserCode]
       internal ShellExistsPredicate() {
       }
       public override bool Invoke(AasShellDoc shell) {
          return DsAasxThumbnail.ownsShell(shell);
       }
    }

    /// <summary>
    /// Matches only the entry whose path is exactly "aasx/ds_aasx_thumbnail_icon.png".
    /// string.Equals here is ordinal and case-sensitive, so "AASX/..." or a path with a leading "/"
    /// does not match, and the bytes are never inspected.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ThumbnailEntryPredicate : FSharpFunc<Tuple<string, byte[]>, bool> {
       internal static readonly ThumbnailEntryPredicate Instance = new ThumbnailEntryPredicate();
       [global::System.Diagnostics.DebuggerNonUserCode]
       internal ThumbnailEntryPredicate() {
       }
       public override bool Invoke(Tuple<string, byte[]> tupledArg) {
          string path = tupledArg.Item1;
          byte[] _1 = tupledArg.Item2;
          return string.Equals(path, "aasx/ds_aasx_thumbnail_icon.png");
       }
    }

    /// <summary>
    /// Projects an entry to its path and drops the bytes, for sorting, grouping or listing entries
    /// by name.
    /// </summary>
    [global::System.Serializable]
    internal sealed class EntryNameSelector : FSharpFunc<Tuple<string, byte[]>, string> {
       internal static readonly EntryNameSelector Instance = new EntryNameSelector();
       [global::System.Diagnostics.DebuggerNonUserCode]
       internal EntryNameSelector() {
       }
       public override string Invoke(Tuple<string, byte[]> tupledArg) {
          string path = tupledArg.Item1;
          byte[] _1 = tupledArg.Item2;
          return path;
       }
    }

    /// <summary>
    /// Matches an XElement by local name only, so the element's XML namespace is not checked. The
    /// comparison is ordinal and case-sensitive, so "ConceptDescriptions" does not match.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ConceptDescriptionsElementPredicate : FSharpFunc<XElement, bool> {
       internal static readonly ConceptDescriptionsElementPredicate Instance = new ConceptDescriptionsElementPredicate();
       [global::System.Diagnostics.DebuggerNonUserCode]
       internal ConceptDescriptionsElementPredicate() {
       }
       public override bool Invoke(XElement el) {
          return string.Equals(el.Name.LocalName, "conceptDescriptions", global::System.StringComparison.Ordinal);
       }
    }

    /// <summary>
    /// Returns true for the names Reference and Preview in any letter case, and for Joint followed
    /// by one or more digits and nothing else, such as "Joint3" or "JOINT12". "Joint", "Joint_3"
    /// and "MyJoint3" give false because the pattern is anchored at both ends.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ReservedSystemDeclPredicate : FSharpFunc<SystemDecl, bool> {
       internal static readonly ReservedSystemDeclPredicate Instance = new ReservedSystemDeclPredicate();
       [global::System.Diagnostics.DebuggerNonUserCode]
       internal ReservedSystemDeclPredicate() {
       }
       public override bool Invoke(SystemDecl s) {
          // The two fixed names are tested first, and the regular expression runs only when
          // neither of them matches.
          if (!s.Name.Equals("Reference", global::System.StringComparison.OrdinalIgnoreCase)) {
             if (!s.Name.Equals("Preview", global::System.StringComparison.OrdinalIgnoreCase)) {
                return global::System.Text.RegularExpressions.Regex.IsMatch(s.Name, "^Joint\\d+$", global::System.Text.RegularExpressions.RegexOptions.IgnoreCase);
             }
          }
          return true;
       }
    }

    /// <summary>
    /// char.IsDigit accepts every Unicode decimal digit, not only '0' to '9', so digits from other
    /// scripts also pass.
    /// </summary>
    [global::System.Serializable]
    internal sealed class DigitCharPredicate : FSharpFunc<char, bool> {
       internal static readonly DigitCharPredicate Instance = new DigitCharPredicate();
       [global::System.Diagnostics.DebuggerNonUserCode]
       internal DigitCharPredicate() {
       }
       public override bool Invoke(char c) {
          return char.IsDigit(c);
       }
    }

    [global::System.Serializable]
    internal sealed class IntStringCombiner : OptimizedClosures.FSharpFunc<int, string, string> {
       internal static readonly IntStringCombiner Instance = new IntStringCombiner();
       [global::System.Diagnostics.DebuggerNonUserCode]
       internal IntStringCombiner() {
       }
        /// <summary>Each id piece starts upper-case; the rest of the piece is kept as written.</summary>
        public override string Invoke(int i, string piece) {
           // ToUpperInvariant keeps the result independent of the current culture. For example,
           // "motor" becomes "Motor", and an empty piece comes back unchanged. The result depends
           // only on piece, which must not be null.
           return piece.Length == 0 ? piece : char.ToUpperInvariant(piece[0]) + piece.Substring(1);
        }
    }

    /// <summary>
    /// A twin binding (targetJoint, bindingMode, object) that drives joint jid with a mode other
    /// than a scale mode.
    /// </summary>
    [global::System.Serializable]
    internal sealed class NonScaleEntryPredicate : FSharpFunc<Tuple<string, string, JsonObject>, bool> {
       /// <summary>
       /// The joint id that bindings are tested against, compared through JointIdMatcher.Matches.
       /// </summary>
       public string jid;
       internal NonScaleEntryPredicate(string jid) {
          this.jid = jid;
       }
       /// <summary>
       /// Item1 is the target joint and Item2 the binding mode; a mode containing "Scale" anywhere,
       /// in any case, is rejected. With jid "3": ("Joint_3", "Rotate", o) passes, ("Joint_3",
       /// "UniformScale", o) fails, and ("Joint_4", "Rotate", o) fails. The JsonObject is not read.
       /// </summary>
       public override bool Invoke(Tuple<string, string, JsonObject> entry) {
          return JointIdMatcher.Matches(this.jid, entry.Item1) && entry.Item2.IndexOf("Scale", global::System.StringComparison.OrdinalIgnoreCase) < 0;
       }
    }

    /// <summary>
    /// A twin binding whose target joint is jid, with or without the "Joint_" prefix.
    /// </summary>
    [global::System.Serializable]
    internal sealed class JointIdMatcher : FSharpFunc<Tuple<string, string, JsonObject>, bool> {
       public string jid;
       internal JointIdMatcher(string jid) {
          this.jid = jid;
       }
       /// <summary>
       /// Tests case-insensitive equality against jid itself or against "Joint_" + jid. For jid
       /// "2", the targets "2", "joint_2" and "JOINT_2" match, while "Joint2" and "Joint_20" do
       /// not. NonScaleEntryPredicate calls this too, so both apply the same rule.
       /// </summary>
       internal static bool Matches(string jid, string target) {
          return target.Equals(jid, global::System.StringComparison.OrdinalIgnoreCase) || target.Equals("Joint_" + jid, global::System.StringComparison.OrdinalIgnoreCase);
       }
       /// <summary>
       /// Reads only the target joint; the mode and the object play no part.
       /// </summary>
       public override bool Invoke(Tuple<string, string, JsonObject> entry) {
          return Matches(this.jid, entry.Item1);
       }
    }

    /// <summary>
    /// The limit work names of a parsed joint spec, as MinMaxInitialNamesFactory gives them.
    /// </summary>
    [global::System.Serializable]
    internal sealed class LimitNameGenerator : OptimizedClosures.FSharpFunc<int, Tuple<string, string, string, double, double, double, JsonObject, Tuple<FSharpOption<JsonObject>>>, FSharpList<string>> {
       internal static readonly LimitNameGenerator Instance = new LimitNameGenerator();
       internal LimitNameGenerator() {
       }
       /// <summary>
       /// Keeps the first six tuple items and drops the JsonObject and the nested option, then
       /// delegates. This way a full spec and a six-item spec give identical names for the same
       /// index.
       /// </summary>
       public override FSharpList<string> Invoke(int idx, Tuple<string, string, string, double, double, double, JsonObject, Tuple<FSharpOption<JsonObject>>> spec) {
          return MinMaxInitialNamesFactory.Instance.Invoke(idx, new Tuple<string, string, string, double, double, double>(spec.Item1, spec.Item2, spec.Item3, spec.Item4, spec.Item5, spec.Item6));
       }
    }

    [global::System.Serializable]
    internal sealed class MinMaxInitialNamesFactory : OptimizedClosures.FSharpFunc<int, Tuple<string, string, string, double, double, double>, FSharpList<string>> {
       internal static readonly MinMaxInitialNamesFactory Instance = new MinMaxInitialNamesFactory();
       [global::System.Diagnostics.DebuggerNonUserCode]
       internal MinMaxInitialNamesFactory() {
       }
       /// <summary>
       /// idx is zero-based and is passed on as idx + 1, so the first spec is numbered 1. Only the
       /// joint name in Item1 and the index shape the result; the other five items are read but
       /// have no effect. Whatever ToPascalIdentifier returns, say "Base", the list is
       /// ["Base_Minimum", "Base_Maximum", "Base_Initial"], always three names in that order.
       /// </summary>
       public override FSharpList<string> Invoke(int idx, Tuple<string, string, string, double, double, double> tupledArg) {
          string jname = tupledArg.Item1;
          string _3 = tupledArg.Item2;
          string _4 = tupledArg.Item3;
          double _5 = tupledArg.Item4;
          double _6 = tupledArg.Item5;
          double _7 = tupledArg.Item6;
          string jdisp = AasxPackageEngine.ToPascalIdentifier(jname, idx + 1);
          return FSharpList<string>.Cons(jdisp + "_Minimum", FSharpList<string>.Cons(jdisp + "_Maximum", FSharpList<string>.Cons(jdisp + "_Initial", FSharpList<string>.Empty)));
       }
    }

    /// <summary>
    /// Forwards the second string of a curried two-string call to the closure that the first call
    /// produced, adding no behaviour of its own.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringFuncInvoker : FSharpFunc<string, string> {
       [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
       public FSharpFunc<string, string> finalFunc;
       [global::System.Diagnostics.DebuggerNonUserCode]
       internal StringFuncInvoker(FSharpFunc<string, string> finalFunc) {
          this.finalFunc = finalFunc;
       }
       public override string Invoke(string arg20) {
          return this.finalFunc.Invoke(arg20);
       }
    }

    /// <summary>
    /// Applies the stored curried function to the first string and wraps the partial result in
    /// StringFuncInvoker, so f(a)(b) is evaluated in two steps. Each Invoke builds a fresh partial
    /// closure, which the caller may apply to several second strings.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringFuncFactory : FSharpFunc<string, FSharpFunc<string, string>> {
       [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
       public FSharpFunc<string, FSharpFunc<string, string>> partialFunc;
       [global::System.Diagnostics.DebuggerNonUserCode]
       internal StringFuncFactory(FSharpFunc<string, FSharpFunc<string, string>> partialFunc) {
          this.partialFunc = partialFunc;
       }
       public override FSharpFunc<string, string> Invoke(string arg10) {
          FSharpFunc<string, string> clo11 = this.partialFunc.Invoke(arg10);
          return new StringFuncInvoker(clo11);
       }
    }

    /// <summary>
    /// Input to engineering artifact generation: the normalized source text, an SDF document, the
    /// control project IR, a target profile name, a scan period in milliseconds and an optional
    /// compiled PLC JSON object. Only the constructor fills the fields, which are exposed through
    /// getters. Equality and hashing take all six into account.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class AasxEngineeringArtifactRequest : IEquatable<AasxEngineeringArtifactRequest>, IStructuralEquatable {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string normalizedSource;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal SdfDocument sdf;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal ControlProjectIr ir;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string targetProfile;
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal int scanPeriodMs;
      /// <summary>
      /// An F# option whose None is held as null, so read it through the FSharpOption helpers
      /// rather than dereferencing it directly.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpOption<JsonObject> plcCompiledOpt;
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public string NormalizedSource {
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [DebuggerNonUserCode]
        get {
          return this.normalizedSource;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public SdfDocument Sdf {
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [DebuggerNonUserCode]
        get {
          return this.sdf;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      public ControlProjectIr Ir {
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [DebuggerNonUserCode]
        get {
          return this.ir;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      public string TargetProfile {
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [DebuggerNonUserCode]
        get {
          return this.targetProfile;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      public int ScanPeriodMs {
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [DebuggerNonUserCode]
        get {
          return this.scanPeriodMs;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
      public FSharpOption<JsonObject> PlcCompiledOpt {
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [DebuggerNonUserCode]
        get {
          return this.plcCompiledOpt;
        }
      }
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasxEngineeringArtifactRequest))]
      public AasxEngineeringArtifactRequest(string normalizedSource, SdfDocument sdf, ControlProjectIr ir, string targetProfile, int scanPeriodMs, FSharpOption<JsonObject> plcCompiledOpt) {
        this.normalizedSource = normalizedSource;
        this.sdf = sdf;
        this.ir = ir;
        this.targetProfile = targetProfile;
        this.scanPeriodMs = scanPeriodMs;
        this.plcCompiledOpt = plcCompiledOpt;
      }
      public override string ToString() {
        // Formats the record with the F# structured "%+A" pattern, which prints each field by
        // name; meant for display and logging.
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<AasxEngineeringArtifactRequest, string>, Unit, string, string, AasxEngineeringArtifactRequest>("%+A")).Invoke(this);
      }
      /// <summary>
      /// Mixes the field hashes in reverse field order, from plcCompiledOpt back to
      /// normalizedSource. Each step adds the field's hash to num shifted left 6 plus num shifted
      /// right 2, then adds the constant; starting from num = 0, the first step yields the constant
      /// plus the option's hash. Strings use string.GetHashCode, which .NET randomizes per process,
      /// so these values must not be stored or compared across runs. sdf and ir are called directly
      /// and must not be null.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        if (this is AasxEngineeringArtifactRequest) {
          int num = 0;
          num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp,plcCompiledOpt) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (scanPeriodMs + ((num << 6) + (num >> 2)));
          num = -1640531527 + ((targetProfile == null ? 0 : targetProfile.GetHashCode()) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (ir.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (sdf.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          num = -1640531527 + ((normalizedSource == null ? 0 : normalizedSource.GetHashCode()) + ((num << 6) + (num >> 2)));
          return num;
        }
        return 0;
      }

      [DebuggerNonUserCode]
      public sealed override int GetHashCode() {
        // Uses the F# generic equality comparer, so nested F# values such as the option hash by
        // structure.
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// Compares the fields in declaration order and returns false at the first mismatch, so later
      /// fields are never examined after a difference. comp is passed on to sdf, ir and the option,
      /// and a null obj gives false.
      /// </summary>
      public bool Equals(AasxEngineeringArtifactRequest obj, IEqualityComparer comp) {
        if (this is AasxEngineeringArtifactRequest) {
          if (obj is AasxEngineeringArtifactRequest) {
            if (string.Equals(normalizedSource, obj.normalizedSource)) {
              if (sdf.Equals(obj.sdf, comp)) {
                if (ir.Equals(obj.ir, comp)) {
                  if (string.Equals(targetProfile, obj.targetProfile)) {
                if (scanPeriodMs == obj.scanPeriodMs) {
                      return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp,plcCompiledOpt,obj.plcCompiledOpt);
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
        return !(obj is AasxEngineeringArtifactRequest);
      }
      /// <summary>
      /// Any object that is not an AasxEngineeringArtifactRequest, including null, gives false
      /// without reading any field.
      /// </summary>
      public bool Equals(object obj, IEqualityComparer comp) {
        if (obj is AasxEngineeringArtifactRequest) {
          return this.Equals((AasxEngineeringArtifactRequest)obj, comp);
        }
        return false;
      }
      /// <summary>
      /// Checks fields in the same order as the comparer overload, but sdf and ir use their own
      /// Equals and the option uses F# equivalence-relation equality.
      /// </summary>
      public bool Equals(AasxEngineeringArtifactRequest obj) {
        if (this is AasxEngineeringArtifactRequest) {
          if (obj is AasxEngineeringArtifactRequest) {
            if (string.Equals(normalizedSource, obj.normalizedSource)) {
              if (sdf.Equals(obj.sdf)) {
                if (ir.Equals(obj.ir)) {
                  if (string.Equals(targetProfile, obj.targetProfile)) {
                if (scanPeriodMs == obj.scanPeriodMs) {
                      return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(plcCompiledOpt,obj.plcCompiledOpt);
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
        return !(obj is AasxEngineeringArtifactRequest);
      }
      [DebuggerNonUserCode]
      public sealed override bool Equals(object obj) {
        if (obj is AasxEngineeringArtifactRequest) {
          return this.Equals((AasxEngineeringArtifactRequest)obj);
        }
        return false;
      }
    }
    /// <summary>
    /// Output of one artifact provider: its id plus a list of four-string entries. Sets sort by
    /// providerId in ordinal order first and then by their entries, and they support structural
    /// equality and hashing.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class AasxEngineeringArtifactSet : IEquatable<AasxEngineeringArtifactSet>, IStructuralEquatable, IComparable<AasxEngineeringArtifactSet>, IComparable, IStructuralComparable {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal string providerId;
      /// <summary>
      /// Kept in the order given; that order matters for both equality and comparison.
      /// </summary>
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      internal FSharpList<Tuple<string, string, string, string>> entries;
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public string ProviderId {
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [DebuggerNonUserCode]
        get {
          return this.providerId;
        }
      }
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public FSharpList<Tuple<string, string, string, string>> Entries {
        [global::System.Runtime.CompilerServices.CompilerGenerated]
        [DebuggerNonUserCode]
        get {
          return this.entries;
        }
      }
      [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(AasxEngineeringArtifactSet))]
      public AasxEngineeringArtifactSet(string providerId, FSharpList<Tuple<string, string, string, string>> entries) {
        this.providerId = providerId;
        this.entries = entries;
      }
      public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<FSharpFunc<AasxEngineeringArtifactSet, string>, Unit, string, string, AasxEngineeringArtifactSet>("%+A")).Invoke(this);
      }
      /// <summary>
      /// Ties on providerId fall through to a structural list comparison, which compares entries
      /// pairwise and treats a list that is a prefix of another as smaller. For example, a set from
      /// provider "a" sorts before one from "b", whatever their entries. A null obj makes this
      /// instance greater, returning 1.
      /// </summary>
      public int CompareTo(AasxEngineeringArtifactSet obj) {
        if (this is AasxEngineeringArtifactSet) {
          if (obj is AasxEngineeringArtifactSet) {
            IComparer genericComparer;
            // CompareOrdinal may return any negative or positive number, not just -1 or 1, and it
            // is returned unchanged, so callers should test only the sign.
            int num = string.CompareOrdinal(providerId, obj.providerId);
            if (num < 0) {
              return num;
            }
            if (num > 0) {
              return num;
            }
            genericComparer = LanguagePrimitives.GenericComparer;
            return entries.CompareTo(obj.entries, genericComparer);
          }
          return 1;
        }
        if (obj is AasxEngineeringArtifactSet) {
          return -1;
        }
        return 0;
      }
      /// <summary>
      /// The cast throws InvalidCastException for an object of another type, while null casts to
      /// null and this instance then compares as greater.
      /// </summary>
      public int CompareTo(object obj) {
        return this.CompareTo((AasxEngineeringArtifactSet)obj);
      }
      [DebuggerNonUserCode]
      public int CompareTo(object obj, IComparer comp) {
        AasxEngineeringArtifactSet obj2 = (AasxEngineeringArtifactSet)obj;
        if (this is AasxEngineeringArtifactSet) {
          if (obj2 is AasxEngineeringArtifactSet) {
            int num = string.CompareOrdinal(providerId, obj2.providerId);
            if (num < 0) {
              return num;
            }
            if (num > 0) {
              return num;
            }
            return entries.CompareTo(obj2.entries, comp);
          }
          return 1;
        }
        if (obj is AasxEngineeringArtifactSet) {
          return -1;
        }
        return 0;
      }
      /// <summary>
      /// Uses the same mixing as the request record, with entries first and then providerId; the
      /// string part depends on the per-process string hash.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        if (this is AasxEngineeringArtifactSet) {
          int num = 0;
          num = -1640531527 + (entries.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          num = -1640531527 + ((providerId == null ? 0 : providerId.GetHashCode()) + ((num << 6) + (num >> 2)));
          return num;
        }
        return 0;
      }
      [DebuggerNonUserCode]
      public sealed override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }
      /// <summary>
      /// Compares providerId first with ordinal string equality and the entries only when the ids
      /// are equal; a null obj gives false.
      /// </summary>
      public bool Equals(AasxEngineeringArtifactSet obj, IEqualityComparer comp) {
        if (this is AasxEngineeringArtifactSet) {
          if (obj is AasxEngineeringArtifactSet) {
            if (string.Equals(providerId, obj.providerId)) {
              return entries.Equals(obj.entries, comp);
            }
            return false;
          }
          return false;
        }
        return !(obj is AasxEngineeringArtifactSet);
      }
      public bool Equals(object obj, IEqualityComparer comp) {
        AasxEngineeringArtifactSet instance = this;
        if (obj is AasxEngineeringArtifactSet) {
          return instance.Equals((AasxEngineeringArtifactSet)obj, comp);
        }
        return false;
      }
      /// <summary>
      /// Compares entries with F# equivalence-relation equality, element by element over the four
      /// strings of each tuple.
      /// </summary>
      public bool Equals(AasxEngineeringArtifactSet obj) {
        if (this is AasxEngineeringArtifactSet) {
          if (obj is AasxEngineeringArtifactSet) {
            if (string.Equals(providerId, obj.providerId)) {
              return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(entries,obj.entries);
            }
            return false;
          }
          return false;
        }
        return !(obj is AasxEngineeringArtifactSet);
      }
      [DebuggerNonUserCode]
      public sealed override bool Equals(object obj) {
        if (obj is AasxEngineeringArtifactSet) {
          return this.Equals((AasxEngineeringArtifactSet)obj);
        }
        return false;
      }
    }

    /// <summary>
    /// Counts a severity of "error" in any letter case, so "Error" and "ERROR" pass while "warning"
    /// and "errors" do not. Severity must not be null, since Equals is called on it.
    /// </summary>
    [global::System.Serializable]
    internal sealed class ErrorDiagnosticPredicate : FSharpFunc<Diagnostic, bool> {
       internal static readonly ErrorDiagnosticPredicate Instance = new ErrorDiagnosticPredicate();
       [global::System.Diagnostics.DebuggerNonUserCode]
       internal ErrorDiagnosticPredicate() {
       }
       public override bool Invoke(Diagnostic d) {
          return d.Severity.Equals("error", global::System.StringComparison.OrdinalIgnoreCase);
       }
    }

    /// <summary>
    /// Behaves exactly like StringFuncInvoker, passing the second string to the partial closure and
    /// returning its result.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringFuncInvokerAlt : FSharpFunc<string, string> {
       [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
       public FSharpFunc<string, string> finalFunc;
       [global::System.Diagnostics.DebuggerNonUserCode]
       internal StringFuncInvokerAlt(FSharpFunc<string, string> finalFunc) {
          this.finalFunc = finalFunc;
       }
       public override string Invoke(string arg20) {
          return this.finalFunc.Invoke(arg20);
       }
    }

    /// <summary>
    /// Behaves like StringFuncFactory: applies the first string and wraps the partial closure in
    /// StringFuncInvokerAlt for the second call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringFuncFactoryAlt : FSharpFunc<string, FSharpFunc<string, string>> {
       [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
       public FSharpFunc<string, FSharpFunc<string, string>> partialFunc;
       [global::System.Diagnostics.DebuggerNonUserCode]
       internal StringFuncFactoryAlt(FSharpFunc<string, FSharpFunc<string, string>> partialFunc) {
          this.partialFunc = partialFunc;
       }
       public override FSharpFunc<string, string> Invoke(string arg10) {
          FSharpFunc<string, string> clo11 = this.partialFunc.Invoke(arg10);
          return new StringFuncInvokerAlt(clo11);
       }
    }

    /// <summary>
    /// Behaves exactly like StringFuncInvoker, forwarding the second string unchanged to the
    /// partial closure.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringFuncInvokerOther : FSharpFunc<string, string> {
       [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
       public FSharpFunc<string, string> finalFunc;
       [global::System.Diagnostics.DebuggerNonUserCode]
       internal StringFuncInvokerOther(FSharpFunc<string, string> finalFunc) {
          this.finalFunc = finalFunc;
       }
       public override string Invoke(string arg20) {
          return this.finalFunc.Invoke(arg20);
       }
    }

    /// <summary>
    /// Behaves like StringFuncFactory: applies the first string and wraps the partial closure in
    /// StringFuncInvokerOther for the second call.
    /// </summary>
    [global::System.Serializable]
    internal sealed class StringFuncFactoryOther : FSharpFunc<string, FSharpFunc<string, string>> {
       [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
       public FSharpFunc<string, FSharpFunc<string, string>> partialFunc;
       [global::System.Diagnostics.DebuggerNonUserCode]
       internal StringFuncFactoryOther(FSharpFunc<string, FSharpFunc<string, string>> partialFunc) {
          this.partialFunc = partialFunc;
       }
       public override FSharpFunc<string, string> Invoke(string arg10) {
          FSharpFunc<string, string> clo11 = this.partialFunc.Invoke(arg10);
          return new StringFuncInvokerOther(clo11);
       }
    }

    [global::System.Serializable]
    internal sealed partial class NonEmptyStringPredicate : FSharpFunc<string, bool> {
       [global::System.Diagnostics.DebuggerNonUserCode]
       internal NonEmptyStringPredicate() {
       }
       /// <summary>
       /// Returns false for null and for "", and true for anything else, including a string made
       /// only of spaces.
       /// </summary>
       public override bool Invoke(string w) {
          return !string.IsNullOrEmpty(w);
       }
    }
  }
}
