/*
 * Turns exported STEP 7 multi-block source text into program-unit definitions and member tags.
 * splitBlocks cuts the line array into RawBlock records, one for each top-level header that has a
 * matching end line. parseBlock then reads each block's header lines and flattens its declaration
 * sections through flattenMembers and the recursive CollectMembers. It builds instructions from
 * the body after BEGIN according to the block kind. All patterns come from properties that return
 * shared objects from SourceTextPatterns, so this class keeps no state of its own. parseFile and
 * parseFolder check that the path exists before handing off to ParseSourceFile or
 * ParseSourceFolder, and parseFile also enforces the 100 MB limit.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Patterns;

namespace Melronor.PlcReverse.Ingestion;

/// <summary>
/// STEP 7 다중-블록 텍스트 소스(.awl / .src 로 내보낸 것)를 블록 단위로 나눠
/// 멤버·태그·POU 정의로 파싱하는 Step7AwlAdapter.
/// </summary>
public static partial class Step7AwlAdapter
{
    /// <summary>
    /// 104857600 bytes is 100 × 1024 × 1024, the 100 MB ceiling; parseFile compares against the
    /// same value written as a literal.
    /// </summary>
    internal const int MaxAwlBytes = 104857600;

    /// <summary>
    /// Characters stripped from the end of each DB initial-value line in parseBlock before it
    /// becomes an ASSIGN operand.
    /// </summary>
    internal static char[] s_semiChars
    {
        get
        {
            return SourceTextPatterns.StatementSeparators;
        }
    }

    // ---- 정규식(블록 헤더/종료·타이틀·버전·이름·구조체·멤버) -------------------
    internal static Regex blockHeadRe
    {
        // splitBlocks reads group 2 of a match as the block kind and group 3 as the block number;
        // the same pattern also raises the nesting depth when it appears inside a block.
        get
        {
            return SourceTextPatterns.BlockHeaderRegex;
        }
    }

    /// <summary>
    /// Lowers the nesting depth in splitBlocks and stops the ASSIGN scan of a DB body in
    /// parseBlock.
    /// </summary>
    internal static Regex blockEndRe
    {
        get
        {
            return SourceTextPatterns.BlockEndRegex;
        }
    }

    /// <summary>
    /// Group 1 holds the title text; parseBlock keeps the last matching line's text, trimmed.
    /// </summary>
    internal static Regex titleRe
    {
        get
        {
            return SourceTextPatterns.TitleRegex;
        }
    }

    /// <summary>
    /// parseBlock skips lines matching this or nameRe, and they contribute nothing to the result.
    /// </summary>
    internal static Regex versionRe
    {
        get
        {
            return SourceTextPatterns.VersionRegex;
        }
    }

    internal static Regex nameRe
    {
        get
        {
            return SourceTextPatterns.NameRegex;
        }
    }

    /// <summary>
    /// Opens a declaration section; group 1 becomes the section kind stored as the fourth item of
    /// every member collected from it.
    /// </summary>
    internal static Regex structRe
    {
        get
        {
            return SourceTextPatterns.SectionStartRegex;
        }
    }

    /// <summary>
    /// Closes a section or nested struct; CollectMembers stops at it and resumes on the line after
    /// it.
    /// </summary>
    internal static Regex endStructRe
    {
        get
        {
            return SourceTextPatterns.SectionEndRegex;
        }
    }

    /// <summary>
    /// Group 1 names a nested struct whose members are collected with that name added to the dotted
    /// prefix.
    /// </summary>
    internal static Regex nestedStructRe
    {
        get
        {
            return SourceTextPatterns.StructStartRegex;
        }
    }

    /// <summary>
    /// Must expose the named groups name, dtype and comment, which CollectMembers reads; the
    /// comment group is optional.
    /// </summary>
    internal static Regex memberRe
    {
        get
        {
            return SourceTextPatterns.VariableDeclRegex;
        }
    }

    /// <summary>
    /// Marks where declarations end; the body read for DB assignments or code networks starts on
    /// the next line.
    /// </summary>
    internal static Regex beginRe
    {
        get
        {
            return SourceTextPatterns.BeginRegex;
        }
    }

    // ---- 코드 섹션: NETWORK 행 인식 ---------------------
    internal static Regex networkRe
    {
        get
        {
            return SourceTextPatterns.NetworkRegex;
        }
    }

    /// <summary>
    /// Every match in a block title is replaced by an underscore when parseBlock builds the unit
    /// name.
    /// </summary>
    internal static Regex rxNonIdent
    {
        get
        {
            return SourceTextPatterns.NonIdentifierRegex;
        }
    }

    /// <summary>
    /// Each match in a member's data type is replaced by a single space.
    /// </summary>
    internal static Regex rxWsToSp
    {
        get
        {
            return SourceTextPatterns.WhitespaceRegex;
        }
    }

    /// <summary>
    /// looksLikeStep7Source tests only this pattern, over at most the first 4096 characters.
    /// </summary>
    internal static Regex rxStep7Head
    {
        get
        {
            return SourceTextPatterns.BlockTypeRegex;
        }
    }

    internal static Regex stlLineRe
    {
        get
        {
            return SourceTextPatterns.InstructionRegex;
        }
    }

    /// <summary>
    /// splitBlocks splits on these characters and then removes any trailing carriage return from
    /// each piece.
    /// </summary>
    internal static char[] NewlineChars
    {
        get
        {
            return SourceTextPatterns.LineSeparators;
        }
    }

    /// <summary>
    /// One block cut from the source: its upper-cased kind, its number and the lines strictly
    /// between its header and its matching end line. Equality, hashing and ordering are structural
    /// over all three fields, so two blocks with the same kind and number but different bodies are
    /// distinct.
    /// </summary>
    internal sealed class RawBlock : IEquatable<RawBlock>, global::System.Collections.IStructuralEquatable,
    global::System.IComparable<RawBlock>,
    global::System.IComparable,
    global::System.Collections.IStructuralComparable
    {
        internal string blockKind;

        internal int blockNumber;

        internal string[] blockLines;

        internal string Kind
        {
            get
            {
                return blockKind;
            }
        }

        internal int Number
        {
            get
            {
                return blockNumber;
            }
        }

        internal string[] Lines
        {
            get
            {
                return blockLines;
            }
        }

        internal RawBlock(string kind, int number, string[] lines)
        {
            blockKind = kind;
            blockNumber = number;
            blockLines = lines;
        }

        /// <summary>
        /// Renders with the F# %+A structured formatter, which prints the field values.
        /// </summary>
        public override string ToString()
        {
            return ExtraTopLevelOperators.PrintFormatToString(new
            Microsoft.FSharp.Core.PrintfFormat<Microsoft.FSharp.Core.FSharpFunc<RawBlock,
            string>,
                Microsoft.FSharp.Core.Unit,
                string,
                string>("%+A")).Invoke(this);
        }

        /// <summary>
        /// Orders by kind using ordinal comparison, then by number, then by the line arrays through
        /// the F# generic comparer, so sorting groups blocks of one kind together in numeric order;
        /// a null argument sorts before any block.
        /// </summary>
        public int CompareTo(RawBlock obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    int num;
                    num = string.CompareOrdinal(blockKind, obj.blockKind);
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    int num2;
                    int num3 = blockNumber;
                    int num4 = obj.blockNumber;
                    // Yields -1, 0 or 1 without subtraction, so extreme block numbers cannot
                    // overflow; 5 against 9 gives 0 - 1 = -1.
                    num2 = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
                    if (num2 < 0)
                    {
                        return num2;
                    }

                    if (num2 > 0)
                    {
                        return num2;
                    }

                    return LanguagePrimitives.HashCompare.
GenericComparisonWithComparerIntrinsic(LanguagePrimitives.GenericComparer, blockLines, obj.blockLines);
                }

                return 1;
            }

            if (obj != null)
            {
                return -1;
            }

            return 0;
        }

        public int CompareTo(object obj)
        {
            return CompareTo((RawBlock)obj);
        }

        /// <summary>
        /// Same order as CompareTo(RawBlock), except the line arrays are compared with the supplied
        /// comparer.
        /// </summary>
        public int CompareTo(object obj, global::System.Collections.IComparer comp)
        {
            RawBlock other = (RawBlock)obj;
            if (this != null)
            {
                if ((RawBlock)obj != null)
                {
                    int num;
                    num = string.CompareOrdinal(blockKind, other.blockKind);
                    if (num < 0)
                    {
                        return num;
                    }

                    if (num > 0)
                    {
                        return num;
                    }

                    int num2;
                    int num3 = blockNumber;
                    int num4 = other.blockNumber;
                    num2 = ((num3 > num4) ? 1 : 0) - ((num3 < num4) ? 1 : 0);
                    if (num2 < 0)
                    {
                        return num2;
                    }

                    if (num2 > 0)
                    {
                        return num2;
                    }

                    return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic(comp, blockLines, other.blockLines);
                }

                return 1;
            }

            if ((RawBlock)obj != null)
            {
                return -1;
            }

            return 0;
        }

        /// <summary>
        /// Folds lines, then number, then kind into one accumulator. Each step adds a fixed
        /// constant and the accumulator shifted left by 6 and right by 2, so equal field values
        /// give equal hashes; a null kind contributes 0.
        /// </summary>
        public int GetHashCode(global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                int num = 0;
                num = -1640531527 +
                    (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic(comp, blockLines) +
                        ((num << 6) + (num >> 2)));
                num = -1640531527 + (blockNumber + ((num << 6) + (num >> 2)));
                int num2 = -1640531527;
                string text = blockKind;
                int num3;
                if ((object)text == null)
                {
                    num3 = 0;
                }
                else
                {
                    num3 = text.GetHashCode();
                }

                num = num2 + (num3 + ((num << 6) + (num >> 2)));
                return num;
            }

            return 0;
        }

        /// <summary>
        /// Uses the F# generic equality comparer so hashing agrees with Equals(RawBlock), which
        /// compares the line arrays element by element.
        /// </summary>
        public sealed override int GetHashCode()
        {
            return GetHashCode(LanguagePrimitives.GenericEqualityComparer);
        }

        /// <summary>
        /// Compares kind by ordinal string equality, then number, then lines through the given
        /// comparer, returning false at the first mismatch.
        /// </summary>
        internal bool Equals(RawBlock obj, global::System.Collections.IEqualityComparer comp)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(blockKind, obj.blockKind))
                    {
                        if (blockNumber == obj.blockNumber)
                        {
                            return LanguagePrimitives.HashCompare.
GenericEqualityWithComparerIntrinsic(comp, blockLines, obj.blockLines);
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            if (obj != null)
            {
                return false;
            }

            return true;
        }

        public bool Equals(object obj, global::System.Collections.IEqualityComparer comp)
        {
            if (obj is RawBlock rawBlock)
            {
                return Equals(rawBlock, comp);
            }

            return false;
        }

        public bool Equals(RawBlock obj)
        {
            if (this != null)
            {
                if (obj != null)
                {
                    if (string.Equals(blockKind, obj.blockKind))
                    {
                        if (blockNumber == obj.blockNumber)
                        {
                            return LanguagePrimitives.HashCompare.GenericEqualityERIntrinsic(blockLines, obj.blockLines);
                        }

                        return false;
                    }

                    return false;
                }

                return false;
            }

            if (obj != null)
            {
                return false;
            }

            return true;
        }

        public sealed override bool Equals(object obj)
        {
            if (obj is RawBlock rawBlock)
            {
                return Equals(rawBlock);
            }

            return false;
        }
    }

    /// <summary>
    /// Curried two-argument F# function form of string.CompareOrdinal with one shared Instance; the
    /// result is negative, zero or positive exactly as CompareOrdinal returns it.
    /// </summary>
    internal sealed class OrdinalStringComparer : OptimizedClosures.FSharpFunc<string, string, int>
    {
        internal OrdinalStringComparer()
        {
        }

        public override int Invoke(string e1, string e2)
        {
            return string.CompareOrdinal(e1, e2);
        }

        internal static readonly OrdinalStringComparer Instance = new OrdinalStringComparer();
    }

    /// <summary>텍스트를 줄 단위로 나눠 블록 헤더~종료 사이(중첩 포함)를 RawBlock으로 모은다.
    /// 종료 행이 없는 블록은 버린다.</summary>
    internal static RawBlock[] splitBlocks(string text)
    {
        string[] array = text.Split(NewlineChars);
        int num = array.Length;
        for (int i = 0; i <= num - 1; i++)
        {
            array[i] = array[i].TrimEnd('\r');
        }

        // A kept block uses at least its header and end lines, so n lines yield at most n / 2
        // blocks; the extra slot covers a single-line input.
        RawBlock[] array2 = new RawBlock[num / 2 + 1];
        int num2 = 0;
        int num3 = 0;
        while (num3 < num)
        {
            // Non-header lines outside any block are skipped one at a time.
            Match match = blockHeadRe.Match(array[num3].Trim());
            if (match.Success)
            {
                // int.Parse throws when the number group does not fit an int, so one oversized
                // block number aborts the whole split.
                string text2 = match.Groups[2].Value.ToUpperInvariant();
                int number = int.Parse(match.Groups[3].ValueSpan, NumberStyles.Integer);
                int num4 = num3;
                // num5 is the open-block depth; each inner header raises it and each end line
                // lowers it, so a nested block stays inside its parent's lines and is not returned
                // on its own.
                int num5 = 1;
                int num6 = num3 + 1;
                while (num6 < num && num5 > 0)
                {
                    string input = array[num6].Trim();
                    if (blockHeadRe.IsMatch(input))
                    {
                        num5++;
                    }
                    else if (blockEndRe.IsMatch(input))
                    {
                        num5--;
                    }

                    // num6 stops on the end line that brings the depth to 0 and is left pointing
                    // at that line.
                    if (num5 > 0)
                    {
                        num6++;
                    }
                }

                // If the text ran out first, the depth is still positive and the block is dropped;
                // scanning then resumes past the last line, so nothing after an unclosed header is
                // returned.
                if (num5 == 0)
                {
                    // The body excludes the header and end lines: a header at index 3 and an end
                    // at 7 gives indices 4 to 6, three lines; an end line right after the header
                    // gives an empty body.
                    int num7 = num4 + 1;
                    int num8 = num6 - 1;
                    int length = array.Length;
                    int item = ((num7 >= 0) ? num7 : 0);
                    int item2 = ((num8 < length + 0) ? num8 : (length + 0 - 1));
                    int num9 = item2 - item + 1;
                    string[] array3 = new string[((num9 < 0) ? 0 : num9)];
                    for (int i = 0; i < array3.Length; i++)
                    {
                        array3[i] = array[item + i];
                    }

                    array2[num2] = new RawBlock(text2, number, array3);
                    num2++;
                }

                // Resume after the end line, which also skips every nested header inside this
                // block.
                num3 = num6 + 1;
            }
            else
            {
                num3++;
            }
        }

        // Copies out only the filled slots; with no blocks num2 is 0, the length works out to 0
        // and an empty array is returned.
        int num10 = num2 - 1;
        int length2 = array2.Length;
        int item3 = ((num10 < 0 + length2) ? num10 : (0 + length2 - 1));
        int num11 = item3 - 0 + 1;
        RawBlock[] array4 = new RawBlock[((num11 < 0) ? 0 : num11)];
        for (int j = 0; j <= array4.Length - 1; j++)
        {
            array4[j] = array2[0 + j];
        }

        return array4;
    }

    // ---- 섹션 멤버 수집: 중첩 STRUCT는 "상위.하위" 이름으로 펼친다 --------
    internal static int CollectMembers(Tuple<string, string, string, string>[] res,
    FSharpRef<int> ri,
    string[] lns,
    string sk,
    int idx,
    string prefix,
    int depth)
    {
        // Recursion guard: past depth 200 the call consumes nothing and returns its start index,
        // so the caller goes on scanning those lines at its own level.
        if (depth > 200)
        {
            return idx;
        }

        // res and ri are shared across every recursion level, so members from all depths land in
        // one array in source order; ri is the next free slot.
        int num = idx;
        bool flag = false;
        while (!flag && num < lns.Length)
        {
            string input = lns[num].Trim();
            if (endStructRe.IsMatch(input))
            {
                flag = true;
            }
            else
            {
                Match match = nestedStructRe.Match(input);
                string text;
                string text2;
                if (match.Success)
                {
                    text = match.Groups[1].Value;
                    // Dotted path: prefix A and nested struct B give A.B, and a member x inside it
                    // becomes A.B.x; at top level the empty prefix leaves the bare name.
                    string text3 = ((!string.Equals(prefix, "")) ? (prefix + "." + text) : text);
                    text2 = text3;
                    // The recursive call returns the index just past the nested struct's end line,
                    // so the loop continues there without its own increment.
                    num = CollectMembers(res, ri, lns, sk, num + 1, text2, depth + 1);
                }
                else
                {
                    Match match2 = memberRe.Match(input);
                    if (match2.Success)
                    {
                        GroupCollection groups = match2.Groups;
                        text = groups["name"].Value;
                        // The data type is trimmed, and each rxWsToSp match becomes one space
                        // before it is stored.
                        text2 = rxWsToSp.Replace(groups["dtype"].ValueSpan.Trim().ToString(), " ");
                        Group @group = groups["comment"];
                        string text4;
                        // A missing comment group gives an empty string rather than null.
                        if (!@group.Success)
                        {
                            text4 = "";
                        }
                        else
                        {
                            ReadOnlySpan<char> valueSpan = @group.ValueSpan;
                            text4 = valueSpan.Trim().ToString();
                        }

                        string item = text4;
                        string text5 = ((!string.Equals(prefix, "")) ? (prefix + "." + text) : text);
                        string item2 = text5;
                        // Tuple order is full name, data type, comment, section kind.
                        Tuple<string, string, string, string> tuple = new Tuple<string, string, string, string>(item2,
                            text2, item, sk);
                        res[ri.contents] = tuple;
                        ri.contents++;
                    }

                    // Lines that are neither a struct start, an end nor a member are passed over.
                    num++;
                }
            }
        }

        // Returns the index just past the end line; if the lines ran out first, it is one past the
        // array length, which callers' loops treat as finished.
        return num + 1;
    }

    /// <summary>flattenMembers(sectionKind, lines, startIdx) → (멤버[](이름, 타입,
    /// 주석, 섹션종류), 섹션 종료 다음 인덱스).</summary>
    internal static Tuple<Tuple<string, string, string, string>[], int> flattenMembers(
        string sectionKind,
        string[] lines,
        int startIdx)
    {
        // Each member occupies its own line, so the line count bounds the member count for the
        // buffer.
        Tuple<string, string, string, string>[] array =
            new Tuple<string, string, string, string>[lines.Length];
        FSharpRef<int> fSharpRef = new FSharpRef<int>(0);
        int item = CollectMembers(array, fSharpRef, lines, sectionKind, startIdx, "", 0);
        int num = fSharpRef.contents;
        // Trims the result to the count in the shared counter; no members gives an empty array.
        int num2 = num - 1;
        int length = array.Length;
        int item2 = ((num2 < 0 + length) ? num2 : (0 + length - 1));
        int num3 = item2 - 0 + 1;
        Tuple<string, string, string, string>[] item3 = new Tuple<string, string, string, string>[((num3 < 0) ? 0 : num3)];
        for (int i = 0; i <= item3.Length - 1; i++)
        {
            item3[i] = array[0 + i];
        }

        // Item2 is CollectMembers' return value, the index where the caller should resume.
        return new Tuple<Tuple<string, string, string, string>[], int>(item3, item);
    }

    /// <summary>parseBlock(rb) → (POU 정의 또는 None, 멤버 태그 리스트, 블록 타이틀).
    /// UDT는 멤버를 MEMBER 명령으로, DB는 BEGIN 이후 초기값 행을 ASSIGN 명령으로,
    /// FC/FB/OB/SFC/SFB는 BEGIN 이후 네트워크 코드를 명령으로 담는다. 그 밖의 블록은 None.</summary>
    internal static Tuple<FSharpOption<ProgramUnitDef>, FSharpList<NormalizedTag>, string> parseBlock(RawBlock rb)
    {
        // item holds the block title; it stays empty when no title line is found.
        string item = "";
        string[] lines = rb.blockLines;
        int length = lines.Length;
        // Members from all sections accumulate here; every member sits on a distinct line, so the
        // block length bounds the total.
        Tuple<string, string, string, string>[] array = new Tuple<string, string, string, string>[length];
        FSharpRef<int> fSharpRef = new FSharpRef<int>(0);
        // item2 becomes the first body line after BEGIN. It stays -1 when the block has no BEGIN,
        // which the item2 > 0 checks below read as no body.
        int item2 = -1;
        int num = 0;
        while (num < length)
        {
            string input = lines[num].Trim();
            if (string.IsNullOrEmpty(input))
            {
                num++;
                continue;
            }

            // The title is tested before the section start, so a line matching both counts as a
            // title.
            Match match = titleRe.Match(input);
            Match match2 = structRe.Match(input);
            if (match.Success)
            {
                ReadOnlySpan<char> valueSpan = match.Groups[1].ValueSpan;
                item = valueSpan.Trim().ToString();
                num++;
                continue;
            }

            if (versionRe.IsMatch(input) || nameRe.IsMatch(input))
            {
                num++;
                continue;
            }

            // Jumps straight to the index flattenMembers returns, so section lines are not
            // rescanned as headers.
            if (match2.Success)
            {
                string kind = match2.Groups[1].Value;
                Tuple<Tuple<string, string, string, string>[], int> tuple = flattenMembers(kind, lines, num + 1);
                int item3 = tuple.Item2;
                Tuple<string, string, string, string>[] item4 = tuple.Item1;
                for (int i = 0; i < item4.Length; i++)
                {
                    Tuple<string, string, string, string> value2 = item4[i];
                    array[fSharpRef.contents] = value2;
                    fSharpRef.contents++;
                }

                num = item3;
                continue;
            }

            if (beginRe.IsMatch(input))
            {
                item2 = num + 1;
                // Setting num to length ends the header scan; everything after BEGIN belongs to
                // the body.
                num = length;
                continue;
            }

            num++;
        }

        string blockKind = rb.blockKind;
        // The unit name is kind then number with nothing between, so DB and 10 gives DB10. A title
        // T makes it DB10_ followed by T, with every rxNonIdent match turned into an underscore.
        string text = PrintfModule.PrintFormatToStringThen<string>(
            new PrintfFormat<string, Unit, string, string, Tuple<string, int>>("%P()%P()",
                new object[] { blockKind, rb.blockNumber }, null));
        string pouName = string.IsNullOrEmpty(item)
            ? text
            : text + "_" + rxNonIdent.Replace(item, "_");

        Tuple<string, string, string, string>[] members =
            new Tuple<string, string, string, string>[fSharpRef.contents];
        Array.Copy(array, members, members.Length);

        // UDT emits one MEMBER instruction per collected member, numbered from 1, with name and
        // type as operands, and returns no tags.
        if (string.Equals(blockKind, "UDT"))
        {
            ListCollector<IlInstruction> memberCollector = default;
            for (int i = 0; i < fSharpRef.contents; i++)
            {
                Tuple<string, string, string, string> member = array[i];
                memberCollector.Add(new IlInstruction(i + 1, "MEMBER",
                    FSharpList<string>.Cons(member.Item1,
                        FSharpList<string>.Cons(member.Item2, FSharpList<string>.Empty))));
            }

            ProgramUnitDef udtDef = new ProgramUnitDef(pouName, memberCollector.Close());
            return new Tuple<FSharpOption<ProgramUnitDef>, FSharpList<NormalizedTag>, string>(
                FSharpOption<ProgramUnitDef>.Some(udtDef), FSharpList<NormalizedTag>.Empty, item);
        }

        if (string.Equals(blockKind, "DB"))
        {
            // DB declarations become tags, and the body lines after BEGIN become numbered ASSIGN
            // instructions.
            FSharpList<NormalizedTag> dbTags = membersToTags(blockKind, rb.blockNumber, members);
            FSharpList<IlInstruction> assignments;
            if (item2 > 0)
            {
                // length - item2 lines remain after BEGIN, which bounds the ASSIGN count.
                IlInstruction[] collected = new IlInstruction[length - item2];
                int count = 0;
                bool ended = false;
                int idx = item2;
                while (!ended && idx < length)
                {
                    string line = lines[idx];
                    // splitBlocks already cut off the block's own end line, so only an end line
                    // left inside the body stops this scan early.
                    if (blockEndRe.IsMatch(line.Trim()))
                    {
                        ended = true;
                    }
                    else if (!string.IsNullOrWhiteSpace(line))
                    {
                        // The operand is the trimmed line with trailing s_semiChars removed;
                        // numbering skips blank lines, so the third non-blank line is instruction
                        // 3.
                        collected[count] = new IlInstruction(count + 1, "ASSIGN",
                            FSharpList<string>.Cons(line.Trim().TrimEnd(s_semiChars), FSharpList<string>.Empty));
                        count++;
                    }

                    idx++;
                }

                ListCollector<IlInstruction> assignCollector = default;
                for (int i = 0; i < count; i++)
                {
                    assignCollector.Add(collected[i]);
                }

                assignments = assignCollector.Close();
            }
            else
            {
                assignments = FSharpList<IlInstruction>.Empty;
            }

            ProgramUnitDef dbDef = new ProgramUnitDef(pouName, assignments);
            return new Tuple<FSharpOption<ProgramUnitDef>, FSharpList<NormalizedTag>, string>(
                FSharpOption<ProgramUnitDef>.Some(dbDef), dbTags, item);
        }

        // Code-bearing kinds turn the body after BEGIN into instructions through parseCodeNetworks
        // and their declarations into tags; without BEGIN the instruction list is empty.
        if (string.Equals(blockKind, "FC") || string.Equals(blockKind, "FB") || string.Equals(blockKind, "OB")
            || string.Equals(blockKind, "SFC") || string.Equals(blockKind, "SFB"))
        {
            FSharpList<IlInstruction> instructions;
            if (item2 > 0)
            {
                instructions = parseCodeNetworks(lines, item2);
            }
            else
            {
                instructions = FSharpList<IlInstruction>.Empty;
            }

            FSharpList<NormalizedTag> codeTags = membersToTags(blockKind, rb.blockNumber, members);
            ProgramUnitDef codeDef = new ProgramUnitDef(pouName, instructions);
            return new Tuple<FSharpOption<ProgramUnitDef>, FSharpList<NormalizedTag>, string>(
                FSharpOption<ProgramUnitDef>.Some(codeDef), codeTags, item);
        }

        // Any other kind yields None, which is a null option in F#, with no tags but still the
        // title.
        return new Tuple<FSharpOption<ProgramUnitDef>, FSharpList<NormalizedTag>, string>(null, FSharpList<NormalizedTag>.Empty,
            item);
    }

    /// <summary>
    /// Exposes only each block's kind and number, in source order, for checking how text is split.
    /// </summary>
    public static Tuple<string, int>[] splitBlocksTest(string text)
    {
        RawBlock[] array = splitBlocks(text);
        Tuple<string, int>[] array2 = new Tuple<string, int>[array.Length];
        for (int i = 0; i < array2.Length; i++)
        {
            array2[i] = new Tuple<string, int>(array[i].blockKind, array[i].blockNumber);
        }

        return array2;
    }

    /// <summary>
    /// Null or empty text is rejected outright; longer text is probed on its first 4096 characters
    /// only, so a header further in is not seen.
    /// </summary>
    public static bool looksLikeStep7Source(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return false;
        }

        Regex regex = rxStep7Head;
        string input = ((text.Length > 4096)
            ? (text.Substring(0,
            4096))
            : text);
        return regex.IsMatch(input);
    }

    /// <summary>
    /// The size check runs before any read; a 157286400-byte file is reported as 150 MB, since the
    /// division truncates to whole megabytes.
    /// </summary>
    public static FSharpResult<LsplcParseResult, string> parseFile(string path)
    {
        if (File.Exists(path))
        {
            long length = new FileInfo(path).Length;
            if (length <= 104857600L)
            {
                return ParseSourceFile(path, null);
            }

            return FSharpResult<LsplcParseResult, string>.NewError(
                PrintfModule.PrintFormatToStringThen<string>(new PrintfFormat<string,
                    Microsoft.FSharp.Core.Unit, string, string, long>("STEP 7 소스 파일이 너무 큽니다 (%P() MB > 100 MB)",
                    new object[] { length / 1024L / 1024L }, null)));
        }

        return FSharpResult<LsplcParseResult, string>.NewError(
            "파일이 존재하지 않습니다: " + path);
    }

    /// <summary>
    /// Only existence is checked here before the folder is passed to ParseSourceFolder.
    /// </summary>
    public static FSharpResult<LsplcParseResult, string> parseFolder(string folder)
    {
        if (Directory.Exists(folder))
        {
            return ParseSourceFolder(folder, null);
        }

        return FSharpResult<LsplcParseResult, string>.NewError("폴더가 존재하지 않습니다: " + folder);
    }
}
