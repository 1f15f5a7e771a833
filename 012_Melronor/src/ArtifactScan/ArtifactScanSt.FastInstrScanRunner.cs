/*
 * Holds an instruction record and the name-to-slot lookups, input pairing and scan entry points of
 * a structured-text scan runner. A FastInstr pairs a target slot with an optional guard and a body
 * expression, and it supplies equality, ordering and hashing that inspect those three fields.
 * StScanRunner resolves variable names to slot indices through slotByName and varDecls. Its
 * stepping and scan-preparation members pass an optional net filter or an optional pair of trace
 * capacities on to StepObservedCore and prepareScan.
 */
using Melronor.Ir;
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Security.Cryptography;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.ArtifactScan;

namespace Melronor.ArtifactScan;

public static partial class ArtifactScanSt
{
    /// <summary>
    /// Comparison, equality and the comparer-aware overloads all test TargetSlot first, then Guard,
    /// then Expr, and stop at the first field that differs.
    /// </summary>
    [Serializable]
    [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
    internal sealed class FastInstr : System.IEquatable<FastInstr>, System.Collections.IStructuralEquatable, System.IComparable<FastInstr>, System.IComparable, System.Collections.IStructuralComparable
    {
        internal int SlotIndex;

        internal FSharpOption<FastExpr> GuardExpr;

        internal FastExpr BodyExpr;

        internal int TargetSlot => SlotIndex;
        internal FSharpOption<FastExpr> Guard => GuardExpr;
        internal FastExpr Expr => BodyExpr;

        internal FastInstr(int targetSlot, FSharpOption<FastExpr> guard, FastExpr expr)
        {
            SlotIndex = targetSlot;
            GuardExpr = guard;
            BodyExpr = expr;
        }

        public override string ToString()
        {
            // The "%+A" format prints the record structurally, with its field names.
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<FastInstr, string>>(new PrintfFormat<FSharpFunc<FastInstr, string>, Unit, string, string, FastInstr>("%+A")).Invoke(this);
        }

        public int CompareTo(FastInstr obj)
        {
            if (this == null)
            {
                return (obj == null) ? 0 : (-1);
            }
            if (obj == null)
            {
                return 1;
            }
            // Gives -1, 0 or 1 from two comparisons instead of a subtraction, so extreme slot
            // values cannot overflow; slots 3 and 7 give 0 - 1 = -1.
            int num = (TargetSlot > obj.TargetSlot ? 1 : 0) - (TargetSlot < obj.TargetSlot ? 1 : 0);
            if (num != 0)
            {
                return num;
            }
            // F# generic comparison orders an absent guard before a present one, and compares
            // present guards by their expressions.
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, Guard, obj.Guard);
            if (num != 0)
            {
                return num;
            }
            return Expr.CompareTo(obj.Expr, LanguagePrimitives.GenericComparer);
        }

        /// <summary>
        /// Any argument that is not a FastInstr fails the cast with an InvalidCastException instead
        /// of being ordered.
        /// </summary>
        public int CompareTo(object obj)
        {
            return CompareTo((FastInstr)obj);
        }

        /// <summary>
        /// Same field order as CompareTo(FastInstr), but the supplied comparer is passed down to
        /// the guard and to the body expression.
        /// </summary>
        public int CompareTo(object obj, System.Collections.IComparer comp)
        {
            FastInstr obj2 = (FastInstr)obj;
            if (this == null)
            {
                return (obj2 == null) ? 0 : (-1);
            }
            if (obj2 == null)
            {
                return 1;
            }
            int num = (TargetSlot > obj2.TargetSlot ? 1 : 0) - (TargetSlot < obj2.TargetSlot ? 1 : 0);
            if (num != 0)
            {
                return num;
            }
            num = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, Guard, obj2.Guard);
            if (num != 0)
            {
                return num;
            }
            return Expr.CompareTo(obj2.Expr, comp);
        }

