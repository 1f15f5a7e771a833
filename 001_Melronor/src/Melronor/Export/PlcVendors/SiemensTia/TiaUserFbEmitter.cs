/*
 * Turns codegen boolean trees and net statements into TIA FLG network XML fragments, and hands out
 * free I/Q addresses. renderFlgNet walks a VendorNetStmt list in order, passes each statement to
 * one FlgNetRoutineBuilder, and returns the units that builder collected. WireBoolTreeToNet,
 * EmitCompareBlock and EmitMathBlock never build a document themselves. They get part UIds from
 * allocUid, hand finished Part XML strings to addPart, and record connections through addWire.
 * AllocateIoAddress keeps its state outside itself: used-bit sets and FSharpRef cursors supplied
 * by the caller. Reusing the same sets and cursors across calls is what keeps later allocations
 * clear of earlier ones.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using Melronor.Codegen;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcVendors.SiemensTia;

/// VBoolTree から FLG(en/eno 直列) NetSource を生成する
[CompilationMapping(SourceConstructFlags.Module)]
public static partial class TiaUserFbEmitter
{
    /// Ir型名 → TIA UDT型識別子
    internal static string tiaTypeName(string _arg1)
    {
        // Only "BOOL" and "REAL" get their own names; every other Ir type name, for example "INT",
        // and also null, maps to "DInt".
        if (string.Equals(_arg1, "BOOL") || string.Equals(_arg1, "REAL"))
        {
            // This branch is reached only for "BOOL" or "REAL", so anything that is not "BOOL"
            // here must be "REAL".
            return !string.Equals(_arg1, "BOOL") ? "Real" : "Bool";
        }
        return "DInt";
    }
    /// Codegen の VendorBoolTree を再帰的に展開し、呼び出し回路 (NetSource) を返す。
    internal static TiaUserFbEmitter.NetSource WireBoolTreeToNet(TiaUserFbEmitter.FlgNetRoutineBuilder a, FSharpFunc<Unit, int> allocUid, FSharpFunc<string, FSharpFunc<string, int>> addAccess, FSharpFunc<string, Unit> addPart, FSharpFunc<TiaUserFbEmitter.NetSource, FSharpFunc<TiaUserFbEmitter.NetSink, Unit>> addWire, TiaUserFbEmitter.NetSource inSrc, VendorBoolTree t)
    {
        // The loop lets a single-child OR replace t and start again without recursing; every other
        // case leaves through a return.
        while (true)
        {
            // A new router is built on each pass, but only the multi-child OR case uses it, to
            // wire every branch from the same inSrc.
            var evalTree = new TiaUserFbEmitter.BoolTreeRouter(a, allocUid, addAccess, addPart, addWire);

            VendorBoolTree subTree;
            switch (t.Tag)
            {
                case 0:
                default:
                {
                    var atom = (VendorBoolTree.VBAtom)t;
                    var item = atom.sym;
                    var isNo = atom.isNo;
                    // Literal TRUE and FALSE atoms are wired against the always-on symbol instead
                    // of a variable; TRUE passes isNo through unchanged, while FALSE passes its
                    // negation.
                    if (string.Equals(item, "TRUE"))
                    {
                        return bgh(allocUid, addAccess, addPart, addWire, inSrc, isNo, a.alwaysOnSym);
                    }
                    else if (string.Equals(item, "FALSE"))
                    {
                        return bgh(allocUid, addAccess, addPart, addWire, inSrc, !isNo, a.alwaysOnSym);
                    }
                    else
                    {
                        return bgh(allocUid, addAccess, addPart, addWire, inSrc, isNo, item);
                    }
                }
                // Tags 1 and 2 make the same always-on call as a literal TRUE or FALSE atom, with
                // the flag fixed at true or false.
                case 1:
                    return bgh(allocUid, addAccess, addPart, addWire, inSrc, true, a.alwaysOnSym);
                case 2:
                    return bgh(allocUid, addAccess, addPart, addWire, inSrc, false, a.alwaysOnSym);
                case 3:
                {
                    var andOp = (VendorBoolTree.VBAnd)t;
                    var item_and = andOp.Item;
                    // Each child is expanded through AndChildFlattener and the resulting lists are
                    // joined, so list2 can hold more or fewer entries than item_and.
                    var list2 = Microsoft.FSharp.Collections.ListModule.Collect<VendorBoolTree, VendorBoolTree>(TiaUserFbEmitter.AndChildFlattener.Instance, item_and);
                    // An AND with no children after flattening is wired exactly like the
                    // constant-true case.
                    if (list2.IsEmpty)
                    {
                        return bgh(allocUid, addAccess, addPart, addWire, inSrc, true, a.alwaysOnSym);
                    }

                    // The children are wired in series: each child's output becomes the next
                    // child's input, so [A;B;C] gives inSrc→A→B→C and returns C's output source.
                    var currentSrc = inSrc;
                    var list4 = list2;
                    while (!list4.IsEmpty)
                    {
                        var head = list4.Head;
                        currentSrc = WireBoolTreeToNet(a, allocUid, addAccess, addPart, addWire, currentSrc, head);
                        list4 = list4.Tail;
                    }
                    return currentSrc;
                }
                case 4:
                {
                    var orOp = (VendorBoolTree.VBOr)t;
                    var item_or = orOp.Item;
                    // OR children are flattened the same way, through OrChildFlattener.
                    var list4 = Microsoft.FSharp.Collections.ListModule.Collect<VendorBoolTree, VendorBoolTree>(TiaUserFbEmitter.OrChildFlattener.Instance, item_or);
                    if (list4.IsEmpty)
                    {
                        // An empty OR is wired like the constant-false case.
                        return bgh(allocUid, addAccess, addPart, addWire, inSrc, false, a.alwaysOnSym);
                    }
                    else if (list4.Tail.IsEmpty)
                    {
                        // With one child there is nothing to merge, so the loop processes that
                        // child with the unchanged inSrc and no "O" part is emitted.
                        subTree = list4.Head;
                        t = subTree;
                        continue;
                    }
                    else
                    {
                        // Every branch starts from the same inSrc, which makes the branches
                        // parallel; Map keeps list order, and that order decides which "in" pin
                        // each branch reaches.
                        var mergerSrc = Microsoft.FSharp.Collections.ListModule.Map<VendorBoolTree, TiaUserFbEmitter.NetSource>(evalTree.Invoke(inSrc), list4);
                        // The merger UId is allocated only after all branches are wired, so it
                        // comes after every UId used inside the branches.
                        var mergerUid = allocUid.Invoke(null);
                        // Card is the number of branch outputs; three branches give Card 3 with
                        // pins in1, in2 and in3.
                        var mergerStr = new StringBuilder().Append(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("                <Part Name=\"O\" UId=\"%d\">\n")).Invoke(mergerUid))
                            .Append(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("                  <TemplateValue Name=\"Card\" Type=\"Cardinality\">%d</TemplateValue>\n")).Invoke(Microsoft.FSharp.Collections.ListModule.Length(mergerSrc)))
                            .Append("                </Part>")
                            .ToString();
                        
                        addPart.Invoke(mergerStr);
                        
                        var pinIndex = 0;
                        var mergerList = mergerSrc;
                        while (!mergerList.IsEmpty)
                        {
                            var src = mergerList.Head;
                            var currentPinIndex = pinIndex;
                            
                            // Pin names are 1-based: the first branch output goes to "in1".
                            FSharpFunc<TiaUserFbEmitter.NetSource, TiaUserFbEmitter.NetSink>.InvokeFast(addWire, src, TiaUserFbEmitter.NetSink.NewPinSink(mergerUid, Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("in%d")).Invoke(currentPinIndex + 1)));
                            pinIndex++;
                            mergerList = mergerList.Tail;
                        }
                        // Whatever follows this OR continues from the merger's "out" pin.
                        return TiaUserFbEmitter.NetSource.NewPinSrc(mergerUid, "out");
                    }
                }
            }
        }
    }

    /// 比較系 System関数コンポーネント(EQ 等) 生成
    internal static void EmitCompareBlock(FSharpFunc<Unit, int> allocUid, FSharpFunc<string, Unit> addPart, FSharpFunc<TiaUserFbEmitter.NetSource, FSharpFunc<TiaUserFbEmitter.NetSink, Unit>> addWire, TiaUserFbEmitter.NetSource enSrc, int in1AccUid, int in2AccUid, int outAccUid, string srcType, string cmpOp, Unit unitVar)
    {
        // Any operator other than EQ, NE, LT, LE or GT, including an unknown string, becomes "Ge".
        var tiaOp = string.Equals(cmpOp, "EQ") ? "Eq" : (string.Equals(cmpOp, "NE") ? "Ne" : (string.Equals(cmpOp, "LT") ? "Lt" : (string.Equals(cmpOp, "LE") ? "Le" : (string.Equals(cmpOp, "GT") ? "Gt" : "Ge"))));
        
        // The comparator UId is allocated before the coil UId, so the coil always gets the later
        // number.
        var compUid = allocUid.Invoke(null);
        var xmlString = new StringBuilder().Append(FSharpFunc<string, int>.InvokeFast((FSharpFunc<string, FSharpFunc<int, string>>)Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("                <Part Name=\"%s\" UId=\"%d\">\n")), tiaOp, compUid))
            .Append(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("                  <TemplateValue Name=\"SrcType\" Type=\"Type\">%s</TemplateValue>\n")).Invoke(srcType))
            .Append("                </Part>")
            .ToString();
        addPart.Invoke(xmlString);
        
        var coilUid = allocUid.Invoke(null);
        addPart.Invoke(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("                <Part Name=\"Coil\" UId=\"%d\"/>")).Invoke(coilUid));
        
        // The incoming power flow goes to the comparator's "pre" pin, and the two operands are
        // read through their access UIds.
        FSharpFunc<TiaUserFbEmitter.NetSource, TiaUserFbEmitter.NetSink>.InvokeFast(addWire, enSrc, TiaUserFbEmitter.NetSink.NewPinSink(compUid, "pre"));
        FSharpFunc<TiaUserFbEmitter.NetSource, TiaUserFbEmitter.NetSink>.InvokeFast(addWire, TiaUserFbEmitter.NetSource.NewIdentSrc(in1AccUid), TiaUserFbEmitter.NetSink.NewPinSink(compUid, "in1"));
        FSharpFunc<TiaUserFbEmitter.NetSource, TiaUserFbEmitter.NetSink>.InvokeFast(addWire, TiaUserFbEmitter.NetSource.NewIdentSrc(in2AccUid), TiaUserFbEmitter.NetSink.NewPinSink(compUid, "in2"));
        
        // The comparison result drives a Coil whose operand is outAccUid, so the boolean result is
        // stored through that coil.
        FSharpFunc<TiaUserFbEmitter.NetSource, TiaUserFbEmitter.NetSink>.InvokeFast(addWire, TiaUserFbEmitter.NetSource.NewPinSrc(compUid, "out"), TiaUserFbEmitter.NetSink.NewPinSink(coilUid, "in"));
        FSharpFunc<TiaUserFbEmitter.NetSource, TiaUserFbEmitter.NetSink>.InvokeFast(addWire, TiaUserFbEmitter.NetSource.NewIdentSrc(outAccUid), TiaUserFbEmitter.NetSink.NewPinSink(coilUid, "operand"));
    }

    /// 算術系 System関数コンポーネント(ADD 等) 生成
    internal static void EmitMathBlock(FSharpFunc<Unit, int> allocUid, FSharpFunc<string, Unit> addPart, FSharpFunc<TiaUserFbEmitter.NetSource, FSharpFunc<TiaUserFbEmitter.NetSink, Unit>> addWire, TiaUserFbEmitter.NetSource enSrc, int in1AccUid, int in2AccUid, int outAccUid, string srcType, string mathOp, Unit unitVar)
    {
        // Any operator other than ADD, MUL, SUB or DIV falls through to "Mod".
        string tiaOp;
        if (string.Equals(mathOp, "ADD"))
        {
            tiaOp = "Add";
        }
        else if (string.Equals(mathOp, "MUL"))
        {
            tiaOp = "Mul";
        }
        else if (string.Equals(mathOp, "SUB"))
        {
            tiaOp = "Sub";
        }
        else if (string.Equals(mathOp, "DIV"))
        {
            tiaOp = "Div";
        }
        else
        {
            tiaOp = "Mod";
        }
        
        var compUid = allocUid.Invoke(null);
        var xmlString = new StringBuilder()
            .Append(FSharpFunc<string, int>.InvokeFast((FSharpFunc<string, FSharpFunc<int, string>>)Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("                <Part Name=\"%s\" UId=\"%d\">\n")), tiaOp, compUid));
        
        // Only Add and Mul get a Card template value, fixed at two inputs; Sub, Div and Mod get
        // none.
        if (tiaOp is "Add" or "Mul")
        {
            xmlString.Append("                  <TemplateValue Name=\"Card\" Type=\"Cardinality\">2</TemplateValue>\n");
        }
        
        xmlString.Append(Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, string>>(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("                  <TemplateValue Name=\"SrcType\" Type=\"Type\">%s</TemplateValue>\n")).Invoke(srcType))
            .Append("                </Part>");
            
        addPart.Invoke(xmlString.ToString());
        
        // Enable flows into "en"; "eno" is wired to OpenSink, so nothing is chained after this
        // block.
        FSharpFunc<TiaUserFbEmitter.NetSource, TiaUserFbEmitter.NetSink>.InvokeFast(addWire, enSrc, TiaUserFbEmitter.NetSink.NewPinSink(compUid, "en"));
        FSharpFunc<TiaUserFbEmitter.NetSource, TiaUserFbEmitter.NetSink>.InvokeFast(addWire, TiaUserFbEmitter.NetSource.NewPinSrc(compUid, "eno"), TiaUserFbEmitter.NetSink.OpenSink);
        
        FSharpFunc<TiaUserFbEmitter.NetSource, TiaUserFbEmitter.NetSink>.InvokeFast(addWire, TiaUserFbEmitter.NetSource.NewIdentSrc(in1AccUid), TiaUserFbEmitter.NetSink.NewPinSink(compUid, "in1"));
        FSharpFunc<TiaUserFbEmitter.NetSource, TiaUserFbEmitter.NetSink>.InvokeFast(addWire, TiaUserFbEmitter.NetSource.NewIdentSrc(in2AccUid), TiaUserFbEmitter.NetSink.NewPinSink(compUid, "in2"));
        
        // Unlike the compare block, the result goes straight to outAccUid as an identifier sink,
        // without a coil.
        FSharpFunc<TiaUserFbEmitter.NetSource, TiaUserFbEmitter.NetSink>.InvokeFast(addWire, TiaUserFbEmitter.NetSource.NewPinSrc(compUid, "out"), TiaUserFbEmitter.NetSink.NewIdentSink(outAccUid));
    }

    /// Codegen の VendorNetStmt リストを走査して CompileUnitSpec リストを生成する。
    [CompilationArgumentCounts(new int[] { 1, 1, 1, 1 })]
    internal static FSharpList<TiaUserFbEmitter.CompileUnitSpec> renderFlgNet(bool isLocalBlock, FSharpFunc<string, TiaUserFbEmitter.TiaStorageKind> resolveStorage, FSharpMap<string, VendorUserFbSpec> fbSpecMap, FSharpList<VendorNetStmt> stmts)
    {
        // One builder collects every statement, and it is created with the literal "SYS_ALWAYS_ON"
        // together with the locality flag and storage resolver.
        var builder = new TiaUserFbEmitter.FlgNetRoutineBuilder(isLocalBlock, "SYS_ALWAYS_ON", resolveStorage);
        var list = stmts;
        
        while (!list.IsEmpty)
        {
            var stmt = list.Head;
            // Statements are handled in list order; a tag above 4 matches no case and is skipped
            // without output.
            switch (stmt.Tag)
            {
                case 0:
                {
                    var commentStmt = (VendorNetStmt.VComment)stmt;
                    builder.AddComment(commentStmt.text);
                    break;
                }
                case 1:
                {
                    var coilStmt = (VendorNetStmt.VBoolCoil)stmt;
                    var tree = coilStmt.tree;
                    var targetSym = coilStmt.targetSym;
                    builder.EmitBoolTreeCoil(tree, targetSym);
                    break;
                }
                case 2:
                {
                    var sysFunc1 = (VendorNetStmt.VSysFunc1)stmt;
                    var outSym = sysFunc1.outSym;
                    var outDt = sysFunc1.outDt;
                    var inVal = sysFunc1.inVal;
                    var inDt = sysFunc1.inDt;
                    var enables = sysFunc1.enableContacts;
                    // A single-input system function is always emitted as MOVE, whatever other
                    // fields the statement carries.
                    builder.EmitSysFunc1(enables, "MOVE", inDt, inVal, outDt, outSym);
                    break;
                }
                case 3:
                {
                    var sysFunc2 = (VendorNetStmt.VSysFunc2)stmt;
                    var outSym = sysFunc2.outSym;
                    var outDt = sysFunc2.outDt;
                    var op = sysFunc2.op;
                    var inDt = sysFunc2.inDt;
                    var in2 = sysFunc2.in2;
                    var in1 = sysFunc2.in1;
                    var enables = sysFunc2.enableContacts;
                    // The operator value is turned into its name by VendorUserFbIr.sysOp2Name
                    // before the builder sees it.
                    builder.EmitSysFunc2(enables, VendorUserFbIr.sysOp2Name(op), inDt, in1, in2, outDt, outSym);
                    break;
                }
                case 4:
                {
                    var userFbCall = (VendorNetStmt.VUserFbCall)stmt;
                    var outBindings = userFbCall.outBindings;
                    var instName = userFbCall.instName;
                    var inBindings = userFbCall.inBindings;
                    var fbName = userFbCall.fbName;
                    var comment = userFbCall.comment;
                    // The FSharpMap indexer throws KeyNotFoundException when fbName has no spec in
                    // fbSpecMap.
                    builder.EmitUserFbCall(fbSpecMap[fbName], instName, comment, inBindings, outBindings);
                    break;
                }
            }
            
            list = list.Tail;
        }
        // The units collected by the builder are copied into an F# list once every statement has
        // been processed.
        return Microsoft.FSharp.Collections.SeqModule.ToList<TiaUserFbEmitter.CompileUnitSpec>(builder.units);
    }

    /// SCLローカルブロック用の予約語セット
    [CompilationMapping(SourceConstructFlags.Value)]
    internal static HashSet<string> sclLocalKeywords
    {
        get
        {
            // Reads UserFbBundleComparer.ReservedKeywords on each access.
            return AddressValidation.UserFbBundleComparer.ReservedKeywords;
        }
    }

    /// 1行の #... 形式を SCL パーサがローカル変数と認識できる #"..." 形式へ変換する
    internal static string toTiaLocalScl(string rawLine)
    {
        // Every identifier-shaped word between word boundaries is replaced by what
        // HashPrefixMatcher returns; the matcher receives the whole raw line, so it can look at
        // context beyond the match.
        return Regex.Replace(rawLine, "\\b([A-Za-z_][A-Za-z0-9_]*)\\b", new TiaUserFbEmitter.HashPrefixMatcher(rawLine).Invoke);
    }

    /// Q/I領域のビットバッティングを防ぐための空きビット検索。指定開始位置から、指定ビット数分が未使用かを確認する
    internal static bool IsBitRangeFree(HashSet<int> usedBits, int startBit, int widthBits)
    {
        // The scan stops at the first used bit; a width of zero or less checks nothing and returns
        // true.
        var isFree = true;
        var i = 0;
        while (isFree && i < widthBits)
        {
            if (usedBits.Contains(startBit + i))
            {
                isFree = false;
            }
            i++;
        }
        return isFree;
    }

    /// Q/I領域のビットバッティングを防ぐための確保処理
    internal static void MarkBitRangeUsed(HashSet<int> usedBits, int startBit, int widthBits)
    {
        // Marks bits startBit through startBit+widthBits-1; for example, start 16 with width 32
        // marks 16..47. A width of zero or less marks nothing, and bits already in the set stay as
        // they are.
        int endBit;
        var i = 0;
        endBit = widthBits - 1;
        if (endBit >= i)
        {
            do
            {
                var _ = usedBits.Add(startBit + i);
                i++;
            } while (i != endBit + 1);
        }
    }

    /// 空いているビット/ドワード位置を確保して返す
    internal static string AllocateIoAddress(HashSet<int> usedInBits, HashSet<int> usedOutBits, FSharpRef<int> nextInBitIndex, FSharpRef<int> nextInDwordByte, FSharpRef<int> nextOutBitIndex, FSharpRef<int> nextOutDwordByte, bool isOutput, string dt)
    {
        // The area letter and the used-bit set both follow isOutput, so inputs and outputs never
        // share occupancy.
        var area = isOutput ? "Q" : "I";
        var usedBits = isOutput ? usedOutBits : usedInBits;
        
        // The size is looked up for every type but is used only by the non-BOOL branch.
        var size = AddressCollisionValidator.dataTypeBits.Invoke(dt);
        
        if (string.Equals(dt, "BOOL"))
        {
            // BOOL bits are searched one at a time from the cursor; afterwards the cursor points
            // just past the bit taken.
            var i = isOutput ? nextOutBitIndex.contents : nextInBitIndex.contents;
            while (!IsBitRangeFree(usedBits, i, 1))
            {
                i++;
            }
            MarkBitRangeUsed(usedBits, i, 1);
            if (isOutput)
            {
                nextOutBitIndex.contents = i + 1;
            }
            else
            {
                nextInBitIndex.contents = i + 1;
            }
            
            // Bit i is written as byte i/8 and bit i%8; input bit 10 becomes "%I1.2".
            var bitAddr = FSharpFunc<string, int>.InvokeFast(
                Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>, Unit, string, string, Tuple<string, int, int>>("%%%s%d.%d")),
                area, i / 8, i % 8);
            
            return bitAddr;
        }
        else
        {
            // Non-BOOL values take at least 32 bits; a larger type, such as one of 64 bits, takes
            // its own size.
            var numBits = 32 < size ? size : 32;
            var numBytes = isOutput ? nextOutDwordByte.contents : nextInDwordByte.contents;
            
            // The search starts at the dword cursor and steps 4 bytes at a time. It checks the
            // same bit set as BOOL allocations, so a dword never overlaps bits already taken.
            while (!IsBitRangeFree(usedBits, numBytes * 8, numBits))
            {
                numBytes += 4;
            }
            MarkBitRangeUsed(usedBits, numBytes * 8, numBits);
            if (isOutput)
            {
                // The cursor moves forward 4 bytes even for a value wider than 32 bits; the next
                // call's free-range check then steps past the extra bits that remain marked.
                nextOutDwordByte.contents = numBytes + 4;
            }
            else
            {
                nextInDwordByte.contents = numBytes + 4;
            }
            
            // The byte offset is printed after a "D" marker; output byte 8 becomes "%QD8".
            var dwordAddr = FSharpFunc<string, int>.InvokeFast(
                Microsoft.FSharp.Core.PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<int, string>>>(
                    new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%%%sD%d")),
                area, numBytes);
                
            return dwordAddr;
        }
    }
}
