/*
 * Builds a map from (base number, slot number) to module records by reading a PLC project file
 * that is either plain XML or a `.xgwx` container. `parseFileCore` checks the path, extension and
 * size, then reads the bytes. It passes them through `tryExtractXml` and `parseModulesFromXml`,
 * and reports any module whose kind is Unknown. The byte-level helpers cover several ways of
 * reading raw bytes: honouring byte-order marks, recognising a plain XML prologue, and scanning
 * for a gzip header. Oversize files and failures are recorded in a caller-supplied warnings list
 * and yield an empty map or None instead of an exception. `tryLookup` and `kindToBitKind` then let
 * callers resolve one slot and translate its module kind into a `BitKind`.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse.Classifier;

/// <summary>
/// xgwx Typed=Unknown 을 보완하기 위한 슬롯 → 모듈 매핑 파서.
///
/// .xgwx 는 GZIP 압축된 XGI 프로젝트 XML 을 담고 있고, .xml 은 그대로 읽는다.
/// 결과는 (BaseNo, Slot) → 모듈 정보 맵이다.
/// </summary>
[RequireQualifiedAccess]
public static partial class XgwxModuleParser {

    /// <summary>
    /// 100 * 1024 * 1024 = 104,857,600 bytes. Both file entry points compare `FileInfo.Length`
    /// against this before calling `ReadAllBytes`, so an oversize file is never loaded into memory.
    /// </summary>
    internal const int MaxXgwxSlotMapBytes = 100 * 1024 * 1024;

    /// <summary>
    /// Picks a text decoding from the leading bytes. A big-endian UTF-16 mark or a UTF-8 mark is
    /// honoured, and the mark bytes are skipped so they do not end up in the string. Without a
    /// mark, the buffer is decoded as UTF-8 only if its start looks like XML. Otherwise the result
    /// is an empty string, which the caller's XML checks then reject.
    /// </summary>
    internal static string DecodeXmlBytes(byte[] data, Unit unitVar) {
        if (data.Length >= 2 && data[0] == 0xFE && data[1] == 0xFF) {
            return Encoding.BigEndianUnicode.GetString(data, 2, data.Length - 2);
        } else if (data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF) {
            return Encoding.UTF8.GetString(data, 3, data.Length - 3);
        } else {
            // The probe covers at most the first 512 bytes: a 100-byte buffer probes all 100
            // bytes, and a 5,000-byte buffer probes only 512.
            int probeLength;
            if (data.Length < 512) {
                probeLength = data.Length;
            } else {
                probeLength = 512;
            }
            // ASCII is enough for the probe because both markers are ASCII. `TrimStart` lets
            // leading whitespace or newlines before the prologue still match.
            string head = Encoding.ASCII.GetString(data, 0, probeLength).TrimStart();
            if (head.StartsWith("<?xml", StringComparison.OrdinalIgnoreCase) || head.StartsWith("<Project", StringComparison.OrdinalIgnoreCase)) {
                // The whole buffer is decoded, not just the probe, so the returned text is the
                // complete document.
                return Encoding.UTF8.GetString(data);
            } else {
                return "";
            }
        }
    }

    /// <summary>
    /// Returns the document text when the bytes already hold uncompressed project XML, and None
    /// (null) otherwise. Buffers that are null or shorter than 8 bytes are rejected before any
    /// decoding. Any decoding exception is swallowed and also yields None, so this check can be
    /// attempted on arbitrary bytes.
    /// </summary>
    internal static FSharpOption<string> tryDecodePlainXml(byte[] data) {
        if (data == null || data.Length < 8) {
            return null;
        }
        FSharpOption<string> result;
        try {
            string text;
            // The little-endian UTF-16 mark is handled here rather than in `DecodeXmlBytes`, which
            // only knows the big-endian and UTF-8 marks.
            if (data.Length >= 2 && data[0] == 0xFF && data[1] == 0xFE) {
                text = Encoding.Unicode.GetString(data, 2, data.Length - 2);
            } else {
                text = DecodeXmlBytes(data, null);
            }
            string trimmed = text.TrimStart();
            // The third test accepts text whose `<Project` element appears anywhere, even after
            // leading junk that defeats the `StartsWith` checks.
            if (trimmed.StartsWith("<?xml", StringComparison.OrdinalIgnoreCase) || trimmed.StartsWith("<Project", StringComparison.OrdinalIgnoreCase) || text.Contains("<Project", StringComparison.OrdinalIgnoreCase)) {
                // Everything before the first `<` is cut off. For example, text that begins with
                // three stray characters and then `<?xml` gives start = 3, and the substring
                // begins at `<?xml`. A start of 0 keeps the text unchanged. A start of -1 cannot
                // occur here, because every accepted branch has already seen a `<`.
                int start = text.IndexOf('<');
                string xml;
                if (start > 0) {
                    xml = text.Substring(start);
                } else {
                    xml = text;
                }
                result = FSharpOption<string>.Some(xml);
            } else {
                result = null;
            }
        } catch (Exception) {
            result = null;
        }
        return result;
    }

    /// <summary>
    /// Scans forward from `startIdx` for the three bytes 1F 8B 08, which are the gzip magic number
    /// followed by the deflate method byte. It returns the offset of the first match, or -1. A
    /// negative `startIdx` is clamped to 0. Because callers pass a start index, they can resume the
    /// search after a previous hit.
    /// </summary>
    internal static int findGzipStartFrom(byte[] data, int startIdx) {
        int found = -1;
        int index;
        if (0 < startIdx) {
            index = startIdx;
        } else {
            index = 0;
        }
        // Stopping at `Length - 2` keeps `index + 2` inside the array. Arrays shorter than 3 bytes
        // never enter the loop and give -1. For bytes 00 1F 8B 08 with start 0, the scan returns
        // 1.
        while ((found < 0) && (index < data.Length - 2)) {
            if (data[index] == 0x1F && data[index + 1] == 0x8B && data[index + 2] == 0x08) {
                found = index;
            }
            index = index + 1;
        }
        return found;
    }

    /// <summary>
    /// This accessor and the three below forward to shared regex instances in `XmlPatterns`, so
    /// this class never builds its own patterns.
    /// </summary>
    internal static Regex moduleRx {
        get {
            return XmlPatterns.ModuleTagRx;
        }
    }

    internal static Regex baseRx {
        get {
            return XmlPatterns.BaseAttrRx;
        }
    }

    internal static Regex slotRx {
        get {
            return XmlPatterns.SlotAttrRx;
        }
    }

    internal static Regex nameRx {
        get {
            return XmlPatterns.NameAttrRx;
        }
    }

    /// <summary>
    /// 슬롯에 장착된 모듈의 분류 (입력 카드 / 출력 카드 / 특수 / 혼합 / 통신 / 미분류).
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.SumType)]
    public sealed class ModuleKind : IEquatable<ModuleKind>, IStructuralEquatable, IComparable<ModuleKind>, IComparable, IStructuralComparable {
        /// <summary>
        /// Selects which of the six cases an instance is, from 0 (InputCard) to 5 (Unknown).
        /// Equality, hashing and ordering all use this tag alone.
        /// </summary>
        internal readonly int _tag;

        /// <summary>
        /// The six cases are singletons created once, and the public case properties always return
        /// these shared instances.
        /// </summary>
        internal static readonly ModuleKind _unique_InputCard = new ModuleKind(0);

        internal static readonly ModuleKind _unique_OutputCard = new ModuleKind(1);

        internal static readonly ModuleKind _unique_Special = new ModuleKind(2);

        internal static readonly ModuleKind _unique_Mixed = new ModuleKind(3);

        internal static readonly ModuleKind _unique_Comm = new ModuleKind(4);

        internal static readonly ModuleKind _unique_Unknown = new ModuleKind(5);

        /// <summary>
        /// Internal, so code outside the assembly can only obtain the six predefined cases.
        /// </summary>
        internal ModuleKind(int _tag) {
            this._tag = _tag;
        }

        public static ModuleKind InputCard {
            [CompilationMapping(SourceConstructFlags.UnionCase, 0)]
            get {
                return _unique_InputCard;
            }
        }

        public bool IsInputCard {
            get {
                return Tag == 0;
            }
        }

        public static ModuleKind OutputCard {
            [CompilationMapping(SourceConstructFlags.UnionCase, 1)]
            get {
                return _unique_OutputCard;
            }
        }

        public bool IsOutputCard {
            get {
                return Tag == 1;
            }
        }

        public static ModuleKind Special {
            [CompilationMapping(SourceConstructFlags.UnionCase, 2)]
            get {
                return _unique_Special;
            }
        }

        public bool IsSpecial {
            get {
                return Tag == 2;
            }
        }

        public static ModuleKind Mixed {
            [CompilationMapping(SourceConstructFlags.UnionCase, 3)]
            get {
                return _unique_Mixed;
            }
        }

        public bool IsMixed {
            get {
                return Tag == 3;
            }
        }

        public static ModuleKind Comm {
            [CompilationMapping(SourceConstructFlags.UnionCase, 4)]
            get {
                return _unique_Comm;
            }
        }

        public bool IsComm {
            get {
                return Tag == 4;
            }
        }

        public static ModuleKind Unknown {
            [CompilationMapping(SourceConstructFlags.UnionCase, 5)]
            get {
                return _unique_Unknown;
            }
        }

        public bool IsUnknown {
            get {
                return Tag == 5;
            }
        }

        public int Tag {
            get {
                return _tag;
            }
        }

        /// <summary>
        /// Formats through the F# `%+A` printer, giving the case name as text.
        /// </summary>
        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ModuleKind, string>>(new PrintfFormat<FSharpFunc<ModuleKind, string>, Unit, string, string, ModuleKind>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by tag difference, so cases sort in declaration order. InputCard against Unknown
        /// gives 0 - 5 = -5. Any instance ranks above null, which gives 1.
        /// </summary>
        public int CompareTo(ModuleKind obj) {
            if (obj != null) {
                int thisTag = _tag;
                int otherTag = obj._tag;
                if (thisTag == otherTag) {
                    return 0;
                } else {
                    return thisTag - otherTag;
                }
            } else {
                return 1;
            }
        }

        public int CompareTo(object obj) {
            return CompareTo((ModuleKind)obj);
        }

        /// <summary>
        /// The comparer argument is not consulted, because a tag has nothing nested that needs
        /// comparing.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            ModuleKind other = (ModuleKind)obj;
            if (other != null) {
                int thisTag = _tag;
                int otherTag = other._tag;
                if (thisTag == otherTag) {
                    return 0;
                } else {
                    return thisTag - otherTag;
                }
            } else {
                return 1;
            }
        }

        /// <summary>
        /// The tag itself is the hash, so two equal cases always hash alike.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            return _tag;
        }

        public sealed override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        public bool Equals(ModuleKind obj, IEqualityComparer comp) {
            if (obj != null) {
                return _tag == obj._tag;
            } else {
                return false;
            }
        }

        public bool Equals(object obj, IEqualityComparer comp) {
            ModuleKind other = obj as ModuleKind;
            if (other != null) {
                return Equals(other, comp);
            } else {
                return false;
            }
        }

        public bool Equals(ModuleKind obj) {
            if (obj != null) {
                return _tag == obj._tag;
            } else {
                return false;
            }
        }

        public sealed override bool Equals(object obj) {
            ModuleKind other = obj as ModuleKind;
            if (other != null) {
                return Equals(other);
            } else {
                return false;
            }
        }
    }

    /// <summary>
    /// 슬롯 매핑 한 건 = 한 슬롯이 사용하는 모듈 정보.
    /// </summary>
    [Serializable]
    [CompilationMapping(SourceConstructFlags.RecordType)]
    public sealed class ModuleInfo : IEquatable<ModuleInfo>, IStructuralEquatable, IComparable<ModuleInfo>, IComparable, IStructuralComparable {
        /// <summary>
        /// The four fields are set once in the constructor and exposed read-only through `Base`,
        /// `Slot`, `Name` and `Kind`.
        /// </summary>
        internal int baseNumber;

        internal int slotNumber;

        internal string moduleName;

        internal ModuleKind moduleKind;

        [CompilationMapping(SourceConstructFlags.Field, 0)]
        public int Base {
            get {
                return baseNumber;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 1)]
        public int Slot {
            get {
                return slotNumber;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 2)]
        public string Name {
            get {
                return moduleName;
            }
        }

        [CompilationMapping(SourceConstructFlags.Field, 3)]
        public ModuleKind Kind {
            get {
                return moduleKind;
            }
        }

        public ModuleInfo(int @base, int slot, string name, ModuleKind kind) {
            baseNumber = @base;
            slotNumber = slot;
            moduleName = name;
            moduleKind = kind;
        }

        public override string ToString() {
            return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<ModuleInfo, string>>(new PrintfFormat<FSharpFunc<ModuleInfo, string>, Unit, string, string, ModuleInfo>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Compares field by field: base, then slot, then name by ordinal comparison, then kind by
        /// tag. So a record at base 0, slot 3 sorts before one at base 1, slot 0, whatever their
        /// names. A null argument ranks below this instance.
        /// </summary>
        public int CompareTo(ModuleInfo obj) {
            if (obj == null) {
                return 1;
            }
            int result = baseNumber.CompareTo(obj.baseNumber);
            if (result != 0) {
                return result;
            }
            result = slotNumber.CompareTo(obj.slotNumber);
            if (result != 0) {
                return result;
            }
            result = string.CompareOrdinal(moduleName, obj.moduleName);
            if (result != 0) {
                return result;
            }
            return moduleKind.CompareTo((object)obj.moduleKind, LanguagePrimitives.GenericComparer);
        }

        public int CompareTo(object obj) {
            return CompareTo((ModuleInfo)obj);
        }

        /// <summary>
        /// Same ordering as the typed overload, except that the supplied comparer is passed on to
        /// the kind comparison.
        /// </summary>
        public int CompareTo(object obj, IComparer comp) {
            ModuleInfo other = (ModuleInfo)obj;
            if (other == null) {
                return 1;
            }
            int result = baseNumber.CompareTo(other.baseNumber);
            if (result != 0) {
                return result;
            }
            result = slotNumber.CompareTo(other.slotNumber);
            if (result != 0) {
                return result;
            }
            result = string.CompareOrdinal(moduleName, other.moduleName);
            if (result != 0) {
                return result;
            }
            return moduleKind.CompareTo((object)other.moduleKind, comp);
        }

        /// <summary>
        /// Folds the fields in reverse order (kind, name, slot, then base), mixing the running hash
        /// with shifts before adding each field's value. A null name contributes 0, so a record
        /// with no name still hashes.
        /// </summary>
        public int GetHashCode(IEqualityComparer comp) {
            int hash = 0;
            hash = -1640531527 + (moduleKind.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
            int nameHash;
            if (moduleName == null) {
                nameHash = 0;
            } else {
                nameHash = moduleName.GetHashCode();
            }
            hash = -1640531527 + (nameHash + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (slotNumber + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (baseNumber + ((hash << 6) + (hash >> 2)));
            return hash;
        }

        public sealed override int GetHashCode() {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Equal only when base, slot, name (ordinal, with null matching null) and kind all match.
        /// The nested branches stop at the first field that differs.
        /// </summary>
        public bool Equals(ModuleInfo obj, IEqualityComparer comp) {
            if (obj != null) {
                if (baseNumber == obj.baseNumber) {
                    if (slotNumber == obj.slotNumber) {
                        if (string.Equals(moduleName, obj.moduleName)) {
                            return moduleKind.Equals(obj.moduleKind, comp);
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

        public bool Equals(object obj, IEqualityComparer comp) {
            ModuleInfo other = obj as ModuleInfo;
            if (other != null) {
                return Equals(other, comp);
            } else {
                return false;
            }
        }

        public bool Equals(ModuleInfo obj) {
            if (obj != null) {
                if (baseNumber == obj.baseNumber) {
                    if (slotNumber == obj.slotNumber) {
                        if (string.Equals(moduleName, obj.moduleName)) {
                            return moduleKind.Equals(obj.moduleKind);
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

        public sealed override bool Equals(object obj) {
            ModuleInfo other = obj as ModuleInfo;
            if (other != null) {
                return Equals(other);
            } else {
                return false;
            }
        }
    }

    /// <summary>
    /// Returns a fresh, possibly empty, slot map and never throws for the cases it checks. A
    /// missing path, an extension other than `.xgwx` or `.xml`, and an oversize file each return an
    /// empty map before any read. Only the size case adds a warning.
    /// </summary>
    internal static Dictionary<ValueTuple<int, int>, ModuleInfo> parseFileCore(string path, List<string> warnings) {
        if (string.IsNullOrEmpty(path) || !File.Exists(path)) {
            return new Dictionary<ValueTuple<int, int>, ModuleInfo>();
        }
        string extension = Path.GetExtension(path);
        if (!extension.Equals(".xgwx", StringComparison.OrdinalIgnoreCase) && !extension.Equals(".xml", StringComparison.OrdinalIgnoreCase)) {
            return new Dictionary<ValueTuple<int, int>, ModuleInfo>();
        }
        long length = new FileInfo(path).Length;
        if (length > MaxXgwxSlotMapBytes) {
            // Megabytes are computed by integer division, so a 150 MB file is reported as 150.
            // Fractions are dropped.
            warnings.Add($"[XgwxModuleParser] xgwx 파일이 너무 큽니다 ({length / 1024L / 1024L} MB > 100 MB) \u2014 슬롯맵 건너뜀");
            return new Dictionary<ValueTuple<int, int>, ModuleInfo>();
        }
        Dictionary<ValueTuple<int, int>, ModuleInfo> result;
        try {
            byte[] bytes = File.ReadAllBytes(path);
            // When extraction yields None, the code falls through to an empty map instead of
            // failing. The Unknown scan below then finds nothing.
            FSharpOption<string> xml = tryExtractXml(bytes, warnings);
            Dictionary<ValueTuple<int, int>, ModuleInfo> slotMap;
            if (xml != null) {
                slotMap = parseModulesFromXml(xml.Value);
            } else {
                slotMap = new Dictionary<ValueTuple<int, int>, ModuleInfo>();
            }
            // A set, so a module name that appears in several Unknown slots is listed only once in
            // the warning.
            HashSet<string> unknownNames = new HashSet<string>(slotMap.Count);
            foreach (KeyValuePair<ValueTuple<int, int>, ModuleInfo> entry in slotMap) {
                if (entry.Value.moduleKind.Equals(ModuleKind.Unknown, LanguagePrimitives.GenericEqualityComparer)) {
                    unknownNames.Add(entry.Value.moduleName);
                }
            }
            string joined = string.Join(", ", unknownNames);
            // An empty join means no Unknown modules were found, and no warning is added in that
            // case.
            if (!string.Equals(joined, "")) {
                warnings.Add("[XgwxModuleParser] Unknown modules in " + Path.GetFileName(path) + ": " + joined);
            }
            result = slotMap;
        } catch (Exception ex) {
            warnings.Add("[XgwxModuleParser] 파싱 실패: " + path + " \u2014 " + ex.Message);
            result = new Dictionary<ValueTuple<int, int>, ModuleInfo>();
        }
        return result;
    }

    /// <summary>
    /// .xml 은 UTF-8 텍스트로 읽고, 그 밖의 파일(.xgwx)은 본문에서 Project XML 을 추출해 돌려준다.
    /// 파일이 없거나, 100 MB 를 넘거나, 읽기에 실패하면 None (크기 초과·실패는 warnings 에 남긴다).
    /// </summary>
    public static FSharpOption<string> tryReadXmlWithWarnings(string path, List<string> warnings) {
        // A missing file returns None without a warning. Only the size and read-failure cases
        // leave warnings.
        if (string.IsNullOrEmpty(path) || !File.Exists(path)) {
            return null;
        }
        long length = new FileInfo(path).Length;
        if (length > MaxXgwxSlotMapBytes) {
            warnings.Add($"[XgwxModuleParser] xml/xgwx 파일이 너무 큽니다 ({length / 1024L / 1024L} MB > 100 MB) \u2014 건너뜀");
            return null;
        }
        FSharpOption<string> result;
        try {
            // Unlike `parseFileCore`, this method does not reject other extensions. Anything not
            // ending in `.xml`, compared case-insensitively, goes through `tryExtractXml`.
            string extension = Path.GetExtension(path);
            if (extension.Equals(".xml", StringComparison.OrdinalIgnoreCase)) {
                // A `.xml` file is taken as UTF-8 text as it stands, with no check that it
                // actually contains project XML.
                result = FSharpOption<string>.Some(File.ReadAllText(path, Encoding.UTF8));
            } else {
                result = tryExtractXml(File.ReadAllBytes(path), warnings);
            }
        } catch (Exception ex) {
            warnings.Add("[XgwxModuleParser] 파일 읽기 실패: " + path + " \u2014 " + ex.Message);
            result = null;
        }
        return result;
    }

    /// <summary>
    /// 슬롯 맵에서 (baseN, slot) 을 찾아 ModuleInfo option 으로 돌려준다.
    /// </summary>
    public static FSharpOption<ModuleInfo> tryLookup(Dictionary<ValueTuple<int, int>, ModuleInfo> slotMap, int baseN, int slot) {
        ModuleInfo info = null;
        // The key is the (base, slot) tuple, matching how the slot map is keyed. A miss returns
        // None (null) rather than throwing.
        if (slotMap.TryGetValue(new ValueTuple<int, int>(baseN, slot), out info)) {
            return FSharpOption<ModuleInfo>.Some(info);
        } else {
            return null;
        }
    }

    /// <summary>
    /// xgwx 슬롯-모듈 분류(ModuleKind) → BitKind 번역.
    /// 입력 카드 → Observe, 출력 카드·특수 모듈 → Command, 통신 모듈 → Memory,
    /// 혼합·미분류는 판별할 수 없으므로 None.
    /// </summary>
    public static FSharpOption<BitKind> kindToBitKind(ModuleKind k) {
        // Output cards and special modules both map to `Command`. Mixed and Unknown reach the
        // final branch and return None, so callers must handle the no-answer case.
        if (k.IsInputCard) {
            return FSharpOption<BitKind>.Some(BitKind.Observe);
        } else if (k.IsOutputCard) {
            return FSharpOption<BitKind>.Some(BitKind.Command);
        } else if (k.IsSpecial) {
            return FSharpOption<BitKind>.Some(BitKind.Command);
        } else if (k.IsComm) {
            return FSharpOption<BitKind>.Some(BitKind.Memory);
        } else {
            return null;
        }
    }
}
