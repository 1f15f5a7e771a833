/*
 * Defines three immutable record types with value semantics. SdfDocument holds a schema name,
 * schema and language version strings, a ProjectDecl and a list of Minted4IdBundle values.
 * Diagnostic holds a code, spec code, severity, path, start and end line and column, message and
 * fix hint. CallSourceSpan holds start and end offsets plus start and end line and column. Each
 * type is filled by a single constructor, exposes only getters, and implements equality, hashing
 * and ordering field by field in declaration order, with strings compared ordinally and ints by
 * sign; hashes mix the same fields in reverse order.
 */
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Core {
  /// <summary>
  /// Marked as an F# record, so F# reflection and printing treat the five fields as record fields.
  /// Instances are serializable, and they compare and equate by value rather than by reference.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
      global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  [global::System.Serializable]
  public sealed class SdfDocument : global::System.IEquatable<SdfDocument>,
      global::System.Collections.IStructuralEquatable,
      global::System.IComparable<SdfDocument>, global::System.IComparable,
      global::System.Collections.IStructuralComparable {
    /// <summary>
    /// Backing fields are hidden from the debugger so only the properties show. Equality, hashing
    /// and comparison read these fields directly rather than going through the getters.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string schema;

    /// <summary>
    /// Compared and hashed as a plain string; null is accepted and hashes to 0.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string schemaVersion;

    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string languageVersion;

    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal ProjectDecl project;

    /// <summary>
    /// Held as an immutable F# list whose order takes part in equality and comparison, so the same
    /// bundles in a different order make a different document.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal global::Microsoft.FSharp.Collections.FSharpList<Minted4IdBundle>
        minted4IdRegistry;

    /// <summary>
    /// The Field index gives each field's position in the record and matches the constructor
    /// parameter order. F# reflection builds and reads records by this index, so reordering fields
    /// means keeping both in step.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string Schema {
      // Getters return the stored value with no check, so a null given to the constructor comes
      // back as null.
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.schema; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string SchemaVersion {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.schemaVersion; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public string LanguageVersion {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.languageVersion; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public ProjectDecl Project {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.project; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public global::Microsoft.FSharp.Collections.FSharpList<Minted4IdBundle>
        Minted4IdRegistry {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.minted4IdRegistry; }
    }

    /// <summary>
    /// Keeps every public and non-public field and property of the type under trimming, so the
    /// reflection-based formatting in ToString and F# record reflection still find them.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(
        global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes
            .PublicFields | global::System.Diagnostics.CodeAnalysis
                .DynamicallyAccessedMemberTypes.NonPublicFields | global::System
                    .Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes
                    .PublicProperties | global::System.Diagnostics.CodeAnalysis
                        .DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(global::Melronor.Core.SdfDocument))]
    public
    SdfDocument(string schema, string schemaVersion, string languageVersion,
                ProjectDecl project, FSharpList<Minted4IdBundle> minted4IdRegistry) {
      // No argument is checked or copied; each value is stored exactly as passed.
      this.schema = schema;
      this.schemaVersion = schemaVersion;
      this.languageVersion = languageVersion;
      this.project = project;
      this.minted4IdRegistry = minted4IdRegistry;
    }

    /// <summary>
    /// %+A prints the record through F# structured formatting, with field names and nested values
    /// such as the project and the registry list.
    /// </summary>
    public override string ToString() {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators
          .PrintFormatToString<FSharpFunc<SdfDocument, string>>(
              new global::Microsoft.FSharp.Core
                  .PrintfFormat<FSharpFunc<SdfDocument, string>, Unit,
                                string, string, SdfDocument>("%+A"))
          .Invoke(this);
    }

    /// <summary>
    /// Orders documents by schema, then schemaVersion, then languageVersion using ordinal string
    /// comparison, then project, then the registry through the F# generic comparer. The first
    /// nonzero result is returned and later fields are not read. A null argument sorts before this
    /// instance, giving 1.
    /// </summary>
    public int CompareTo(SdfDocument obj) {
      if ((object)obj == (object)null) {
        return 1;
      } else {
        int num;
        // This comparer is passed to the project and registry comparisons so nested values follow
        // F# structural rules.
        global::System.Collections.IComparer genericComparer =
            (global::Microsoft.FSharp.Core.LanguagePrimitives
                 .GenericComparer);
        // CompareOrdinal compares UTF-16 code units, so case matters and culture does not: "Z"
        // (90) sorts before "a" (97). A null string sorts before any non-null string. The value is
        // returned as is, so its magnitude can exceed 1 and callers should test only its sign.
        num = string.CompareOrdinal(this.schema, obj.schema);
        if (num < 0) {
          return num;
        } else {
          if (num > 0) {
            return num;
          } else {
            genericComparer =
                (global::Microsoft.FSharp.Core.LanguagePrimitives
                     .GenericComparer);
            // Reached only when the schemas match. Versions compare as text: "1.2" against "1.10"
            // meets '2' (50) against '1' (49), so "1.2" sorts after "1.10".
            int num2 = string.CompareOrdinal(this.schemaVersion, obj.schemaVersion);
            if (num2 < 0) {
              return num2;
            } else {
              if (num2 > 0) {
                return num2;
              } else {
                genericComparer =
                    (global::Microsoft.FSharp.Core.LanguagePrimitives
                         .GenericComparer);
                // Third key, reached only when schema and schemaVersion both compare as zero.
                int num3 = string.CompareOrdinal(this.languageVersion, obj.languageVersion);
                if (num3 < 0) {
                  return num3;
                } else {
                  if (num3 > 0) {
                    return num3;
                  } else {
                    genericComparer =
                        (global::Microsoft.FSharp.Core.LanguagePrimitives
                             .GenericComparer);
                    int num4;
                    ProjectDecl project = this.project;
                    ProjectDecl project2 = obj.project;
                    // ProjectDecl supplies its own structural comparison. The argument is passed
                    // as object to reach the overload that takes a comparer, so fields nested
                    // inside the project compare with the same rules.
                    num4 = project.CompareTo((object)project2, genericComparer);
                    if (num4 < 0) {
                      return num4;
                    } else {
                      if (num4 > 0) {
                        return num4;
                      } else {
                        genericComparer =
                            (global::Microsoft.FSharp.Core.LanguagePrimitives
                                 .GenericComparer);
                        FSharpList<Minted4IdBundle> minted4IdRegistry =
                            this.minted4IdRegistry;
                        FSharpList<Minted4IdBundle> minted4IdRegistry2 =
                            obj.minted4IdRegistry;
                        // Last tiebreak. F# lists compare element by element, and a list that is a
                        // prefix of the other sorts first, so zero comes back only when every
                        // field matched.
                        return minted4IdRegistry.CompareTo((object)minted4IdRegistry2,
                                                    genericComparer);
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Casts without a type test: an argument of another type throws InvalidCastException, while
    /// null passes the cast and yields 1.
    /// </summary>
    public int CompareTo(object obj) {
      return this.CompareTo((SdfDocument)obj);
    }

    /// <summary>
    /// Same key order as the typed CompareTo, but the caller's comparer is handed to the project
    /// and registry in place of the F# generic comparer. The string fields use ordinal comparison
    /// whatever comp is.
    /// </summary>
    public int CompareTo(object obj, global::System.Collections.IComparer comp) {
      // Hard cast, so an argument of the wrong type throws here before any field is read.
      SdfDocument document = (SdfDocument)obj;
      if ((object)document == null) {
        return 1;
      } else {
        int num = string.CompareOrdinal(this.schema, document.schema);
        if (num < 0) {
          return num;
        } else {
          if (num > 0) {
            return num;
          } else {
            int num2 = string.CompareOrdinal(this.schemaVersion,
                                             document.schemaVersion);
            if (num2 < 0) {
              return num2;
            } else {
              if (num2 > 0) {
                return num2;
              } else {
                int num3 = string.CompareOrdinal(this.languageVersion,
                                                 document.languageVersion);
                if (num3 < 0) {
                  return num3;
                } else {
                  if (num3 > 0) {
                    return num3;
                  } else {
                    int num4;
                    ProjectDecl project = this.project;
                    ProjectDecl project2 = document.project;
                    num4 = project.CompareTo((object)project2, comp);
                    if (num4 < 0) {
                      return num4;
                    } else {
                      if (num4 > 0) {
                        return num4;
                      } else {
                        FSharpList<Minted4IdBundle> minted4IdRegistry = this.minted4IdRegistry;
                        FSharpList<Minted4IdBundle> minted4IdRegistry2 =
                            document.minted4IdRegistry;
                        return minted4IdRegistry.CompareTo((object)minted4IdRegistry2,
                                                    comp);
                      }
                    }
                  }
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Folds the fields into an accumulator that starts at 0, registry first and schema last. Each
    /// step adds the field hash to the accumulator shifted left by 6 plus the accumulator shifted
    /// right by 2, then adds a fixed constant, so field order affects the result. In C#'s default
    /// unchecked context these sums wrap instead of throwing.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer
                               comp) {
      int num = 0;
      // With num at 0 the shifts add nothing, so after this line num is the constant plus the
      // registry hash. comp reaches the registry and the project so their contents hash the way
      // Equals(object, comp) compares them.
      num = -1640531527 + (this.minted4IdRegistry.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (this.project.GetHashCode(comp) + ((num << 6) + (num >> 2)));
      int num2 = -1640531527;
      // Strings use their own GetHashCode rather than comp, which matches the ordinal
      // String.Equals checks. A null maps to 0 instead of throwing.
      string text = this.languageVersion;
      int num3;
      if (text == null) {
        num3 = 0;
      } else {
        num3 = text.GetHashCode();
      }
      num = num2 + (num3 + ((num << 6) + (num >> 2)));
      int num4 = -1640531527;
      text = this.schemaVersion;
      int num5;
      if (text == null) {
        num5 = 0;
      } else {
        num5 = text.GetHashCode();
      }
      num = num4 + (num5 + ((num << 6) + (num >> 2)));
      int num6 = -1640531527;
      text = this.schema;
      int num7;
      if (text == null) {
        num7 = 0;
      } else {
        num7 = text.GetHashCode();
      }
      num = num6 + (num7 + ((num << 6) + (num >> 2)));
      return num;
    }

    /// <summary>
    /// Uses the F# generic equality comparer. Every field that Equals tests is also hashed, so
    /// documents that are equal produce equal hashes.
    /// </summary>
    public sealed override int GetHashCode() {
      return this
          .GetHashCode((global::Microsoft.FSharp.Core
                            .LanguagePrimitives.GenericEqualityComparer));
    }

    /// <summary>
    /// Tests the fields in declaration order and returns false at the first mismatch. Strings use
    /// ordinal String.Equals, under which two nulls are equal; the project and the registry use
    /// comp.
    /// </summary>
    public bool Equals(SdfDocument obj, global::System.Collections.IEqualityComparer
                                            comp) {
      if ((object)obj == (object)null) {
        return false;
      } else if (global::System.String.Equals(this.schema, obj.schema)) {
        if (global::System.String.Equals(this.schemaVersion, obj.schemaVersion)) {
          if (global::System.String.Equals(this.languageVersion, obj.languageVersion)) {
            ProjectDecl project = this.project;
            ProjectDecl project2 = obj.project;
            if (project.Equals(project2, comp)) {
              FSharpList<Minted4IdBundle> minted4IdRegistry = this.minted4IdRegistry;
              FSharpList<Minted4IdBundle> minted4IdRegistry2 = obj.minted4IdRegistry;
              return minted4IdRegistry.Equals((object)minted4IdRegistry2, comp);
            } else {
              return false;
            }
          } else {
            return false;
          }
        } else {
          return false;
        }
      } else {
        return false;
      }
    }

    /// <summary>
    /// Returns false for null or for any other type instead of throwing, unlike CompareTo(object).
    /// </summary>
    public bool Equals(object obj, global::System.Collections.IEqualityComparer
                                       comp) {
      SdfDocument sdfDocument = this;
      SdfDocument sdfDocument2 = obj as SdfDocument;
      if (sdfDocument2 != null) {
        return sdfDocument.Equals((SdfDocument)sdfDocument2, comp);
      } else {
        return false;
      }
    }

    /// <summary>
    /// Same field checks as the comp overload, except that the project uses its own Equals and the
    /// registry uses F# generic equality. This is the path taken by Equals(object) and by
    /// IEquatable callers.
    /// </summary>
    public bool Equals(SdfDocument obj) {
      if ((object)obj == (object)null) {
        return false;
      } else if (global::System.String.Equals(this.schema, obj.schema)) {
        if (global::System.String.Equals(this.schemaVersion, obj.schemaVersion)) {
          if (global::System.String.Equals(this.languageVersion, obj.languageVersion)) {
            if (this.project.Equals(obj.project)) {
              // List equality here means the same length and each bundle equal to its counterpart
              // in order.
              return global::Microsoft.FSharp.Core
                  .LanguagePrimitives
                  .HashCompare.GenericEqualityERIntrinsic<
                      Microsoft.FSharp.Collections.FSharpList<Melronor.Core
                                                                  .Minted4IdBundle>>(
                      this.minted4IdRegistry, obj
                                    .minted4IdRegistry);
            } else {
              return false;
            }
          } else {
            return false;
          }
        } else {
          return false;
        }
      } else {
        return false;
      }
    }

    /// <summary>
    /// Any argument that is not an SdfDocument, including null, gives false.
    /// </summary>
    public sealed override bool Equals(object obj) {
      SdfDocument sdfDocument = obj as SdfDocument;
      if (sdfDocument != null) {
        return this.Equals((SdfDocument)sdfDocument);
      } else {
        return false;
      }
    }
  }

  /// <summary>
  /// Ten-field record for one reported finding, made of identifier strings, a path, start and end
  /// positions, a message and a hint. Ordering, equality and hashing read all ten fields.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
      global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  [global::System.Serializable]
  public sealed class Diagnostic : global::System.IEquatable<Diagnostic>,
      global::System.Collections.IStructuralEquatable,
      global::System.IComparable<Diagnostic>, global::System.IComparable,
      global::System.Collections.IStructuralComparable {
    /// <summary>
    /// First key in the ordering and the first field tested for equality.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string code;

    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string specCode;

    /// <summary>
    /// A free-form string, so severities sort by their characters and not by any rank. With code
    /// and specCode equal, "error" sorts before "warning" because 'e' comes before 'w'.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string severity;

    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string path;

    /// <summary>
    /// Positions are plain ints with no range check in this type.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int line;

    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int column;

    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int endLine;

    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int endColumn;

    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string message;

    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal string fixHint;

    /// <summary>
    /// Field indexes 0 to 9 follow the constructor parameter order that F# reflection relies on.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public string Code {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.code; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public string SpecCode {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.specCode; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public string Severity {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.severity; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public string Path {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.path; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public int Line {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.line; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public int Column {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.column; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
    public int EndLine {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.endLine; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
    public int EndColumn {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.endColumn; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
    public string Message {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.message; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 9)]
    public string FixHint {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.fixHint; }
    }

    /// <summary>
    /// Preserves the fields and properties for reflection under trimming, as on SdfDocument.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(
        global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes
            .PublicFields | global::System.Diagnostics.CodeAnalysis
                .DynamicallyAccessedMemberTypes.NonPublicFields | global::System
                    .Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes
                    .PublicProperties | global::System.Diagnostics.CodeAnalysis
                        .DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(global::Melronor.Core.Diagnostic))]
    public
    Diagnostic(string code, string specCode, string severity, string path,
               int line, int column, int endLine, int endColumn, string message, string fixHint) {
      // All ten values are stored as passed, with no validation.
      this.code = code;
      this.specCode = specCode;
      this.severity = severity;
      this.path = path;
      this.line = line;
      this.column = column;
      this.endLine = endLine;
      this.endColumn = endColumn;
      this.message = message;
      this.fixHint = fixHint;
    }

    /// <summary>
    /// Structured F# formatting of all ten fields with their names.
    /// </summary>
    public override string ToString() {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators
          .PrintFormatToString<FSharpFunc<Diagnostic, string>>(
              new global::Microsoft.FSharp.Core
                  .PrintfFormat<FSharpFunc<Diagnostic, string>, Unit,
                                string, string, Diagnostic>("%+A"))
          .Invoke(this);
    }

    /// <summary>
    /// Orders by code, then specCode, with ordinal comparison, and hands the other eight fields to
    /// CompareRemainingFields; the first nonzero result decides. When sorted, diagnostics with the
    /// same code stay together, ordered next by spec code, severity text, path and then position.
    /// </summary>
    public int CompareTo(Diagnostic obj) {
      if ((object)obj == (object)null) {
        return 1;
      } else {
        int num;
        global::System.Collections.IComparer genericComparer =
            (global::Microsoft.FSharp.Core.LanguagePrimitives
                 .GenericComparer);
        // Ordinal comparison means "E10" sorts before "E9", since '1' (49) comes before '9' (57);
        // numeric suffixes do not sort by value.
        num = string.CompareOrdinal(this.code, obj.code);
        if (num < 0) {
          return num;
        } else {
          if (num > 0) {
            return num;
          } else {
            genericComparer =
                (global::Microsoft.FSharp.Core.LanguagePrimitives
                     .GenericComparer);
            int num2 = string.CompareOrdinal(this.specCode, obj.specCode);
            if (num2 < 0) {
              return num2;
            } else {
              if (num2 > 0) {
                return num2;
              } else {
                // Shared with the IComparer overload so both orderings stay identical after the
                // first two keys.
                return this.CompareRemainingFields(obj);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// A non-Diagnostic argument throws InvalidCastException; null yields 1.
    /// </summary>
    public int CompareTo(object obj) {
      return this.CompareTo((Diagnostic)obj);
    }

    /// <summary>
    /// comp is not used. Every field is a string or an int, so the result matches the typed
    /// CompareTo whatever comparer is given.
    /// </summary>
    public int CompareTo(object obj,
                         global::System.Collections.IComparer comp) {
      Diagnostic diagnostic = (Diagnostic)obj;
      if ((object)diagnostic == null) {
        return 1;
      } else {
        int num = string.CompareOrdinal(this.code,
                                        diagnostic.code);
        if (num < 0) {
          return num;
        } else if (num > 0) {
          return num;
        } else {
          int num2 = string.CompareOrdinal(this.specCode, diagnostic.specCode);
          if (num2 < 0) {
            return num2;
          } else if (num2 > 0) {
            return num2;
          } else {
            return this.CompareRemainingFields(diagnostic);
          }
        }
      }
    }

    /// <summary>
    /// Continues the order after code and specCode: severity, path, line, column, endLine,
    /// endColumn, message, then fixHint. It does not test obj for null, so it relies on its callers
    /// having done so.
    /// </summary>
    private int CompareRemainingFields(Diagnostic obj) {
      int num = string.CompareOrdinal(this.severity, obj.severity);
      if (num != 0) {
        return num;
      }
      num = string.CompareOrdinal(this.path, obj.path);
      if (num != 0) {
        return num;
      }
      num = ((this.line > obj.line) ? 1 : 0) - ((this.line < obj.line) ? 1 : 0);
      if (num != 0) {
        return num;
      }
      num = ((this.column > obj.column) ? 1 : 0) - ((this.column < obj.column) ? 1 : 0);
      if (num != 0) {
        return num;
      }
      num = ((this.endLine > obj.endLine) ? 1 : 0) - ((this.endLine < obj.endLine) ? 1 : 0);
      if (num != 0) {
        return num;
      }
      num = ((this.endColumn > obj.endColumn) ? 1 : 0) - ((this.endColumn < obj.endColumn) ? 1 : 0);
      if (num != 0) {
        return num;
      }
      // Message and fix hint break the final ties, so two findings at the same place with
      // different text still get a fixed order.
      num = string.CompareOrdinal(this.message, obj.message);
      if (num != 0) {
        return num;
      }
      return string.CompareOrdinal(this.fixHint, obj.fixHint);
    }

    /// <summary>
    /// Mixes the fields in reverse order, fixHint first and code last, with the same shift-and-add
    /// step used by SdfDocument. Ints enter as their own value and null strings as 0. comp is not
    /// used.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer
                               comp) {
      int num = 0;
      // With num starting at 0 the shifts add nothing, so num becomes the constant plus the hash
      // of fixHint, or the constant alone when fixHint is null.
      num = -1640531527 + ((this.fixHint == null ? 0 : this.fixHint.GetHashCode()) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((this.message == null ? 0 : this.message.GetHashCode()) + ((num << 6) + (num >> 2)));
      num = -1640531527 + (this.endColumn + ((num << 6) + (num >> 2)));
      num = -1640531527 + (this.endLine + ((num << 6) + (num >> 2)));
      num = -1640531527 + (this.column + ((num << 6) + (num >> 2)));
      num = -1640531527 + (this.line + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((this.path == null ? 0 : this.path.GetHashCode()) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((this.severity == null ? 0 : this.severity.GetHashCode()) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((this.specCode == null ? 0 : this.specCode.GetHashCode()) + ((num << 6) + (num >> 2)));
      num = -1640531527 + ((this.code == null ? 0 : this.code.GetHashCode()) + ((num << 6) + (num >> 2)));
      return num;
    }

    /// <summary>
    /// Both hash overloads give the same value, because the comparer is never read.
    /// </summary>
    public sealed override int GetHashCode() {
      return this
          .GetHashCode((global::Microsoft.FSharp.Core
                            .LanguagePrimitives.GenericEqualityComparer));
    }

    /// <summary>
    /// comp is ignored. code is tested first, and a mismatch returns false before the other nine
    /// fields are read.
    /// </summary>
    public bool Equals(Diagnostic obj, global::System.Collections.IEqualityComparer
                                           comp) {
      if ((object)obj == (object)null) {
        return false;
      } else if (global::System.String.Equals(this.code, obj.code)) {
        return this.RemainingFieldsEqual(obj);
      } else {
        return false;
      }
    }

    /// <summary>
    /// Null or any other type gives false rather than an exception.
    /// </summary>
    public bool Equals(object obj, global::System.Collections.IEqualityComparer
                                       comp) {
      Diagnostic diagnostic = this;
      Diagnostic diagnostic2 = obj as Diagnostic;
      if (diagnostic2 != null) {
        return diagnostic.Equals((Diagnostic)diagnostic2, comp);
      } else {
        return false;
      }
    }

    /// <summary>
    /// &amp;&amp; short-circuits, so RemainingFieldsEqual runs only when the codes match.
    /// </summary>
    public bool Equals(Diagnostic obj) {
      if ((object)obj != null) {
        return global::System.String.Equals(this.code, obj.code) &&
               this.RemainingFieldsEqual(obj);
      } else {
        return false;
      }
    }

    /// <summary>
    /// Tests the nine fields after code, using ordinal string equality (where two nulls match) and
    /// exact int equality. Together with the code test this covers every field the ordering and the
    /// hash read, so equal diagnostics compare as zero and share a hash.
    /// </summary>
    private bool RemainingFieldsEqual(Diagnostic obj) {
      return global::System.String.Equals(this.specCode, obj.specCode) &&
             global::System.String.Equals(this.severity, obj.severity) &&
             global::System.String.Equals(this.path, obj.path) &&
             this.line == obj.line &&
             this.column == obj.column &&
             this.endLine == obj.endLine &&
             this.endColumn == obj.endColumn &&
             global::System.String.Equals(this.message, obj.message) &&
             global::System.String.Equals(this.fixHint, obj.fixHint);
    }

    /// <summary>
    /// Any argument that is not a Diagnostic, including null, gives false.
    /// </summary>
    public sealed override bool Equals(object obj) {
      Diagnostic diagnostic = obj as Diagnostic;
      if (diagnostic != null) {
        return this.Equals((Diagnostic)diagnostic);
      } else {
        return false;
      }
    }
  }

  /// <summary>
  /// Six-int record holding start and end offsets and start and end line and column. Equality,
  /// ordering and hashing use all six fields.
  /// </summary>
  [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
      global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
  [global::System.Serializable]
  public sealed class CallSourceSpan : global::System.IEquatable<CallSourceSpan>,
      global::System.Collections.IStructuralEquatable,
      global::System.IComparable<CallSourceSpan>,
      global::System.IComparable,
      global::System.Collections.IStructuralComparable {
    /// <summary>
    /// Nothing here ties the offsets to the line and column values; the type stores whatever the
    /// caller supplies.
    /// </summary>
    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int startOffset;

    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int endOffset;

    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int line;

    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int column;

    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int endLine;

    [global::System.Diagnostics.DebuggerBrowsable(
        global::System.Diagnostics.DebuggerBrowsableState.Never)]
    internal int endColumn;

    /// <summary>
    /// Field indexes 0 to 5 follow the constructor parameter order that F# reflection relies on.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
    public int StartOffset {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.startOffset; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
    public int EndOffset {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.endOffset; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
    public int Line {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.line; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
    public int Column {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.column; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
    public int EndLine {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.endLine; }
    }

    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(
        global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
    public int EndColumn {
      [global::System.Diagnostics.DebuggerNonUserCode]
      get { return this.endColumn; }
    }

    /// <summary>
    /// Keeps fields and properties available to reflection-based printing under trimming.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.DynamicDependency(
        global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes
            .PublicFields | global::System.Diagnostics.CodeAnalysis
                .DynamicallyAccessedMemberTypes.NonPublicFields | global::System
                    .Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes
                    .PublicProperties | global::System.Diagnostics.CodeAnalysis
                        .DynamicallyAccessedMemberTypes.NonPublicProperties,
        typeof(global::Melronor.Core.CallSourceSpan))]
    public
    CallSourceSpan(int startOffset, int endOffset, int line, int column,
                   int endLine, int endColumn) {
      // The six ints are stored as passed, with no range or ordering checks.
      this.startOffset = startOffset;
      this.endOffset = endOffset;
      this.line = line;
      this.column = column;
      this.endLine = endLine;
      this.endColumn = endColumn;
    }

    /// <summary>
    /// Prints all six fields with their names through F# structured formatting.
    /// </summary>
    public override string ToString() {
      return global::Microsoft.FSharp.Core.ExtraTopLevelOperators
          .PrintFormatToString<FSharpFunc<CallSourceSpan, string>>(
              new global::Microsoft.FSharp.Core
                  .PrintfFormat<FSharpFunc<CallSourceSpan, string>, Unit,
                                string, string, CallSourceSpan>("%+A"))
          .Invoke(this);
    }

    /// <summary>
    /// Orders spans by startOffset, then endOffset, then line, column, endLine and endColumn, each
    /// by sign only, so every result is -1, 0 or 1. Comparing (10, 20) with (10, 25) ties on the
    /// start and returns -1 on the end, so among spans with the same start the one ending first
    /// sorts first.
    /// </summary>
    public int CompareTo(CallSourceSpan obj) {
      if ((object)obj == (object)null) {
        return 1;
      } else {
        int num;
        global::System.Collections.IComparer genericComparer =
            (global::Microsoft.FSharp.Core.LanguagePrimitives
                 .GenericComparer);
        // num2 and num3 are reused below: num3 is reassigned to this.endOffset and num2 to the end
        // result, so moving these lines changes which values get compared.
        int num2 = this.startOffset;
        int num3 = obj.startOffset;
        num = ((num2 > num3) ? 1 : 0) - ((num2 < num3) ? 1 : 0);
        if (num < 0) {
          return num;
        } else {
          if (num > 0) {
            return num;
          } else {
            genericComparer =
                (global::Microsoft.FSharp.Core.LanguagePrimitives
                     .GenericComparer);
            num3 = this.endOffset;
            int num4 = obj.endOffset;
            num2 = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
            if (num2 < 0) {
              return num2;
            } else {
              if (num2 > 0) {
                return num2;
              } else {
                return this.CompareRemainingFields(obj);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// A non-CallSourceSpan argument throws InvalidCastException; null yields 1.
    /// </summary>
    public int CompareTo(object obj) {
      return this.CompareTo((CallSourceSpan)
                                obj);
    }

    /// <summary>
    /// comp is not used; the result always equals that of the typed CompareTo.
    /// </summary>
    public int CompareTo(object obj,
                         global::System.Collections.IComparer comp) {
      CallSourceSpan callSourceSpan = (CallSourceSpan)obj;
      if ((object)callSourceSpan == null) {
        return 1;
      } else {
        int num2;
        int num = this.startOffset;
        int num3 = callSourceSpan.startOffset;
        num2 = ((num > num3) ? 1 : 0) - ((num < num3) ? 1 : 0);
        if (num2 < 0) {
          return num2;
        } else {
          if (num2 > 0) {
            return num2;
          } else {
            num3 = this.endOffset;
            int num4 = callSourceSpan.endOffset;
            num = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
            if (num < 0) {
              return num;
            } else {
              if (num > 0) {
                return num;
              } else {
                return this.CompareRemainingFields(callSourceSpan);
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Reached only after both offsets compare equal. It does not test obj for null and relies on
    /// its callers having done so.
    /// </summary>
    private int CompareRemainingFields(CallSourceSpan obj) {
      int num = ((this.line > obj.line) ? 1 : 0) - ((this.line < obj.line) ? 1 : 0);
      if (num != 0) {
        return num;
      }
      num = ((this.column > obj.column) ? 1 : 0) - ((this.column < obj.column) ? 1 : 0);
      if (num != 0) {
        return num;
      }
      num = ((this.endLine > obj.endLine) ? 1 : 0) - ((this.endLine < obj.endLine) ? 1 : 0);
      if (num != 0) {
        return num;
      }
      return ((this.endColumn > obj.endColumn) ? 1 : 0) - ((this.endColumn < obj.endColumn) ? 1 : 0);
    }

    /// <summary>
    /// Six int steps in reverse field order, with comp unused. Each step shifts the accumulated
    /// value, so spans that differ only by swapped fields, such as line and column exchanged,
    /// usually hash differently.
    /// </summary>
    public int GetHashCode(global::System.Collections.IEqualityComparer
                               comp) {
      int num = 0;
      num = -1640531527 + (this.endColumn + ((num << 6) + (num >> 2)));
      num = -1640531527 + (this.endLine + ((num << 6) + (num >> 2)));
      num = -1640531527 + (this.column + ((num << 6) + (num >> 2)));
      num = -1640531527 + (this.line + ((num << 6) + (num >> 2)));
      num = -1640531527 + (this.endOffset + ((num << 6) + (num >> 2)));
      num = -1640531527 + (this.startOffset + ((num << 6) + (num >> 2)));
      return num;
    }

    /// <summary>
    /// Both hash overloads return the same value, which is consistent with the field-by-field
    /// Equals.
    /// </summary>
    public sealed override int GetHashCode() {
      return this
          .GetHashCode((global::Microsoft.FSharp.Core
                            .LanguagePrimitives.GenericEqualityComparer));
    }

    /// <summary>
    /// comp is ignored. Fields are tested in declaration order and the first mismatch returns
    /// false.
    /// </summary>
    public bool Equals(CallSourceSpan obj, global::System.Collections.IEqualityComparer
                                               comp) {
      if (
          (object)obj ==
          (object)(CallSourceSpan)null) {
        return false;
      } else if (this.startOffset ==
                 obj.startOffset) {
        if (this.endOffset == obj.endOffset) {
          if (this.line == obj.line) {
            if (this.column == obj.column) {
              if (this.endLine == obj.endLine) {
                return this.endColumn == obj.endColumn;
              } else {
                return false;
              }
            } else {
              return false;
            }
          } else {
            return false;
          }
        } else {
          return false;
        }
      } else {
        return false;
      }
    }

    /// <summary>
    /// Null or any other type gives false rather than an exception.
    /// </summary>
    public bool Equals(object obj, global::System.Collections.IEqualityComparer
                                       comp) {
      CallSourceSpan callSourceSpan = this;
      CallSourceSpan callSourceSpan2 =
          obj as CallSourceSpan;
      if (callSourceSpan2 != null) {
        return callSourceSpan.Equals((CallSourceSpan)callSourceSpan2, comp);
      } else {
        return false;
      }
    }

    /// <summary>
    /// Same six checks as the comp overload; this is the path used by Equals(object) and by
    /// IEquatable callers.
    /// </summary>
    public bool Equals(CallSourceSpan obj) {
      if ((object)obj == (object)null) {
        return false;
      } else if (this.startOffset ==
                 obj.startOffset) {
        if (this.endOffset == obj.endOffset) {
          if (this.line == obj.line) {
            if (this.column == obj.column) {
              if (this.endLine == obj.endLine) {
                return this.endColumn == obj.endColumn;
              } else {
                return false;
              }
            } else {
              return false;
            }
          } else {
            return false;
          }
        } else {
          return false;
        }
      } else {
        return false;
      }
    }

    /// <summary>
    /// Any argument that is not a CallSourceSpan, including null, gives false.
    /// </summary>
    public sealed override bool Equals(object obj) {
      CallSourceSpan callSourceSpan = obj as CallSourceSpan;
      if (callSourceSpan != null) {
        return this.Equals((CallSourceSpan)
                               callSourceSpan);
      } else {
        return false;
      }
    }
  }
}
