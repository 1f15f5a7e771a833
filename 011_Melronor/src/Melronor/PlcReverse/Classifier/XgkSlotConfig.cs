/*
 * Works out which rack slot of an XGK PLC holds a P bit address, and whether that slot counts as
 * input or output, so a bit can be classified as Observe or Command. Slot lists come from a JSON
 * sidecar next to the PLC path (tryLoadJsonSidecarWithWarnings probing files through
 * loadFileWithWarnings), from PLC XML files (tryLoadFromPlcXml merging direct I/O and HSLink
 * slots), or from defaultSlots. lookupKind walks a slot list in order, tests each with inRange,
 * which parses P addresses as hex, and maps the first hit through directionToBitKind. Loaders
 * report problems by appending to a caller-supplied warnings list and returning an empty list
 * instead of throwing. Direction and Slot are immutable values with structural equality, hashing
 * and ordering.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.PlcReverse;
using Patterns;

namespace Melronor.PlcReverse.Classifier
{
    /// xgk-slots config: slot layout of an XGK PLC rack, mapping P address ranges to a direction.
    public static partial class XgkSlotConfig
    {
        /// Maximum size of an xgk-slots.json file (10 MB). Larger files are skipped without read/parse.
        internal const int MaxXgkSlotsJsonBytes = 10 * 1024 * 1024;

        /// Parses the hex number after a leading "P" (e.g. "P002A").
        public static FSharpOption<int> tryParsePAddr(string addr)
        {
            // Null, empty or whitespace-only text, a missing P prefix, a bare "P" or any non-hex
            // character all give None. The P is matched in either case and the rest is read as
            // hex, so "P002A" gives 42 and " p1f " gives 31.
            if (string.IsNullOrEmpty(addr))
                return null;
            string s = addr.Trim();
            if (!s.StartsWith("P", StringComparison.OrdinalIgnoreCase))
                return null;
            int v;
            if (int.TryParse(s.AsSpan(1), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v))
                return FSharpOption<int>.Some(v);
            return null;
        }

        /// Whether the bit address lies within the slot's address range.
        public static bool inRange(Slot slot, string bit)
        {
            // The bit and both bounds must parse, otherwise the result is false, and both bounds
            // are inclusive. For example, a slot P0000..P000F with bit "P000A" gives 0 <= 10 <=
            // 15, which is true. A slot whose AddressEnd is empty never matches any bit.
            FSharpOption<int> b = tryParsePAddr(bit);
            FSharpOption<int> lo = tryParsePAddr(slot.addressStart);
            FSharpOption<int> hi = tryParsePAddr(slot.addressEnd);
            if (b != null && lo != null && hi != null)
                return lo.Value <= b.Value && b.Value <= hi.Value;
            return false;
        }

        /// Direction to classifier BitKind.
        /// Input->Observe, Output->Command, Mixed->Command
        public static BitKind directionToBitKind(Direction d)
        {
            // Tag 1 is Output and tag 2 is Mixed, and both become Command. Tag 0 (Input) falls to
            // the default and becomes Observe.
            switch (d.Tag)
            {
                case 1:
                    return BitKind.Command;
                case 2:
                    return BitKind.Command;
                default:
                    return BitKind.Observe;
            }
        }

        /// Builds a Slot from a JsonElement (string properties, numeric Slot field).
        internal static Slot slotOfJson(JsonElement el, List<string> warnings)
        {
            // Returns the fallback when the property is absent or is not a JSON string, so a
            // numeric "Module" gives "". TryGetProperty matches names case-sensitively.
            string prop(string name, string fallback)
            {
                JsonElement v;
                if (el.TryGetProperty(name, out v) && v.ValueKind == JsonValueKind.String)
                    return v.GetString() ?? fallback;
                return fallback;
            }
            // A missing or non-numeric property gives 0. A number that is not an Int32, such as
            // 1.5 or a value past int range, makes GetInt32 throw, and that exception goes to the
            // caller.
            int intProp(string name)
            {
                JsonElement v;
                if (el.TryGetProperty(name, out v) && v.ValueKind == JsonValueKind.Number)
                    return v.GetInt32();
                return 0;
            }
            int slot = intProp("Slot");
            string modName = prop("Module", "");
            // Missing direction defaults to Input (observe).
            string dirStr = prop("Direction", "Input");
            Direction dir = parseDirection(dirStr);
            string s = prop("AddressStart", "");
            string e = prop("AddressEnd", "");
            string desc = prop("Description", "");
            Slot result = new Slot(slot, modName, dir, s, e, desc);
            // Without AddressEnd inRange never matches for this slot.
            if (string.Equals(result.AddressEnd, ""))
                warnings.Add($"[XgkSlotConfig] Slot {result.slotNumber} ({result.moduleName}): AddressEnd 누락 — inRange 미동작");
            return result;
        }

        /// Loads an xgk-slots.json file.
        public static FSharpList<Slot> loadFileWithWarnings(string path, List<string> warnings)
        {
            // A missing file returns an empty list without a warning. This lets the sidecar lookup
            // probe candidates that do not exist without filling the warnings list.
            if (string.IsNullOrEmpty(path) || !File.Exists(path))
                return FSharpList<Slot>.Empty;
            // Size limit: oversized files are skipped without read/parse.
            long length = new FileInfo(path).Length;
            // The message reports whole megabytes by integer division, so a 15.7 MB file is
            // reported as "15 MB". A file of exactly 10 MiB is still read.
            if (length > MaxXgkSlotsJsonBytes)
            {
                warnings.Add($"[XgkSlotConfig] xgk-slots.json 파일이 너무 큽니다 ({length / (1024L * 1024L)} MB > 10 MB) — 슬롯 설정 건너뜀");
                return FSharpList<Slot>.Empty;
            }
            // Read and parse failures become a warning and an empty list, so for the caller an
            // unreadable file looks the same as an absent one.
            try
            {
                string txt = File.ReadAllText(path);
                return parseJsonWithWarnings(txt, warnings);
            }
            catch (Exception ex)
            {
                warnings.Add("[XgkSlotConfig] 슬롯 파일 읽기 실패: " + path + " — " + ex.Message);
                return FSharpList<Slot>.Empty;
            }
        }

        /// Sidecar file lookup next to the PLC path, first non-empty result wins:
        /// 1) <plc>.xgk-slots.json
        /// 2) <basename>.xgk-slots.json
        /// 3) xgk-slots.json
        public static FSharpList<Slot> tryLoadJsonSidecarWithWarnings(string plcPath, List<string> warnings)
        {
            if (string.IsNullOrEmpty(plcPath))
                return FSharpList<Slot>.Empty;
            // For a bare file name the directory is empty, so the second and third candidates
            // become relative to the working directory.
            string dir = Path.GetDirectoryName(plcPath);
            string baseName = Path.GetFileNameWithoutExtension(plcPath);
            // For plcPath "d/line1.xgk" the probes are "d/line1.xgk.xgk-slots.json", then
            // "d/line1.xgk-slots.json", then "d/xgk-slots.json".
            string[] candidates =
            {
                plcPath + ".xgk-slots.json",
                Path.Combine(dir, baseName + ".xgk-slots.json"),
                Path.Combine(dir, "xgk-slots.json"),
            };
            FSharpList<Slot> result = FSharpList<Slot>.Empty;
            // Once a candidate gives slots, no later file is loaded. A candidate that fails or
            // parses to an empty list falls through to the next one, and its warnings stay in the
            // list.
            foreach (string c in candidates)
            {
                if (result.IsEmpty)
                {
                    FSharpList<Slot> r = loadFileWithWarnings(c, warnings);
                    if (!r.IsEmpty)
                        result = r;
                }
            }
            return result;
        }

        /// Base address + byte size to a P range, e.g. ("P00200", "P0021F").
        /// 1 Word = 2 Bytes.
        public static FSharpOption<Tuple<string, string>> computePRange(string baseAddr, int byteSize)
        {
            // Empty base, a size of zero or less, or no P prefix gives None.
            if (string.IsNullOrEmpty(baseAddr) || byteSize <= 0)
                return null;
            if (!baseAddr.StartsWith("P", StringComparison.OrdinalIgnoreCase))
                return null;
            int st;
            // Unlike tryParsePAddr, the word number after P is read as decimal. Bytes round up to
            // words, so 5 bytes give 3 words. For ("P0020", 4): st=20, word=2, eWord=21, which
            // gives ("P00200", "P0021F"). The appended 0 and F span every last hex digit of the
            // start and end words.
            if (int.TryParse(baseAddr.AsSpan(1), out st))
            {
                int word = (byteSize + 1) / 2;
                int eWord = st + Math.Max(1, word) - 1;
                return FSharpOption<Tuple<string, string>>.Some(
                    Tuple.Create("P" + st.ToString("D4") + "0", "P" + eWord.ToString("D4") + "F"));
            }
            return null;
        }

        // HSLink (.xgwx XML cBlk entries)

        /// Matches one <cBlk idx=".."> block.
        internal static Regex rxHsLinkBlk => XgkPatterns.HsLinkBlockRegex;

        /// Per-key regexes capturing "<Key ...>value</Key>" inside a block body.
        internal static Dictionary<string, Regex> hsAttrRxs => XgkPatterns.KeyPatterns;

        internal static string[] DdnKeywords => XgkPatterns.BlockKeys;

        internal static Dictionary<string, Regex> DdoRegexes => XgkPatterns.KeyRegexes;

        /// <summary>
        /// Null, empty or non-numeric text gives 0, which cannot be told apart from a literal "0".
        /// int.TryParse here uses the current culture.
        /// </summary>
        internal static int ParseInt(string s)
        {
            int v;
            if (int.TryParse(s, out v))
                return v;
            return 0;
        }

        /// Slots from the HSLink blocks of an .xgwx XML.
        public static Slot[] parseHsLinkSlotsFromXml(string xml)
        {
            // Null or empty XML returns an empty array without reaching parseHsLinkSlotsCore.
            if (string.IsNullOrEmpty(xml))
                return Array.Empty<Slot>();
            return parseHsLinkSlotsCore(xml);
        }

        // Module name to point count:
        // 1) <N>point...
        // 2) <N>Axis...
        // 3) EN<N>_ / EN<N>-
        // 4) catalog lookup

        internal static Regex pointCountRx => XgkPatterns.PointCountRegex;

        internal static Regex axisCountRx => XgkPatterns.AxisCountRegex;

        internal static Regex enExplicitPtRx => XgkPatterns.PtCountRegex;

        /// Point count from known module model names, then the catalog.
        internal static FSharpOption<int> tryLookupCatalogPointCount(string name)
        {
            // Trimming and upper-casing make the match case-insensitive. Whitespace-only names
            // give None.
            string u = string.IsNullOrWhiteSpace(name) ? "" : name.Trim().ToUpperInvariant();
            if (string.Equals(u, ""))
                return null;
            // These are substring tests run before the catalog, so any name containing one of
            // these model codes takes the fixed count, even when the catalog lists it differently.
            if (u.Contains("XGI-D21") || u.Contains("XGI-A21"))
                return FSharpOption<int>.Some(8);
            if (u.Contains("XGI-D22") || u.Contains("XGI-A12") || u.Contains("XGI-A22"))
                return FSharpOption<int>.Some(16);
            if (u.Contains("XGI-D24"))
                return FSharpOption<int>.Some(32);
            if (u.Contains("XGI-D28"))
                return FSharpOption<int>.Some(64);
            return tryLookupCatalog(u);
        }

        private static FSharpOption<int> tryMatchCount(Regex rx, string name)
        {
            // Only the first match is used, and only its capture group 1. A capture that does not
            // parse as an int gives None, so the caller moves on to the next pattern.
            Match m = rx.Match(name);
            int v;
            if (m.Success && int.TryParse(m.Groups[1].ValueSpan, out v))
                return FSharpOption<int>.Some(v);
            return null;
        }

        internal static FSharpOption<int> ResolvePointCount(string name)
        {
            // The first pattern that yields a count wins: point count, then axis count, then the
            // EN form, then the fixed models and catalog.
            FSharpOption<int> r = tryMatchCount(pointCountRx, name);
            if (r != null)
                return r;
            r = tryMatchCount(axisCountRx, name);
            if (r != null)
                return r;
            r = tryMatchCount(enExplicitPtRx, name);
            if (r != null)
                return r;
            return tryLookupCatalogPointCount(name);
        }

        public static FSharpOption<int> parsePointCount(string name)
        {
            // This guard matters because Regex.Match throws on a null input.
            if (string.IsNullOrEmpty(name))
                return null;
            return ResolvePointCount(name);
        }

        /// Slots from a PLC XML file (.Xml/.xml/.xgwx) next to the PLC path.
        public static FSharpList<Slot> tryLoadFromPlcXml(string plcPath, List<string> warnings)
        {
            if (string.IsNullOrEmpty(plcPath))
                return FSharpList<Slot>.Empty;
            string dir = Path.GetDirectoryName(plcPath);
            string baseName = Path.GetFileNameWithoutExtension(plcPath);
            string ext = Path.GetExtension(plcPath);
            // Candidates are probed in insertion order: the PLC path itself, then basename files,
            // then the shared xgk files.
            List<string> candidates = new List<string>();
            // plcPath itself when it already is an XML spec.
            if (ext.Equals(".xml", StringComparison.OrdinalIgnoreCase)
                || ext.Equals(".xgwx", StringComparison.OrdinalIgnoreCase))
                candidates.Add(plcPath);
            candidates.Add(Path.Combine(dir, baseName + ".Xml"));
            candidates.Add(Path.Combine(dir, baseName + ".xml"));
            candidates.Add(Path.Combine(dir, baseName + ".xgwx"));
            candidates.Add(Path.Combine(dir, "xgk.Xml"));
            candidates.Add(Path.Combine(dir, "xgk.xml"));
            candidates.Add(Path.Combine(dir, "xgk.xgwx"));

            // Distinct drops repeated strings, for example when plcPath "d/line.xml" is both the
            // first candidate and basename + ".xml". ".Xml" and ".xml" differ as strings, so both
            // are still probed.
            foreach (string p in candidates.Distinct())
            {
                // When no XML can be read from this candidate, it is skipped and any warnings stay
                // in the list.
                FSharpOption<string> xml = XgwxModuleParser.tryReadXmlWithWarnings(p, warnings);
                if (xml == null)
                    continue;
                // Direct I/O slots first, then HSLink slots.
                Slot[] hsSlots = parseHsLinkSlotsFromXml(xml.Value);
                // Only the slot list of the result is kept here, and the diagnostics are dropped.
                FSharpList<Slot> directIoList = parseDirectIoSlotsWithDiagnostics(xml.Value).Item1;
                // The first file that yields any slot wins. A readable file with no slots falls
                // through to the next candidate.
                FSharpList<Slot> combined = ListModule.OfSeq(directIoList.Concat(hsSlots));
                if (!combined.IsEmpty)
                    return combined;
            }
            return FSharpList<Slot>.Empty;
        }

        /// Production default slots.
        public static FSharpList<Slot> defaultSlots => XgkPatterns.Slots;

        /// Kind of the first slot whose P range holds the bit (Input->Observe, Output/Mixed->Command);
        /// None when no slot holds it.
        public static FSharpOption<BitKind> lookupKind(FSharpList<Slot> slots, string bit)
        {
            // Slots are tested in list order, so when ranges overlap the earlier slot decides. An
            // empty list, or a bit that fails to parse, gives None.
            foreach (Slot slot in slots)
            {
                if (inRange(slot, bit))
                    return FSharpOption<BitKind>.Some(directionToBitKind(slot.direction));
            }
            return null;
        }

        /// <summary>
        /// A closed three-case value in which Input, Output and Mixed are held as tags 0, 1 and 2.
        /// Equality, hashing and ordering all use only the tag.
        /// </summary>
        [Serializable]
        public sealed class Direction : IEquatable<Direction>, IStructuralEquatable, IComparable<Direction>, IComparable, IStructuralComparable
        {
            internal readonly int _tag;

            /// <summary>
            /// The constructor is internal, and equality compares tags rather than references, so a
            /// separately built Direction with the same tag equals the shared instance.
            /// </summary>
            internal Direction(int tag)
            {
                _tag = tag;
            }

            public static Direction Input { get; } = new Direction(0);

            public bool IsInput => Tag == 0;

            public static Direction Output { get; } = new Direction(1);

            public bool IsOutput => Tag == 1;

            public static Direction Mixed { get; } = new Direction(2);

            public bool IsMixed => Tag == 2;

            public int Tag => _tag;

            public override string ToString()
            {
                switch (_tag)
                {
                    case 0:
                        return "Input";
                    case 1:
                        return "Output";
                    default:
                        return "Mixed";
                }
            }

            /// <summary>
            /// Orders Input &lt; Output &lt; Mixed by tag difference, and any Direction sorts after
            /// null.
            /// </summary>
            public int CompareTo(Direction obj)
            {
                if (obj == null)
                    return 1;
                return _tag - obj._tag;
            }

            /// <summary>
            /// A non-Direction argument throws InvalidCastException. A null argument casts to null
            /// and returns 1.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((Direction)obj);
            }

            /// <summary>
            /// The comparer is ignored and tag order is used.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                return CompareTo((Direction)obj);
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                return _tag;
            }

            /// <summary>
            /// Returning the tag keeps the hash consistent with Equals.
            /// </summary>
            public override int GetHashCode()
            {
                return _tag;
            }

            public bool Equals(Direction obj, IEqualityComparer comp)
            {
                return Equals(obj);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                return obj is Direction other && Equals(other);
            }

            public bool Equals(Direction obj)
            {
                return obj != null && _tag == obj._tag;
            }

            public override bool Equals(object obj)
            {
                return obj is Direction other && Equals(other);
            }
        }

        /// <summary>
        /// One rack slot with its number, module name, direction, P address bounds and description.
        /// The shown code sets the fields only in the constructor, which stores the bounds as given
        /// without checking them.
        /// </summary>
        [Serializable]
        public sealed class Slot : IEquatable<Slot>, IStructuralEquatable, IComparable<Slot>, IComparable, IStructuralComparable
        {
            internal int slotNumber;
            internal string moduleName;
            internal XgkSlotConfig.Direction direction;
            internal string addressStart;
            internal string addressEnd;
            internal string description;

            public Slot(int slot, string module, XgkSlotConfig.Direction direction, string addressStart, string addressEnd, string description)
            {
                slotNumber = slot;
                moduleName = module;
                this.direction = direction;
                this.addressStart = addressStart;
                this.addressEnd = addressEnd;
                this.description = description;
            }

            public int SlotNumber => slotNumber;

            public string Module => moduleName;

            public XgkSlotConfig.Direction Direction => direction;

            public string AddressStart => addressStart;

            public string AddressEnd => addressEnd;

            public string Description => description;

            /// <summary>
            /// Renders the fields on separate lines, with the strings quoted.
            /// </summary>
            public override string ToString()
            {
                return "{ Slot = " + slotNumber
                    + "\n  Module = \"" + moduleName + "\""
                    + "\n  Direction = " + direction
                    + "\n  AddressStart = \"" + addressStart + "\""
                    + "\n  AddressEnd = \"" + addressEnd + "\""
                    + "\n  Description = \"" + description + "\" }";
            }

            /// <summary>
            /// Compares field by field in declaration order, with strings compared ordinally. The
            /// first difference decides, so slot number sorts first.
            /// </summary>
            public int CompareTo(Slot obj)
            {
                if (obj == null)
                    return 1;
                int c = slotNumber.CompareTo(obj.slotNumber);
                if (c != 0)
                    return c;
                c = string.CompareOrdinal(moduleName, obj.moduleName);
                if (c != 0)
                    return c;
                c = direction.CompareTo(obj.direction);
                if (c != 0)
                    return c;
                c = string.CompareOrdinal(addressStart, obj.addressStart);
                if (c != 0)
                    return c;
                c = string.CompareOrdinal(addressEnd, obj.addressEnd);
                if (c != 0)
                    return c;
                return string.CompareOrdinal(description, obj.description);
            }

            public int CompareTo(object obj)
            {
                return CompareTo((Slot)obj);
            }

            public int CompareTo(object obj, IComparer comp)
            {
                return CompareTo((Slot)obj);
            }

            /// <summary>
            /// Shifts the accumulator left by 6 and right by 2, then adds the value and the
            /// constant. In the default unchecked context any overflow wraps.
            /// </summary>
            private static int Mix(int acc, int value)
            {
                return -1640531527 + (value + ((acc << 6) + (acc >> 2)));
            }

            public int GetHashCode(IEqualityComparer comp)
            {
                // Fields are mixed in reverse declaration order, and a null string contributes 0.
                // Equal slots therefore hash equally.
                int h = 0;
                h = Mix(h, description == null ? 0 : description.GetHashCode());
                h = Mix(h, addressEnd == null ? 0 : addressEnd.GetHashCode());
                h = Mix(h, addressStart == null ? 0 : addressStart.GetHashCode());
                h = Mix(h, direction.GetHashCode(comp));
                h = Mix(h, moduleName == null ? 0 : moduleName.GetHashCode());
                h = Mix(h, slotNumber);
                return h;
            }

            public override int GetHashCode()
            {
                // The comparer passed here is not used by the overload it calls.
                return GetHashCode(EqualityComparer<object>.Default);
            }

            public bool Equals(Slot obj, IEqualityComparer comp)
            {
                return Equals(obj);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                return obj is Slot other && Equals(other);
            }

            public bool Equals(Slot obj)
            {
                // All six fields must match, and strings compare ordinally, consistent with
                // CompareTo returning 0 and with GetHashCode.
                return obj != null
                    && slotNumber == obj.slotNumber
                    && string.Equals(moduleName, obj.moduleName)
                    && direction.Equals(obj.direction)
                    && string.Equals(addressStart, obj.addressStart)
                    && string.Equals(addressEnd, obj.addressEnd)
                    && string.Equals(description, obj.description);
            }

            public override bool Equals(object obj)
            {
                return obj is Slot other && Equals(other);
            }
        }
    }
}
