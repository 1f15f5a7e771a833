/*
 * Holds two immutable F# record types for a code generator: VendorUserFbSpec describes a
 * user-defined function block, with its name, block number, pin and local declarations, parsed
 * statements, rung count and raw body lines, and VendorFbInstance names one instance of a block
 * type. Both are built only through their constructors and expose read-only properties over
 * internal fields. Both implement ordering, equality and hashing by hand. VendorUserFbSpec
 * compares and hashes its name itself and hands the rest to PlcExportCache.VendorComparers, while
 * VendorFbInstance works entirely on its three strings.
 */
namespace Melronor.Codegen
{
    using System;
    using System.Collections.Generic;
    using Microsoft.FSharp.Core;


    /// <summary>Extracted user-defined Function Block (not standard Siemens library)</summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    [global::System.Serializable]
    public sealed class VendorUserFbSpec : global::System.IEquatable<global::Melronor.Codegen.VendorUserFbSpec>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Codegen.VendorUserFbSpec>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
      /// <summary>
      /// Tells the trimmer to keep every member of the type, including non-public constructors, so
      /// reflection-based consumers such as the "%+A" printing in ToString still find the record
      /// fields.
      /// </summary>
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.All | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicConstructors, typeof(global::Melronor.Codegen.VendorUserFbSpec))]
      public VendorUserFbSpec(string name, int blockNumber, string comment, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorPinDecl> inputs, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorPinDecl> outputs, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorLocalDecl> internals, global::Microsoft.FSharp.Collections.FSharpList<global::Melronor.Codegen.VendorNetStmt> stmts, int logicRungCount, global::Microsoft.FSharp.Collections.FSharpList<string> stBodyLines)
      {
          // Every argument is stored as given, with no null or range check, so a null name or list
          // reaches the comparison and hashing code unchanged.
          this.specName = name;
          this.specBlockNumber = blockNumber;
          this.specComment = comment;
          this.specInputs = inputs;
          this.specOutputs = outputs;
          this.specInternals = internals;
          this.specStmts = stmts;
          this.specLogicRungs = logicRungCount;
          this.specBodyLines = stBodyLines;
      }


      /// <summary>FB name (e.g. "M4S_02")</summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string specName;
      /// <summary>FB name (e.g. "M4S_02")</summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public string Name
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.specName;
        }
      }

      /// <summary>Block number</summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int specBlockNumber;
      /// <summary>Block number</summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public int BlockNumber
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.specBlockNumber;
        }
      }

      /// <summary>Human-readable description (may be empty)</summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string specComment;
      /// <summary>Human-readable description (may be empty)</summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      public string Comment
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.specComment;
        }
      }

      /// <summary>Input pins</summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Collections.FSharpList<VendorPinDecl> specInputs;
      /// <summary>Input pins</summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 3)]
      public global::Microsoft.FSharp.Collections.FSharpList<VendorPinDecl> Inputs
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.specInputs;
        }
      }

      /// <summary>Output pins</summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Collections.FSharpList<VendorPinDecl> specOutputs;
      /// <summary>Output pins</summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 4)]
      public global::Microsoft.FSharp.Collections.FSharpList<VendorPinDecl> Outputs
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.specOutputs;
        }
      }

      /// <summary>Internal static / temp variables</summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Collections.FSharpList<VendorLocalDecl> specInternals;
      /// <summary>Internal static / temp variables</summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 5)]
      public global::Microsoft.FSharp.Collections.FSharpList<VendorLocalDecl> Internals
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.specInternals;
        }
      }

      /// <summary>Body as statement list</summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Collections.FSharpList<VendorNetStmt> specStmts;
      /// <summary>Body as statement list</summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 6)]
      public global::Microsoft.FSharp.Collections.FSharpList<VendorNetStmt> Stmts
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.specStmts;
        }
      }

      /// <summary>Number of logic rungs</summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal int specLogicRungs;
      /// <summary>Number of logic rungs</summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 7)]
      public int LogicRungCount
      {
        // The rung count is stored as passed in; nothing in this type ties it to the length of
        // Stmts or StBodyLines.
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.specLogicRungs;
        }
      }

      /// <summary>Raw body lines</summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal global::Microsoft.FSharp.Collections.FSharpList<string> specBodyLines;
      /// <summary>Raw body lines</summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 8)]
      public global::Microsoft.FSharp.Collections.FSharpList<string> StBodyLines
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.specBodyLines;
        }
      }

      /// <summary>
      /// Formats the record with F# "%+A", which prints each field with its name. The nested lists
      /// are printed structurally, so long bodies give long strings.
      /// </summary>
      public override string ToString()
      {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.VendorUserFbSpec, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.VendorUserFbSpec, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Codegen.VendorUserFbSpec>("%+A")).Invoke(this);
      }
      /// <summary>
      /// Orders by name first, using an ordinal comparison, and only consults VendorComparers when
      /// two names are equal. A null instance sorts before any non-null one, and two nulls compare
      /// as 0.
      /// </summary>
      public int CompareTo(global::Melronor.Codegen.VendorUserFbSpec obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int num = 0;
            global::System.Collections.IComparer genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            // Ordinal comparison goes by character code, not culture. For example, "M1S_03"
            // against "M4S_02" differs at '1' (0x31) versus '4' (0x34), giving a negative result.
            // Uppercase letters also sort before lowercase ones, so "M4S_02" comes before
            // "m4s_02". The raw difference is returned, so callers should rely only on its sign.
            num = string.CompareOrdinal(this.specName, obj.specName);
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
              // Only reached on an exact name match. The remaining tie-break, and whether it looks
              // at the block number or the lists, is decided entirely by
              // CompareUserFbSpecsByHeader.
              return global::PlcExportCache.VendorComparers.CompareUserFbSpecsByHeader(this, obj, null);
            }
          }
          else
          {
            return 1;
          }
        }
        else
        {
          if (obj != null)
          {
            return -1;
          }
          else
          {
            return 0;
          }
        }
      }

      /// <summary>
      /// The direct cast throws InvalidCastException when obj is some other type. A null obj casts
      /// to null, and the typed overload then returns 1.
      /// </summary>
      public int CompareTo(object obj)
      {
        {
              global::Melronor.Codegen.VendorUserFbSpec obj2 = (global::Melronor.Codegen.VendorUserFbSpec)obj;
              return this.CompareTo(obj2);
        }
      }

      /// <summary>
      /// Same name-first ordering as the typed CompareTo. The difference is that the caller's
      /// comparer is forwarded to VendorComparers for the tie-break instead of using the header
      /// comparison.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp)
      {
        global::Melronor.Codegen.VendorUserFbSpec spec = (global::Melronor.Codegen.VendorUserFbSpec)obj;
        if (this != null)
        {
          if ((global::Melronor.Codegen.VendorUserFbSpec)obj != null)
          {
            int num = 0;
            num = string.CompareOrdinal(this.specName, spec.specName);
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
              return global::PlcExportCache.VendorComparers.CompareUserFbSpecsWithComparer(comp, this, spec, null);
            }
          }
          else
          {
            return 1;
          }
        }
        else
        {
          if ((global::Melronor.Codegen.VendorUserFbSpec)obj != null)
          {
            return -1;
          }
          else
          {
            return 0;
          }
        }
      }

      /// <summary>
      /// Hashing is handed in full to VendorComparers.HashUserFbSpec with the caller's comparer.
      /// Equal specs must still hash alike for dictionary and set lookups to work.
      /// </summary>
      public int GetHashCode(global::System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          return global::PlcExportCache.VendorComparers.HashUserFbSpec(comp, this, null);
        }
        else
        {
          return 0;
        }
      }

      /// <summary>
      /// Uses F#'s generic equality comparer, so structural hashing goes through the same path as
      /// the comparer-taking overload.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Fails fast on a different name or block number before handing the remaining fields to
      /// VendorComparers with the supplied comparer. A null argument yields false unless this is
      /// also null.
      /// </summary>
      public bool Equals(global::Melronor.Codegen.VendorUserFbSpec obj, global::System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            // string.Equals is ordinal and case-sensitive, so "M4S_02" and "m4s_02" count as
            // different blocks.
            if (string.Equals(this.specName, obj.specName))
            {
              if (this.specBlockNumber == obj.specBlockNumber)
              {
                return global::PlcExportCache.VendorComparers.UserFbSpecEqualsWithComparer(this, obj, comp, null);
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
          return obj == null;
        }
      }

      /// <summary>
      /// The "as" cast turns an object of another type into null, which then yields false rather
      /// than throwing.
      /// </summary>
      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
        return this.Equals(obj as global::Melronor.Codegen.VendorUserFbSpec, comp);
      }

      /// <summary>
      /// Unlike the comparer overload, this goes straight to VendorComparers.UserFbSpecEquals
      /// without checking the name or block number first. Whatever that method compares decides the
      /// result.
      /// </summary>
      public bool Equals(global::Melronor.Codegen.VendorUserFbSpec obj)
      {
        if (this != null)
        {
          return global::PlcExportCache.VendorComparers.UserFbSpecEquals(this, obj, null);
        }
        else
        {
          return obj == null;
        }
      }

      /// <summary>
      /// Returns false for null or for any other type, and otherwise uses the typed Equals.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        global::Melronor.Codegen.VendorUserFbSpec spec = obj as global::Melronor.Codegen.VendorUserFbSpec;
        if (spec != null)
        {
          return this.Equals(spec);
        }
        else
        {
          return false;
        }
      }
    }
    /// <summary>
    /// Record naming one function-block instance: its program-local label, the block type it
    /// instantiates, and a comment. Ordering, equality and hashing all work on these three strings
    /// only.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    [global::System.Serializable]
    public sealed class VendorFbInstance : global::System.IEquatable<global::Melronor.Codegen.VendorFbInstance>, global::System.Collections.IStructuralEquatable, global::System.IComparable<global::Melronor.Codegen.VendorFbInstance>, global::System.IComparable, global::System.Collections.IStructuralComparable
    {
      [global::System.Diagnostics.CodeAnalysis.DynamicDependency(global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.All | global::System.Diagnostics.CodeAnalysis.DynamicallyAccessedMemberTypes.NonPublicConstructors, typeof(global::Melronor.Codegen.VendorFbInstance))]
      public VendorFbInstance(string instanceName, string fbName, string comment)
      {
          // The three strings are stored without validation; null values are accepted and handled
          // by the comparison and hash code below.
          this.instanceLabel = instanceName;
          this.fbTypeName = fbName;
          this.instanceComment = comment;
      }


      /// <summary>Instance identifier local to the program (DB number or # symbolic name)</summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string instanceLabel;
      /// <summary>Instance identifier local to the program (DB number or # symbolic name)</summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 0)]
      public string InstanceName
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.instanceLabel;
        }
      }

      /// <summary>Type name: M4S_02, M1S_03, TON, etc.</summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string fbTypeName;
      /// <summary>Type name: M4S_02, M1S_03, TON, etc.</summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 1)]
      public string FbName
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.fbTypeName;
        }
      }

      /// <summary>Optional comment</summary>
      [global::System.Diagnostics.DebuggerBrowsable(global::System.Diagnostics.DebuggerBrowsableState.Never)]
      internal string instanceComment;
      /// <summary>Optional comment</summary>
      [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.Field, 2)]
      public string Comment
      {
        [global::System.Diagnostics.DebuggerNonUserCode]
        get
        {
          return this.instanceComment;
        }
      }

      public override string ToString()
      {
        return global::Microsoft.FSharp.Core.ExtraTopLevelOperators.PrintFormatToString<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.VendorFbInstance, string>>(new global::Microsoft.FSharp.Core.PrintfFormat<global::Microsoft.FSharp.Core.FSharpFunc<global::Melronor.Codegen.VendorFbInstance, string>, global::Microsoft.FSharp.Core.Unit, string, string, global::Melronor.Codegen.VendorFbInstance>("%+A")).Invoke(this);
      }
      /// <summary>
      /// Compares lexicographically in field order: instance label, then block type name, then
      /// comment, each ordinal. Null sorts before non-null at every level, and a null instance
      /// sorts before any non-null one.
      /// </summary>
      public int CompareTo(global::Melronor.Codegen.VendorFbInstance obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            int num = 0;
            global::System.Collections.IComparer genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
            // Labels compare as text, not numbers. For example, "DB10" sorts before "DB9" because
            // '1' (0x31) is below '9' (0x39). The numeric order is never consulted.
            num = string.CompareOrdinal(this.instanceLabel, obj.instanceLabel);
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
              genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
              // Reached only for identical labels. For example, ("DB10", "TON") against ("DB10",
              // "M1S_03") gives 'T' (0x54) minus 'M' (0x4D), a positive value, so the TON instance
              // sorts after.
              num = string.CompareOrdinal(this.fbTypeName, obj.fbTypeName);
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
                genericComparer = global::Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                // The comment is the last tie-break. Two instances that differ only in comment
                // text still get a nonzero order, which matches Equals treating them as different.
                return string.CompareOrdinal(this.instanceComment, obj.instanceComment);
              }
            }
          }
          else
          {
            return 1;
          }
        }
        else
        {
          if (obj != null)
          {
            return -1;
          }
          else
          {
            return 0;
          }
        }
      }

      /// <summary>
      /// Throws InvalidCastException for a non-VendorFbInstance argument. For null it returns 1
      /// through the typed overload.
      /// </summary>
      public int CompareTo(object obj)
      {
        {
              global::Melronor.Codegen.VendorFbInstance obj2 = (global::Melronor.Codegen.VendorFbInstance)obj;
              return this.CompareTo(obj2);
        }
      }

      /// <summary>
      /// Applies the same three-field ordinal order as the typed CompareTo; the supplied comparer
      /// does not take part in the result.
      /// </summary>
      public int CompareTo(object obj, global::System.Collections.IComparer comp)
      {
        global::Melronor.Codegen.VendorFbInstance spec = (global::Melronor.Codegen.VendorFbInstance)obj;
        if (this != null)
        {
          if ((global::Melronor.Codegen.VendorFbInstance)obj != null)
          {
            int num = 0;
            num = string.CompareOrdinal(this.instanceLabel, spec.instanceLabel);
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
              num = string.CompareOrdinal(this.fbTypeName, spec.fbTypeName);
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
                return string.CompareOrdinal(this.instanceComment, spec.instanceComment);
              }
            }
          }
          else
          {
            return 1;
          }
        }
        else
        {
          if ((global::Melronor.Codegen.VendorFbInstance)obj != null)
          {
            return -1;
          }
          else
          {
            return 0;
          }
        }
      }

      public int GetHashCode(global::System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          int num = 0;
          // Folds the fields in reverse declaration order, comment first and label last. Each step
          // adds the constant, the field's string hash (0 for null) and the previous value shifted
          // left 6 plus shifted right 2. With an empty start, the first step is just the constant
          // plus the comment's hash. Arithmetic wraps on overflow in the default unchecked
          // context.
          num = (-1640531527 + ((this.instanceComment != null) ? this.instanceComment.GetHashCode() : 0)) + ((num << 6) + (num >> 2));
          num = (-1640531527 + ((this.fbTypeName != null) ? this.fbTypeName.GetHashCode() : 0)) + ((num << 6) + (num >> 2));
          num = (-1640531527 + ((this.instanceLabel != null) ? this.instanceLabel.GetHashCode() : 0)) + ((num << 6) + (num >> 2));
          return num;
        }
        else
        {
          return 0;
        }
      }

      /// <summary>
      /// Shares the comparer overload, so both hash paths give the same number for the same
      /// instance.
      /// </summary>
      public sealed override int GetHashCode()
      {
        return this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);
      }

      /// <summary>
      /// Field-by-field ordinal equality in the same order as CompareTo. Two instances are equal
      /// exactly when all three strings match, nulls included, which keeps this consistent with the
      /// hash above.
      /// </summary>
      public bool Equals(global::Melronor.Codegen.VendorFbInstance obj, global::System.Collections.IEqualityComparer comp)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (string.Equals(this.instanceLabel, obj.instanceLabel))
            {
              if (string.Equals(this.fbTypeName, obj.fbTypeName))
              {
                return string.Equals(this.instanceComment, obj.instanceComment);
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
          return obj == null;
        }
      }

      public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
      {
        return this.Equals(obj as global::Melronor.Codegen.VendorFbInstance, comp);
      }

      /// <summary>
      /// Gives the same result as the comparer overload, through explicit true/false branches. A
      /// null argument is unequal to any non-null instance.
      /// </summary>
      public bool Equals(global::Melronor.Codegen.VendorFbInstance obj)
      {
        if (this != null)
        {
          if (obj != null)
          {
            if (global::System.String.Equals(this.instanceLabel, obj.instanceLabel))
            {
              if (global::System.String.Equals(this.fbTypeName, obj.fbTypeName))
              {
                if (global::System.String.Equals(this.instanceComment, obj.instanceComment))
                {
                  return true;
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
          if (obj == null)
          {
            return true;
          }
          else
          {
            return false;
          }
        }
      }

      /// <summary>
      /// The "as" cast sends non-matching types and null to the typed Equals as null, which returns
      /// false for a non-null receiver.
      /// </summary>
      public sealed override bool Equals(object obj)
      {
        return this.Equals(obj as global::Melronor.Codegen.VendorFbInstance);
      }
    }
}
