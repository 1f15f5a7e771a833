/*
 * Turns a vendor-neutral user-FB program into an Omron Sysmac bundle with four outputs: the IEC
 * 61131-3 project XML, a companion Structured Text file, a tab-separated global-variable and
 * EtherCAT channel table, and a CSV of HMI variables. renderBundle binds every global in two
 * passes over the same shared state: one claimed-slot dictionary and four used-index sets (digital
 * in, digital out, analog in, analog out). The first pass claims the exact channels that explicit
 * hardware addresses name. The second pass gives the remaining auto-template globals the next free
 * channels above fixed bases. The resulting per-name bindings feed the TSV rows, the HMI CSV
 * output counter and the channel comments in the companion ST. A SHA-256 digest over all four
 * texts then identifies the bundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using Melronor.Ir;
using Melronor.Codegen;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using static Melronor.Export.PlcVendors.IecAddressOffsets;
using Microsoft.FSharp.Core.CompilerServices;
using static Microsoft.FSharp.Core.PrintfModule;

namespace Melronor.Export.PlcVendors.OmronSysmac
{
    [CompilationMapping(SourceConstructFlags.Module)]
    public static partial class OmronSysmacEmitter
    {
        /// <summary>
        /// Immutable five-string record describing where one global sits on the Sysmac side.
        /// Equality, ordering and hashing all compare the five fields with ordinal string rules,
        /// field by field in declaration order.
        /// </summary>
        [Serializable]
        [CompilationMapping(SourceConstructFlags.RecordType | SourceConstructFlags.NonPublicRepresentation)]
        internal sealed class SysmacTagBindingInfo : IEquatable<SysmacTagBindingInfo>, IStructuralEquatable, IComparable<SysmacTagBindingInfo>, IComparable, IStructuralComparable
        {
            /// <summary>
            /// The five backing fields map one-to-one, in order, onto the
            /// NetworkPublish..PdoChannel columns of the TSV row that renderBundle writes. Empty
            /// strings mark columns that have no value for a binding.
            /// </summary>
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string networkPublish;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string etherCatNode;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string nxUnitModel;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string pdoIndexSub;
            [DebuggerBrowsable(DebuggerBrowsableState.Never)]
            internal string pdoChannel;

            [CompilationMapping(SourceConstructFlags.Field, 0)]
            internal string NetworkPublish
            {
                [DebuggerNonUserCode]
                get { return networkPublish; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 1)]
            internal string EtherCatNode
            {
                [DebuggerNonUserCode]
                get { return etherCatNode; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 2)]
            internal string NxUnitModel
            {
                [DebuggerNonUserCode]
                get { return nxUnitModel; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 3)]
            internal string PdoIndexSub
            {
                [DebuggerNonUserCode]
                get { return pdoIndexSub; }
            }

            [CompilationMapping(SourceConstructFlags.Field, 4)]
            internal string PdoChannel
            {
                [DebuggerNonUserCode]
                get { return pdoChannel; }
            }

            /// <summary>
            /// Stores the values exactly as given, with no validation or trimming. Callers pass ""
            /// rather than null for unused columns.
            /// </summary>
            internal SysmacTagBindingInfo(string networkPublish, string etherCatNode, string nxUnitModel, string pdoIndexSub, string pdoChannel)
            {
                this.networkPublish = networkPublish;
                this.etherCatNode = etherCatNode;
                this.nxUnitModel = nxUnitModel;
                this.pdoIndexSub = pdoIndexSub;
                this.pdoChannel = pdoChannel;
            }

            /// <summary>
            /// Uses the F# "%+A" structured formatter, so the text shows the field names together
            /// with their values.
            /// </summary>
            public override string ToString() => ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<SysmacTagBindingInfo, string>>(new PrintfFormat<FSharpFunc<SysmacTagBindingInfo, string>, Unit, string, string, SysmacTagBindingInfo>("%+A")).Invoke(this);

            /// <summary>
            /// A null argument sorts before any instance. Otherwise the comparison goes field by
            /// field through CompareBindingInfoWithComparer.
            /// </summary>
            public int CompareTo(SysmacTagBindingInfo? obj)
            {
                if ((object)this != null)
                {
                    if ((object)obj != null)
                    {
                        return CompareBindingInfoWithComparer(this, obj, null);
                    }
                    return 1;
                }
                if ((object)obj != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// The cast throws InvalidCastException when the argument is not a
            /// SysmacTagBindingInfo, so only same-type objects can be compared this way.
            /// </summary>
            public int CompareTo(object? obj) => CompareTo((SysmacTagBindingInfo)obj);

            /// <summary>
            /// The supplied comparer is never consulted; ordering is always the fixed ordinal field
            /// order.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                SysmacTagBindingInfo objTemp = (SysmacTagBindingInfo)obj;
                if ((object)this != null)
                {
                    if ((object)objTemp != null)
                    {
                        return CompareBindingInfoOrdinal(this, objTemp, null);
                    }
                    return 1;
                }
                if ((object)objTemp != null)
                {
                    return -1;
                }
                return 0;
            }

            /// <summary>
            /// The comparer argument is ignored. The hash comes entirely from HashBindingInfo,
            /// which keeps it consistent with the ordinal Equals below.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                if ((object)this != null)
                {
                    return HashBindingInfo(this, null);
                }
                return 0;
            }

            public sealed override int GetHashCode() => GetHashCode(LanguagePrimitives.GenericEqualityComparer);

            /// <summary>
            /// Compares the fields in order with ordinal string.Equals and stops at the first
            /// mismatch. Two null fields count as equal.
            /// </summary>
            internal bool Equals(SysmacTagBindingInfo? obj, IEqualityComparer comp)
            {
                if ((object)this != null)
                {
                    if ((object)obj != null)
                    {
                        SysmacTagBindingInfo objTemp = obj;
                        if (string.Equals(NetworkPublish, objTemp.NetworkPublish))
                        {
                            if (string.Equals(EtherCatNode, objTemp.EtherCatNode))
                            {
                                if (string.Equals(NxUnitModel, objTemp.NxUnitModel))
                                {
                                    if (string.Equals(PdoIndexSub, objTemp.PdoIndexSub))
                                    {
                                        return string.Equals(PdoChannel, objTemp.PdoChannel);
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
                // Reached only when this reference is null; it is then equal only to a null
                // argument.
                return (object?)obj == null;
            }

            /// <summary>
            /// Any object that is not a SysmacTagBindingInfo is unequal. The comparer is passed
            /// along but the field checks do not use it.
            /// </summary>
            public bool Equals(object obj, IEqualityComparer comp)
            {
                SysmacTagBindingInfo objTemp = this;
                SysmacTagBindingInfo sysmacTagBindingInfo;
                if ((sysmacTagBindingInfo = (obj as SysmacTagBindingInfo)) != null)
                {
                    return objTemp.Equals(sysmacTagBindingInfo, comp);
                }
                return false;
            }

            /// <summary>
            /// Same ordinal field-by-field check as the comparer overload. This is what the
            /// Dictionary lookups and object Equals rely on.
            /// </summary>
            public bool Equals(SysmacTagBindingInfo? obj)
            {
                if ((object)this != null)
                {
                    if ((object)obj != null)
                    {
                        SysmacTagBindingInfo objTemp = obj;
                        if (string.Equals(NetworkPublish, objTemp.NetworkPublish))
                        {
                            if (string.Equals(EtherCatNode, objTemp.EtherCatNode))
                            {
                                if (string.Equals(NxUnitModel, objTemp.NxUnitModel))
                                {
                                    if (string.Equals(PdoIndexSub, objTemp.PdoIndexSub))
                                    {
                                        return string.Equals(PdoChannel, objTemp.PdoChannel);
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
                return (object?)obj == null;
            }

            /// <summary>
            /// Non-binding objects and null return false without throwing.
            /// </summary>
            public sealed override bool Equals(object? obj)
            {
                SysmacTagBindingInfo sysmacTagBindingInfo;
                if ((sysmacTagBindingInfo = (obj as SysmacTagBindingInfo)) != null)
                {
                    return Equals(sysmacTagBindingInfo);
                }
                return false;
            }
        }

        /// <summary>
        /// Lexicographic ordinal comparison over NetworkPublish, EtherCatNode, NxUnitModel,
        /// PdoIndexSub and PdoChannel. A later field decides only when all earlier ones tie. For
        /// example, "Input" sorts before "Output" whatever the other fields hold.
        /// </summary>
        internal static int CompareBindingInfoWithComparer(SysmacTagBindingInfo x, SysmacTagBindingInfo obj, Unit unitVar)
        {
            int num = string.CompareOrdinal(x.NetworkPublish, obj.NetworkPublish);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = string.CompareOrdinal(x.EtherCatNode, obj.EtherCatNode);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3 = string.CompareOrdinal(x.NxUnitModel, obj.NxUnitModel);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            int num4 = string.CompareOrdinal(x.PdoIndexSub, obj.PdoIndexSub);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            return string.CompareOrdinal(x.PdoChannel, obj.PdoChannel);
        }

        /// <summary>
        /// Same ordering as CompareBindingInfoWithComparer, used by the IComparer overload, so both
        /// comparison routes always agree.
        /// </summary>
        internal static int CompareBindingInfoOrdinal(SysmacTagBindingInfo x, SysmacTagBindingInfo objTemp, Unit unitVar)
        {
            int num = string.CompareOrdinal(x.NetworkPublish, objTemp.NetworkPublish);
            if (num < 0)
            {
                return num;
            }
            if (num > 0)
            {
                return num;
            }
            int num2 = string.CompareOrdinal(x.EtherCatNode, objTemp.EtherCatNode);
            if (num2 < 0)
            {
                return num2;
            }
            if (num2 > 0)
            {
                return num2;
            }
            int num3 = string.CompareOrdinal(x.NxUnitModel, objTemp.NxUnitModel);
            if (num3 < 0)
            {
                return num3;
            }
            if (num3 > 0)
            {
                return num3;
            }
            int num4 = string.CompareOrdinal(x.PdoIndexSub, objTemp.PdoIndexSub);
            if (num4 < 0)
            {
                return num4;
            }
            if (num4 > 0)
            {
                return num4;
            }
            return string.CompareOrdinal(x.PdoChannel, objTemp.PdoChannel);
        }

        /// <summary>
        /// Folds the field hashes from last to first. Each step adds the field hash to shifted
        /// copies of the running value plus a fixed constant, so field order affects the result.
        /// </summary>
        internal static int HashBindingInfo(SysmacTagBindingInfo x, Unit unitVar)
        {
            int num = 0;
            string text = x.PdoChannel;
            // A null field contributes 0 instead of throwing.
            num = -1640531527 + (((text == null) ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
            text = x.PdoIndexSub;
            num = -1640531527 + (((text == null) ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
            text = x.NxUnitModel;
            num = -1640531527 + (((text == null) ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
            text = x.EtherCatNode;
            num = -1640531527 + (((text == null) ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
            text = x.NetworkPublish;
            num = -1640531527 + (((text == null) ? 0 : text.GetHashCode()) + ((num << 6) + (num >> 2)));
            return num;
        }

        /// <summary>
        /// Makes a value safe for one TSV cell. Null or empty input becomes "", and every tab, CR
        /// and LF becomes a space, so a value cannot split a row or shift columns.
        /// </summary>
        internal static string tsvClean(string? s)
        {
            if (string.IsNullOrEmpty(s))
            {
                return "";
            }
            // Example: "Line1\r\nLine2" becomes "Line1  Line2", with two spaces, because each
            // control character is replaced on its own.
            return s!.Replace('\t', ' ').Replace('\r', ' ').Replace('\n', ' ');
        }

        /// <summary>
        /// Normalises a data type name for Sysmac by upper-casing it with invariant rules. For
        /// instance, "bool" gives "BOOL".
        /// </summary>
        internal static string sysmacDataType(string dt)
        {
            string text = dt.ToUpperInvariant();
            if (string.Equals(text, "BOOL"))
            {
                return "BOOL";
            }
            if (string.Equals(text, "DINT"))
            {
                return "DINT";
            }
            if (string.Equals(text, "REAL"))
            {
                return "REAL";
            }
            if (string.Equals(text, "STRING"))
            {
                // STRING gets an explicit length of 32; any casing of "string" ends up as
                // "STRING[32]".
                return "STRING[32]";
            }
            // Any other type passes through upper-cased and otherwise unchanged, e.g. "lreal"
            // becomes "LREAL".
            return text;
        }

        /// <summary>
        /// Reserves the exact channel index an explicit address asks for within one kind's used
        /// set. A second claim of the same index throws, so two explicit addresses never silently
        /// share a channel.
        /// </summary>
        internal static int ClaimExplicitChannel(VendorGlobalSym g, HashSet<int> setObj, string rawAddr, int idxVal)
        {
            // A negative parsed offset is clamped to 0, so it competes for index 0 with any real
            // offset 0.
            int num = ((0 > idxVal) ? 0 : idxVal);
            // HashSet.Add returns false when the index is already taken, whether an earlier
            // explicit claim or an auto claim made it.
            if (!setObj.Add(num))
            {
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>> format = PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, string>>>, Unit, string, string>("EXPORT-E422_ADDRESS_COLLISION: Explicit address '%s' on '%s' collides on Omron Sysmac EtherCAT channel index %d."));
                string arg = FSharpFunc<string, string>.InvokeFast<int, string>(format, rawAddr, g.Name, num);
                // The error code doubles as the exception's parameter name, and the message
                // carries the raw address, the global's name and the clamped index.
                throw new ArgumentException(arg, "EXPORT-E422_ADDRESS_COLLISION");
            }
            return num;
        }

        /// <summary>
        /// Reserves the lowest unused index at or above startIdx (negative starts become 0) and
        /// returns it. Unlike ClaimExplicitChannel it never fails.
        /// </summary>
        internal static int ClaimNextFreeChannel(HashSet<int> setObj, int startIdx)
        {
            int num = ((0 > startIdx) ? 0 : startIdx);
            // Example: with {64, 65} already used and start 64, the loop stops at 66, which is
            // then added and returned.
            while (setObj.Contains(num))
            {
                num++;
            }
            setObj.Add(num);
            return num;
        }

        /// <summary>
        /// One EtherCAT channel binding. The unit slot comes from the shared slot allocator for the
        /// kind and group (perUnit channels per unit, overflow slots from 40 on); the unit is named
        /// by slot and kind and the channel is 1-based within it, e.g. DI bit 37 is group 2,
        /// channel 6. The code names no NX unit models or PDO indices, so none are written.
        /// </summary>
        internal static SysmacTagBindingInfo bindChannel(Dictionary<int, string> claimedSlots, FSharpMap<string, Tuple<int, int>> pdoMap, string kind, string publish, string channelText, int perUnit, int idx)
        {
            // The unit group passed to the allocator is idx / perUnit using integer division. The
            // allocator shares claimedSlots across every call in one render, so all kinds draw
            // module slots from the same pool.
            int slot = FSharpFunc<Dictionary<int, string>, FSharpMap<string, Tuple<int, int>>>.InvokeFast<string, int, int, int>(AddressCollisionValidator.allocateEtherCatModuleSlot, claimedSlots, pdoMap, kind, idx / perUnit, 40);
            // Channels are numbered from 1 inside their unit. For example, analog index 5 with 4
            // per unit gives 1 + 5 % 4 = 2.
            int channel = 1 + idx % perUnit;
            // Invariant culture keeps the numbers free of locale-specific digits or separators in
            // the exported text.
            string slotText = slot.ToString(System.Globalization.CultureInfo.InvariantCulture);
            string channelNo = channel.ToString(System.Globalization.CultureInfo.InvariantCulture);
            // If the allocator returns slot 3 for DI bit 37, the binding is Input / E001 / "Unit3
            // DI" / "3:6" / "Input Bit 6".
            return new SysmacTagBindingInfo(publish, "E001", "Unit" + slotText + " " + kind, slotText + ":" + channelNo, channelText + channelNo);
        }

        /// <summary>
        /// Digital bindings use 16 channels per unit. The publish direction and channel label
        /// follow the direction of the call.
        /// </summary>
        internal static SysmacTagBindingInfo bindDigitalInput(Dictionary<int, string> claimedSlots, FSharpMap<string, Tuple<int, int>> pdoMap, int bitIdx) =>
            bindChannel(claimedSlots, pdoMap, "DI", "Input", "Input Bit ", 16, bitIdx);

        internal static SysmacTagBindingInfo bindDigitalOutput(Dictionary<int, string> claimedSlots, FSharpMap<string, Tuple<int, int>> pdoMap, int bitIdx) =>
            bindChannel(claimedSlots, pdoMap, "DO", "Output", "Output Bit ", 16, bitIdx);

        /// <summary>
        /// Analog bindings use 4 channels per unit, so analog indexes fill unit groups four times
        /// faster than digital ones.
        /// </summary>
        internal static SysmacTagBindingInfo bindAnalogInput(Dictionary<int, string> claimedSlots, FSharpMap<string, Tuple<int, int>> pdoMap, int chIdx) =>
            bindChannel(claimedSlots, pdoMap, "AI", "Input", "Analog Input Value Ch", 4, chIdx);

        internal static SysmacTagBindingInfo bindAnalogOutput(Dictionary<int, string> claimedSlots, FSharpMap<string, Tuple<int, int>> pdoMap, int chIdx) =>
            bindChannel(claimedSlots, pdoMap, "AO", "Output", "Analog Output Value Ch", 4, chIdx);

        /// <summary>
        /// Computes one global's binding for one pass, returning null (F# None) when the global
        /// does not belong to that pass. It claims indexes in the set matching the signal kind and
        /// direction. Errors about address width or collisions are thrown rather than returned.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1, 1, 1, 1, 1 })]
        internal static FSharpOption<SysmacTagBindingInfo>? buildSysmacTagBinding(Dictionary<int, string> claimedSlots, HashSet<int> usedDi, HashSet<int> usedDo, HashSet<int> usedAi, HashSet<int> usedAo, bool isExplicitPass, VendorGlobalSym g)
        {
            // Pairs of numbers per kind (DI, DO, AI, AO) that bindChannel hands to the slot
            // allocator. The map is rebuilt on every call.
            FSharpMap<string, Tuple<int, int>> fSharpMap = MapModule.OfList(FSharpList<Tuple<string, Tuple<int, int>>>.Cons(new Tuple<string, Tuple<int, int>>("DI", new Tuple<int, int>(1, 9)), FSharpList<Tuple<string, Tuple<int, int>>>.Cons(new Tuple<string, Tuple<int, int>>("DO", new Tuple<int, int>(10, 19)), FSharpList<Tuple<string, Tuple<int, int>>>.Cons(new Tuple<string, Tuple<int, int>>("AI", new Tuple<int, int>(20, 29)), FSharpList<Tuple<string, Tuple<int, int>>>.Cons(new Tuple<string, Tuple<int, int>>("AO", new Tuple<int, int>(30, 39)), FSharpList<Tuple<string, Tuple<int, int>>>.Empty)))));
            VendorAddressBinding binding = g.Binding;
            // Explicit pass: only explicit hardware bindings are handled here, and the index comes
            // from the address itself.
            if (isExplicitPass)
            {
                // Every other binding kind yields None in this pass and is left for the auto pass.
                if (binding.Tag != 1)
                {
                    return null;
                }
                VendorAddressBinding.ExplicitHardware explicitHardware = (VendorAddressBinding.ExplicitHardware)binding;
                string rawAddr = explicitHardware.rawAddr;
                // The data type is compared exactly, so only the literal "BOOL" takes the digital
                // path.
                if (string.Equals(explicitHardware.dataType, "BOOL"))
                {
                    // IEC size prefixes B, W, D and L mark byte, word, double-word and long
                    // addresses, which a single bit cannot use. Example: "%IW4" on a BOOL throws.
                    if (Regex.IsMatch(rawAddr.Trim().ToUpperInvariant(), "^%[IQ][BWDL]"))
                    {
                        FSharpFunc<string, FSharpFunc<string, string>> boolFormat = PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string>("EXPORT-E422_ADDRESS_COLLISION: BOOL channel '%s' cannot bind to non-bit hardware address '%s'"));
                        throw new ArgumentException(FSharpFunc<string, string>.InvokeFast<string>(boolFormat, g.Name, rawAddr), "binding");
                    }
                    // Direction comes from the binding's isOutput flag, not from the I/Q letter in
                    // the address.
                    if (!explicitHardware.isOutput)
                    {
                        // The bit offset parsed from the address is claimed in the digital-input
                        // set. Any collision throws before bindChannel runs, so no module slot is
                        // taken on failure.
                        return FSharpOption<SysmacTagBindingInfo>.Some(bindDigitalInput(claimedSlots, fSharpMap, ClaimExplicitChannel(g, usedDi, rawAddr, parseBitOffset(rawAddr))));
                    }
                    return FSharpOption<SysmacTagBindingInfo>.Some(bindDigitalOutput(claimedSlots, fSharpMap, ClaimExplicitChannel(g, usedDo, rawAddr, parseBitOffset(rawAddr))));
                }
                // The reverse rule for non-BOOL types: a %IX or %QX bit address is rejected.
                if (Regex.IsMatch(rawAddr.Trim().ToUpperInvariant(), "^%[IQ]X"))
                {
                    FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>> wordFormat = PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string>("EXPORT-E422_ADDRESS_COLLISION: non-BOOL (%s) channel '%s' cannot bind to bit hardware address '%s'"));
                    throw new ArgumentException(FSharpFunc<string, string>.InvokeFast<string, string>(wordFormat, explicitHardware.dataType, g.Name, rawAddr), "binding");
                }
                // Non-BOOL explicit globals become analog channels indexed by the parsed word
                // offset.
                if (!explicitHardware.isOutput)
                {
                    return FSharpOption<SysmacTagBindingInfo>.Some(bindAnalogInput(claimedSlots, fSharpMap, ClaimExplicitChannel(g, usedAi, rawAddr, parseWordOffset(rawAddr))));
                }
                return FSharpOption<SysmacTagBindingInfo>.Some(bindAnalogOutput(claimedSlots, fSharpMap, ClaimExplicitChannel(g, usedAo, rawAddr, parseWordOffset(rawAddr))));
            }
            VendorAddressBinding.AutoTemplateIo autoTemplateIo;
            int num;
            // Auto pass. The binding tag selects among the do-not-publish, auto-template and
            // publish-only cases.
            switch (binding.Tag)
            {
                // Any other tag returns None, including explicit hardware, which the explicit pass
                // has already handled.
                default:
                    return null;
                // Not published. All EtherCAT columns stay empty, so the comment resolver produces
                // no channel comment.
                case 0:
                    return FSharpOption<SysmacTagBindingInfo>.Some(new SysmacTagBindingInfo("DoNotPublish", "", "", "", ""));
                // Auto-template I/O: the start index is a fixed base plus the template slot
                // (negative slots count as 0), and the claim moves upward past anything already
                // used.
                case 2:
                    autoTemplateIo = (VendorAddressBinding.AutoTemplateIo)binding;
                    if (autoTemplateIo.isOutput)
                    {
                        if (autoTemplateIo.dataType == "BOOL")
                        {
                            num = autoTemplateIo.slotIdx;
                            Dictionary<int, string> claimedSlots2 = claimedSlots;
                            FSharpMap<string, Tuple<int, int>> pdoMap2 = fSharpMap;
                            HashSet<int> usedDo2 = usedDo;
                            // Digital auto channels start searching at 64. Example: slotIdx 2
                            // starts at 66, which is unit group 66 / 16 = 4, channel 66 % 16 + 1 =
                            // 3, unless 66 is already taken.
                            int num2 = 64;
                            int num3;
                            if (0 > num)
                            {
                                num3 = 0;
                            }
                            else
                            {
                                num3 = num;
                            }
                            // Because explicit claims run first, an auto claim only ever skips
                            // over indexes, so it cannot cause a collision error.
                            return FSharpOption<SysmacTagBindingInfo>.Some(bindDigitalOutput(claimedSlots2, pdoMap2, ClaimNextFreeChannel(usedDo2, num2 + num3)));
                        }
                        num = autoTemplateIo.slotIdx;
                        Dictionary<int, string> claimedSlots3 = claimedSlots;
                        FSharpMap<string, Tuple<int, int>> pdoMap3 = fSharpMap;
                        HashSet<int> usedAo2 = usedAo;
                        // Analog auto channels start at 16. Example: slotIdx 2 gives 18, which is
                        // group 18 / 4 = 4, channel 18 % 4 + 1 = 3.
                        int num4 = 16;
                        int num5;
                        if (0 > num)
                        {
                            num5 = 0;
                        }
                        else
                        {
                            num5 = num;
                        }
                        return FSharpOption<SysmacTagBindingInfo>.Some(bindAnalogOutput(claimedSlots3, pdoMap3, ClaimNextFreeChannel(usedAo2, num4 + num5)));
                    }
                    if (autoTemplateIo.dataType == "BOOL")
                    {
                        num = autoTemplateIo.slotIdx;
                        Dictionary<int, string> claimedSlots4 = claimedSlots;
                        FSharpMap<string, Tuple<int, int>> pdoMap4 = fSharpMap;
                        HashSet<int> usedDi2 = usedDi;
                        int num6 = 64;
                        int num7;
                        if (0 > num)
                        {
                            num7 = 0;
                        }
                        else
                        {
                            num7 = num;
                        }
                        return FSharpOption<SysmacTagBindingInfo>.Some(bindDigitalInput(claimedSlots4, pdoMap4, ClaimNextFreeChannel(usedDi2, num6 + num7)));
                    }
                    num = autoTemplateIo.slotIdx;
                    Dictionary<int, string> claimedSlots5 = claimedSlots;
                    FSharpMap<string, Tuple<int, int>> pdoMap5 = fSharpMap;
                    HashSet<int> usedAi2 = usedAi;
                    int num8 = 16;
                    int num9;
                    if (0 > num)
                    {
                        num9 = 0;
                    }
                    else
                    {
                        num9 = num;
                    }
                    return FSharpOption<SysmacTagBindingInfo>.Some(bindAnalogInput(claimedSlots5, pdoMap5, ClaimNextFreeChannel(usedAi2, num8 + num9)));
                // Publish-only globals are marked with a fixed PdoChannel value but have no node,
                // unit or index/sub entry.
                case 3:
                    return FSharpOption<SysmacTagBindingInfo>.Some(new SysmacTagBindingInfo("PublishOnly", "", "", "", "EIP_NA_HMI"));
            }
        }

        /// <summary>
        /// Builds the full bundle. It binds all globals in two passes, renders the project XML with
        /// no channel comments, renders the companion ST with channel comments from the bindings,
        /// then writes the TSV and HMI CSV from the same bindings and hashes all four texts. The
        /// passes share one set of slot and index state, so the order of the calls inside it
        /// matters.
        /// </summary>
        [CompilationArgumentCounts(new int[] { 1, 1, 1 })]
        public static OmronSysmacBundle renderBundle(VendorUserFbProgram prog, int scanPeriodMs, string projectName)
        {
            // A blank or whitespace projectName falls back to the program's own project name.
            string text = ((!string.IsNullOrWhiteSpace(projectName)) ? projectName : prog.ProjectName);
            // Module slots claimed so far, shared by every bindChannel call in this render, both
            // explicit and auto.
            Dictionary<int, string> dictionary = new Dictionary<int, string>();
            // The four used-index sets, in order: digital in, digital out, analog in, analog out.
            // The explicit pass fills them before any auto claim is made.
            HashSet<int> hashSet = new HashSet<int>();
            HashSet<int> hashSet2 = new HashSet<int>();
            HashSet<int> hashSet3 = new HashSet<int>();
            HashSet<int> hashSet4 = new HashSet<int>();
            // Final binding for each global name, compared case-sensitively. A later global with
            // the same name overwrites the earlier entry.
            Dictionary<string, SysmacTagBindingInfo> dictionary2 = new Dictionary<string, SysmacTagBindingInfo>(StringComparer.Ordinal);
            // Bindings already made for explicit inputs, keyed by type and address and compared
            // case-insensitively. Several globals reading the same physical input share one
            // channel instead of failing with a collision.
            Dictionary<string, SysmacTagBindingInfo> dictionary3 = new Dictionary<string, SysmacTagBindingInfo>(StringComparer.OrdinalIgnoreCase);
            FSharpList<VendorGlobalSym> fSharpList = prog.Globals;
            // Standard F# list walk: the head is processed while a tail exists, because an empty
            // list node has a null tail.
            FSharpList<VendorGlobalSym> fSharpList2 = fSharpList.TailOrNull;
            while (fSharpList2 != null)
            {
                VendorGlobalSym headOrDefault = fSharpList.HeadOrDefault;
                VendorAddressBinding binding = headOrDefault.Binding;
                // Only explicit inputs are de-duplicated. Two explicit outputs on the same address
                // still go through ClaimExplicitChannel, so the second one throws.
                if (binding.Tag == 1 && !((VendorAddressBinding.ExplicitHardware)binding).isOutput)
                {
                    VendorAddressBinding.ExplicitHardware explicitHardware = (VendorAddressBinding.ExplicitHardware)binding;
                    // Example key: a BOOL on " %ix0.3 " becomes "BOOL:%IX0.3", so differences in
                    // spacing or case do not split the sharing.
                    string text2 = explicitHardware.dataType.ToUpperInvariant() + ":" + explicitHardware.rawAddr.Trim().ToUpperInvariant();
                    SysmacTagBindingInfo value;
                    // On a hit the global reuses the stored binding and claims nothing new.
                    if (dictionary3.TryGetValue(text2, out value))
                    {
                        dictionary2[headOrDefault.Name] = value;
                    }
                    else
                    {
                        // On a miss the explicit pass claims a channel, and the result is stored
                        // under both the address key and the name.
                        FSharpOption<SysmacTagBindingInfo> fSharpOption = buildSysmacTagBinding(dictionary, hashSet, hashSet2, hashSet3, hashSet4, true, headOrDefault);
                        if (fSharpOption != null)
                        {
                            SysmacTagBindingInfo value2 = fSharpOption.Value;
                            dictionary3[text2] = value2;
                            dictionary2[headOrDefault.Name] = value2;
                        }
                    }
                }
                else
                {
                    // Explicit outputs and all non-explicit globals pass through here. The
                    // non-explicit ones get None and are left unbound for the second pass.
                    FSharpOption<SysmacTagBindingInfo> fSharpOption2 = buildSysmacTagBinding(dictionary, hashSet, hashSet2, hashSet3, hashSet4, true, headOrDefault);
                    if (fSharpOption2 != null)
                    {
                        SysmacTagBindingInfo value3 = fSharpOption2.Value;
                        dictionary2[headOrDefault.Name] = value3;
                    }
                }
                fSharpList = fSharpList2;
                fSharpList2 = fSharpList.TailOrNull;
            }
            // Second pass over the same list. It runs only after every explicit channel has been
            // reserved, so auto allocation never takes an index an explicit address needs.
            fSharpList = prog.Globals;
            fSharpList2 = fSharpList.TailOrNull;
            while (fSharpList2 != null)
            {
                VendorGlobalSym headOrDefault2 = fSharpList.HeadOrDefault;
                // Names already bound in the first pass are skipped, so no global claims a second
                // channel.
                if (!dictionary2.ContainsKey(headOrDefault2.Name))
                {
                    FSharpOption<SysmacTagBindingInfo> fSharpOption3 = buildSysmacTagBinding(dictionary, hashSet, hashSet2, hashSet3, hashSet4, false, headOrDefault2);
                    if (fSharpOption3 != null)
                    {
                        SysmacTagBindingInfo value4 = fSharpOption3.Value;
                        dictionary2[headOrDefault2.Name] = value4;
                    }
                }
                fSharpList = fSharpList2;
                fSharpList2 = fSharpList.TailOrNull;
            }
            // The resolver keeps a reference to the binding dictionary, so it reads the same
            // bindings used for the TSV and CSV.
            FSharpFunc<VendorGlobalSym, FSharpOption<string>> fSharpFunc = new TagInfoCommentResolver(dictionary2);
            // Configuration for the project XML. The scan period is raised to at least 1 ms (0 or
            // -5 become 1), and NoCommentResolver keeps channel comments out of the XML.
            Tc6UserFbCore.Tc6RenderConfig tc6RenderConfig = new Tc6UserFbCore.Tc6RenderConfig("OMRON_SYSMAC_USERFB_MINRUNG/1", "OMRON", "MELRONOR Sysmac Studio Exporter", "1.2", "Sysmac NJ501-1500 / NX102-9000", "DS2_SYSMAC_MAIN", "SYSMAC_NJ_CFG", "NJ501_CPU", "PrimaryTask", (1 < scanPeriodMs) ? scanPeriodMs : 1, NoCommentResolver.Instance, "SYS_ALWAYS_ON", null);
            // Copy of the program with the chosen project name and with each global's comment
            // rewritten by GlobalSymbolMapper. All other parts are passed on from prog.
            VendorUserFbProgram vendorUserFbProgram = new VendorUserFbProgram(text, prog.ScanPeriodMs, ListModule.Map<VendorGlobalSym, VendorGlobalSym>(GlobalSymbolMapper.Instance, prog.Globals), prog.ExternalsUsed, prog.UserFbs, prog.FbInstances, prog.MainStmts, prog.FlatRungCount, prog.MinimizedRungCount, prog.UserFbBodyRungCount, prog.RungReductionPct);
            // Item1 is the XML text. Item2 is stored as-is in the bundle after the minimized rung
            // count.
            Tuple<string, int> tuple = Tc6UserFbCore.renderTc6ProjectXml(tc6RenderConfig, vendorUserFbProgram);
            string text3 = tuple.Item1;
            int num = tuple.Item2;
            // Same settings as the XML config, plus the tag-info comment resolver and the extra
            // "P_On" option, for the companion ST only.
            Tc6UserFbCore.Tc6RenderConfig cfgSt = new Tc6UserFbCore.Tc6RenderConfig("OMRON_SYSMAC_USERFB_MINRUNG/1", "OMRON", "MELRONOR Sysmac Studio Exporter", "1.2", "Sysmac NJ501-1500 / NX102-9000", "DS2_SYSMAC_MAIN", "SYSMAC_NJ_CFG", "NJ501_CPU", "PrimaryTask", tc6RenderConfig.ScanPeriodMs, fSharpFunc, "SYS_ALWAYS_ON", FSharpOption<string>.Some("P_On"));
            string text4 = Tc6UserFbCore.renderCompanionSt(cfgSt, vendorUserFbProgram);
            VendorUserFbProgram prog2 = vendorUserFbProgram;
            StringBuilder stringBuilder = new StringBuilder();
            // Header for the variable table. Every row below has eleven tab-separated cells to
            // match it.
            StringBuilder stringBuilder2 = stringBuilder.Append("Name\tDataType\tInitialValue\tRetain\tConstant\tNetworkPublish\tEtherCatNode\tNxUnitModel\tPdoIndexSub\tPdoChannel\tComment\n");
            // A fixed always-on flag row precedes the program's globals.
            stringBuilder2 = stringBuilder2.Append("SYS_ALWAYS_ON\tBOOL\tTRUE\tFalse\tFalse\tDoNotPublish\t\t\t\tP_On\tOmron NJ/NX Always-ON Flag (P_On)\n");
            FSharpList<VendorGlobalSym> fSharpList3 = prog2.Globals;
            FSharpList<VendorGlobalSym> fSharpList4 = fSharpList3.TailOrNull;
            while (fSharpList4 != null)
            {
                VendorGlobalSym headOrDefault3 = fSharpList3.HeadOrDefault;
                // Every global must have been bound in one of the two passes. A global whose
                // binding kind neither pass handles has no entry, and this indexer then throws
                // KeyNotFoundException.
                SysmacTagBindingInfo sysmacTagBindingInfo = dictionary2[headOrDefault3.Name];
                StringBuilder stringBuilder3 = stringBuilder2;
                // Retain and Constant are always written as False for program globals.
                FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>> fSharpFunc2 = PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>>>, Unit, string, string>("%s\t%s\t%s\tFalse\tFalse\t%s\t%s\t%s\t%s\t%s\t%s\n"));
                string value = tsvClean(headOrDefault3.Name);
                string value2 = tsvClean(sysmacDataType(headOrDefault3.DataType));
                string value3 = tsvClean(headOrDefault3.InitValue);
                // Binding fields are written without tsvClean, because this file builds them only
                // from fixed labels and numbers.
                string networkPublish = sysmacTagBindingInfo.NetworkPublish;
                string etherCatNode = sysmacTagBindingInfo.EtherCatNode;
                string nxUnitModel = sysmacTagBindingInfo.NxUnitModel;
                string pdoIndexSub = sysmacTagBindingInfo.PdoIndexSub;
                string pdoChannel = sysmacTagBindingInfo.PdoChannel;
                string value4 = tsvClean(headOrDefault3.Comment);
                stringBuilder2 = stringBuilder3.Append(FSharpFunc<string, string>.InvokeFast<string, string, string>(FSharpFunc<string, string>.InvokeFast<string, string, string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(fSharpFunc2, value, value2, value3, networkPublish, etherCatNode), nxUnitModel, pdoIndexSub, pdoChannel, value4));
                fSharpList3 = fSharpList4;
                fSharpList4 = fSharpList3.TailOrNull;
            }
            string text5 = ((object)stringBuilder2).ToString();
            stringBuilder = new StringBuilder();
            // HMI variable CSV. Only HMI tags that are not physical outputs are listed.
            StringBuilder stringBuilder4 = stringBuilder.Append("HmiVariableName,PlcDeviceName,ControllerTagName,DataType,AccessMode,Category,Comment\n");
            int num2 = 0;
            FSharpList<VendorGlobalSym> fSharpList5 = prog2.Globals;
            FSharpList<VendorGlobalSym> fSharpList6 = fSharpList5.TailOrNull;
            while (fSharpList6 != null)
            {
                VendorGlobalSym headOrDefault4 = fSharpList5.HeadOrDefault;
                // Physical outputs are left out of the HMI list entirely, whatever their access
                // setting.
                if (headOrDefault4.IsHmiTag && !headOrDefault4.IsPhysicalOutput)
                {
                    SysmacTagBindingInfo sysmacTagBindingInfo2 = dictionary2[headOrDefault4.Name];
                    // Counts listed HMI tags whose binding publishes as Output or whose index/sub
                    // text starts with "0x70" in any case. The tag is still written; the count is
                    // returned in the bundle.
                    if (string.Equals(sysmacTagBindingInfo2.NetworkPublish, "Output") || sysmacTagBindingInfo2.PdoIndexSub.StartsWith("0x70", StringComparison.OrdinalIgnoreCase))
                    {
                        num2++;
                    }
                    // The HMI-side name is the global's name with the "NA_" prefix. The controller
                    // tag name column keeps the plain name.
                    string value5 = "NA_" + headOrDefault4.Name;
                    // Only an exact "RW" grants ReadWrite; any other value, including "rw" or
                    // empty, gives ReadOnly.
                    string value6 = (string.Equals(headOrDefault4.HmiAccess, "RW") ? "ReadWrite" : "ReadOnly");
                    StringBuilder stringBuilder5 = stringBuilder4;
                    FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>> fSharpFunc3 = PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>, Unit, string, string>("%s,NJ501_PLC,%s,%s,%s,%s,%s\n"));
                    string value7 = Melronor.Codegen.VendorUserFbIr.csvEscape(value5);
                    string value8 = Melronor.Codegen.VendorUserFbIr.csvEscape(headOrDefault4.Name);
                    string value9 = Melronor.Codegen.VendorUserFbIr.csvEscape(sysmacDataType(headOrDefault4.DataType));
                    string value10 = value6;
                    string value11 = Melronor.Codegen.VendorUserFbIr.csvEscape(headOrDefault4.HmiCategory);
                    string value12 = Melronor.Codegen.VendorUserFbIr.csvEscape(headOrDefault4.Comment);
                    stringBuilder4 = stringBuilder5.Append(FSharpFunc<string, string>.InvokeFast<string, string, string, FSharpFunc<string, string>>(fSharpFunc3, value7, value8, value9, value10, value11).Invoke(value12));
                }
                fSharpList5 = fSharpList6;
                fSharpList6 = fSharpList5.TailOrNull;
            }
            string text6 = ((object)stringBuilder4).ToString();
            // Digest over XML, ST, TSV and CSV joined by "\n---\n" and encoded as UTF-8, written
            // as lower-case hex after "sha256:". A change in any of the four texts changes it.
            string text7 = "sha256:" + Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(text3 + "\n---\n" + text4 + "\n---\n" + text5 + "\n---\n" + text6))).ToLowerInvariant();
            // The user-FB names and count come from the original program, while the texts come
            // from the renamed copy and the bindings.
            return new OmronSysmacBundle("OMRON_SYSMAC_USERFB_MINRUNG/1", "OMRON", "Sysmac NJ / NX (NJ501-1500 / NX102-9000)", "Sysmac Studio (IEC 61131-3 UserFB + EtherCAT PDO TSV + NA HMI CSV)", "DS2_SYSMAC_MAIN", ListModule.Map<VendorUserFbSpec, string>(UserFbNameSelector.Instance, prog.UserFbs), prog.UserFbs.Length, prog.UserFbBodyRungCount, prog.FlatRungCount, prog.MinimizedRungCount, num, prog.RungReductionPct, num2, text3, text4, text5, text6, text7);
        }

        /// <summary>
        /// Supplies the companion ST's per-global channel comment from the binding dictionary. It
        /// returns None for globals with no binding or with an empty index/sub column, such as
        /// do-not-publish and publish-only globals.
        /// </summary>
        [Serializable]
        internal sealed class TagInfoCommentResolver : FSharpFunc<VendorGlobalSym, FSharpOption<string>>
        {
            public Dictionary<string, SysmacTagBindingInfo> infoByName;

            [DebuggerNonUserCode]
            internal TagInfoCommentResolver(Dictionary<string, SysmacTagBindingInfo> infoByName)
            {
                this.infoByName = infoByName;
            }

            /// <summary>
            /// Format is node.unit.channel(index:sub). Example: slot 3, DI bit 37 gives "E001.Unit3
            /// DI.Input Bit 6(3:6)".
            /// </summary>
            public override FSharpOption<string> Invoke(VendorGlobalSym g)
            {
                if (infoByName.TryGetValue(g.Name, out var value) && !string.IsNullOrEmpty(value.PdoIndexSub))
                {
                    SysmacTagBindingInfo sysmacTagBindingInfo = value;
                    FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>> format = PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string>("%s.%s.%s(%s)"));
                    return FSharpOption<string>.Some(FSharpFunc<string, string>.InvokeFast<string, string, string>(format, sysmacTagBindingInfo.EtherCatNode, sysmacTagBindingInfo.NxUnitModel, sysmacTagBindingInfo.PdoChannel, sysmacTagBindingInfo.PdoIndexSub));
                }
                return null;
            }
        }

        /// <summary>
        /// Resolver that always returns None; its shared instance is used for the project XML so
        /// that no channel comments appear there.
        /// </summary>
        [Serializable]
        internal sealed class NoCommentResolver : FSharpFunc<VendorGlobalSym, FSharpOption<string>>
        {
            internal static readonly NoCommentResolver Instance = new NoCommentResolver();

            [DebuggerNonUserCode]
            internal NoCommentResolver()
            {
            }

            public override FSharpOption<string> Invoke(VendorGlobalSym _arg1)
            {
                return null;
            }
        }

        /// <summary>
        /// Copies a global unchanged except for its comment, which is replaced by the result of
        /// formatChannelComment applied to its binding and original comment.
        /// </summary>
        [Serializable]
        internal sealed class GlobalSymbolMapper : FSharpFunc<VendorGlobalSym, VendorGlobalSym>
        {
            internal static readonly GlobalSymbolMapper Instance = new GlobalSymbolMapper();

            [DebuggerNonUserCode]
            internal GlobalSymbolMapper()
            {
            }

            public override VendorGlobalSym Invoke(VendorGlobalSym g)
            {
                return new VendorGlobalSym(g.Name, g.DataType, g.Binding, g.InitValue, FSharpFunc<VendorAddressBinding, string>.InvokeFast<string>(AddressCollisionValidator.formatChannelComment, g.Binding, g.Comment), g.IsHmiTag, g.HmiAccess, g.HmiCategory, g.IsPhysicalOutput);
            }
        }

        /// <summary>
        /// Projects each user-FB spec to its name, giving the name list stored in the bundle.
        /// </summary>
        [Serializable]
        internal sealed class UserFbNameSelector : FSharpFunc<VendorUserFbSpec, string>
        {
            internal static readonly UserFbNameSelector Instance = new UserFbNameSelector();

            [DebuggerNonUserCode]
            internal UserFbNameSelector()
            {
            }

            public override string Invoke(VendorUserFbSpec fb)
            {
                return fb.Name;
            }
        }
    }
}
