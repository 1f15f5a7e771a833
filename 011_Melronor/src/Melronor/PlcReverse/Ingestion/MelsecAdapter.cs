/*
 * Reads PLC project files and turns them into one parse result: tags, program units, rungs of
 * IlInstruction, warnings and an undetermined count. parseFile checks that the file exists and is
 * not too large, then uses its first bytes to pick a route. A ZIP goes to parseGx3Zip, a 7z is
 * extracted into a temp folder and parsed through parseExtractedFolder, and a compound file goes
 * to GxwParser. Ladder block text is decoded with the PatternCatalog regexes; device codes and
 * label addresses are mapped to prefixes and IoKind values. Small FSharpFunc subclasses act as
 * predicates, selectors and comparers over LadderDslCell records, and the public *Test methods
 * expose the internal steps.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Text.RegularExpressions;
using Melronor.PlcReverse;
using Microsoft.Data.Sqlite;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Patterns;

namespace Melronor.PlcReverse.Ingestion
{
    public static partial class MelsecAdapter
    {
        /// <summary>
        /// Each regex, set and array below is an expression-bodied alias, so every access reads the
        /// PatternCatalog member again. This class keeps no pattern state of its own; changing a
        /// pattern means changing PatternCatalog.
        /// </summary>
        internal static Regex rxOpCode => PatternCatalog.OperatorPattern;

        internal static Regex rxArgAddr => PatternCatalog.AddressValuePattern;

        internal static Regex rxLadderElement => PatternCatalog.ExpressionPattern;

        internal static Regex rxCtMode => PatternCatalog.ConstTypePattern;

        internal static Regex rxDeviceArg => PatternCatalog.NullAddressPattern;

        internal static Regex rxDeviceArgAny => PatternCatalog.DataEntryPattern;

        internal static Regex rxLabelArg => PatternCatalog.IdentifierNullPattern;

        internal static Regex rxLidToken => PatternCatalog.LogicalIdPattern;

        /// <summary>
        /// IsStructuredTagName uses this set to reject names that are exactly a known device
        /// prefix.
        /// </summary>
        internal static HashSet<string> knownDevicePrefixes => PatternCatalog.MelsecDeviceSet;

        internal static HashSet<string> KnownTokens => PatternCatalog.CaseInsensitiveKeywords;

        internal static string[] KnownTokenArray => PatternCatalog.DeviceCodes;

        /// <summary>
        /// Upper bound, in bytes, on input size checked by parseFile: 524288000 / 1048576 = 500,
        /// which is the MB figure shown in the error message.
        /// </summary>
        internal static int MaxGx3Bytes => 524288000;

        /// <summary>
        /// Decides which archive entries are kept: any file ending in .db, plus Config.xml, both
        /// compared case-insensitively. For example, "Proj\Sub\LabelData.DB" gives true, and
        /// "a/!!Config.xml" gives false because only the exact name Config.xml passes.
        /// </summary>
        internal static bool shouldExtractEntry(string key)
        {
            // Backslashes become forward slashes first, so Path.GetFileName strips folder parts
            // from keys written with either separator, including on platforms where backslash is
            // not a separator.
            string str = Path.GetFileName(key.Replace('\\', '/'));
            if (Path.GetExtension(str).Equals(".db", StringComparison.OrdinalIgnoreCase))
                return true;
            return str.Equals("Config.xml", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// True only when outPath resolves to a location strictly inside baseDir. Both paths go
        /// through GetFullPath, so ".." segments are resolved before the prefix test: "out/../x"
        /// ends up outside "out" and fails.
        /// </summary>
        internal static bool isPathWithinBase(string baseDir, string outPath)
        {
            // Trimming any trailing separator and adding exactly one makes "C:\out" become
            // "C:\out\", so a sibling such as "C:\output\f" does not pass the prefix test. The
            // base folder itself also fails, because it lacks the trailing separator. The
            // comparison is ordinal, so it is case-sensitive.
            string basePrefix = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar.ToString();
            return Path.GetFullPath(outPath).StartsWith(basePrefix, StringComparison.Ordinal);
        }

        public static bool shouldExtractEntryTest(string key)
        {
            return shouldExtractEntry(key);
        }

        /// <summary>
        /// Case-sensitive substring test: any message containing one of the three phrases counts as
        /// an encryption or password failure; anything else gives false.
        /// </summary>
        public static bool isEncryptedMessageTest(string msg)
        {
            if (msg.Contains("Encrypted") || msg.Contains("Data Error") || msg.Contains("Wrong password"))
                return true;
            return false;
        }

        /// <summary>
        /// Repeats the isPathWithinBase logic inline rather than calling it, so the two must be
        /// edited together to stay in step.
        /// </summary>
        public static bool isPathWithinBaseTest(string baseDir, string outPath)
        {
            string basePrefix = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar.ToString();
            return Path.GetFullPath(outPath).StartsWith(basePrefix, StringComparison.Ordinal);
        }

        /// <summary>
        /// Maps a numeric device code to an address prefix and its IoKind. Several codes share a
        /// prefix: 1 and 6 give "M", 4 and 16 give "X", 12 and 32 give "D", 28 and 40 give "ZR".
        /// Only X is In and only Y is Out, apart from B and SB, which are also In.
        /// </summary>
        internal static Tuple<string, IoKind> devCodeToPrefix(int dev)
        {
            switch (dev)
            {
                case 1:
                    return new Tuple<string, IoKind>("M", IoKind.Memory);
                case 2:
                    return new Tuple<string, IoKind>("SM", IoKind.Memory);
                case 3:
                    return new Tuple<string, IoKind>("L", IoKind.Memory);
                case 4:
                    return new Tuple<string, IoKind>("X", IoKind.In);
                case 5:
                    return new Tuple<string, IoKind>("Y", IoKind.Out);
                case 6:
                    return new Tuple<string, IoKind>("M", IoKind.Memory);
                case 7:
                    return new Tuple<string, IoKind>("L", IoKind.Memory);
                case 8:
                    return new Tuple<string, IoKind>("F", IoKind.Memory);
                case 9:
                    return new Tuple<string, IoKind>("V", IoKind.Memory);
                case 10:
                    return new Tuple<string, IoKind>("B", IoKind.In);
                case 11:
                    return new Tuple<string, IoKind>("SB", IoKind.In);
                case 12:
                    return new Tuple<string, IoKind>("D", IoKind.Memory);
                case 13:
                    return new Tuple<string, IoKind>("W", IoKind.Memory);
                case 14:
                    return new Tuple<string, IoKind>("TS", IoKind.Memory);
                case 15:
                    return new Tuple<string, IoKind>("TC", IoKind.Memory);
                case 16:
                    return new Tuple<string, IoKind>("X", IoKind.In);
                case 17:
                    return new Tuple<string, IoKind>("Y", IoKind.Out);
                case 18:
                    return new Tuple<string, IoKind>("STC", IoKind.Memory);
                case 19:
                    return new Tuple<string, IoKind>("STN", IoKind.Memory);
                case 20:
                    return new Tuple<string, IoKind>("CS", IoKind.Memory);
                case 21:
                    return new Tuple<string, IoKind>("CC", IoKind.Memory);
                case 22:
                    return new Tuple<string, IoKind>("CN", IoKind.Memory);
                case 27:
                    return new Tuple<string, IoKind>("R", IoKind.Memory);
                case 28:
                    return new Tuple<string, IoKind>("ZR", IoKind.Memory);
                case 32:
                    return new Tuple<string, IoKind>("D", IoKind.Memory);
                case 33:
                    return new Tuple<string, IoKind>("SD", IoKind.Memory);
                case 35:
                    return new Tuple<string, IoKind>("SW", IoKind.Memory);
                case 36:
                    return new Tuple<string, IoKind>("LTS", IoKind.Memory);
                case 37:
                    return new Tuple<string, IoKind>("LTC", IoKind.Memory);
                case 40:
                    return new Tuple<string, IoKind>("ZR", IoKind.Memory);
                case 66:
                    return new Tuple<string, IoKind>("T", IoKind.Memory);
                // Any unlisted code still yields a value instead of failing: for example, 50
                // becomes ("DEV50", Memory), so callers always get a prefix string.
                default:
                    return new Tuple<string, IoKind>($"DEV{dev}", IoKind.Memory);
            }
        }

        /// <summary>
        /// Exact, case-sensitive match against six prefixes; lowercase "x" or a longer prefix such
        /// as "SM" returns false.
        /// </summary>
        internal static bool isHexAddressPrefix(string prefix)
        {
            if (string.Equals(prefix, "X") || string.Equals(prefix, "Y") || string.Equals(prefix, "B") || string.Equals(prefix, "W") || string.Equals(prefix, "SB") || string.Equals(prefix, "SW"))
                return true;
            return false;
        }

        /// <summary>
        /// Rewrites a label address by dropping its first two characters, stripping leading X/B/W
        /// letters, and re-rendering the number after the new prefix. Trace for "%IX12" with
        /// hexMode true: body "X12", core "12", number 12, result "XC". For "%MW100" with hexMode
        /// false: body "W100", core "100", result "M100".
        /// </summary>
        internal static string FormatDeviceAddress(string addr, string prefix, bool hexMode)
        {
            // Addresses of two characters or fewer give an empty body, which fails to parse, so
            // the original address is returned unchanged.
            int bodyLength = addr.Length - 2;
            string body = bodyLength <= 0 ? string.Empty : addr.Substring(2, bodyLength);
            // Only leading letters are trimmed, so a letter in the middle of the body still makes
            // the parse below fail.
            string core = body.TrimStart(new char[]
            {
                'X',
                'B',
                'W',
                'x',
                'b',
                'w'
            });
            // If the core is not a plain integer, for example "0.1" from "%QX0.1", the input
            // address is returned as it came in.
            if (long.TryParse(core, out long v2))
            {
                // The hex form uses uppercase digits with no padding, so 255 renders as "FF" and 0
                // as "0".
                string res;
                if (hexMode)
                {
                    res = v2.ToString("X");
                }
                else
                {
                    res = v2.ToString(null, CultureInfo.InvariantCulture);
                }
                return prefix + res;
            }
            return addr;
        }

        internal static string normalizeLabelAddr(string addr)
        {
            // Strings shorter than three characters, such as "%I", cannot hold a number after the
            // two-character prefix, so they are returned unchanged.
            if (addr.Length < 3)
            {
                return addr;
            }
            if (addr.StartsWith("%I", StringComparison.OrdinalIgnoreCase))
            {
                return FormatDeviceAddress(addr, "X", true);
            }
            if (addr.StartsWith("%Q", StringComparison.OrdinalIgnoreCase))
            {
                return FormatDeviceAddress(addr, "Y", true);
            }
            if (addr.StartsWith("%M", StringComparison.OrdinalIgnoreCase))
            {
                return FormatDeviceAddress(addr, "M", false);
            }
            if (addr.StartsWith("%D", StringComparison.OrdinalIgnoreCase))
            {
                return FormatDeviceAddress(addr, "D", false);
            }
            return addr;
        }

        /// <summary>
        /// Turns a raw SQLite column value into comment text: null and DBNull both give an empty
        /// string, and every other value goes to DecodeCommentBody. The warnings list is passed
        /// through so decoding problems are reported to the caller.
        /// </summary>
        public static string tryDecodeComment(object raw, List<string> warnings)
        {
            // Runs before the null check, so ensureProvider is called on every path, including the
            // empty-result path.
            AdapterCommon.ensureProvider();
            if (object.ReferenceEquals(raw, null) || raw is DBNull)
            {
                return "";
            }
            return DecodeCommentBody(raw, warnings);
        }

        /// <summary>
        /// Returns how many operands a function mnemonic takes, by exact, case-sensitive name. For
        /// example, "MOV" gives 2 and "ADD" gives 3. Names not in the table, and "NEXT", give 0.
        /// </summary>
        internal static int fnArityOf(string fn)
        {
            switch (fn)
            {
                case "INC": case "DEC": case "INCP": case "DECP": case "INCD": case "DECD": case "INCBCD": case "DECBCD":
                case "NEG": case "NEGP": case "DNEG": case "DNEGP": case "SWAP": case "SWAPP": case "DSWAP": case "DSWAPP":
                    return 1;
                case "MOV": case "MOVP": case "DMOV": case "DMOVP": case "CML": case "CMLP": case "XCH": case "XCHP": case "BIN": case "BINP":
                case "DBIN": case "DBINP": case "BCD": case "BCDP": case "DBCD": case "DBCDP": case "ZRST": case "ZRSTP":
                    return 2;
                case "BMOV": case "FMOV": case "FMOVP": case "ADD": case "ADDP": case "SUB": case "SUBP": case "MUL": case "MULP": case "DIV": case "DIVP":
                case "DADD": case "DADDP": case "DSUB": case "DSUBP": case "DMUL": case "DMULP": case "DDIV": case "DDIVP": case "WAND": case "WOR":
                case "WXOR": case "WANDP": case "WORP": case "WXORP": case "DECO": case "DECOP": case "ENCO": case "ENCOP": case "CMP": case "CMPP":
                case "DCMP": case "DCMPP":
                    return 3;
                case "ZCP": case "ZCPP": case "DZCP": case "DZCPP":
                    return 4;
                case "ALT": case "ALTP": case "SFT": case "SFTP":
                    return 1;
                case "FIFWP": case "FIFRP":
                    return 2;
                case "BKRST": case "BKRSTP":
                    return 2;
                case "FOR":
                    return 1;
                case "NEXT":
                    return 0;
                // An unknown mnemonic cannot be told apart from a zero-operand one, so
                // HasZeroArityPredicate is true for both.
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Tests whether t looks like an all-caps symbolic tag. The first tLen characters must all
        /// be letters, digits or underscores, with at least one letter and no lowercase letter. For
        /// example, "START" passes, "Start" fails on the lowercase letter, and "MOTOR_1" fails on
        /// the underscore check below.
        /// </summary>
        internal static bool IsStructuredTagName(string t, int tLen)
        {
            bool allIdentifierChars = true;
            bool anyLetter = false;
            bool allUpperLetters = true;
            for (int k = 0; k <= tLen - 1; k++)
            {
                char ch = t[k];
                if (allIdentifierChars && !char.IsLetterOrDigit(ch) && ch != '_')
                    allIdentifierChars = false;
                if (char.IsLetter(ch))
                {
                    if (!anyLetter)
                        anyLetter = true;
                    if (char.IsLower(ch))
                        allUpperLetters = false;
                }
            }
            // Apart from the character rules, the name must not be an exact entry of
            // knownDevicePrefixes and must contain no underscore at all, even though the loop
            // allows underscores as identifier characters.
            if (allIdentifierChars && anyLetter && allUpperLetters && !knownDevicePrefixes.Contains(t) && !t.Contains("_"))
            {
                // A name starting with V followed by a digit is rejected, so "V1" gives false
                // while "VALVE" gives true.
                if (t.Length >= 2 && t[0] == 'V')
                    return !char.IsDigit(t[1]);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Counts the rxArgAddr matches inside the regex group named "args". If that group did not
        /// take part in the match, its Value is empty and the count is 0.
        /// </summary>
        internal static int CountArgs(Match m)
        {
            return rxArgAddr.Matches(m.Groups["args"].Value).Count;
        }

        /// <summary>
        /// Decodes one ladder block's text. Empty or null text gives a single EMPTY instruction,
        /// and text holding the end marker gives a single END instruction. Everything else is
        /// handled by DecodeLadderBlockText. All three results carry rungIdx.
        /// </summary>
        internal static FSharpList<IlInstruction> decodeLadderBlock(int rungIdx, List<string> warnings, string data)
        {
            if (string.IsNullOrEmpty(data))
            {
                return FSharpList<IlInstruction>.Cons(new IlInstruction(rungIdx, "EMPTY", FSharpList<string>.Empty), FSharpList<IlInstruction>.Empty);
            }
            // The end-marker test is a plain substring test, so it wins even if the block also
            // holds other elements.
            if (data.Contains("end{type=end"))
            {
                return FSharpList<IlInstruction>.Cons(new IlInstruction(rungIdx, "END", FSharpList<string>.Empty), FSharpList<IlInstruction>.Empty);
            }
            return DecodeLadderBlockText(rungIdx, warnings, data);
        }

        /// <summary>
        /// Total order used to sort cells: column first, then row, then op and mode compared
        /// ordinally, then the operand lists compared structurally. So cells sort column by column,
        /// top to bottom inside each column.
        /// </summary>
        internal static int CompareCells(LadderDslCell left, LadderDslCell right)
        {
            int result = left.ColumnIndex.CompareTo(right.ColumnIndex);
            if (result != 0)
                return result;
            result = left.RowIndex.CompareTo(right.RowIndex);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(left.OpName, right.OpName);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(left.ModeName, right.ModeName);
            if (result != 0)
                return result;
            // The last tie-break uses F#'s generic structural comparison of the two string lists,
            // element by element.
            return left.OperandList.CompareTo(right.OperandList, LanguagePrimitives.GenericComparer);
        }

        /// <summary>
        /// Same order as CompareCells, but the operand lists are compared with the comparer the
        /// caller passes in, as IStructuralComparable requires.
        /// </summary>
        internal static int CompareCellsWith(IComparer comp, LadderDslCell left, LadderDslCell right)
        {
            int result = left.ColumnIndex.CompareTo(right.ColumnIndex);
            if (result != 0)
                return result;
            result = left.RowIndex.CompareTo(right.RowIndex);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(left.OpName, right.OpName);
            if (result != 0)
                return result;
            result = string.CompareOrdinal(left.ModeName, right.ModeName);
            if (result != 0)
                return result;
            return left.OperandList.CompareTo(right.OperandList, comp);
        }

        /// <summary>
        /// Yields "?" for a short all-caps token that is not in the reserved list, marking it as an
        /// unrecognised mnemonic; otherwise yields nothing. Whether the token is all caps is taken
        /// from the caller's flag, not checked here.
        /// </summary>
        internal static IEnumerable<string> YieldUnknownMnemonic(string t, bool isAllUpperLetters)
        {
            string[] reserved =
            {
                "MC", "ME", "CJ", "FF", "EG", "P", "I", "ON", "SET", "RST",
                "OUT", "MOV", "MPS", "MRD", "MPP", "ANB", "ORB", "INV", "NOP", "END",
                "RET", "MCR", "PLF", "PLS", "MOVP", "INCP", "DECP"
            };
            // Length must be 1 to 4, so "TMR" yields "?", while "SET" (reserved) and "ABCDE" (five
            // letters) yield nothing.
            if (isAllUpperLetters && t.Length >= 1 && t.Length <= 4 && Array.IndexOf(reserved, t) < 0)
                return SeqModule.Singleton("?");
            return SeqModule.Empty<string>();
        }

        /// <summary>
        /// Splits text into the brace groups at the top level of nesting, each with the one
        /// character just before its opening brace. Trace for "a{b{c}}d{e}": the first item starts
        /// at index 0 and closes at index 6, giving "a{b{c}}"; the second starts at 7, giving
        /// "d{e}". Text between groups beyond that single character is dropped.
        /// </summary>
        internal static string[] splitTopLevelItems(string args)
        {
            var items = new List<string>(4);
            int depth = 0;
            int start = -1;
            for (int i = 0; i <= args.Length - 1; i++)
            {
                char ch = args[i];
                if (ch == '{')
                {
                    // start is set only on an opening brace at depth 0. Math.Max keeps it at 0
                    // when the input begins with '{', so no character before the brace is taken.
                    if (depth == 0)
                        start = Math.Max(0, i - 1);
                    depth = depth + 1;
                }
                else if (ch == '}')
                {
                    depth = depth - 1;
                    // An item is emitted only when depth returns to zero, so a group whose brace
                    // never closes produces nothing.
                    if (depth == 0 && start >= 0)
                    {
                        int end = Math.Min(i, args.Length - 1);
                        int length = end - start + 1;
                        items.Add(length <= 0 ? string.Empty : args.Substring(start, length));
                        start = -1;
                    }
                }
            }
            return items.ToArray();
        }

        /// <summary>
        /// Pairs a cell with a header coil command by position. The cell's index in clCellsSorted
        /// selects the same index in headerCoilOps, so both arrays must be in the same order. An
        /// empty pair ("", "") comes back when the mismatch flag is set, there are no header ops,
        /// the cell is absent, or the index is past the end of headerCoilOps.
        /// </summary>
        internal static Tuple<string, string> FindHeaderCoilOp(Tuple<string, string>[] headerCoilOps, LadderDslCell[] clCellsSorted, bool coilCmdMismatch, int col, int row)
        {
            if (coilCmdMismatch || headerCoilOps.Length == 0)
                return new Tuple<string, string>("", "");
            // TryFindIndex returns the first cell whose column and row both match, so if two cells
            // share a position, only the earlier one is ever paired.
            FSharpOption<int> found = ArrayModule.TryFindIndex(new CellMatcher(col, row), clCellsSorted);
            if (found == null)
                return new Tuple<string, string>("", "");
            int index = found.Value;
            if (index < headerCoilOps.Length)
                return headerCoilOps[index];
            return new Tuple<string, string>("", "");
        }

        internal static bool IsCoilCommandOp(string op)
        {
            if (string.Equals(op, "cl") || string.Equals(op, "sn"))
                return true;
            return string.Equals(op, "sf");
        }

        /// <summary>
        /// Builds the single instruction for an output cell. A header command of SET, RST, MC or
        /// MCR is used as the op. Otherwise the cell's mode chooses the op: "p" gives PLS, "f"
        /// gives PLF, and anything else gives OUT.
        /// </summary>
        internal static IEnumerable<IlInstruction> BuildCellInstructions(int rungIdx, Tuple<string, string>[] headerCoilOps, LadderDslCell[] clCellsSorted, bool coilCmdMismatch, LadderDslCell cell, string operand)
        {
            Tuple<string, string> header = FindHeaderCoilOp(headerCoilOps, clCellsSorted, coilCmdMismatch, cell.ColumnIndex, cell.RowIndex);
            string cmd = header.Item1;
            string mode = header.Item2;
            string op;
            // Example: header ("SET", "") gives SET with [operand]; header ("", "") and mode "p"
            // give PLS with [operand].
            if (cmd == "SET" || cmd == "RST" || cmd == "MC" || cmd == "MCR")
                op = cmd;
            else if (cell.ModeName == "p")
                op = "PLS";
            else if (cell.ModeName == "f")
                op = "PLF";
            else
                op = "OUT";
            // MC takes the cell's whole operand list and ignores the operand argument; MCR takes
            // only the operand and drops any header mode.
            if (op == "MC")
                return SeqModule.Singleton(new IlInstruction(rungIdx, "MC", cell.OperandList));
            if (op == "MCR")
                return SeqModule.Singleton(new IlInstruction(rungIdx, "MCR", FSharpList<string>.Cons(operand, FSharpList<string>.Empty)));
            // For the other ops, a non-empty header mode is added after the operand, so ("RST",
            // "K1") gives RST with [operand; "K1"].
            FSharpList<string> extra = mode != "" ? FSharpList<string>.Cons(mode, FSharpList<string>.Empty) : FSharpList<string>.Empty;
            return SeqModule.Singleton(new IlInstruction(rungIdx, op, FSharpList<string>.Cons(operand, extra)));
        }

        /// <summary>
        /// Same choice of op and operands as BuildCellInstructions, written with switch statements;
        /// for the same inputs both return the same instruction.
        /// </summary>
        internal static IEnumerable<IlInstruction> BuildCellInstructionsAlt(int rungIdx, Tuple<string, string>[] headerCoilOps, LadderDslCell[] clCellsSorted, bool coilCmdMismatch, LadderDslCell cell, string operand)
        {
            Tuple<string, string> header = FindHeaderCoilOp(headerCoilOps, clCellsSorted, coilCmdMismatch, cell.ColumnIndex, cell.RowIndex);
            string cmd = header.Item1;
            string mode = header.Item2;
            string op;
            switch (cmd)
            {
                case "SET":
                case "RST":
                case "MC":
                case "MCR":
                    op = cmd;
                    break;
                default:
                    op = cell.ModeName == "p" ? "PLS" : cell.ModeName == "f" ? "PLF" : "OUT";
                    break;
            }
            switch (op)
            {
                case "MC":
                    return SeqModule.Singleton(new IlInstruction(rungIdx, "MC", cell.OperandList));
                case "MCR":
                    return SeqModule.Singleton(new IlInstruction(rungIdx, "MCR", FSharpList<string>.Cons(operand, FSharpList<string>.Empty)));
                default:
                    FSharpList<string> tail = mode != "" ? FSharpList<string>.Cons(mode, FSharpList<string>.Empty) : FSharpList<string>.Empty;
                    return SeqModule.Singleton(new IlInstruction(rungIdx, op, FSharpList<string>.Cons(operand, tail)));
            }
        }

        /// <summary>
        /// Decoding that can use labels. It applies the same EMPTY and END guards as
        /// decodeLadderBlock, then looks for structured cells with rxLadderElement. Only when at
        /// least one cell matches are the label maps used, through DecodeLadderCells.
        /// </summary>
        internal static FSharpList<IlInstruction> decodeLadderBlockInstructions(int rungIdx, string data, List<string> warnings, Dictionary<string, string> labelMap, Dictionary<(string, int), string> labelIdMap)
        {
            if (string.IsNullOrEmpty(data))
            {
                return FSharpList<IlInstruction>.Cons(new IlInstruction(rungIdx, "EMPTY", FSharpList<string>.Empty), FSharpList<IlInstruction>.Empty);
            }
            if (data.Contains("end{type=end"))
            {
                return FSharpList<IlInstruction>.Cons(new IlInstruction(rungIdx, "END", FSharpList<string>.Empty), FSharpList<IlInstruction>.Empty);
            }
            MatchCollection cells = rxLadderElement.Matches(data);
            // With no cell matches, the text goes to decodeLadderBlock. Its guards repeat
            // harmlessly, and the text then reaches DecodeLadderBlockText without the label maps.
            if (cells.Count == 0)
            {
                return decodeLadderBlock(rungIdx, warnings, data);
            }
            return DecodeLadderCells(rungIdx, data, warnings, labelMap, labelIdMap, cells);
        }

        /// <summary>
        /// Only block type 0 is decoded, and only the first instruction is returned. Any other type
        /// gives a SKIP_BLOCKTYPE_ marker built with invariant formatting, so 3 gives
        /// "SKIP_BLOCKTYPE_3" and -1 gives "SKIP_BLOCKTYPE_-1".
        /// </summary>
        public static IlInstruction decodeBlockByTypeTest(int rungIdx, int blocktype, string data)
        {
            var warnings = new List<string>();
            if (blocktype == 0)
            {
                return ListModule.Head(decodeLadderBlock(rungIdx, warnings, data));
            }
            return new IlInstruction(rungIdx, "SKIP_BLOCKTYPE_" + blocktype.ToString(null, CultureInfo.InvariantCulture), FSharpList<string>.Empty);
        }

        /// <summary>
        /// Like decodeBlockByTypeTest, but returns the full decoded list for type 0 and a
        /// one-element marker list for any other type.
        /// </summary>
        public static FSharpList<IlInstruction> decodeBlocksByTypeTest(int rungIdx, int blocktype, string data)
        {
            var warnings = new List<string>();
            if (blocktype == 0)
            {
                return decodeLadderBlock(rungIdx, warnings, data);
            }
            return FSharpList<IlInstruction>.Cons(new IlInstruction(rungIdx, "SKIP_BLOCKTYPE_" + blocktype.ToString(null, CultureInfo.InvariantCulture), FSharpList<string>.Empty), FSharpList<IlInstruction>.Empty);
        }

        /// <summary>
        /// Runs the label-aware path with empty label maps, so label lookups inside the decoder
        /// find nothing.
        /// </summary>
        public static FSharpList<IlInstruction> decodeBlockInstructionsByTypeTest(int rungIdx, int blocktype, string data)
        {
            var warnings = new List<string>();
            var labelMap = new Dictionary<string, string>(0);
            var labelIdMap = new Dictionary<(string, int), string>(0);
            if (blocktype == 0)
            {
                return decodeLadderBlockInstructions(rungIdx, data, warnings, labelMap, labelIdMap);
            }
            return FSharpList<IlInstruction>.Cons(new IlInstruction(rungIdx, "SKIP_BLOCKTYPE_" + blocktype.ToString(null, CultureInfo.InvariantCulture), FSharpList<string>.Empty), FSharpList<IlInstruction>.Empty);
        }

        internal static Dictionary<(string, int), string> readLabelIdMapFromDb(string dbPath, List<string> warnings, CancellationToken ct)
        {
            var result = new Dictionary<(string, int), string>(32);
            // Warnings from this probe go to a throwaway list, so a failed probe leaves the
            // caller's warnings untouched; only FillLabelIdMap can add to them.
            object[][] tableInfo = querySqlite(dbPath, "PRAGMA table_info(DeviceAssignTbl)", new List<string>(), ct);
            if (tableInfo.Length > 0)
            {
                FillLabelIdMap(dbPath, warnings, ct, result, tableInfo);
            }
            return result;
        }

        /// <summary>
        /// Finds a configuration file and reads the CPU name from it. The order is: Config.xml
        /// directly in the folder, then the first Config.xml anywhere below it, then the first
        /// !!Config.xml anywhere below it. If none is found, a fixed default string is returned.
        /// </summary>
        internal static string extractCpuName(string folder, List<string> warnings)
        {
            string direct = Path.Combine(folder, "Config.xml");
            string configPath;
            if (File.Exists(direct))
            {
                configPath = direct;
            }
            else
            {
                string[] found = Directory.GetFiles(folder, "Config.xml", SearchOption.AllDirectories);
                // Sorting ordinally makes "first" the same on every run, whatever order the file
                // system lists entries in.
                Array.Sort(found, StringComparer.Ordinal);
                if (found.Length > 0)
                {
                    configPath = found[0];
                }
                else
                {
                    string[] alt = Directory.GetFiles(folder, "!!Config.xml", SearchOption.AllDirectories);
                    Array.Sort(alt, StringComparer.Ordinal);
                    configPath = alt.Length > 0 ? alt[0] : "";
                }
            }
            if (configPath == "")
            {
                // The default means a missing config never stops parsing; only ReadCpuName can add
                // warnings.
                return "Melsec";
            }
            return ReadCpuName(warnings, configPath);
        }

        /// <summary>
        /// Parses an extracted project tree by finding every LabelData.db below the folder, in
        /// ordinal path order, and passing them to ParseLabelDataFolder.
        /// </summary>
        internal static FSharpResult<LsplcParseResult, string> parseExtractedFolder(string folder, string projectName)
        {
            string[] dbPaths = Directory.GetFiles(folder, "LabelData.db", SearchOption.AllDirectories);
            Array.Sort(dbPaths, StringComparer.Ordinal);
            // A folder without any LabelData.db is still a success: the result has empty lists and
            // maps, a zero undetermined count, and a single warning saying the database is
            // missing. Callers therefore see the problem in ErrorList and not as an Error.
            if (dbPaths.Length == 0)
            {
                return FSharpResult<LsplcParseResult, string>.NewOk(new LsplcParseResult(
                    "Mitsubishi-Melsec",
                    projectName,
                    FSharpList<ProgramUnitDef>.Empty,
                    FSharpList<NormalizedTag>.Empty,
                    FSharpList<FujiRung>.Empty,
                    new Dictionary<string, string>(4),
                    FSharpList<string>.Cons("[경고] " + projectName + ": LabelData.db 없음 — GX Works3 보안(블록/프로젝트 비밀번호) 또는 비지원 포맷. 태그·프로그램을 추출할 수 없습니다.", FSharpList<string>.Empty),
                    0,
                    new Dictionary<string, FSharpMap<int, Tuple<string, string>>>(0)));
            }
            return ParseLabelDataFolder(folder, projectName, dbPaths);
        }

        /// <summary>
        /// Best-effort removal of a temp folder; neither step can throw out of here, so it is fit
        /// for a finally block.
        /// </summary>
        internal static void deleteTempDirSilent(string dir)
        {
            try
            {
                // Clearing the SQLite pools first closes pooled connections that may still hold
                // .db files open, because an open file can block the recursive delete.
                SqliteConnection.ClearAllPools();
            }
            catch (Exception)
            {
            }
            try
            {
                // A missing folder or a locked file is silently ignored; gx3TempCleanupTest checks
                // whether the folder is gone afterwards.
                Directory.Delete(dir, true);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Extracts a 7z archive to a temp folder, parses it as an extracted project named after
        /// the file without its extension, then deletes the folder. An extraction failure is
        /// returned as an Error before any temp folder is used.
        /// </summary>
        internal static FSharpResult<LsplcParseResult, string> parseGx37z(string path)
        {
            var warnings = new List<string>(4);
            FSharpResult<string, string> extracted = extract7zToTemp(path, warnings);
            if (extracted.IsError)
            {
                return FSharpResult<LsplcParseResult, string>.NewError(extracted.ErrorValue);
            }
            string tempDir = extracted.ResultValue;
            // The finally block deletes the temp folder on every exit: success, parse error, or an
            // exception thrown while parsing.
            try
            {
                FSharpResult<LsplcParseResult, string> parsed = parseExtractedFolder(tempDir, Path.GetFileNameWithoutExtension(path));
                if (parsed.IsError)
                {
                    return FSharpResult<LsplcParseResult, string>.NewError(parsed.ErrorValue);
                }
                LsplcParseResult result = parsed.ResultValue;
                if (warnings.Count == 0)
                {
                    return FSharpResult<LsplcParseResult, string>.NewOk(result);
                }
                // The parse result is rebuilt with every field copied, so extraction warnings can
                // be added after the parser's own entries in ErrorList.
                var merged = new LsplcParseResult(
                    result.VendorName,
                    result.PanelNameText,
                    result.PouList,
                    result.GlobalTagList,
                    result.RungList,
                    result.FbTypeMap,
                    ListModule.Append(result.ErrorList, ListModule.OfSeq(warnings)),
                    result.UndeterminedCount,
                    result.AnnotationMap);
                return FSharpResult<LsplcParseResult, string>.NewOk(merged);
            }
            finally
            {
                deleteTempDirSilent(tempDir);
            }
        }

        /// <summary>
        /// Compound-file projects are handled entirely by GxwParser; this only forwards the call.
        /// </summary>
        internal static FSharpResult<LsplcParseResult, string> parseGxw(string path)
        {
            return GxwParser.parseGxw(path);
        }

        /// <summary>
        /// Main entry point. It returns an Error for a missing file, for a file over MaxGx3Bytes,
        /// or for an unknown format. Otherwise it dispatches on the first six bytes: ZIP first,
        /// then 7z, then compound file, and the first match wins.
        /// </summary>
        public static FSharpResult<LsplcParseResult, string> parseFile(string path)
        {
            if (!File.Exists(path))
            {
                return FSharpResult<LsplcParseResult, string>.NewError("파일이 없습니다: " + path);
            }
            // The size check runs before any byte is read. For example, a 600000000-byte file is
            // rejected with "572 MB", because of integer division by 1048576.
            long size = new FileInfo(path).Length;
            if (size > MaxGx3Bytes)
            {
                return FSharpResult<LsplcParseResult, string>.NewError($"파일이 너무 큽니다: {size / 1048576L} MB (상한 {MaxGx3Bytes / 1048576} MB)");
            }
            byte[] magic = AdapterCommon.readFileMagicW(path, 6, new List<string>());
            if (AdapterCommon.isZipMagic(magic))
            {
                return parseGx3Zip(path);
            }
            if (AdapterCommon.isSevenZMagic(magic))
            {
                return parseGx37z(path);
            }
            if (AdapterCommon.isCfbMagic(magic))
            {
                return GxwParser.parseGxw(path);
            }
            // The error message includes the magic bytes as dash-separated hex pairs from
            // BitConverter.ToString, so the unrecognised header can be identified from the message
            // alone.
            return FSharpResult<LsplcParseResult, string>.NewError($"알 수 없는 Melsec 포맷: {path} (magic={BitConverter.ToString(magic)})");
        }

        /// <summary>
        /// Creates a uniquely named temp folder with a file inside, when asked to, and then calls
        /// deleteTempDirSilent. True means the folder is gone. With createBeforeDelete false, it
        /// checks that deleting a missing folder does not throw.
        /// </summary>
        public static bool gx3TempCleanupTest(bool createBeforeDelete)
        {
            // Twelve hex digits taken from a GUID without dashes keep parallel runs from sharing a
            // folder name.
            string suffix = Guid.NewGuid().ToString("N").Substring(0, 12);
            string dir = Path.Combine(Path.GetTempPath(), "melronor-plcrev-test-" + suffix);
            if (createBeforeDelete)
            {
                Directory.CreateDirectory(dir);
                File.WriteAllText(Path.Combine(dir, "test.txt"), "test");
            }
            deleteTempDirSilent(dir);
            return !Directory.Exists(dir);
        }

        public static string devCodeToPrefixTest(int dev)
        {
            return devCodeToPrefix(dev).Item1;
        }

        public static IoKind devCodeToIoKindTest(int dev)
        {
            return devCodeToPrefix(dev).Item2;
        }

        public static string normalizeLabelAddrTest(string addr)
        {
            return normalizeLabelAddr(addr);
        }

        /// <summary>
        /// Classifies a label address by its leading letters, ignoring case. X, %I, B or SB give
        /// In; Y or %Q give Out; everything else gives Memory. So "x10" is In, "SW0" is Memory, and
        /// any address starting with B, such as "BL1", is In.
        /// </summary>
        public static IoKind labelAddrToIoKindTest(string addr)
        {
            if (addr.StartsWith("X", StringComparison.OrdinalIgnoreCase) || addr.StartsWith("%I", StringComparison.OrdinalIgnoreCase) || addr.StartsWith("B", StringComparison.OrdinalIgnoreCase) || addr.StartsWith("SB", StringComparison.OrdinalIgnoreCase))
            {
                return IoKind.In;
            }
            if (addr.StartsWith("Y", StringComparison.OrdinalIgnoreCase) || addr.StartsWith("%Q", StringComparison.OrdinalIgnoreCase))
            {
                return IoKind.Out;
            }
            return IoKind.Memory;
        }

        /// <summary>
        /// Builds a display symbol from a comment and an address. An empty segmented comment gives
        /// the bare address; otherwise the segmented comment S gives "S_addr".
        /// </summary>
        public static string dcDbVirtualSymbolTest(string cmt, string addr)
        {
            string disp = AdapterCommon.segmentMelsecComment(cmt);
            if (disp == "")
            {
                return addr;
            }
            return disp + "_" + addr;
        }

        /// <summary>
        /// From here to gxwParseProjectIndexBytesTest, each method only forwards to the matching
        /// GxwParser or AdapterCommon helper and adds no logic.
        /// </summary>
        public static string gxwParseQcdVirtualSymbolTest(string cmt, string addr)
        {
            return GxwParser.parseQcdVirtualSymbolTest(cmt, addr);
        }

        public static string segmentMelsecCommentTest(string cmt)
        {
            return AdapterCommon.segmentMelsecComment(cmt);
        }

        public static string gxwFormatAddressTest(byte devCode, uint address)
        {
            return GxwParser.formatAddressTest(devCode, address);
        }

        public static string gxwPrefixOfTest(byte code)
        {
            return GxwParser.prefixOfTest(code);
        }

        public static FSharpList<IlInstruction> gxwParsePouTest(byte[] data, string pouName)
        {
            return GxwParser.parsePouTest(data, pouName);
        }

        public static FSharpList<string> gxwParsePouWarningsTest(byte[] data, string pouName)
        {
            return GxwParser.parsePouWarningsTest(data, pouName);
        }

        public static FSharpList<string> gxwParseQcdWarningsTest(byte[] data, string panelName)
        {
            return GxwParser.parseQcdWarningsTest(data, panelName);
        }

        public static Tuple<FSharpList<NormalizedTag>, FSharpList<string>> gxwParseQcdMergedTest(Tuple<byte[], string>[] entries)
        {
            return GxwParser.parseQcdMergedTest(entries);
        }

        public static Tuple<Dictionary<string, string>, FSharpList<string>> gxwParseProjectIndexXmlTextTest(string xmlText)
        {
            return GxwParser.parseProjectIndexXmlTextTest(xmlText);
        }

        public static Tuple<Dictionary<string, string>, FSharpList<string>> gxwParseProjectIndexBytesTest(byte[] xmlBytes)
        {
            return GxwParser.parseProjectIndexBytesTest(xmlBytes);
        }

        /// <summary>
        /// True only when no program units were found but tags were, which is the case this
        /// detection flags.
        /// </summary>
        public static bool stFbdDetectionTest(int pouCount, int tagCount)
        {
            if (pouCount == 0)
            {
                return tagCount > 0;
            }
            return false;
        }

        /// <summary>
        /// True when skipped instructions make up at least 30% of the total. For example, 3 of 10
        /// gives 0.3 and true, while 2 of 10 gives false. A total of zero returns false before the
        /// division.
        /// </summary>
        public static bool stFbdMixedDetectionTest(int skipInstrs, int totalInstrs)
        {
            if (totalInstrs > 0)
            {
                return (double)skipInstrs / (double)totalInstrs >= 0.3;
            }
            return false;
        }

        /// <summary>
        /// Parses a project folder that is already unpacked. The existence check comes first
        /// because the recursive file search in parseExtractedFolder would throw on a missing
        /// folder. The project name is the last path segment, which is empty when the path ends
        /// with a separator.
        /// </summary>
        public static FSharpResult<LsplcParseResult, string> parseFolderGx3(string folder)
        {
            if (!Directory.Exists(folder))
            {
                return FSharpResult<LsplcParseResult, string>.NewError("폴더가 존재하지 않습니다: " + folder);
            }
            return parseExtractedFolder(folder, Path.GetFileName(folder));
        }

        public static FSharpResult<LsplcParseResult, string> parseFolderGx3Test(string folder)
        {
            return parseFolderGx3(folder);
        }

        /// <summary>
        /// Returns the CPU name together with the warnings list that extractCpuName filled, so
        /// tests can check both.
        /// </summary>
        public static Tuple<string, List<string>> extractCpuNameTest(string folder)
        {
            var warnings = new List<string>();
            return new Tuple<string, List<string>>(extractCpuName(folder, warnings), warnings);
        }

        public static string[] extractDevicePrefixesTest(string data)
        {
            return extractDevicePrefixes(data);
        }

        public static bool isHexAddressPrefixTest(string prefix)
        {
            return isHexAddressPrefix(prefix);
        }

        public static FSharpResult<LsplcParseResult, string> parseGxwTest(string path)
        {
            return GxwParser.parseGxw(path);
        }

        /// <summary>
        /// A folder counts as an unpacked project if any LabelData.db or any file ending in _DC.db
        /// exists anywhere below it.
        /// </summary>
        public static bool isGx3FolderTest(string folder)
        {
            if (Directory.GetFiles(folder, "LabelData.db", SearchOption.AllDirectories).Length > 0)
            {
                return true;
            }
            return Directory.GetFiles(folder, "*_DC.db", SearchOption.AllDirectories).Length > 0;
        }

        /// <summary>
        /// Holds a SqliteCommand so that calling Invoke cancels that command.
        /// </summary>
        [Serializable]
        internal sealed class CancelCommandAction
        {
            public SqliteCommand cmd;

            public CancelCommandAction(SqliteCommand cmd)
            {
                this.cmd = cmd;
            }

            internal void Invoke()
            {
                cmd.Cancel();
            }
        }

        /// <summary>
        /// Orders tags ordinally by address, then by original symbol. As an optimized two-argument
        /// F# closure it can be passed directly to F# sort functions; Instance is the shared
        /// stateless copy.
        /// </summary>
        [Serializable]
        internal sealed class NormalizedTagComparer : OptimizedClosures.FSharpFunc<NormalizedTag, NormalizedTag, int>
        {
            internal NormalizedTagComparer()
            {
            }

            public override int Invoke(NormalizedTag a, NormalizedTag b)
            {
                int c = string.CompareOrdinal(a.address, b.address);
                if (c != 0)
                {
                    return c;
                }
                return string.CompareOrdinal(a.originalSymbol, b.originalSymbol);
            }

            internal static readonly NormalizedTagComparer Instance = new NormalizedTagComparer();
        }

        /// <summary>
        /// Copies src into span, turning each space, hyphen and dot into an underscore; for
        /// example, "Pump 1.a-b" becomes "Pump_1_a_b". The span must be at least src.Length long,
        /// and any characters in it past that length are left as they were.
        /// </summary>
        internal static class NameSanitizer
        {
            internal static void Invoke(Span<char> span, string src)
            {
                for (int i = 0; i <= src.Length - 1; i++)
                {
                    char c = src[i];
                    span[i] = (c == ' ' || c == '-' || c == '.') ? '_' : c;
                }
            }
        }

        /// <summary>
        /// Rejects one-character and empty strings, then applies the IsStructuredTagName rules to
        /// the whole string.
        /// </summary>
        [Serializable]
        internal sealed class CapsIdentifierPredicate : FSharpFunc<string, bool>
        {
            internal CapsIdentifierPredicate()
            {
            }

            public override bool Invoke(string t)
            {
                int length = t.Length;
                if (length >= 2)
                {
                    return IsStructuredTagName(t, length);
                }
                return false;
            }

            internal static readonly CapsIdentifierPredicate Instance = new CapsIdentifierPredicate();
        }

        /// <summary>
        /// Stateless F# predicate for "equals zero"; Instance avoids creating a new closure at each
        /// use.
        /// </summary>
        [Serializable]
        internal sealed class IsZeroPredicate : FSharpFunc<int, bool>
        {
            internal IsZeroPredicate()
            {
            }

            public override bool Invoke(int y)
            {
                return 0 == y;
            }

            internal static readonly IsZeroPredicate Instance = new IsZeroPredicate();
        }

        /// <summary>
        /// True for mnemonics that fnArityOf maps to 0, which covers "NEXT" and every name not in
        /// its table.
        /// </summary>
        [Serializable]
        internal sealed class HasZeroArityPredicate : FSharpFunc<string, bool>
        {
            internal HasZeroArityPredicate()
            {
            }

            public override bool Invoke(string f)
            {
                return fnArityOf(f) == 0;
            }

            internal static readonly HasZeroArityPredicate Instance = new HasZeroArityPredicate();
        }

        /// <summary>
        /// Record for one ladder cell: its column and row, an op code, a mode string and an operand
        /// list. Equality, hashing and ordering all use these five fields. Ordering follows
        /// CompareCells, so column comes before row.
        /// </summary>
        [Serializable]
        [global::Microsoft.FSharp.Core.CompilationMapping(global::Microsoft.FSharp.Core.SourceConstructFlags.RecordType)]
        internal sealed class LadderDslCell : IEquatable<LadderDslCell>, IStructuralEquatable, IComparable<LadderDslCell>, IComparable, IStructuralComparable
        {
            internal int ColumnIndex;
            internal int RowIndex;
            internal string OpName;
            internal string ModeName;
            internal FSharpList<string> OperandList;

            /// <summary>
            /// Read-only aliases of the five fields.
            /// </summary>
            internal int Col => ColumnIndex;

            internal int Row => RowIndex;

            internal string Op => OpName;

            internal string Mode => ModeName;

            internal FSharpList<string> Operands => OperandList;

            internal LadderDslCell(int col, int row, string op, string mode, FSharpList<string> operands)
            {
                ColumnIndex = col;
                RowIndex = row;
                OpName = op;
                ModeName = mode;
                OperandList = operands;
            }

            public override string ToString()
            {
                return ExtraTopLevelOperators.PrintFormatToString<FSharpFunc<LadderDslCell, string>>(
                    new PrintfFormat<FSharpFunc<LadderDslCell, string>, Unit, string, string, LadderDslCell>("%+A")).Invoke(this);
            }

            /// <summary>
            /// A null argument compares as 1, so non-null cells sort after null.
            /// </summary>
            public int CompareTo(LadderDslCell obj)
            {
                if (obj != null)
                {
                    return CompareCells(this, obj);
                }
                return 1;
            }

            /// <summary>
            /// The cast throws InvalidCastException when obj is not a LadderDslCell.
            /// </summary>
            public int CompareTo(object obj)
            {
                return CompareTo((LadderDslCell)obj);
            }

            /// <summary>
            /// The structural comparer is passed on only for the operand lists; the scalar fields
            /// always use their default comparison.
            /// </summary>
            public int CompareTo(object obj, IComparer comp)
            {
                var other = (LadderDslCell)obj;
                if (other != null)
                {
                    return CompareCellsWith(comp, this, other);
                }
                return 1;
            }

            /// <summary>
            /// Combines the fields in reverse order (operands, mode, op, row, column), folding each
            /// in with shift mixing. The same hash comes only from the same field values, with the
            /// operand list hashed through comp.
            /// </summary>
            public int GetHashCode(IEqualityComparer comp)
            {
                int hash = 0;
                hash = -1640531527 + (OperandList.GetHashCode(comp) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((ModeName == null ? 0 : ModeName.GetHashCode()) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + ((OpName == null ? 0 : OpName.GetHashCode()) + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (RowIndex + ((hash << 6) + (hash >> 2)));
                hash = -1640531527 + (ColumnIndex + ((hash << 6) + (hash >> 2)));
                return hash;
            }

            public sealed override int GetHashCode()
            {
                return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
            }

            /// <summary>
            /// Like Equals(LadderDslCell), but the operand lists are compared with the caller's
            /// comparer.
            /// </summary>
            internal bool Equals(LadderDslCell obj, IEqualityComparer comp)
            {
                if (obj == null)
                {
                    return false;
                }
                return ColumnIndex == obj.ColumnIndex
                    && RowIndex == obj.RowIndex
                    && string.Equals(OpName, obj.OpName)
                    && string.Equals(ModeName, obj.ModeName)
                    && OperandList.Equals(obj.OperandList, comp);
            }

            public bool Equals(object obj, IEqualityComparer comp)
            {
                if (obj is LadderDslCell other)
                {
                    return Equals(other, comp);
                }
                return false;
            }

            /// <summary>
            /// The operand lists are compared with F#'s generic equality, element by element.
            /// </summary>
            public bool Equals(LadderDslCell obj)
            {
                if (obj == null)
                {
                    return false;
                }
                return ColumnIndex == obj.ColumnIndex
                    && RowIndex == obj.RowIndex
                    && string.Equals(OpName, obj.OpName)
                    && string.Equals(ModeName, obj.ModeName)
                    && LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(OperandList, obj.OperandList);
            }

            public sealed override bool Equals(object obj)
            {
                if (obj is LadderDslCell other)
                {
                    return Equals(other);
                }
                return false;
            }
        }

        /// <summary>
        /// Key of (row, column), with row first, so grouping or sorting by this key walks rows
        /// across before columns. This is the reverse of the CompareCells order.
        /// </summary>
        [Serializable]
        internal sealed class CellToRowColKey : FSharpFunc<LadderDslCell, (int, int)>
        {
            internal CellToRowColKey()
            {
            }

            public override (int, int) Invoke(LadderDslCell c)
            {
                return (c.RowIndex, c.ColumnIndex);
            }

            internal static readonly CellToRowColKey Instance = new CellToRowColKey();
        }

        /// <summary>
        /// Matches cells whose op is exactly "cl".
        /// </summary>
        [Serializable]
        internal sealed class IsClearCoilPredicate : FSharpFunc<LadderDslCell, bool>
        {
            internal IsClearCoilPredicate()
            {
            }

            public override bool Invoke(LadderDslCell c)
            {
                return string.Equals(c.OpName, "cl");
            }

            internal static readonly IsClearCoilPredicate Instance = new IsClearCoilPredicate();
        }

        /// <summary>
        /// Captures a position and matches the cell at exactly that column and row;
        /// FindHeaderCoilOp uses it to locate a cell in clCellsSorted.
        /// </summary>
        [Serializable]
        internal sealed class CellMatcher : FSharpFunc<LadderDslCell, bool>
        {
            public int col;
            public int row;

            internal CellMatcher(int col, int row)
            {
                this.col = col;
                this.row = row;
            }

            public override bool Invoke(LadderDslCell c)
            {
                return c.ColumnIndex == col && c.RowIndex == row;
            }
        }

        /// <summary>
        /// Takes the key from a (key, cells) pair, such as the pairs that F# groupBy produces.
        /// </summary>
        [Serializable]
        internal sealed class FirstItemSelector : FSharpFunc<Tuple<int, IEnumerable<LadderDslCell>>, int>
        {
            internal FirstItemSelector()
            {
            }

            public override int Invoke(Tuple<int, IEnumerable<LadderDslCell>> tupledArg)
            {
                return tupledArg.Item1;
            }

            internal static readonly FirstItemSelector Instance = new FirstItemSelector();
        }

        /// <summary>
        /// Returns the row index of a cell, for use as a grouping or sorting key.
        /// </summary>
        [Serializable]
        internal sealed class RowSelector : FSharpFunc<LadderDslCell, int>
        {
            internal RowSelector()
            {
            }

            public override int Invoke(LadderDslCell cell)
            {
                return cell.RowIndex;
            }

            internal static readonly RowSelector Instance = new RowSelector();
        }

        /// <summary>
        /// True for the coil command ops "cl", "sn" and "sf", through IsCoilCommandOp.
        /// </summary>
        [Serializable]
        internal sealed class IsCoilCommandCell : FSharpFunc<LadderDslCell, bool>
        {
            internal IsCoilCommandCell()
            {
            }

            public override bool Invoke(LadderDslCell c)
            {
                return IsCoilCommandOp(c.OpName);
            }

            internal static readonly IsCoilCommandCell Instance = new IsCoilCommandCell();
        }

        /// <summary>
        /// True for a "ct", "pl" or "nl" cell whose first operand is not empty; a cell with no
        /// operands gives an empty head and so false.
        /// </summary>
        [Serializable]
        internal sealed class HasCounterOperandPredicate : FSharpFunc<LadderDslCell, bool>
        {
            internal HasCounterOperandPredicate()
            {
            }

            public override bool Invoke(LadderDslCell c)
            {
                if (string.Equals(c.OpName, "ct") || string.Equals(c.OpName, "pl") || string.Equals(c.OpName, "nl"))
                {
                    FSharpOption<string> head = ListModule.TryHead(c.OperandList);
                    string first = head != null ? head.Value : "";
                    return !string.Equals(first, "");
                }
                return false;
            }

            internal static readonly HasCounterOperandPredicate Instance = new HasCounterOperandPredicate();
        }

        /// <summary>
        /// True for a group of cells that holds both a coil command cell and a cell with a counter
        /// operand. The counter scan runs only after a coil command is found.
        /// </summary>
        [Serializable]
        internal sealed class CoilAndCounterCheck : FSharpFunc<Tuple<int, IEnumerable<LadderDslCell>>, bool>
        {
            internal CoilAndCounterCheck()
            {
            }

            public override bool Invoke(Tuple<int, IEnumerable<LadderDslCell>> tupledArg)
            {
                IEnumerable<LadderDslCell> cells = tupledArg.Item2;
                if (SeqModule.Exists(IsCoilCommandCell.Instance, cells))
                {
                    return SeqModule.Exists(HasCounterOperandPredicate.Instance, cells);
                }
                return false;
            }

            internal static readonly CoilAndCounterCheck Instance = new CoilAndCounterCheck();
        }

        /// <summary>
        /// Returns the column index of a cell. ColumnSelectorSort and ColumnSelectorGroup below
        /// return the same value.
        /// </summary>
        [Serializable]
        internal sealed class ColumnSelector : FSharpFunc<LadderDslCell, int>
        {
            internal ColumnSelector()
            {
            }

            public override int Invoke(LadderDslCell cell)
            {
                return cell.ColumnIndex;
            }

            internal static readonly ColumnSelector Instance = new ColumnSelector();
        }

        [Serializable]
        internal sealed class ColumnSelectorSort : FSharpFunc<LadderDslCell, int>
        {
            internal ColumnSelectorSort()
            {
            }

            public override int Invoke(LadderDslCell cell)
            {
                return cell.ColumnIndex;
            }

            internal static readonly ColumnSelectorSort Instance = new ColumnSelectorSort();
        }

        [Serializable]
        internal sealed class ColumnSelectorGroup : FSharpFunc<LadderDslCell, int>
        {
            internal ColumnSelectorGroup()
            {
            }

            public override int Invoke(LadderDslCell cell)
            {
                return cell.ColumnIndex;
            }

            internal static readonly ColumnSelectorGroup Instance = new ColumnSelectorGroup();
        }

        /// <summary>
        /// False for the basic ops LD, OUT, SET, RST, LDP, LDF, LADDER, EMPTY and END, and true for
        /// every other op, including SKIP_BLOCKTYPE_ markers. The match is case-sensitive, so "ld"
        /// counts as non-basic.
        /// </summary>
        [Serializable]
        internal sealed class IsNonBasicInstruction : FSharpFunc<IlInstruction, bool>
        {
            internal IsNonBasicInstruction()
            {
            }

            public override bool Invoke(IlInstruction i)
            {
                switch (i.op)
                {
                    case "LD":
                    case "OUT":
                    case "SET":
                    case "RST":
                    case "LDP":
                    case "LDF":
                    case "LADDER":
                    case "EMPTY":
                    case "END":
                        return false;
                    default:
                        return true;
                }
            }

            internal static readonly IsNonBasicInstruction Instance = new IsNonBasicInstruction();
        }

        /// <summary>
        /// Ordinal substring test that spots warnings carrying a fixed marker phrase.
        /// </summary>
        internal static class AnbNotImplementedCheck
        {
            internal static bool Invoke(string w)
            {
                return w.Contains("Col-aware ANB 미구현");
            }
        }

        /// <summary>
        /// Picks out the SKIP_BLOCKTYPE_ marker instructions that the block-type helpers produce
        /// for non-zero block types; the prefix test is ordinal.
        /// </summary>
        [Serializable]
        internal sealed class IsSkipBlockInstruction : FSharpFunc<IlInstruction, bool>
        {
            internal IsSkipBlockInstruction()
            {
            }

            public override bool Invoke(IlInstruction i)
            {
                return i.op.StartsWith("SKIP_BLOCKTYPE_", StringComparison.Ordinal);
            }

            internal static readonly IsSkipBlockInstruction Instance = new IsSkipBlockInstruction();
        }
    }
}