        public int GetHashCode(System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                return 0;
            }
            int num = 0;
            // The hash is folded in the order Expr, Guard, TargetSlot, and each step mixes the
            // previous accumulator through shifts. All three fields contribute, so records that
            // are equal under the same comparer hash equally even though the fold order differs
            // from the comparison order.
            num = -1640531527 + (Expr.GetHashCode(comp) + ((num << 6) + (num >> 2)));
            num = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, Guard) + ((num << 6) + (num >> 2)));
            return -1640531527 + (TargetSlot + ((num << 6) + (num >> 2)));
        }

        /// <summary>
        /// Uses the F# generic equality comparer, so the hash agrees with Equals(FastInstr).
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Checks the slot first because it is the cheapest test, and reaches the body expression
        /// only when the slot and guard already match.
        /// </summary>
        internal bool Equals(FastInstr obj, System.Collections.IEqualityComparer comp)
        {
            if (this == null)
            {
                return obj == null;
            }
            if (obj != null && TargetSlot == obj.TargetSlot && LanguagePrimitives.HashCompare.GenericEqualityWithComparerIntrinsic(comp, Guard, obj.Guard))
            {
                return Expr.Equals(obj.Expr, comp);
            }
            return false;
        }

        /// <summary>
        /// A non-FastInstr argument gives false rather than throwing, unlike CompareTo(object).
        /// </summary>
        public bool Equals(object obj, System.Collections.IEqualityComparer comp)
        {
            FastInstr obj2 = this;
            if (obj is FastInstr obj3)
            {
                return obj2.Equals(obj3, comp);
            }
            return false;
        }

        public bool Equals(FastInstr obj)
        {
            if (this == null)
            {
                return obj == null;
            }
            // The ER form of generic equality treats floating NaN values as equal to themselves,
            // so guards holding NaN constants still match.
            if (obj != null && TargetSlot == obj.TargetSlot && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(Guard, obj.Guard))
            {
                return Expr.Equals(obj.Expr);
            }
            return false;
        }

        public sealed override bool Equals(object obj)
        {
            if (obj is FastInstr obj2)
            {
                return Equals(obj2);
            }
            return false;
        }
    }

    [Serializable]
    public partial class StScanRunner : IArtifactInstructionObserver, IArtifactScanRunner
    {
        internal StProgram program;

        internal StInstruction[] instrs;

        internal FSharpMap<string, StVarDecl> declByName;

        internal StVarDecl[] varDecls;

        internal int varCount;

        /// <summary>
        /// Maps variable names to indices into varDecls, which is how TryGetWritableInputSlot finds
        /// a declaration from a name.
        /// </summary>
        internal Dictionary<string, int> slotByName;

        internal int[] nonScratchSlots;

        internal ScalarValue[] committedArr;

        internal ScalarValue[] workingArr;

        internal bool[] instrTargetIsSynthetic;

        internal int[] instrNetOrdinal;

        internal string[][] instrBranchRefs;

        internal FastInstr[] fastInstrs;

        internal FSharpMap<string, ScalarValue> scratchVars;

        internal FSharpMap<string, ScalarValue> committed;

        internal bool committedMapDirty;

        internal long scanIdx;

        internal object gate;

        internal Lazy<string> sourceUtf8Sha256;

        /// <summary>
        /// Returns null for an unknown name because null is how FSharpOption represents None.
        /// </summary>
        public FSharpOption<int> TryGetSlot(string name)
        {
            int value = 0;
            if (slotByName.TryGetValue(name, out value))
            {
                return FSharpOption<int>.Some(value);
            }
            return null;
        }

        /// <summary>
        /// Yields (slot, paired boolean slot). It returns none when the name is unknown, when the
        /// declaration is not an external writable input, or when it is constant.
        /// </summary>
        internal FSharpOption<Tuple<int, int>> TryGetWritableInputSlot(string name)
        {
            if (!slotByName.TryGetValue(name, out var value))
            {
                return null;
            }
            StVarDecl stVarDecl = varDecls[value];
            if (!ArtifactScanSt.isExternalWritableInput(name, stVarDecl.direction, stVarDecl.dataType) || stVarDecl.constantFlag)
            {
                return null;
            }
            // Only IO_I_, IO_IN_ and INPUT_ names get a partner, found as the IO_V_ variable with
            // the same suffix. IO_I_START maps to IO_V_START. The INPUT_ length (6) is also
            // stripped from IO_IN_ names, so IO_IN_FAN maps to IO_V_FAN. The partner is kept only
            // if it exists and is declared TyBool; otherwise the second item is -1.
            int item = ((!name.StartsWith("IO_I_", StringComparison.Ordinal) && !name.StartsWith("IO_IN_", StringComparison.Ordinal) && !name.StartsWith("INPUT_", StringComparison.Ordinal)) ? (-1) : ((!slotByName.TryGetValue("IO_V_" + ((!name.StartsWith("IO_I_", StringComparison.Ordinal)) ? name.Substring("INPUT_".Length) : name.Substring("IO_I_".Length)), out var value2) || !varDecls[value2].dataType.Equals(StType.TyBool)) ? (-1) : value2));
            return FSharpOption<Tuple<int, int>>.Some(new Tuple<int, int>(value, item));
        }

        internal ArtifactInstructionTrace StepObservedFast(int maxRecords, int maxOperandReads)
        {
            StScanRunner program = this;
            // Passing none as the filter means no net ordinal is excluded from the trace.
            return program.StepObservedCore(null, maxRecords, maxOperandReads);
        }

        internal ArtifactInstructionTrace StepObservedFilteredFast(HashSet<int> targetNetOrdinals, int maxRecords, int maxOperandReads)
        {
            StScanRunner program = this;
            // Only nets whose ordinal is in targetNetOrdinals are passed to the core as the
            // filter.
            return program.StepObservedCore(FSharpOption<HashSet<int>>.Some(targetNetOrdinals), maxRecords, maxOperandReads);
        }

        string IArtifactScanRunner.ProgramName => program.ProgramName;

        string IArtifactScanRunner.BackendKind => "ST_SCAN";

        int IArtifactScanRunner.UsesModelStep => 0;

        PreparedArtifactScan IArtifactScanRunner.PrepareScan()
        {
            StScanRunner program = this;
            // Passing none asks prepareScan for no trace, and the trace half of the returned tuple
            // is ignored.
            Tuple<PreparedArtifactScan, FSharpOption<ArtifactInstructionTrace>> tuple = program.prepareScan(null);
            return tuple.Item1;
        }

        ObservedArtifactScan IArtifactInstructionObserver.PrepareObservedScan(int maxRecords, int maxOperandReads)
        {
            StScanRunner program = this;
            // Both capacities are checked before any preparation starts, so a bad argument leaves
            // the runner's state untouched.
            if (maxRecords < 0 || maxRecords > 65536)
            {
                throw new ArgumentOutOfRangeException("maxRecords", "ST observation record capacity must be in 0..65536.");
            }
            if (maxOperandReads < 0 || maxOperandReads > 262144)
            {
                throw new ArgumentOutOfRangeException("maxOperandReads", "ST observation operand capacity must be in 0..262144.");
            }
            FSharpOption<Tuple<int, int>> arg = FSharpOption<Tuple<int, int>>.Some(new Tuple<int, int>(maxRecords, maxOperandReads));
            Tuple<PreparedArtifactScan, FSharpOption<ArtifactInstructionTrace>> tuple = program.prepareScan(arg);
            PreparedArtifactScan item = tuple.Item1;
            // Because capacities were supplied, the trace option must be present here; Value is
            // read without a check.
            return new ObservedArtifactScan(item, tuple.Item2.Value);
        }
    }
}
