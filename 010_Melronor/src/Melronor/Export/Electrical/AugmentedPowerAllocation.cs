/*
 * Holds the results of electrical export in two immutable records. PowerBudget carries the budget
 * lines, the current totals and the per-device draws and factors behind them. ElectricalPlan
 * bundles the project IR, options, vendor, spare percent, relay choice, rack allocation,
 * infrastructure modules and that budget. PowerBudget sorts by its lines first and then by its
 * total.
 */
using System;
using System.Collections;
using System.Text.Json.Nodes;
using App.Reporting;
using Melronor.Ir;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Electrical
{
    public sealed record PowerBudget : IComparable<PowerBudget>, IComparable
    {
        /// <summary>
        /// Stores each argument as given, with no checks or derived values, so callers must supply
        /// a consistent set of totals.
        /// </summary>
        public PowerBudget(
            FSharpList<PowerBudgetLine> lines,
            double totalMa,
            double safetyFactor,
            double designMa,
            string recommendedSmps,
            int backplaneMa,
            double sensorMaEach,
            double coilMaEach,
            double relayCoilMaEach,
            double simultaneityFactor)
        {
            Lines = lines;
            TotalMa = totalMa;
            SafetyFactor = safetyFactor;
            DesignMa = designMa;
            RecommendedSmps = recommendedSmps;
            BackplaneMa = backplaneMa;
            SensorMaEach = sensorMaEach;
            CoilMaEach = coilMaEach;
            RelayCoilMaEach = relayCoilMaEach;
            SimultaneityFactor = simultaneityFactor;
        }

        public FSharpList<PowerBudgetLine> Lines { get; }
        public double TotalMa { get; }
        public double SafetyFactor { get; }
        public double DesignMa { get; }
        public string RecommendedSmps { get; }
        public int BackplaneMa { get; }
        public double SensorMaEach { get; }
        public double CoilMaEach { get; }
        public double RelayCoilMaEach { get; }
        public double SimultaneityFactor { get; }

        /// <summary>
        /// A null argument returns 1, so every budget sorts after null.
        /// </summary>
        public int CompareTo(PowerBudget obj)
        {
            if (obj is null)
            {
                return 1;
            }

            IComparer comparer = LanguagePrimitives.GenericComparer;
            // Compares the F# lists element by element with F# generic comparison, so a list that
            // is a prefix of another sorts first.
            int linesOrder = ((IStructuralComparable)Lines).CompareTo(obj.Lines, comparer);
            if (linesOrder != 0)
            {
                return linesOrder;
            }

            int totalOrder = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<double>(comparer, TotalMa, obj.TotalMa);
            // A smaller total settles the order here. A zero or positive total comparison goes on
            // to ComparePowerBudgetTotals, which gets this value and returns the final result.
            if (totalOrder < 0)
            {
                return totalOrder;
            }

            return ElectricalModelComparers.ComparePowerBudgetTotals(this, obj, totalOrder, null);
        }

        public int CompareTo(object obj)
        {
            // A null argument casts to null and returns 1. An argument of any other type throws
            // InvalidCastException from the cast.
            return CompareTo((PowerBudget)obj);
        }
    }

    /// <summary>
    /// Immutable bundle whose constructor only stores the values it is given.
    /// </summary>
    public sealed record ElectricalPlan
    {
        public ElectricalPlan(
            ControlProjectIr ir,
            JsonObject options,
            string vendor,
            double sparePercent,
            bool useInterposingRelay,
            RackAllocation allocation,
            FSharpList<InfrastructureModule> infrastructure,
            PowerBudget powerBudget)
        {
            Ir = ir;
            Options = options;
            Vendor = vendor;
            SparePercent = sparePercent;
            UseInterposingRelay = useInterposingRelay;
            Allocation = allocation;
            Infrastructure = infrastructure;
            PowerBudget = powerBudget;
        }

        public ControlProjectIr Ir { get; }
        public JsonObject Options { get; }
        public string Vendor { get; }
        public double SparePercent { get; }
        public bool UseInterposingRelay { get; }
        public RackAllocation Allocation { get; }
        public FSharpList<InfrastructureModule> Infrastructure { get; }
        public PowerBudget PowerBudget { get; }
    }
}
