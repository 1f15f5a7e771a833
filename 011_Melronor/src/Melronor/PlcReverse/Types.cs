/*
 * Defines three record types: a per-device field descriptor, one instruction with a rung number,
 * operation and operand list, and a named unit holding a list of those instructions. Each type
 * exposes read-only properties over internal fields and implements equality, hashing and ordering
 * across all of its fields, following F# record semantics. This lets instances act as keys in
 * hashed or sorted collections and be sorted predictably. The nested lists and options are
 * compared and hashed through F# LanguagePrimitives, so a unit's equality walks every instruction
 * and every operand. RecordHash supplies the one mixing step that all three hash methods share.
 */
using System;
using System.Collections;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.PlcReverse
{
    /// <summary>
    /// Folds field hashes into one int, one field at a time, for every
    /// GetHashCode(IEqualityComparer) below.
    /// </summary>
    internal static class RecordHash
    {
        /// <summary>
        /// Added on every step, so even all-zero field hashes give a non-zero result: Combine(0, 0)
        /// is -1640531527.
        /// </summary>
        private const int Seed = -1640531527;

        /// <summary>
        /// The shifts spread the previous accumulator before the next field is added, so field
        /// order changes the result. Example: Combine(4, 10) gives 4&lt;&lt;6 = 256 and 4&gt;&gt;2
        /// = 1, then 256 + 1 + 10 + Seed = -1640531260. Sums past the int range wrap in an
        /// unchecked context, and &gt;&gt; keeps the sign of a negative accumulator.
        /// </summary>
        public static int Combine(int accumulator, int fieldHash)
        {
            return Seed + (fieldHash + ((accumulator << 6) + (accumulator >> 2)));
        }

        /// <summary>
        /// A null field hashes as 0 instead of throwing. Equal strings hash equally, which matches
        /// the string.Equals checks in the Equals methods. String hash codes are not guaranteed to
        /// be the same across processes, so the record hashes built from them should not be stored.
        /// </summary>
        public static int Of(string value)
        {
            return value == null ? 0 : value.GetHashCode();
        }
    }

    /// Generic descriptor for a single field across any device.
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class NormalizedTag : IEquatable<NormalizedTag>, IStructuralEquatable, IComparable<NormalizedTag>, IComparable, IStructuralComparable
    {
        /// <summary>
        /// These fields can be assigned from anywhere in the assembly. Equality, ordering and
        /// hashing read them directly, so changing one after an instance is placed in a hashed or
        /// sorted collection leaves that instance misfiled.
        /// </summary>
        internal string deviceAlias;
        internal string apiName;
        internal IoKind ioKind;
        internal string address;
        internal string originalSymbol;
        /// <summary>
        /// An F# None is represented as null, so a missing comment is stored as null here.
        /// </summary>
        internal FSharpOption<string> comment;

        /// <summary>
        /// Stores arguments as given, without any checks; any reference argument may be null.
        /// </summary>
        public NormalizedTag(string deviceAlias, string apiName, IoKind ioKind, string address, string originalSymbol, FSharpOption<string> comment)
        {
            this.deviceAlias = deviceAlias;
            this.apiName = apiName;
            this.ioKind = ioKind;
            this.address = address;
            this.originalSymbol = originalSymbol;
            this.comment = comment;
        }

        public string DeviceAlias
        {
            get { return deviceAlias; }
        }

        public string ApiName
        {
            get { return apiName; }
        }

        public IoKind IoKind
        {
            get { return ioKind; }
        }

        public string Address
        {
            get { return address; }
        }

        public string OriginalSymbol
        {
            get { return originalSymbol; }
        }

        public FSharpOption<string> Comment
        {
            get { return comment; }
        }

        public override string ToString()
        {
            // The "%+A" format prints the record with field names, using F# structured formatting.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<NormalizedTag, string>>(
                new PrintfFormat<FSharpFunc<NormalizedTag, string>, Unit, string, string, NormalizedTag>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Fields decide in the order deviceAlias, apiName, ioKind, address, originalSymbol,
        /// comment, and the first non-zero result wins. Ordinal comparison sorts by char code, so
        /// "Z" comes before "a". A null string sorts before any non-null one, and any instance
        /// sorts after a null other.
        /// </summary>
        private int CompareWith(NormalizedTag other, IComparer comp)
        {
            if (other == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(deviceAlias, other.deviceAlias);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(apiName, other.apiName);
            if (result != 0)
            {
                return result;
            }
            result = ioKind.CompareTo((object)other.ioKind, comp);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(address, other.address);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(originalSymbol, other.originalSymbol);
            if (result != 0)
            {
                return result;
            }
            // F# generic comparison puts None before any Some.
            return LanguagePrimitives.GenericComparisonWithComparer(comp, comment, other.comment);
        }

        public int CompareTo(NormalizedTag obj)
        {
            return CompareWith(obj, LanguagePrimitives.GenericComparer);
        }

        /// <summary>
        /// An argument of another type throws InvalidCastException. A null argument passes the cast
        /// and yields 1.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((NormalizedTag)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareWith((NormalizedTag)obj, comp);
        }

        /// <summary>
        /// Fields are folded in reverse declaration order. Because Combine is order-sensitive, this
        /// order must stay fixed. Any field added to Equals must also be added here, or equal
        /// records could hash differently.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            hash = RecordHash.Combine(hash, LanguagePrimitives.GenericHashWithComparer(comp, comment));
            hash = RecordHash.Combine(hash, RecordHash.Of(originalSymbol));
            hash = RecordHash.Combine(hash, RecordHash.Of(address));
            hash = RecordHash.Combine(hash, ioKind.GetHashCode(comp));
            hash = RecordHash.Combine(hash, RecordHash.Of(apiName));
            hash = RecordHash.Combine(hash, RecordHash.Of(deviceAlias));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// The comparer applies only to ioKind and comment; the strings always use ordinal
        /// equality.
        /// </summary>
        public bool Equals(NormalizedTag obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(deviceAlias, obj.deviceAlias)
                && string.Equals(apiName, obj.apiName)
                && ioKind.Equals(obj.ioKind, comp)
                && string.Equals(address, obj.address)
                && string.Equals(originalSymbol, obj.originalSymbol)
                && LanguagePrimitives.GenericEqualityWithComparer(comp, comment, obj.comment);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            NormalizedTag other = obj as NormalizedTag;
            return other != null && Equals(other, comp);
        }

        /// <summary>
        /// This overload passes no comparer to ioKind and uses F# equivalence-relation equality for
        /// comment.
        /// </summary>
        public bool Equals(NormalizedTag obj)
        {
            if (obj == null)
            {
                return false;
            }
            return string.Equals(deviceAlias, obj.deviceAlias)
                && string.Equals(apiName, obj.apiName)
                && ioKind.Equals(obj.ioKind)
                && string.Equals(address, obj.address)
                && string.Equals(originalSymbol, obj.originalSymbol)
                && LanguagePrimitives.GenericEqualityER(comment, obj.comment);
        }

        /// <summary>
        /// A non-matching type returns false here rather than throwing, unlike CompareTo(object).
        /// </summary>
        public override bool Equals(object obj)
        {
            NormalizedTag other = obj as NormalizedTag;
            return other != null && Equals(other);
        }
    }

    /// One IL instruction collected from a rung.
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class IlInstruction : IEquatable<IlInstruction>, IStructuralEquatable, IComparable<IlInstruction>, IComparable, IStructuralComparable
    {
        internal int rung;
        internal string op;
        internal FSharpList<string> operands;

        public IlInstruction(int rung, string op, FSharpList<string> operands)
        {
            this.rung = rung;
            this.op = op;
            this.operands = operands;
        }

        public int Rung
        {
            get { return rung; }
        }

        public string Op
        {
            get { return op; }
        }

        public FSharpList<string> Operands
        {
            get { return operands; }
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<IlInstruction, string>>(
                new PrintfFormat<FSharpFunc<IlInstruction, string>, Unit, string, string, IlInstruction>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Sorting orders by rung numerically, then op ordinally, then operands element by element.
        /// It therefore does not keep the order instructions had within a rung: in rung 3, "LD"
        /// followed by "AND" would sort with "AND" first.
        /// </summary>
        private int CompareWith(IlInstruction other, IComparer comp)
        {
            if (other == null)
            {
                return 1;
            }
            int result = rung.CompareTo(other.rung);
            if (result != 0)
            {
                return result;
            }
            result = string.CompareOrdinal(op, other.op);
            if (result != 0)
            {
                return result;
            }
            // F# list comparison is lexicographic. When one list is a prefix of the other, the
            // shorter list sorts first.
            return operands.CompareTo((object)other.operands, comp);
        }

        public int CompareTo(IlInstruction obj)
        {
            return CompareWith(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((IlInstruction)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareWith((IlInstruction)obj, comp);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // Same reverse-order folding as NormalizedTag. The rung number itself serves as its
            // field hash.
            hash = RecordHash.Combine(hash, operands.GetHashCode(comp));
            hash = RecordHash.Combine(hash, RecordHash.Of(op));
            hash = RecordHash.Combine(hash, rung);
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(IlInstruction obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // Operand lists are equal only when they have the same length and pairwise-equal
            // strings in the same order.
            return rung == obj.rung
                && string.Equals(op, obj.op)
                && operands.Equals((object)obj.operands, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            IlInstruction other = obj as IlInstruction;
            return other != null && Equals(other, comp);
        }

        public bool Equals(IlInstruction obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Equivalence-relation equality over the operand list, without an external comparer.
            return rung == obj.rung
                && string.Equals(op, obj.op)
                && LanguagePrimitives.GenericEqualityER(operands, obj.operands);
        }

        public override bool Equals(object obj)
        {
            IlInstruction other = obj as IlInstruction;
            return other != null && Equals(other);
        }
    }

    /// <summary>
    /// Pairs a name with an ordered instruction list. Two units are equal only if every instruction
    /// matches in the same position.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    public sealed class ProgramUnitDef : IEquatable<ProgramUnitDef>, IStructuralEquatable, IComparable<ProgramUnitDef>, IComparable, IStructuralComparable
    {
        internal string name;
        internal FSharpList<IlInstruction> instructions;

        public ProgramUnitDef(string name, FSharpList<IlInstruction> instructions)
        {
            this.name = name;
            this.instructions = instructions;
        }

        public string Name
        {
            get { return name; }
        }

        public FSharpList<IlInstruction> Instructions
        {
            get { return instructions; }
        }

        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ProgramUnitDef, string>>(
                new PrintfFormat<FSharpFunc<ProgramUnitDef, string>, Unit, string, string, ProgramUnitDef>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Units order by name ordinally first. Ties fall to instruction-list comparison, which
        /// compares elements pairwise through IlInstruction ordering.
        /// </summary>
        private int CompareWith(ProgramUnitDef other, IComparer comp)
        {
            if (other == null)
            {
                return 1;
            }
            int result = string.CompareOrdinal(name, other.name);
            if (result != 0)
            {
                return result;
            }
            return instructions.CompareTo((object)other.instructions, comp);
        }

        public int CompareTo(ProgramUnitDef obj)
        {
            return CompareWith(obj, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((ProgramUnitDef)obj);
        }

        public int CompareTo(object obj, IComparer comp)
        {
            return CompareWith((ProgramUnitDef)obj, comp);
        }

        public int GetHashCode(IEqualityComparer comp)
        {
            int hash = 0;
            // The list hash walks its elements through the supplied comparer, which reaches
            // IlInstruction.GetHashCode(IEqualityComparer).
            hash = RecordHash.Combine(hash, instructions.GetHashCode(comp));
            hash = RecordHash.Combine(hash, RecordHash.Of(name));
            return hash;
        }

        public override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(ProgramUnitDef obj, IEqualityComparer comp)
        {
            if (obj == null)
            {
                return false;
            }
            // The comparer is forwarded into the list's structural equality, which applies it to
            // each instruction.
            return string.Equals(name, obj.name)
                && instructions.Equals((object)obj.instructions, comp);
        }

        public bool Equals(object obj, IEqualityComparer comp)
        {
            ProgramUnitDef other = obj as ProgramUnitDef;
            return other != null && Equals(other, comp);
        }

        public bool Equals(ProgramUnitDef obj)
        {
            if (obj == null)
            {
                return false;
            }
            // Uses F# equivalence-relation equality over the instruction list, element by element.
            return string.Equals(name, obj.name)
                && LanguagePrimitives.GenericEqualityER(instructions, obj.instructions);
        }

        public override bool Equals(object obj)
        {
            ProgramUnitDef other = obj as ProgramUnitDef;
            return other != null && Equals(other);
        }
    }
}
