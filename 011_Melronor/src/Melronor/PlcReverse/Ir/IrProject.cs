/*
 * Holds a whole project as a record of four values: a name, a list of global Variable entries, a
 * list of ScanProgram entries and a string-to-string metadata map. All four are set by the
 * constructor and read back through properties. Comparison walks the fields in declaration order
 * (name ordinally, then globals, programs, metadata) and stops at the first non-zero result.
 * Equality checks the same fields in that order, while hashing mixes them in reverse. This lets a
 * project act as a key in sets, maps and dictionaries, provided its Variable and ScanProgram
 * elements support the same operations.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse.Ir
{
    [CompilationMapping(SourceConstructFlags.RecordType)]
    [SerializableAttribute]
    public sealed class IrProject : IEquatable<IrProject>, IComparable<IrProject>, IComparable, IStructuralEquatable, IStructuralComparable
    {
        /// <summary>
        /// Backing fields for the four properties; nothing in this class writes them after the
        /// constructor.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal string projectName;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<Variable> globalList;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpList<ScanProgram> programList;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        internal FSharpMap<string, string> metadataMap;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public string Name
        {
            [DebuggerNonUserCode]
            get
            {
                return this.projectName;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public FSharpList<Variable> Globals
        {
            [DebuggerNonUserCode]
            get
            {
                return this.globalList;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public FSharpList<ScanProgram> Programs
        {
            [DebuggerNonUserCode]
            get
            {
                return this.programList;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public FSharpMap<string, string> Metadata
        {
            [DebuggerNonUserCode]
            get
            {
                return this.metadataMap;
            }
        }

        /// <summary>
        /// Stores the arguments as given, with no null checks. A null globals or programs list
        /// makes CompareTo, GetHashCode and the comp overload of Equals throw
        /// NullReferenceException, since they call methods on these fields.
        /// </summary>
        [DynamicDependency(DynamicallyAccessedMemberTypes.PublicFields | DynamicallyAccessedMemberTypes.NonPublicFields | DynamicallyAccessedMemberTypes.PublicProperties | DynamicallyAccessedMemberTypes.NonPublicProperties, typeof(IrProject))]
        public IrProject(string name, FSharpList<Variable> globals, FSharpList<ScanProgram> programs, FSharpMap<string, string> metadata)
        {
            this.projectName = name;
            this.globalList = globals;
            this.programList = programs;
            this.metadataMap = metadata;
        }

        /// <summary>
        /// Renders the record and its nested lists and map through F# structured printf formatting
        /// (%+A).
        /// </summary>
        public override string ToString() =>
            ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<IrProject, string>>(
                new PrintfFormat<FSharpFunc<IrProject, string>, Unit, string, string, IrProject>("%+A")).Invoke(this);

        /// <summary>
        /// Lexicographic over the fields. Names are compared with string.CompareOrdinal, so "B"
        /// (66) sorts before "a" (97) by character code. Projects named "Line1" and "Line2" order
        /// by name alone, whatever their contents. Only an exact name match lets the globals, then
        /// programs, then metadata decide. Nested values use F#'s generic comparer, not a
        /// caller-supplied one.
        /// </summary>
        public int CompareTo(IrProject obj)
        {
            if (this == null)
            {
                return obj == null ? 0 : -1;
            }
            if (obj == null)
            {
                return 1;
            }
            IComparer comparer = LanguagePrimitives.GenericComparer;
            int nameOrder = string.CompareOrdinal(this.projectName, obj.projectName);
            if (nameOrder < 0)
            {
                return nameOrder;
            }
            if (nameOrder > 0)
            {
                return nameOrder;
            }
            comparer = LanguagePrimitives.GenericComparer;
            int globalsOrder = this.globalList.CompareTo(obj.globalList, comparer);
            if (globalsOrder < 0)
            {
                return globalsOrder;
            }
            if (globalsOrder > 0)
            {
                return globalsOrder;
            }
            comparer = LanguagePrimitives.GenericComparer;
            int programsOrder = this.programList.CompareTo(obj.programList, comparer);
            if (programsOrder < 0)
            {
                return programsOrder;
            }
            if (programsOrder > 0)
            {
                return programsOrder;
            }
            // Final tie-breaker, returned as is, so projects equal in all four fields compare as
            // 0.
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(LanguagePrimitives.GenericComparer, this.metadataMap, obj.metadataMap);
        }

        public int CompareTo(object obj) => this.CompareTo((IrProject)obj);

        /// <summary>
        /// Same field order as CompareTo(IrProject), but comp is passed down to the list and map
        /// comparisons, so a caller's comparer governs nested elements. The name is still compared
        /// ordinally regardless of comp.
        /// </summary>
        public int CompareTo(object obj, IComparer comp)
        {
            IrProject other = (IrProject)obj;
            if (this == null)
            {
                return other == null ? 0 : -1;
            }
            if (other == null)
            {
                return 1;
            }
            int nameOrder = string.CompareOrdinal(this.projectName, other.projectName);
            if (nameOrder < 0)
            {
                return nameOrder;
            }
            if (nameOrder > 0)
            {
                return nameOrder;
            }
            int globalsOrder = this.globalList.CompareTo(other.globalList, comp);
            if (globalsOrder < 0)
            {
                return globalsOrder;
            }
            if (globalsOrder > 0)
            {
                return globalsOrder;
            }
            int programsOrder = this.programList.CompareTo(other.programList, comp);
            if (programsOrder < 0)
            {
                return programsOrder;
            }
            if (programsOrder > 0)
            {
                return programsOrder;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpMap<string, string>>(comp, this.metadataMap, other.metadataMap);
        }

        public override int GetHashCode() => this.GetHashCode(LanguagePrimitives.GenericEqualityComparer);

        /// <summary>
        /// Each step folds one field in as constant + (hash &lt;&lt; 6) + (hash &gt;&gt; 2) +
        /// fieldHash. Starting from 0 the shifts add nothing, so after the first step hash is just
        /// the constant plus the metadata hash. Fields enter in reverse declaration order, ending
        /// with the name. Overflow wraps in the default unchecked context.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            if (this == null)
            {
                return 0;
            }
            int hash = 0;
            hash = -1640531527 + (((hash << 6) + (hash >> 2)) + LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpMap<string, string>>(comp, this.metadataMap));
            hash = -1640531527 + (((hash << 6) + (hash >> 2)) + this.programList.GetHashCode(comp));
            hash = -1640531527 + (((hash << 6) + (hash >> 2)) + this.globalList.GetHashCode(comp));
            string name = this.projectName;
            // A null name hashes to 0 rather than throwing. The string's own hash is used here,
            // not comp.
            int nameHash = name == null ? 0 : name.GetHashCode();
            hash = -1640531527 + (((hash << 6) + (hash >> 2)) + nameHash);
            return hash;
        }

        public override bool Equals(object obj) => this.Equals(obj as IrProject);

        /// <summary>
        /// Returns false at the first differing field. The name uses ordinal string.Equals; the
        /// lists and map are compared through comp.
        /// </summary>
        public bool Equals(IrProject obj, IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj == null)
            {
                return false;
            }
            if (!string.Equals(this.projectName, obj.projectName))
            {
                return false;
            }
            if (!this.globalList.Equals((object)obj.globalList, comp))
            {
                return false;
            }
            if (!this.programList.Equals((object)obj.programList, comp))
            {
                return false;
            }
            return LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic<FSharpMap<string, string>>(comp, this.metadataMap, obj.metadataMap);
        }

        public bool Equals(object obj, IEqualityComparer comp) => this.Equals(obj as IrProject, comp);

        /// <summary>
        /// Unlike the comp overload, the nested lists and map use F#'s equivalence-relation generic
        /// equality, in which a floating-point NaN counts as equal to itself. The field order is
        /// the same: name, globals, programs, metadata.
        /// </summary>
        public bool Equals(IrProject obj)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj == null)
            {
                return false;
            }
            if (!string.Equals(this.projectName, obj.projectName))
            {
                return false;
            }
            if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<Variable>>(this.globalList, obj.globalList))
            {
                return false;
            }
            if (!LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpList<ScanProgram>>(this.programList, obj.programList))
            {
                return false;
            }
            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic<FSharpMap<string, string>>(this.metadataMap, obj.metadataMap);
        }
    }
}
