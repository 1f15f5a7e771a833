/*
 * Defines a six-field line fact record with structural equality, hashing and ordering, together
 * with small function objects that other HostIntake code passes as callbacks. The callbacks cover
 * rune filtering and text conversion, regex escaping, adapters that apply curried string functions
 * one argument at a time, reference prefix stripping, and predicates over works, endpoints and
 * edge groups. Two of them, BracketMatcher and TokenPositionIndexer, take an index and a token on
 * each call and write into dictionaries or a stack handed to their constructor. The caller owns
 * that shared state and reads it once every token has been visited. The predicates keep the values
 * given at construction and compare strings ordinally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Core;
using Melronor.Ir;
using SourceToken = Melronor.Core.CoreEngine.SourceToken;
using Expr = Melronor.Core.GuardExpressions.Expr;
using Reference = Melronor.Core.GuardExpressions.Reference;
using Segment = Melronor.Core.GuardExpressions.Segment;

namespace Melronor.Host {

  public static partial class HostIntake {

    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    internal sealed partial class LineFact : IEquatable<LineFact>, IStructuralEquatable, IComparable<LineFact>, IComparable, IStructuralComparable {
      /// <summary>
      /// Returns the value the constructor stored from its factPath argument, which is held in
      /// SourceText; mapping index 4 marks it as the fifth record field.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 4)]
      internal string FactPath {
        [DebuggerNonUserCode]
        get {
          return SourceText;
        }
      }

      /// <summary>
      /// Returns the value the constructor stored from its kind argument, which is held in Notes;
      /// mapping index 5 makes it the sixth and last record field.
      /// </summary>
      [CompilationMapping(SourceConstructFlags.Field, 5)]
      internal string Kind {
        [DebuggerNonUserCode]
        get {
          return Notes;
        }
      }

      /// <summary>
      /// Keeps the public and non-public fields and properties of LineFact when the app is trimmed,
      /// because the "%+A" formatting in ToString reads them by reflection. Arguments are stored in
      /// order: at to Location, alt to Alternates, status to FactStatusValue, what to Summary,
      /// factPath to SourceText and kind to Notes.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependencyAttribute(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicFields |
                     global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicFields |
                     global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.PublicProperties |
                     global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(global::Melronor.Host.HostIntake.LineFact))]
      internal LineFact(
        int at,
        FSharpList<int> alt,
        FactStatus status,
        string what,
        string factPath,
        string kind
      ) {
        this.Location = at;
        this.Alternates = alt;
        this.FactStatusValue = status;
        this.Summary = what;
        this.SourceText = factPath;
        this.Notes = kind;
      }

      /// <summary>
      /// Renders the record with the F# "%+A" structured format, which prints every field by name.
      /// </summary>
      public override string ToString() {
        return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<HostIntake.LineFact, string>>(new PrintfFormat<FSharpFunc<HostIntake.LineFact, string>, Unit, string, string, HostIntake.LineFact>("%+A")).Invoke(this);
      }

      /// <summary>
      /// Orders facts field by field in the order Location, Alternates, FactStatusValue, Summary,
      /// SourceText, Notes, and returns at the first field that differs. A null fact sorts before
      /// any non-null one.
      /// </summary>
      public int CompareTo(HostIntake.LineFact obj) {
        if (this != (object)null) {
          if (obj != (object)null) {
            int num;
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            int num2 = this.Location;
            int num3 = obj.Location;
            // Gives -1, 0 or 1 without subtracting the two values, so large locations can't
            // overflow; for example Location 7 against 3 gives 1 - 0 = 1.
            num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
            if (num < 0) {
              return num;
            }
            if (num > 0) {
              return num;
            }
            genericComparer = LanguagePrimitives.GenericComparer;
            // F# lists compare element by element with the generic comparer, and a list that is a
            // prefix of the other sorts first.
            num2 = Alternates.CompareTo(obj.Alternates, genericComparer);
            if (num2 < 0) {
              return num2;
            }
            if (num2 > 0) {
              return num2;
            }
            genericComparer = LanguagePrimitives.GenericComparer;
            num3 = FactStatusValue.CompareTo(obj.FactStatusValue, genericComparer);
            if (num3 < 0) {
              return num3;
            }
            if (num3 > 0) {
              return num3;
            }
            genericComparer = LanguagePrimitives.GenericComparer;
            // The text fields use ordinal comparison, so the order is culture-independent and a
            // null string sorts before a non-null one.
            int num4 = string.CompareOrdinal(Summary, obj.Summary);
            if (num4 < 0) {
              return num4;
            }
            if (num4 > 0) {
              return num4;
            }
            genericComparer = LanguagePrimitives.GenericComparer;
            int num5 = string.CompareOrdinal(SourceText, obj.SourceText);
            if (num5 < 0) {
              return num5;
            }
            if (num5 > 0) {
              return num5;
            }
            genericComparer = LanguagePrimitives.GenericComparer;
            return string.CompareOrdinal(Notes, obj.Notes);
          }
          // A non-null fact compared with null counts as greater.
          return 1;
        }
        if (obj != (object)null) {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// obj must be a LineFact or null, because the cast throws for any other type.
      /// </summary>
      public int CompareTo(object obj) {
        return CompareTo((HostIntake.LineFact)obj);
      }

      /// <summary>
      /// Uses the same field order as CompareTo(LineFact), but passes the supplied comparer to the
      /// list and status comparisons.
      /// </summary>
      public int CompareTo(object obj, IComparer comp) {
        HostIntake.LineFact obj2 = (HostIntake.LineFact)obj;
        if (this != (object)null) {
          if ((HostIntake.LineFact)obj != (object)null) {
            int num;
            int num2 = this.Location;
            int num3 = obj2.Location;
            num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
            if (num < 0) {
              return num;
            }
            if (num > 0) {
              return num;
            }
            num2 = Alternates.CompareTo(obj2.Alternates, comp);
            if (num2 < 0) {
              return num2;
            }
            if (num2 > 0) {
              return num2;
            }
            num3 = FactStatusValue.CompareTo(obj2.FactStatusValue, comp);
            if (num3 < 0) {
              return num3;
            }
            if (num3 > 0) {
              return num3;
            }
            int num4 = string.CompareOrdinal(Summary, obj2.Summary);
            if (num4 < 0) {
              return num4;
            }
            if (num4 > 0) {
              return num4;
            }
            int num5 = string.CompareOrdinal(SourceText, obj2.SourceText);
            if (num5 < 0) {
              return num5;
            }
            if (num5 > 0) {
              return num5;
            }
            return string.CompareOrdinal(Notes, obj2.Notes);
          }
          return 1;
        }
        if ((HostIntake.LineFact)obj != (object)null) {
          return -1;
        }
        return 0;
      }

      /// <summary>
      /// Folds the fields into one hash in reverse declaration order, from Notes first to Location
      /// last. It covers exactly the fields that Equals checks, so equal facts always get equal
      /// hashes.
      /// </summary>
      public int GetHashCode(IEqualityComparer comp) {
        if (this != (object)null) {
          // A null string field contributes 0 rather than calling GetHashCode.
          int num = 0;
          int num2 = -1640531527;
          string text = Notes;
          int num3;
          if (text == null) {
            num3 = 0;
          } else {
            object obj = text;
            num3 = ((object)obj).GetHashCode();
          }
          // Each step adds a fixed constant, the field hash, and the running value shifted left by
          // 6 and right by 2; int arithmetic wraps on overflow instead of throwing.
          num = num2 + (num3 + (num << 6) + (num >> 2));
          int num4 = -1640531527;
          text = SourceText;
          int num5;
          if (text == null) {
            num5 = 0;
          } else {
            object obj = text;
            num5 = ((object)obj).GetHashCode();
          }
          num = num4 + (num5 + (num << 6) + (num >> 2));
          int num6 = -1640531527;
          text = Summary;
          int num7;
          if (text == null) {
            num7 = 0;
          } else {
            object obj = text;
            num7 = ((object)obj).GetHashCode();
          }
          num = num6 + (num7 + ((num << 6) + (num >> 2)));
          num = -1640531527 + (FactStatusValue.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          num = -1640531527 + (Alternates.GetHashCode(comp) + ((num << 6) + (num >> 2)));
          // Location is added directly as its own hash.
          return -1640531527 + (Location + ((num << 6) + (num >> 2)));
        }
        return 0;
      }

      public sealed override int GetHashCode() {
        return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Checks the fields in the same order as CompareTo and returns false at the first one that
      /// differs. Strings are compared ordinally, and the list and status are compared with the
      /// supplied comparer.
      /// </summary>
      internal bool Equals(HostIntake.LineFact obj, IEqualityComparer comp) {
        if (this != (object)null) {
          if (obj != (object)null) {
            if (Location == obj.Location) {
              if (Alternates.Equals(obj.Alternates, comp)) {
                if (FactStatusValue.Equals(obj.FactStatusValue, comp)) {
                  if (string.Equals(Summary, obj.Summary)) {
                    if (string.Equals(SourceText, obj.SourceText)) {
                      return string.Equals(Notes, obj.Notes);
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
        return !(obj != (object)null);
      }

      public bool Equals(object obj, IEqualityComparer comp) {
        HostIntake.LineFact lineFact = this;
        // The "as" cast yields null for a value of another type, so a mismatched type is simply
        // unequal.
        HostIntake.LineFact lineFact2 = obj as HostIntake.LineFact;
        if (lineFact2 != (object)null) {
          return lineFact.Equals(lineFact2, comp);
        }
        return false;
      }

      /// <summary>
      /// Alternates use F# equivalence-relation generic equality, which for int elements compares
      /// the lists value by value and checks that their lengths match.
      /// </summary>
      public bool Equals(HostIntake.LineFact obj) {
        if (this != (object)null) {
          if (obj != (object)null) {
            if (Location == obj.Location) {
              if (LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(Alternates, obj.Alternates)) {
                if (FactStatusValue.Equals(obj.FactStatusValue)) {
                  if (string.Equals(Summary, obj.Summary)) {
                    if (string.Equals(SourceText, obj.SourceText)) {
                      return string.Equals(Notes, obj.Notes);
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
        return !(obj != (object)null);
      }

      /// <summary>
      /// Returns false for null or for any non-LineFact value, and otherwise defers to the typed
      /// Equals.
      /// </summary>
      public sealed override bool Equals(object obj) {
        HostIntake.LineFact lineFact = obj as HostIntake.LineFact;
        if (lineFact != (object)null) {
          return Equals(lineFact);
        }
        return false;
      }
    }

    /// <summary>
    /// Turns a rune into its string, which is two UTF-16 chars for runes outside the basic plane;
    /// one shared Instance serves every caller.
    /// </summary>
    [Serializable]
    internal sealed class RuneToText : FSharpFunc<Rune, string> {
      [DebuggerNonUserCode]
      internal RuneToText() {
      }

      public override string Invoke(Rune rune) {
        return rune.ToString();
      }

      internal static readonly RuneToText Instance = new RuneToText();
    }

    [Serializable]
    internal sealed class IsVisibleRune : FSharpFunc<Rune, bool> {
      [DebuggerNonUserCode]
      internal IsVisibleRune() {
      }

      /// <summary>
      /// Rejects line and paragraph separators, control and format characters, and accepts
      /// everything else. For example '\n' (Control) and U+200B (Format) give false, while an
      /// ordinary space (SpaceSeparator) gives true.
      /// </summary>
      public override bool Invoke(Rune rune) {
        switch (Rune.GetUnicodeCategory(rune)) {
          case UnicodeCategory.LineSeparator:
          case UnicodeCategory.ParagraphSeparator:
          case UnicodeCategory.Control:
          case UnicodeCategory.Format:
            return false;
          default:
            return true;
        }
      }

      internal static readonly IsVisibleRune Instance = new IsVisibleRune();
    }

    [Serializable]
    internal sealed class EscapeRegex : FSharpFunc<string, string> {
      [DebuggerNonUserCode]
      internal EscapeRegex() {
      }

      /// <summary>
      /// Backslash-escapes regex metacharacters so the string matches literally inside a pattern.
      /// </summary>
      public override string Invoke(string str) {
        return Regex.Escape(str);
      }

      internal static readonly EscapeRegex Instance = new EscapeRegex();
    }

    /// <summary>
    /// Last stage of the three-argument chain; it applies the final argument to the stored
    /// one-argument function and returns its string.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncBinding : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [DebuggerNonUserCode]
      internal StringFuncBinding(FSharpFunc<string, string> inner) {
        this.inner = inner;
      }

      public override string Invoke(string arg30) {
        return inner.Invoke(arg30);
      }
    }

    [Serializable]
    internal sealed class StringFuncBinding2 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [DebuggerNonUserCode]
      internal StringFuncBinding2(FSharpFunc<string, FSharpFunc<string, string>> inner) {
        this.inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg20) {
        FSharpFunc<string, string> clo = inner.Invoke(arg20);
        return new StringFuncBinding(clo);
      }
    }

    /// <summary>
    /// Wraps a curried three-string function. Each Invoke applies one argument and wraps the
    /// partial result in the next adapter, so the inner function runs only once all three strings
    /// have been supplied.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncBinding3 : FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner;

      [DebuggerNonUserCode]
      internal StringFuncBinding3(FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> inner) {
        this.inner = inner;
      }

      public override FSharpFunc<string, FSharpFunc<string, string>> Invoke(string arg10) {
        FSharpFunc<string, FSharpFunc<string, string>> clo = inner.Invoke(arg10);
        return new StringFuncBinding2(clo);
      }
    }

    [Serializable]
    internal sealed class StringFuncBinding4 : FSharpFunc<string, string> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, string> inner;

      [DebuggerNonUserCode]
      internal StringFuncBinding4(FSharpFunc<string, string> inner) {
        this.inner = inner;
      }

      public override string Invoke(string arg20) {
        return inner.Invoke(arg20);
      }
    }

    /// <summary>
    /// Two-argument form of the same chain: the first Invoke returns a StringFuncBinding4 that
    /// waits for the second string.
    /// </summary>
    [Serializable]
    internal sealed class StringFuncBinding5 : FSharpFunc<string, FSharpFunc<string, string>> {
      [DebuggerBrowsable(DebuggerBrowsableState.Never)]
      public FSharpFunc<string, FSharpFunc<string, string>> inner;

      [DebuggerNonUserCode]
      internal StringFuncBinding5(FSharpFunc<string, FSharpFunc<string, string>> inner) {
        this.inner = inner;
      }

      public override FSharpFunc<string, string> Invoke(string arg10) {
        FSharpFunc<string, string> clo = inner.Invoke(arg10);
        return new StringFuncBinding4(clo);
      }
    }

    /// <summary>
    /// Lets a reference mapper be passed where a one-argument Expr function is expected, by calling
    /// mapRefs with the mapper and each expression.
    /// </summary>
    [Serializable]
    internal sealed class ExprRefMapper : FSharpFunc<Expr, Expr> {
      public FSharpFunc<Reference, Reference> refMapper;

      [DebuggerNonUserCode]
      internal ExprRefMapper(FSharpFunc<Reference, Reference> refMapper) {
        this.refMapper = refMapper;
      }

      public override Expr Invoke(Expr expr) {
        return HostIntake.mapRefs(refMapper, expr);
      }
    }

    [Serializable]
    internal sealed class StripReferencePrefix : FSharpFunc<Reference, Reference> {
      public string system;

      [DebuggerNonUserCode]
      internal StripReferencePrefix(string system) {
        this.system = system;
      }

      /// <summary>
      /// Removes at most two leading segments, first a segment named like system and then one named
      /// "variable", and only when at least one segment would remain after each removal. With
      /// system "sys", [sys, variable, x] becomes [x], [sys] is left as it is, and [variable, sys,
      /// x] loses only "variable".
      /// </summary>
      public override Reference Invoke(Reference reference) {
        FSharpList<Segment> segments = reference.Segments;
        // A non-null tail means the list is non-empty, and a non-null tail of the tail means it
        // holds at least two segments.
        if (segments.TailOrNull != null && string.Equals(segments.HeadOrDefault.Name, system) && segments.TailOrNull.TailOrNull != null) {
          segments = segments.TailOrNull;
        }
        // This runs after the system check, so "variable" is stripped both when it follows the
        // system segment and when it comes first.
        if (segments.TailOrNull != null && string.Equals(segments.HeadOrDefault.Name, "variable") && segments.TailOrNull.TailOrNull != null) {
          segments = segments.TailOrNull;
        }
        // The original token is kept, so the shortened reference still points at the same source
        // position.
        return new Reference(segments, reference.Token);
      }
    }

    /// <summary>
    /// Matches works whose Id equals the captured id ordinally.
    /// </summary>
    [Serializable]
    internal sealed class WorkIdMatcher : FSharpFunc<IrWork, bool> {
      public string workId;

      [DebuggerNonUserCode]
      internal WorkIdMatcher(string workId) {
        this.workId = workId;
      }

      public override bool Invoke(IrWork x) {
        return string.Equals(x.Id, workId);
      }
    }

    [Serializable]
    internal sealed class EndpointRefMatcher : FSharpFunc<EndpointItem, bool> {
      public IrWork work;

      [DebuggerNonUserCode]
      internal EndpointRefMatcher(IrWork work) {
        this.work = work;
      }

      /// <summary>
      /// True when the endpoint's Ref is exactly the captured work's Id.
      /// </summary>
      public override bool Invoke(EndpointItem t) {
        return string.Equals(t.Ref, work.Id);
      }
    }

    [Serializable]
    internal sealed class EndpointSystemMatcher : FSharpFunc<EndpointItem, bool> {
      public ControlProjectIr project;

      public IrWork work;

      [DebuggerNonUserCode]
      internal EndpointSystemMatcher(ControlProjectIr project, IrWork work) {
        this.project = project;
        this.work = work;
      }

      /// <summary>
      /// An endpoint that is the work itself never matches. Any other endpoint matches only when
      /// its Ref resolves to a system whose name equals the work's SystemName, so a Ref with no
      /// system found gives false.
      /// </summary>
      public override bool Invoke(EndpointItem s) {
        if (!string.Equals(s.Ref, work.Id)) {
          FSharpOption<string> fSharpOption = HostIntake.FindSystemNameById(project, s.Ref);
          return LanguagePrimitives.HashCompare.GenericEqualityIntrinsic(fSharpOption, FSharpOption<string>.Some(work.SystemName));
        }
        return false;
      }
    }

    [Serializable]
    internal sealed class EdgeGroupMatcher : FSharpFunc<IrEdgeGroup, bool> {
      public ControlProjectIr project;

      public IrWork work;

      [DebuggerNonUserCode]
      internal EdgeGroupMatcher(ControlProjectIr project, IrWork work) {
        this.project = project;
        this.work = work;
      }

      /// <summary>
      /// Selects TokenReset edge groups that target the work and whose sources are all other
      /// members of the work's system.
      /// </summary>
      public override bool Invoke(IrEdgeGroup edge) {
        if (edge.Op.Equals(CausalOp.TokenReset, LanguagePrimitives.GenericEqualityComparer) && ListModule.Exists<EndpointItem>(new EndpointRefMatcher(work), edge.Targets)) {
          // ForAll is true for an empty Sources list, so a TokenReset edge group that targets the
          // work and has no sources still matches.
          return ListModule.ForAll<EndpointItem>(new EndpointSystemMatcher(project, work), edge.Sources);
        }
        return false;
      }
    }

    [Serializable]
    internal sealed class RuleEchoMapper : FSharpFunc<string, string> {
      public HostIntake.IntakeRules rules7;

      [DebuggerNonUserCode]
      internal RuleEchoMapper(HostIntake.IntakeRules rules7) {
        this.rules7 = rules7;
      }

      /// <summary>
      /// Applies echo with the captured rules7 to each value.
      /// </summary>
      public override string Invoke(string value) {
        return HostIntake.echo(rules7, value);
      }
    }

    [Serializable]
    internal sealed class SourceTokenPredicate : FSharpFunc<SourceToken, bool> {
      [DebuggerNonUserCode]
      internal SourceTokenPredicate() {
      }

      /// <summary>
      /// Delegates to IsNameToken so it can be used as a list filter; one shared Instance serves
      /// every caller.
      /// </summary>
      public override bool Invoke(SourceToken t) {
        return HostIntake.IsNameToken(t);
      }

      internal static readonly SourceTokenPredicate Instance = new SourceTokenPredicate();
    }

    /// <summary>
    /// Called once per token with its index, it pairs bracket indexes in both directions: closeOf
    /// maps an opener's index to its closer's, and openOf maps the reverse.
    /// </summary>
    [Serializable]
    internal sealed class BracketMatcher : OptimizedClosures.FSharpFunc<int, SourceToken, Unit> {
      public Dictionary<int, int> closeOf;

      public Dictionary<int, int> openOf;

      public Stack<int> stack;

      [DebuggerNonUserCode]
      internal BracketMatcher(
        Dictionary<int, int> closeOf,
        Dictionary<int, int> openOf,
        Stack<int> stack
      ) {
        this.closeOf = closeOf;
        this.openOf = openOf;
        this.stack = stack;
      }

      public override Unit Invoke(int i, SourceToken t) {
        // Only tokens of kind "OP" are considered, so bracket characters inside other token kinds
        // are ignored.
        if (string.Equals(t.Kind, "OP")) {
          string val = t.Val;
          if (string.Equals(val, "{") || string.Equals(val, "(") || string.Equals(val, "[")) {
            // Nested openers stack up, so each closer pairs with the most recent unmatched opener;
            // for "(", "[", "]", ")" at 0 to 3 the result is closeOf {1:2, 0:3}.
            stack.Push(i);
          } else if ((string.Equals(val, "}") || string.Equals(val, ")") || string.Equals(val, "]")) && stack.Count > 0) {
            int key = stack.Pop();
            closeOf[key] = i;
            openOf[i] = key;
          }
        }
        // Returns null, which is how F# represents unit.
        return null;
      }
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto), SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class StartPairComparer : IEqualityComparer<Tuple<int, int>> {
      /// <summary>
      /// Hashes the pair as Item1 * 33 XOR Item2; for example (2, 5) gives 66 ^ 5 = 71.
      /// </summary>
      int IEqualityComparer<Tuple<int, int>>.GetHashCode(Tuple<int, int> x) {
        int item = x.Item1;
        return (item << 5) + item ^ x.Item2;
      }

      /// <summary>
      /// Two pairs are equal only when both components match.
      /// </summary>
      bool IEqualityComparer<Tuple<int, int>>.Equals(Tuple<int, int> x, Tuple<int, int> y) {
        int num = x.Item1;
        int num2 = x.Item2;
        int num3 = y.Item1;
        int num4 = y.Item2;
        if (num == num3) {
          return num2 == num4;
        }
        return false;
      }
    }

    [Serializable]
    [StructLayout(LayoutKind.Auto, CharSet = CharSet.Auto), SpecialName, CompilationMapping(SourceConstructFlags.Closure)]
    internal sealed class EndPairComparer : IEqualityComparer<Tuple<int, int>> {
      /// <summary>
      /// Uses the same hash as StartPairComparer; for example (3, 14) gives 99 ^ 14 = 109.
      /// </summary>
      int IEqualityComparer<Tuple<int, int>>.GetHashCode(Tuple<int, int> x) {
        int item = x.Item1;
        return (item << 5) + item ^ x.Item2;
      }

      /// <summary>
      /// Two pairs are equal only when both components match.
      /// </summary>
      bool IEqualityComparer<Tuple<int, int>>.Equals(Tuple<int, int> x, Tuple<int, int> y) {
        int num = x.Item1;
        int num2 = x.Item2;
        int num3 = y.Item1;
        int num4 = y.Item2;
        if (num == num3) {
          return num2 == num4;
        }
        return false;
      }
    }

    [Serializable]
    internal sealed class TokenPositionIndexer : OptimizedClosures.FSharpFunc<int, SourceToken, Unit> {
      public Dictionary<Tuple<int, int>, int> startAt;

      public Dictionary<Tuple<int, int>, int> endAt;

      [DebuggerNonUserCode]
      internal TokenPositionIndexer(
        Dictionary<Tuple<int, int>, int> startAt,
        Dictionary<Tuple<int, int>, int> endAt
      ) {
        this.startAt = startAt;
        this.endAt = endAt;
      }

      /// <summary>
      /// Records each token's start (Line, Column) and end (EndLine, EndColumn) against its index.
      /// If two tokens share a position, the later index overwrites the earlier one. For example,
      /// token 4 spanning (3,10) to (3,14) sets startAt[(3,10)] = 4 and endAt[(3,14)] = 4.
      /// </summary>
      public override Unit Invoke(int i, SourceToken t) {
        startAt[new Tuple<int, int>(t.Line, t.Column)] = i;
        endAt[new Tuple<int, int>(t.EndLine, t.EndColumn)] = i;
        return null;
      }
    }

    [Serializable]
    internal sealed class SpanContainsIndex : FSharpFunc<Tuple<string, int, int, int>, bool> {
      public int index;

      [DebuggerNonUserCode]
      internal SpanContainsIndex(int index) {
        this.index = index;
      }

      /// <summary>
      /// True only when the captured index lies strictly between Item3 and Item4. For a span with
      /// Item3 = 2 and Item4 = 6, index 4 matches while 2 and 6 do not; Item1 and Item2 are not
      /// read.
      /// </summary>
      public override bool Invoke(Tuple<string, int, int, int> tupledArg) {
        int item3 = tupledArg.Item3;
        int item4 = tupledArg.Item4;
        if (item3 < index) {
          return index < item4;
        }
        return false;
      }
    }

    [Serializable]
    internal sealed class NameMatcher : FSharpFunc<Tuple<string, int, int, int>, bool> {
      public string name;

      [DebuggerNonUserCode]
      internal NameMatcher(string name) {
        this.name = name;
      }

      /// <summary>
      /// Matches tuples whose first item equals the captured name ordinally, whatever the three
      /// ints hold.
      /// </summary>
      public override bool Invoke(Tuple<string, int, int, int> tupledArg) {
        string item = tupledArg.Item1;
        return string.Equals(item, name);
      }
    }

    [Serializable]
    internal sealed class FirstItemSelector : FSharpFunc<Tuple<string, int>, string> {
      [DebuggerNonUserCode]
      internal FirstItemSelector() {
      }

      /// <summary>
      /// Projects the string out of a (string, int) pair and drops the int; one shared Instance
      /// serves every caller.
      /// </summary>
      public override string Invoke(Tuple<string, int> tupledArg) {
        return tupledArg.Item1;
      }

      internal static readonly FirstItemSelector Instance = new FirstItemSelector();
    }
  }
}
