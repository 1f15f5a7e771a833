/*
 * Holds the fixed layout text for an electrical report and the static ordering, hashing and
 * equality helpers for two row types, ModuleSizingInfo and HardwareBomItem. The static constructor
 * builds everything once: six section titles, a three-sentence disclaimer, and one header list for
 * each of six tables. Each row type has a front comparer and a tail comparer. The front comparer
 * checks the leading fields and returns at the first difference; otherwise it hands a fixed tail
 * of fields to a second method. Hash helpers fold the row's fields with one repeated shift-and-add
 * step. The equality variants differ in which fields they compare and in how they treat NaN
 * percentages.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace App.Reporting
{
    /// <summary>
    /// Every member is static. Apart from LayoutVersion, all state is set once by the static
    /// constructor. The helper methods only read properties of the two record types they receive
    /// and return a value computed from them. The trailing Unit parameters carry no data, and
    /// callers pass null.
    /// </summary>
    internal static class ReportTables
    {
        /// <summary>
        /// Six report section titles, in the order given in the static constructor.
        /// ListModule.OfArray keeps array order, so the head of the list is "Devices". The
        /// DebuggerBrowsable attribute on this field and the others below only hides them from
        /// debugger variable windows.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Collections.FSharpList<string> SectionTitles;

        /// <summary>
        /// One paragraph of caveat text, built by joining three sentences in the static
        /// constructor.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly string Disclaimer;

        /// <summary>
        /// Twelve headers for the terminal and wire schedule table, starting with "Device tag" and
        /// ending with "Selection Basis".
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Collections.FSharpList<string> WireScheduleColumns;

        /// <summary>
        /// Twelve headers for the channel listing, from "Channel ID" through "Wire Spec".
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Collections.FSharpList<string> ChannelColumns;

        /// <summary>
        /// Thirteen headers for the module sizing table. This is the only header list here with
        /// thirteen entries; it runs from "Kind" to "Selection Basis".
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Collections.FSharpList<string> ModuleSizingColumns;

        /// <summary>
        /// Ten headers for the terminal strip table, ending with "Status".
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Collections.FSharpList<string> TerminalStripColumns;

        /// <summary>
        /// Six headers for the power budget table. The "Total mA" column sits between "Factor" and
        /// "Basis".
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Collections.FSharpList<string> PowerBudgetColumns;

        /// <summary>
        /// Seven headers for the purchase bill of materials, starting with "Part Number" and ending
        /// with "Order Number".
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static readonly Microsoft.FSharp.Collections.FSharpList<string> PurchaseBomColumns;

        /// <summary>
        /// This is the only field that is not readonly. The static constructor does not set it, so
        /// it holds the int default of 0 until other code assigns it.
        /// </summary>
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal static int LayoutVersion;

        /// <summary>
        /// The runtime runs an explicit static constructor exactly once, before the first access to
        /// any static member of the class. Because of that, the readonly lists and the disclaimer
        /// are already assigned when any reader sees them.
        /// </summary>
        static ReportTables()
        {
            SectionTitles = ListModule.OfArray(new[]
            {
                "Devices",
                "I-O Schedule",
                "Module sizing",
                "Terminal & Wire Schedule",
                "24VDC Power Budget",
                "Purchase BOM"
            });

            // The first two pieces end with ". " and the last ends with "NOT_RUN.". The
            // concatenated text therefore reads as one paragraph with single spaces between
            // sentences.
            Disclaimer =
                "Hardware allocation is derived from actual bound typed channels. Logical/unbound ports and text transport are scheduled but excluded from procurement. "
                + "No actuator, valve, cylinder, CPU or power supply is inferred from a Work name; CPU/PSU/BASE presets appear only when at least one I/O module is sized. "
                + "Parts are catalog presets or caller overrides for engineering review; EPLAN import and electrical design acceptance are NOT_RUN.";

            WireScheduleColumns = ListModule.OfArray(new[]
            {
                "Device tag",
                "P_ARTICLE_PARTNR",
                "Manufacturer",
                "I/O type",
                "Rack",
                "Slot",
                "Channel",
                "Address",
                "Function",
                "Terminal Strip",
                "Wire No",
                "Selection Basis"
            });

            ChannelColumns = ListModule.OfArray(new[]
            {
                "Channel ID",
                "Direction",
                "Kind",
                "Signal Class",
                "Bound",
                "Address",
                "DataType",
                "Logical Path",
                "Safe State",
                "Owner Works",
                "Terminal",
                "Wire Spec"
            });

            ModuleSizingColumns = ListModule.OfArray(new[]
            {
                "Kind",
                "Used Channels",
                "Spare %",
                "Required w/ Spare",
                "Channels / Module",
                "Module Count",
                "Total Capacity",
                "Spare Channels",
                "Part Number",
                "Manufacturer",
                "Backplane mA (Total)",
                "Pairing Gaps",
                "Selection Basis"
            });

            TerminalStripColumns = ListModule.OfArray(new[]
            {
                "Terminal Strip",
                "Terminal",
                "Internal Side (PLC)",
                "External Side (Field)",
                "Wire No",
                "Wire Spec",
                "Ferrule",
                "Surge Suppression",
                "Relay",
                "Status"
            });

            PowerBudgetColumns = ListModule.OfArray(new[]
            {
                "Item",
                "Quantity",
                "mA each",
                "Factor",
                "Total mA",
                "Basis"
            });

            PurchaseBomColumns = ListModule.OfArray(new[]
            {
                "Part Number",
                "Manufacturer",
                "Description",
                "Unit",
                "Qty",
                "Selection Basis",
                "Order Number"
            });
        }

        /// <summary>
        /// This is the tail of CompareModuleSizingOrdinal. It compares TotalCapacityChannels, then
        /// SpareChannels, then SpareRatioPct, and stops at the first difference. A positive n is
        /// returned unchanged, so the caller's earlier result wins. A zero or negative n falls
        /// through to the field comparisons. The only shown caller has already returned every
        /// negative result, so it passes only 0 or a positive value.
        /// </summary>
        internal static int CompareModuleSizingSuffix(global::Melronor.Export.Electrical.ModuleSizingInfo @this, global::Melronor.Export.Electrical.ModuleSizingInfo obj, int n, Microsoft.FSharp.Core.Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            int capacityThis = @this.TotalCapacityChannels;
            int capacityOther = obj.TotalCapacityChannels;
            // (a > b ? 1 : 0) - (a < b ? 1 : 0) gives -1, 0 or 1 without computing a - b, which
            // could overflow for far-apart ints. For example, 32 vs 16 gives 1 - 0 = 1, and 16 vs
            // 32 gives 0 - 1 = -1.
            int capacityOrder = (capacityThis > capacityOther ? 1 : 0) - (capacityThis < capacityOther ? 1 : 0);
            if (capacityOrder < 0)
            {
                return capacityOrder;
            }

            if (capacityOrder > 0)
            {
                return capacityOrder;
            }

            int spareThis = @this.SpareChannels;
            int spareOther = obj.SpareChannels;
            int spareOrder = (spareThis > spareOther ? 1 : 0) - (spareThis < spareOther ? 1 : 0);
            if (spareOrder < 0)
            {
                return spareOrder;
            }

            if (spareOrder > 0)
            {
                return spareOrder;
            }

            // The generic comparer is fetched on every call but is used only in the last branch
            // below. The strict comparisons settle ordinary numbers first.
            IComparer comparer = LanguagePrimitives.GenericComparer;
            double ratioThis = @this.SpareRatioPct;
            double ratioOther = obj.SpareRatioPct;
            // Two ordinary doubles end here with -1 or 1. For example, a ratio of 12.5 vs 25.0
            // gives -1.
            if (ratioThis < ratioOther)
            {
                return -1;
            }
            else if (ratioThis > ratioOther)
            {
                return 1;
            }
            else
            {
                // When <, > and == are all false, at least one value is NaN. Only that case
                // reaches the generic comparison call.
                if (ratioThis == ratioOther)
                {
                    return 0;
                }
                else
                {
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comparer, ratioThis, ratioOther);
                }
            }
        }

        /// <summary>
        /// Orders two module sizing rows by ChannelsPerModule, UsedChannels,
        /// TargetChannelsWith20PctSpare and ModuleCount. It then passes the ModuleCount result to
        /// CompareModuleSizingSuffix for capacity, spare count and spare ratio. Description and
        /// ModelCode play no part in this ordering. Example: two rows with 16 per module, 10 used,
        /// a target of 12 and 1 module tie on all four checks here; if their capacities are 16 and
        /// 32, the suffix returns -1.
        /// </summary>
        internal static int CompareModuleSizingOrdinal(global::Melronor.Export.Electrical.ModuleSizingInfo @this, global::Melronor.Export.Electrical.ModuleSizingInfo obj, Microsoft.FSharp.Core.Unit unitVar)
        {
            int perModuleThis = @this.ChannelsPerModule;
            int perModuleOther = obj.ChannelsPerModule;
            int perModuleOrder = (perModuleThis > perModuleOther ? 1 : 0) - (perModuleThis < perModuleOther ? 1 : 0);
            if (perModuleOrder < 0)
            {
                return perModuleOrder;
            }

            if (perModuleOrder > 0)
            {
                return perModuleOrder;
            }

            int usedThis = @this.UsedChannels;
            int usedOther = obj.UsedChannels;
            int usedOrder = (usedThis > usedOther ? 1 : 0) - (usedThis < usedOther ? 1 : 0);
            if (usedOrder < 0)
            {
                return usedOrder;
            }

            if (usedOrder > 0)
            {
                return usedOrder;
            }

            int targetThis = @this.TargetChannelsWith20PctSpare;
            int targetOther = obj.TargetChannelsWith20PctSpare;
            int targetOrder = (targetThis > targetOther ? 1 : 0) - (targetThis < targetOther ? 1 : 0);
            if (targetOrder < 0)
            {
                return targetOrder;
            }

            if (targetOrder > 0)
            {
                return targetOrder;
            }

            int countThis = @this.ModuleCount;
            int countOther = obj.ModuleCount;
            int countOrder = (countThis > countOther ? 1 : 0) - (countThis < countOther ? 1 : 0);
            if (countOrder < 0)
            {
                return countOrder;
            }

            // countOrder is 0 or 1 at this point, because -1 has already been returned. The suffix
            // returns 1 unchanged and runs its own comparisons only on 0.
            return CompareModuleSizingSuffix(@this, obj, countOrder, null);
        }

        /// <summary>
        /// This is the tail of CompareModuleSizingRecords. It compares ModuleCount,
        /// TotalCapacityChannels, SpareChannels and then SpareRatioPct. Unlike
        /// CompareModuleSizingSuffix, it uses the comparer supplied by the caller for the NaN case.
        /// </summary>
        internal static int CompareModuleSizingFields(IComparer comp, global::Melronor.Export.Electrical.ModuleSizingInfo @this, global::Melronor.Export.Electrical.ModuleSizingInfo objTemp, Microsoft.FSharp.Core.Unit unitVar)
        {
            int countThis = @this.ModuleCount;
            int countOther = objTemp.ModuleCount;
            int countOrder = (countThis > countOther ? 1 : 0) - (countThis < countOther ? 1 : 0);
            if (countOrder < 0)
            {
                return countOrder;
            }

            if (countOrder > 0)
            {
                return countOrder;
            }

            int capacityThis = @this.TotalCapacityChannels;
            int capacityOther = objTemp.TotalCapacityChannels;
            int capacityOrder = (capacityThis > capacityOther ? 1 : 0) - (capacityThis < capacityOther ? 1 : 0);
            if (capacityOrder < 0)
            {
                return capacityOrder;
            }

            if (capacityOrder > 0)
            {
                return capacityOrder;
            }

            int spareThis = @this.SpareChannels;
            int spareOther = objTemp.SpareChannels;
            int spareOrder = (spareThis > spareOther ? 1 : 0) - (spareThis < spareOther ? 1 : 0);
            if (spareOrder < 0)
            {
                return spareOrder;
            }

            if (spareOrder > 0)
            {
                return spareOrder;
            }

            // Ordinary doubles are settled by < and >. Exact equality returns 0. Only a NaN on
            // either side reaches the supplied comparer.
            double ratioThis = @this.SpareRatioPct;
            double ratioOther = objTemp.SpareRatioPct;
            if (ratioThis < ratioOther)
            {
                return -1;
            }
            else if (ratioThis > ratioOther)
            {
                return 1;
            }
            else
            {
                if (ratioThis == ratioOther)
                {
                    return 0;
                }
                else
                {
                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, ratioThis, ratioOther);
                }
            }
        }

        /// <summary>
        /// Full ordering of module sizing rows. Description comes first, using
        /// string.CompareOrdinal; ChannelsPerModule, UsedChannels and TargetChannelsWith20PctSpare
        /// follow, and CompareModuleSizingFields finishes the chain. The overall key order is
        /// Description, then the seven numeric fields. ModelCode is never compared, so two rows
        /// that differ only in ModelCode order as 0.
        /// </summary>
        internal static int CompareModuleSizingRecords(IComparer comp, global::Melronor.Export.Electrical.ModuleSizingInfo @this, global::Melronor.Export.Electrical.ModuleSizingInfo objTemp, Microsoft.FSharp.Core.Unit unitVar)
        {
            // string.CompareOrdinal compares by character code, so "DI" sorts before "DO", and
            // uppercase letters sort before lowercase. A null string sorts before any non-null
            // string, and two nulls compare as equal. The result can be any negative or positive
            // int, not only -1 or 1.
            int descriptionOrder = string.CompareOrdinal(@this.Description, objTemp.Description);
            if (descriptionOrder < 0)
            {
                return descriptionOrder;
            }

            if (descriptionOrder > 0)
            {
                return descriptionOrder;
            }

            int perModuleThis = @this.ChannelsPerModule;
            int perModuleOther = objTemp.ChannelsPerModule;
            int perModuleOrder = (perModuleThis > perModuleOther ? 1 : 0) - (perModuleThis < perModuleOther ? 1 : 0);
            if (perModuleOrder < 0)
            {
                return perModuleOrder;
            }

            if (perModuleOrder > 0)
            {
                return perModuleOrder;
            }

            int usedThis = @this.UsedChannels;
            int usedOther = objTemp.UsedChannels;
            int usedOrder = (usedThis > usedOther ? 1 : 0) - (usedThis < usedOther ? 1 : 0);
            if (usedOrder < 0)
            {
                return usedOrder;
            }

            if (usedOrder > 0)
            {
                return usedOrder;
            }

            int targetThis = @this.TargetChannelsWith20PctSpare;
            int targetOther = objTemp.TargetChannelsWith20PctSpare;
            int targetOrder = (targetThis > targetOther ? 1 : 0) - (targetThis < targetOther ? 1 : 0);
            if (targetOrder < 0)
            {
                return targetOrder;
            }

            if (targetOrder > 0)
            {
                return targetOrder;
            }

            return CompareModuleSizingFields(comp, @this, objTemp, null);
        }

        /// <summary>
        /// Folds the fields into one int in this order: SpareRatioPct through the supplied
        /// comparer, SpareChannels, TotalCapacityChannels, ModuleCount,
        /// TargetChannelsWith20PctSpare, UsedChannels, ChannelsPerModule, Description, then
        /// ModelCode. ModelCode is included here as well as in ModuleSizingEquals, but
        /// ModuleSizingValueEquals does not compare it.
        /// </summary>
        internal static int GetModuleSizingHash(IEqualityComparer comp, global::Melronor.Export.Electrical.ModuleSizingInfo @this, Microsoft.FSharp.Core.Unit unitVar)
        {
            int hash = 0;
            // Each step computes constant + (fieldHash + (hash << 6) + (hash >> 2)). The shifts
            // spread the earlier state before the next field is added, so the order of the steps
            // changes the result. On this first step hash is 0, so the result is just the constant
            // plus the ratio's hash.
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, @this.SpareRatioPct) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.SpareChannels + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.TotalCapacityChannels + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.ModuleCount + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.TargetChannelsWith20PctSpare + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.UsedChannels + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.ChannelsPerModule + ((hash << 6) + (hash >> 2)));
            // A null Description adds 0 in place of a string hash. A null string and an empty
            // string can therefore feed different values into the mix.
            int descriptionSeed = -1640531527;
            string text = @this.Description;
            int descriptionHash;
            if (text == null)
            {
                descriptionHash = 0;
            }
            else
            {
                descriptionHash = text.GetHashCode();
            }

            hash = descriptionSeed + (descriptionHash + ((hash << 6) + (hash >> 2)));
            int modelSeed = -1640531527;
            text = @this.ModelCode;
            int modelHash;
            if (text == null)
            {
                modelHash = 0;
            }
            else
            {
                modelHash = text.GetHashCode();
            }

            // ModelCode is mixed in last, with null again counting as 0.
            hash = modelSeed + (modelHash + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        /// <summary>
        /// This is strict equality over all nine fields, starting with ModelCode. The strings are
        /// compared with string.Equals, which is ordinal and treats two nulls as equal. The ratio
        /// check uses ==, so two rows whose SpareRatioPct is NaN never compare equal here.
        /// </summary>
        internal static bool ModuleSizingEquals(global::Melronor.Export.Electrical.ModuleSizingInfo @this, global::Melronor.Export.Electrical.ModuleSizingInfo obj, Microsoft.FSharp.Core.Unit unitVar)
        {
            if (string.Equals(@this.ModelCode, obj.ModelCode))
            {
                if (string.Equals(@this.Description, obj.Description))
                {
                    if (@this.ChannelsPerModule == obj.ChannelsPerModule)
                    {
                        if (@this.UsedChannels == obj.UsedChannels)
                        {
                            if (@this.TargetChannelsWith20PctSpare == obj.TargetChannelsWith20PctSpare)
                            {
                                if (@this.ModuleCount == obj.ModuleCount)
                                {
                                    if (@this.TotalCapacityChannels == obj.TotalCapacityChannels)
                                    {
                                        if (@this.SpareChannels == obj.SpareChannels)
                                        {
                                            // NaN == NaN is false, so a NaN ratio makes this
                                            // return false even against another NaN.
                                            return @this.SpareRatioPct == obj.SpareRatioPct;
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

                return false;
            }

            return false;
        }

        /// <summary>
        /// Compares the same fields as ModuleSizingEquals except ModelCode, which is skipped. Two
        /// NaN spare ratios count as equal here. For example, rows that differ only in ModelCode
        /// and both have a NaN ratio give false from ModuleSizingEquals and true from this method.
        /// </summary>
        internal static bool ModuleSizingValueEquals(global::Melronor.Export.Electrical.ModuleSizingInfo @this, global::Melronor.Export.Electrical.ModuleSizingInfo obj, Microsoft.FSharp.Core.Unit unitVar)
        {
            if (string.Equals(@this.Description, obj.Description))
            {
                if (@this.ChannelsPerModule == obj.ChannelsPerModule)
                {
                    if (@this.UsedChannels == obj.UsedChannels)
                    {
                        if (@this.TargetChannelsWith20PctSpare == obj.TargetChannelsWith20PctSpare)
                        {
                            if (@this.ModuleCount == obj.ModuleCount)
                            {
                                if (@this.TotalCapacityChannels == obj.TotalCapacityChannels)
                                {
                                    if (@this.SpareChannels == obj.SpareChannels)
                                    {
                                        double ratioThis = @this.SpareRatioPct;
                                        double ratioOther = obj.SpareRatioPct;
                                        if (ratioThis == ratioOther)
                                        {
                                            return true;
                                        }

                                        // A double is unequal to itself only when it is NaN.
                                        // Reaching this line with ratioThis NaN returns true
                                        // exactly when ratioOther is also NaN. A NaN on one side
                                        // only falls to false.
                                        if (ratioThis != ratioThis)
                                        {
                                            return !(ratioOther == ratioOther);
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

                return false;
            }

            return false;
        }

        /// <summary>
        /// This is the tail of CompareBomLinePrefix. It compares ValveQty, SensorPartNo, SensorQty
        /// and then Iec81346Dt. A positive n is returned unchanged. A zero or negative n falls
        /// through to the field comparisons, so a negative result from the caller must already have
        /// been returned.
        /// </summary>
        internal static int CompareBomLineSuffix(global::Melronor.Export.Electrical.HardwareBomItem @this, global::Melronor.Export.Electrical.HardwareBomItem obj, int n, Microsoft.FSharp.Core.Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            int valveQtyThis = @this.ValveQty;
            int valveQtyOther = obj.ValveQty;
            int valveQtyOrder = (valveQtyThis > valveQtyOther ? 1 : 0) - (valveQtyThis < valveQtyOther ? 1 : 0);
            if (valveQtyOrder < 0)
            {
                return valveQtyOrder;
            }

            if (valveQtyOrder > 0)
            {
                return valveQtyOrder;
            }

            // Part numbers are compared by character code. A null part number sorts before any
            // non-null one.
            int sensorPartOrder = string.CompareOrdinal(@this.SensorPartNo, obj.SensorPartNo);
            if (sensorPartOrder < 0)
            {
                return sensorPartOrder;
            }

            if (sensorPartOrder > 0)
            {
                return sensorPartOrder;
            }

            int sensorQtyThis = @this.SensorQty;
            int sensorQtyOther = obj.SensorQty;
            int sensorQtyOrder = (sensorQtyThis > sensorQtyOther ? 1 : 0) - (sensorQtyThis < sensorQtyOther ? 1 : 0);
            if (sensorQtyOrder < 0)
            {
                return sensorQtyOrder;
            }

            if (sensorQtyOrder > 0)
            {
                return sensorQtyOrder;
            }

            // The last key's ordinal result is returned as it is, so its magnitude can exceed 1.
            return string.CompareOrdinal(@this.Iec81346Dt, obj.Iec81346Dt);
        }

        /// <summary>
        /// Compares ActuatorType, CylinderPartNo, CylinderQty and ValvePartNo, then passes the
        /// ValvePartNo result to CompareBomLineSuffix. Neither DeviceGroup nor ItemNo is compared
        /// in this chain. The incoming n short-circuits only when positive, in the same way as the
        /// suffix.
        /// </summary>
        internal static int CompareBomLinePrefix(global::Melronor.Export.Electrical.HardwareBomItem @this, global::Melronor.Export.Electrical.HardwareBomItem obj, int n, Microsoft.FSharp.Core.Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            int actuatorOrder = string.CompareOrdinal(@this.ActuatorType, obj.ActuatorType);
            if (actuatorOrder < 0)
            {
                return actuatorOrder;
            }

            if (actuatorOrder > 0)
            {
                return actuatorOrder;
            }

            int cylinderPartOrder = string.CompareOrdinal(@this.CylinderPartNo, obj.CylinderPartNo);
            if (cylinderPartOrder < 0)
            {
                return cylinderPartOrder;
            }

            if (cylinderPartOrder > 0)
            {
                return cylinderPartOrder;
            }

            int cylinderQtyThis = @this.CylinderQty;
            int cylinderQtyOther = obj.CylinderQty;
            int cylinderQtyOrder = (cylinderQtyThis > cylinderQtyOther ? 1 : 0) - (cylinderQtyThis < cylinderQtyOther ? 1 : 0);
            if (cylinderQtyOrder < 0)
            {
                return cylinderQtyOrder;
            }

            if (cylinderQtyOrder > 0)
            {
                return cylinderQtyOrder;
            }

            int valvePartOrder = string.CompareOrdinal(@this.ValvePartNo, obj.ValvePartNo);
            if (valvePartOrder < 0)
            {
                return valvePartOrder;
            }

            // valvePartOrder is 0 or positive here. A positive value comes straight back from the
            // suffix, and 0 moves the comparison on to ValveQty.
            return CompareBomLineSuffix(@this, obj, valvePartOrder, null);
        }

        /// <summary>
        /// This is the tail of CompareBomLineRecords. It compares ValvePartNo, ValveQty,
        /// SensorPartNo, SensorQty and then Iec81346Dt. It covers the same keys that
        /// CompareBomLinePrefix and CompareBomLineSuffix check after CylinderQty.
        /// </summary>
        internal static int CompareBomLineFields(global::Melronor.Export.Electrical.HardwareBomItem @this, global::Melronor.Export.Electrical.HardwareBomItem objTemp, Microsoft.FSharp.Core.Unit unitVar)
        {
            int valvePartOrder = string.CompareOrdinal(@this.ValvePartNo, objTemp.ValvePartNo);
            if (valvePartOrder < 0)
            {
                return valvePartOrder;
            }

            if (valvePartOrder > 0)
            {
                return valvePartOrder;
            }

            int valveQtyThis = @this.ValveQty;
            int valveQtyOther = objTemp.ValveQty;
            int valveQtyOrder = (valveQtyThis > valveQtyOther ? 1 : 0) - (valveQtyThis < valveQtyOther ? 1 : 0);
            if (valveQtyOrder < 0)
            {
                return valveQtyOrder;
            }

            if (valveQtyOrder > 0)
            {
                return valveQtyOrder;
            }

            int sensorPartOrder = string.CompareOrdinal(@this.SensorPartNo, objTemp.SensorPartNo);
            if (sensorPartOrder < 0)
            {
                return sensorPartOrder;
            }

            if (sensorPartOrder > 0)
            {
                return sensorPartOrder;
            }

            int sensorQtyThis = @this.SensorQty;
            int sensorQtyOther = objTemp.SensorQty;
            int sensorQtyOrder = (sensorQtyThis > sensorQtyOther ? 1 : 0) - (sensorQtyThis < sensorQtyOther ? 1 : 0);
            if (sensorQtyOrder < 0)
            {
                return sensorQtyOrder;
            }

            if (sensorQtyOrder > 0)
            {
                return sensorQtyOrder;
            }

            return string.CompareOrdinal(@this.Iec81346Dt, objTemp.Iec81346Dt);
        }

        /// <summary>
        /// Orders BOM lines by DeviceGroup, ActuatorType, CylinderPartNo and CylinderQty, and then
        /// by the keys in CompareBomLineFields. ItemNo is never compared, so two lines that differ
        /// only in ItemNo order as 0. A positive n is returned at once; zero or negative continues
        /// to DeviceGroup. Example: the groups "A" and "B" give a negative result before any later
        /// field is read.
        /// </summary>
        internal static int CompareBomLineRecords(global::Melronor.Export.Electrical.HardwareBomItem @this, global::Melronor.Export.Electrical.HardwareBomItem objTemp, int n, Microsoft.FSharp.Core.Unit unitVar)
        {
            if (n > 0)
            {
                return n;
            }

            int groupOrder = string.CompareOrdinal(@this.DeviceGroup, objTemp.DeviceGroup);
            if (groupOrder < 0)
            {
                return groupOrder;
            }

            if (groupOrder > 0)
            {
                return groupOrder;
            }

            int actuatorOrder = string.CompareOrdinal(@this.ActuatorType, objTemp.ActuatorType);
            if (actuatorOrder < 0)
            {
                return actuatorOrder;
            }

            if (actuatorOrder > 0)
            {
                return actuatorOrder;
            }

            int cylinderPartOrder = string.CompareOrdinal(@this.CylinderPartNo, objTemp.CylinderPartNo);
            if (cylinderPartOrder < 0)
            {
                return cylinderPartOrder;
            }

            if (cylinderPartOrder > 0)
            {
                return cylinderPartOrder;
            }

            int cylinderQtyThis = @this.CylinderQty;
            int cylinderQtyOther = objTemp.CylinderQty;
            int cylinderQtyOrder = (cylinderQtyThis > cylinderQtyOther ? 1 : 0) - (cylinderQtyThis < cylinderQtyOther ? 1 : 0);
            if (cylinderQtyOrder < 0)
            {
                return cylinderQtyOrder;
            }

            if (cylinderQtyOrder > 0)
            {
                return cylinderQtyOrder;
            }

            // All four leading keys tie at this point, so the valve, sensor and designation keys
            // decide the result.
            return CompareBomLineFields(@this, objTemp, null);
        }

        /// <summary>
        /// Folds the fields with the same shift-and-add step used for module sizing rows. The order
        /// runs from Iec81346Dt through SensorQty, SensorPartNo, ValveQty, ValvePartNo,
        /// CylinderQty, CylinderPartNo, ActuatorType and DeviceGroup, ending with ItemNo. Each null
        /// string contributes 0 before mixing.
        /// </summary>
        internal static int GetBomLineHash(global::Melronor.Export.Electrical.HardwareBomItem @this, Microsoft.FSharp.Core.Unit unitVar)
        {
            int hash = 0;
            int dtSeed = -1640531527;
            string text = @this.Iec81346Dt;
            int dtHash;
            if (text == null)
            {
                dtHash = 0;
            }
            else
            {
                dtHash = text.GetHashCode();
            }

            // With hash still 0, this first step reduces to the constant plus the designation's
            // string hash, or the constant alone when Iec81346Dt is null.
            hash = dtSeed + (dtHash + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.SensorQty + ((hash << 6) + (hash >> 2)));
            int sensorSeed = -1640531527;
            text = @this.SensorPartNo;
            int sensorHash;
            if (text == null)
            {
                sensorHash = 0;
            }
            else
            {
                sensorHash = text.GetHashCode();
            }

            hash = sensorSeed + (sensorHash + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.ValveQty + ((hash << 6) + (hash >> 2)));
            int valveSeed = -1640531527;
            text = @this.ValvePartNo;
            int valveHash;
            if (text == null)
            {
                valveHash = 0;
            }
            else
            {
                valveHash = text.GetHashCode();
            }

            hash = valveSeed + (valveHash + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.CylinderQty + ((hash << 6) + (hash >> 2)));
            int cylinderSeed = -1640531527;
            text = @this.CylinderPartNo;
            int cylinderHash;
            if (text == null)
            {
                cylinderHash = 0;
            }
            else
            {
                cylinderHash = text.GetHashCode();
            }

            hash = cylinderSeed + (cylinderHash + ((hash << 6) + (hash >> 2)));
            int actuatorSeed = -1640531527;
            text = @this.ActuatorType;
            int actuatorHash;
            if (text == null)
            {
                actuatorHash = 0;
            }
            else
            {
                actuatorHash = text.GetHashCode();
            }

            hash = actuatorSeed + (actuatorHash + ((hash << 6) + (hash >> 2)));
            int groupSeed = -1640531527;
            text = @this.DeviceGroup;
            int groupHash;
            if (text == null)
            {
                groupHash = 0;
            }
            else
            {
                groupHash = text.GetHashCode();
            }

            hash = groupSeed + (groupHash + ((hash << 6) + (hash >> 2)));
            // ItemNo is folded in last. It affects the hash and BomLineFullEquals, but not
            // BomLineEquals or any of the BOM comparers.
            hash = -1640531527 + (@this.ItemNo + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        /// <summary>
        /// Compares the nine content fields from DeviceGroup through Iec81346Dt, using ordinal
        /// string.Equals and int equality. ItemNo is not compared, so two lines with the same parts
        /// and quantities are equal even when their item numbers differ.
        /// </summary>
        internal static bool BomLineEquals(global::Melronor.Export.Electrical.HardwareBomItem @this, global::Melronor.Export.Electrical.HardwareBomItem obj, Microsoft.FSharp.Core.Unit unitVar)
        {
            if (string.Equals(@this.DeviceGroup, obj.DeviceGroup))
            {
                if (string.Equals(@this.ActuatorType, obj.ActuatorType))
                {
                    if (string.Equals(@this.CylinderPartNo, obj.CylinderPartNo))
                    {
                        if (@this.CylinderQty == obj.CylinderQty)
                        {
                            if (string.Equals(@this.ValvePartNo, obj.ValvePartNo))
                            {
                                if (@this.ValveQty == obj.ValveQty)
                                {
                                    if (string.Equals(@this.SensorPartNo, obj.SensorPartNo))
                                    {
                                        if (@this.SensorQty == obj.SensorQty)
                                        {
                                            return string.Equals(@this.Iec81346Dt, obj.Iec81346Dt);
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

                return false;
            }

            return false;
        }

        /// <summary>
        /// Checks ItemNo first and then the same nine fields as BomLineEquals. Lines with identical
        /// content but different item numbers are therefore unequal here.
        /// </summary>
        internal static bool BomLineFullEquals(global::Melronor.Export.Electrical.HardwareBomItem @this, global::Melronor.Export.Electrical.HardwareBomItem obj, Microsoft.FSharp.Core.Unit unitVar)
        {
            if (@this.ItemNo == obj.ItemNo)
            {
                if (string.Equals(@this.DeviceGroup, obj.DeviceGroup))
                {
                    if (string.Equals(@this.ActuatorType, obj.ActuatorType))
                    {
                        if (string.Equals(@this.CylinderPartNo, obj.CylinderPartNo))
                        {
                            if (@this.CylinderQty == obj.CylinderQty)
                            {
                                if (string.Equals(@this.ValvePartNo, obj.ValvePartNo))
                                {
                                    if (@this.ValveQty == obj.ValveQty)
                                    {
                                        if (string.Equals(@this.SensorPartNo, obj.SensorPartNo))
                                        {
                                            if (@this.SensorQty == obj.SensorQty)
                                            {
                                                return string.Equals(@this.Iec81346Dt, obj.Iec81346Dt);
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

                    return false;
                }

                return false;
            }

            return false;
        }
    }
}
