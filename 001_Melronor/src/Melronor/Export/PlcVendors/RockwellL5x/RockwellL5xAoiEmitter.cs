/*
 * Turns a list of vendor-neutral network statements into Rockwell RLL rung text and writes Logix
 * tag initial values as L5X XML data elements. renderRllRoutine emits the prologue rungs first,
 * then one rung for each boolean coil, system function or user function block call. Comment
 * statements add no rung of their own; their text is held and attached to the next rung that is
 * emitted. The rung helpers and add are shared: every rung goes through add together with the same
 * mutable cell.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;
using Melronor.Export.PlcVendors.RockwellL5x;
using static Melronor.Export.PlcVendors.RockwellL5x.RockwellL5xAoiEmitter;
using static Melronor.Codegen.VendorUserFbIr;

namespace Melronor.Export.PlcVendors.RockwellL5x;

public static partial class RockwellL5xAoiEmitter
{
    /// <summary>
    /// Needs fbMap to contain every function block named by a VUserFbCall statement, because the
    /// lookup below uses the indexer and throws KeyNotFoundException for a missing name.
    /// </summary>
    internal static FSharpList<RllRungRecord> renderRllRoutine(
        FSharpMap<string, VendorUserFbSpec> fbMap,
        string alwaysOnSym,
        string alwaysOffSym,
        FSharpList<Tuple<FSharpOption<string>, string>> prologueRungs,
        FSharpList<VendorNetStmt> stmts)
    {
        // Rungs are collected in a mutable list in the order they are emitted, and that order is
        // kept in the returned F# list.
        var rungs = new List<RllRungRecord>();
        // One mutable cell, starting at 0, is passed to every add call, so whatever add stores in
        // it carries over from one rung to the next.
        var tmp = new FSharpRef<int>(0);

        // Null means no comment is waiting; each statement that emits a rung consumes this value
        // and then resets it.
        FSharpOption<string> pendingComment = null;

        // Prologue rungs carry their own optional comments and are emitted before any statement,
        // without touching pendingComment.
        for (var pr = prologueRungs; !pr.IsEmpty; pr = pr.Tail)
        {
            var pg = pr.Head;
            add(rungs, tmp, pg.Item1, pg.Item2);
        }

        for (var stmt = stmts; !stmt.IsEmpty; stmt = stmt.Tail)
        {
            switch (stmt.Head)
            {
                case VendorNetStmt.VComment vc:
                    {
                        var txt = vc.text;
                        // Consecutive comments are merged into one, so "A" followed by "B" becomes
                        // "A | B" on the next rung.
                        var next = pendingComment == null
                            ? FSharpOption<string>.Some(txt)
                            : FSharpOption<string>.Some(pendingComment.Value + " | " + txt);
                        pendingComment = next;
                        break;
                    }
                case VendorNetStmt.VBoolCoil bc:
                    {
                        var tree = bc.tree;
                        var targetSym = bc.targetSym;
                        // The coil's condition tree is rendered as series/branch instructions
                        // ahead of a single OTE on the target.
                        var inner = renderBoolTreeMnemonic(alwaysOnSym, tree);
                        add(rungs, tmp, pendingComment, $"{inner}OTE({targetSym});");
                        pendingComment = null;
                        break;
                    }
                case VendorNetStmt.VSysFunc1 s1:
                    {
                        var outSym = s1.outSym;
                        var outDt = s1.outDt;
                        var inVal = s1.inVal;
                        var inDt = s1.inDt;
                        var enChs = s1.enableContacts;
                        // Only a BOOL output goes through a boolean tree and OTE; any other data
                        // type becomes a MOV.
                        if (string.Equals(outDt, "BOOL"))
                        {
                            // The literals TRUE and FALSE become constant trees; any other input
                            // is treated as a normally-true contact on that symbol.
                            var core =
                                string.Equals(inVal, "TRUE") ? VendorBoolTree.VBTrue :
                                string.Equals(inVal, "FALSE") ? VendorBoolTree.VBFalse :
                                VendorBoolTree.NewVBAtom(true, inVal);

                            VendorBoolTree tree;

                            if (enChs.IsEmpty)
                            {
                                tree = core;
                            }
                            else
                            {
                                // andParts keep each enable's stored polarity, and orParts flip
                                // it, so orParts is true exactly when some enable is not
                                // satisfied.
                                var andParts = ListModule.Map(FSharpFunc<Tuple<bool, string>, VendorBoolTree>.FromConverter(ch => VendorBoolTree.NewVBAtom(ch.Item1, ch.Item2)), enChs);
                                var orParts = ListModule.Map(FSharpFunc<Tuple<bool, string>, VendorBoolTree>.FromConverter(ch => VendorBoolTree.NewVBAtom(!ch.Item1, ch.Item2)), enChs);

                                // Boolean result with enables becomes a latch: (enables AND value)
                                // OR (any enable missing AND current output), so the output keeps
                                // its last value while the enables are off.
                                tree = VendorBoolTree.NewVBOr(FSharpList<VendorBoolTree>.Cons(
                                    VendorBoolTree.NewVBAnd(FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAnd(andParts), FSharpList<VendorBoolTree>.Cons(core, FSharpList<VendorBoolTree>.Empty))),
                                    FSharpList<VendorBoolTree>.Cons(
                                        VendorBoolTree.NewVBAnd(FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBOr(orParts), FSharpList<VendorBoolTree>.Cons(VendorBoolTree.NewVBAtom(true, outSym), FSharpList<VendorBoolTree>.Empty))),
                                        FSharpList<VendorBoolTree>.Empty)));
                            }

                            // With one enable (true,"EN") and input "X", the rendered tree is (EN
                            // AND X) OR (NOT EN AND outSym).
                            var innerB = renderBoolTreeMnemonic(alwaysOnSym, tree);
                            add(rungs, tmp, pendingComment, $"{innerB}OTE({outSym});");
                        }
                        else
                        {
                            // The flag passed to renderAtomMnemonic is negated here, the same as
                            // for the series contacts in the compare and arithmetic branches
                            // below.
                            var enbStr = string.Concat(enChs.Select(ch => renderAtomMnemonic(alwaysOnSym, !ch.Item1, ch.Item2)));
                            var body = fmtRllValueOperand(alwaysOnSym, alwaysOffSym, inDt, inVal);

                            // No hold branch is built here; the MOV is simply gated by the series
                            // enable contacts.
                            add(rungs, tmp, pendingComment, $"{enbStr}MOV({body},{outSym});");
                        }

                        pendingComment = null;
                        break;
                    }
                case VendorNetStmt.VSysFunc2 s2:
                    {
                        var outSym = s2.outSym;
                        var op = s2.op;
                        var dt = s2.inDt;
                        var in2 = s2.in2;
                        var in1 = s2.in1;
                        var enChs = s2.enableContacts;
                        // Both operands are formatted with the input data type, because the output
                        // type plays no part in formatting them.
                        var oa = fmtRllValueOperand(alwaysOnSym, alwaysOffSym, dt, in1);
                        var ba = fmtRllValueOperand(alwaysOnSym, alwaysOffSym, dt, in2);

                        if (isCompareOp2(op))
                        {
                            // Produces for example EQU(a,b), using the mnemonic that
                            // rllCmpMnemonic returns for op.
                            var cc = $"{rllCmpMnemonic(op)}({oa},{ba})";
                            if (enChs.IsEmpty)
                            {
                                add(rungs, tmp, pendingComment, $"{cc}OTE({outSym});");
                            }
                            else
                            {
                                var enbW = string.Concat(enChs.Select(ch => renderAtomMnemonic(alwaysOnSym, !ch.Item1, ch.Item2)));
                                // Only this else branch can reach this test, so enChs is never
                                // empty at this point; the check only picks between one contact
                                // and a bracketed list of parallel contacts.
                                var tail = !enChs.IsEmpty && enChs.Tail.IsEmpty
                                    ? renderAtomMnemonic(alwaysOnSym, enChs.Head.Item1, enChs.Head.Item2)
                                    : "[" + string.Join(" ,", enChs.Select(ch => renderAtomMnemonic(alwaysOnSym, ch.Item1, ch.Item2))) + " ]";
                                // Compare with enables follows the same hold pattern on one rung:
                                // [enables, compare , enable off branch, XIC(out)]OTE(out). With one
                                // enable the branch is that contact inverted; with several the
                                // inverted contacts are bracketed as parallel branches.
                                add(rungs, tmp, pendingComment, $"[{enbW}{cc} ,{tail}XIC({outSym}) ]OTE({outSym});");
                            }
                        }
                        else
                        {
                            var enbW = string.Concat(enChs.Select(ch => renderAtomMnemonic(alwaysOnSym, !ch.Item1, ch.Item2)));
                            // Arithmetic instructions take the destination as a third operand, for
                            // example ADD(a,b,out), so no OTE is emitted.
                            var inner = $"{rllArithMnemonic(op)}({oa},{ba},{outSym})";
                            add(rungs, tmp, pendingComment, $"{enbW}{inner};");
                        }

                        pendingComment = null;
                        break;
                    }
                case VendorNetStmt.VUserFbCall fbMini:
                    {
                        var acc = fbMini.outBindings;
                        var instName = fbMini.instName;
                        var addList = fbMini.inBindings;
                        var fbName = fbMini.fbName;
                        var comment = fbMini.comment;
                        var spec = fbMap[fbName];
                        var aoiName = toAoiName(fbName);
                        // Pin bindings are turned into maps keyed by pin name; with a duplicate
                        // key in the list, the later entry wins.
                        var addMap = MapModule.OfList(addList);
                        var accMap = MapModule.OfList(acc);

                        var argsIn = ListModule.Map(FSharpFunc<VendorPinDecl, string>.FromConverter(p => aoi_argument_for_carrier(alwaysOnSym, alwaysOffSym, addMap, p)), spec.Inputs);
                        var argsOut = ListModule.Map(FSharpFunc<VendorPinDecl, string>.FromConverter(p => aoi_out_binding_argument(accMap, p)), spec.Outputs);
                        // Argument order is the instance name, then the input pins in spec order,
                        // then the output pins in spec order, whatever order the bindings came in.
                        var all = FSharpList<string>.Cons(instName, ListModule.Append(argsIn, argsOut));
                        // If both a pending comment and a non-blank call comment exist, they are
                        // joined as "pending | call"; otherwise whichever one exists is used, and
                        // null is used when neither does.
                        var cmtMerged =
                            pendingComment != null && !string.IsNullOrWhiteSpace(comment) ? FSharpOption<string>.Some(pendingComment.Value + " | " + comment) :
                            pendingComment ?? (string.IsNullOrWhiteSpace(comment) ? null : FSharpOption<string>.Some(comment));

                        add(rungs, tmp, cmtMerged, $"{aoiName}({string.Join(",", all)});");
                        pendingComment = null;
                        break;
                    }
            }
        }

        // Turns the collected rungs into an immutable F# list in the same order.
        return SeqModule.ToList(rungs);
    }

    /// <summary>
    /// Appends one L5X Data element for a tag with the given data type and initial value; each line
    /// is prefixed with indent and ends with "\n".
    /// </summary>
    internal static void appendDecoratedTagDataXml(StringBuilder sb, string indent, string dt, string initVal)
    {
        var logix = logixDataType(dt);

        // STRING tags always get an empty String-format element, and initVal is ignored.
        if (string.Equals(logix, "STRING"))
        {
            sb.Append($"{indent}<Data Format=\"String\" Length=\"0\"><![CDATA[]]></Data>\n");
            return;
        }

        // The radix attribute text, if any, is produced from the Logix type and placed straight
        // after the DataType attribute.
        var radixAttr = logixRadixAttr(logix);
        var val = logixDecoratedValue(logix, initVal);

        sb.Append($"{indent}<Data Format=\"Decorated\">\n");
        // The value is XML-escaped so that characters such as quotes or ampersands cannot break
        // the attribute.
        sb.Append($"{indent}  <DataValue DataType=\"{logix}\"{radixAttr} Value=\"{xmlEscape(val)}\"/>\n");
        sb.Append($"{indent}</Data>\n");
    }
}
