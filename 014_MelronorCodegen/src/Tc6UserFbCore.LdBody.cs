/*
 * Renders a list of network statements into one ladder-diagram body as XML text, walking the
 * statements in order and appending comments, power rails, contact chains, coils, variables and
 * function blocks to a single StringBuilder. Every row shares refs with the helpers: one counter
 * for localId values, one for executionOrderId values, a vertical cursor that each row advances by
 * its own height, and an x offset. Because the helpers read and bump those same refs, elements
 * must be emitted in the order shown for ids and connection references to line up. Layout sizes
 * come from one of two sets, picked up front from the computed network width. The result bundles
 * the XML, the number of rungs and the final value of the localId counter.
 */
using System;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Connection = System.Tuple<int, Microsoft.FSharp.Core.FSharpOption<string>>;

namespace Melronor.Codegen
{
    public static partial class Tc6UserFbCore
    {
        public static Tc6RenderedLdBody renderLdBody(FSharpMap<string, VendorUserFbSpec> fbMap, string alwaysOnSym, string indent, FSharpList<VendorNetStmt> stmts)
        {
            // Builds an F# printf formatter from a runtime format string; T must be the curried
            // function type matching the placeholders in order, so "%s %d %d" needs
            // FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>, and each Invoke below
            // supplies one argument.
            static T Sprintf<T>(string format) =>
                ExtraTopLevelOperators.PrintFormatToString(new PrintfFormat<T, Unit, string, string>(format));

            // Wraps one source as a one-element connection list: the localId to connect from, plus
            // an optional output pin name (Some("OUT"), Some("ENO") or an FB pin name where a
            // block has several outputs, None otherwise).
            static FSharpList<Connection> SingleConnection(int id, FSharpOption<string> param) =>
                FSharpList<Connection>.Cons(new Connection(id, param), FSharpList<Connection>.Empty);

            // A width above 31500 selects the compact value for every size below; CalcNetworkWidth
            // sees the same fbMap and statements that are rendered here.
            bool isFc = CalcNetworkWidth(fbMap, stmts, null) > 31500;
            // Each size has a compact value for the wide case and a larger one otherwise; many
            // compact values are half the larger ones, but several are not (eqowB 2/6, sysV 20/42,
            // axR 10/18).
            int enLenShort = isFc ? 10 : 20;
            int orLenStart = isFc ? 5 : 10;
            int eqowA = isFc ? 2 : 4;
            int eqowB = isFc ? 2 : 6;
            int fbPitch = isFc ? 8 : 12;
            int gzA = isFc ? 10 : 16;
            int powerA = isFc ? 2 : 6;
            int powerB = isFc ? 1 : 3;
            int sysH = isFc ? 18 : 36;
            int sysExtra = isFc ? 12 : 24;
            int sysV = isFc ? 20 : 42;
            int powV = isFc ? 24 : 48;
            int sysExtra2 = isFc ? 12 : 24;
            int sysH2 = isFc ? 18 : 36;
            int sysV2 = isFc ? 26 : 54;
            int axR = isFc ? 10 : 18;
            int paX = isFc ? 3 : 6;
            int paY = isFc ? 6 : 12;
            int paPitch = isFc ? 16 : 28;
            // Holds the whole XML body; every helper appends to it directly, so emission order is
            // document order.
            var buf = new StringBuilder();
            // This method pre-increments blkCounter before each element it writes, so ids here
            // start at 1, and the helpers get the same ref, so numbering continues across them.
            var blkCounter = new FSharpRef<int>(0);
            // Bumped once for each block written here, with the new value written as
            // executionOrderId; the variable, coil, rail and chain helpers receive the same ref.
            var conCounter = new FSharpRef<int>(0);
            // Y of the current row (it is written as the y of each position), starting at 20; each
            // branch adds its row height before the next statement is handled.
            var xCursor = new FSharpRef<int>(20);
            // Base x for a row: the comment goes at +10, the first contact at +50 and FB input
            // variables at +60; EnsureRowFits and AppendLeftPowerRail receive the ref itself
            // rather than its value.
            var maxWaxr = new FSharpRef<int>(0);
            // Counts rungs; comment statements do not add to it.
            int rungCount = 0;
            foreach (var stm in stmts)
            {
                // Cases 0 to 3 are matched by tag; any other tag falls through and is cast to
                // VUserFbCall.
                var tag = stm.Tag;
                if (tag == 0)
                { // VComment
                    string cmtTxt = ((VendorNetStmt.VComment)stm)._text;
                    // Called with the comment's step gzA before xCursor and maxWaxr are read for
                    // its position.
                    EnsureRowFits(isFc, xCursor, maxWaxr, gzA);
                    blkCounter.contents = blkCounter.contents + 1;
                    int cmtId_1 = blkCounter.contents;
                    // Comment box is a fixed 640 wide and fbPitch tall (8 or 12).
                    buf.Append(Sprintf<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>("%s<comment localId=\"%d\" width=\"640\" height=\"%d\">\n").Invoke(indent).Invoke(cmtId_1).Invoke(fbPitch));
                    buf.Append(Sprintf<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>("%s  <position x=\"%d\" y=\"%d\"/>\n").Invoke(indent).Invoke(maxWaxr.contents + 10).Invoke(xCursor.contents));
                    // The text is XML-escaped before it is placed inside the xhtml wrapper.
                    buf.Append(Sprintf<FSharpFunc<string, FSharpFunc<string, string>>>("%s  <content><xhtml xmlns=\"http://www.w3.org/1999/xhtml\">%s</xhtml></content>\n").Invoke(indent).Invoke(VendorUserFbIr.xmlEscape(cmtTxt)));
                    buf.Append(Sprintf<FSharpFunc<string, string>>("%s</comment>\n").Invoke(indent));
                    // Moves down by gzA, e.g. from 20 to 36 in the larger layout.
                    xCursor.contents = xCursor.contents + gzA;
                }
                else
                {
                    if (tag == 1)
                    { // VBoolCoil
                        var tree = ((VendorNetStmt.VBoolCoil)stm)._tree;
                        string tgt = ((VendorNetStmt.VBoolCoil)stm)._targetSym;
                        // Reserves a fixed 180 in both layouts; the real row height is only worked
                        // out below, from the branch's depth.
                        EnsureRowFits(isFc, xCursor, maxWaxr, 180);
                        rungCount = rungCount + 1;
                        // The left rail is enLenShort tall, and its localId becomes the branch's
                        // only source.
                        int powId = AppendLeftPowerRail(indent, enLenShort, orLenStart, buf, blkCounter, maxWaxr, xCursor.contents, enLenShort);
                        // Lays out the contact tree from x maxWaxr+50 on this row and reports its
                        // right edge, the connections leaving it and its lowest y.
                        var pbr = BuildPowerBranch(alwaysOnSym, indent, enLenShort, orLenStart, eqowA, buf, blkCounter, conCounter, SingleConnection(powId, FSharpOption<string>.None), maxWaxr.contents + 50, xCursor.contents, tree);
                        int coilAxr = pbr.rightX + 40;
                        // Coil sits 40 past the branch's right edge and is fed by every connection
                        // leaving the branch.
                        int movId = WriteCoil(indent, enLenShort, orLenStart, buf, blkCounter, conCounter, coilAxr, xCursor.contents, tgt, pbr.sources);
                        int movRdY = pbr.bottomY - xCursor.contents;
                        // Row height is the larger of enLenShort and the branch depth: with cursor
                        // 20 and bottomY 70, depth 50 beats 20, so the rail is 50 tall and the
                        // cursor moves to 20+50+6 = 76 in the larger layout.
                        int tmpv = enLenShort < movRdY ? movRdY : enLenShort;
                        int movWaxr = tmpv;
                        // Right rail sits 110 past the coil's x, spans the computed row height and
                        // is fed by the coil.
                        AppendRightPowerRail(indent, enLenShort, orLenStart, buf, blkCounter, coilAxr + 110, xCursor.contents, movWaxr, SingleConnection(movId, FSharpOption<string>.None));
                        xCursor.contents = xCursor.contents + movWaxr + eqowB;
                    }
                    else
                    {
                        if (tag == 2)
                        { // VSysFunc1
                            string outSym = ((VendorNetStmt.VSysFunc1)stm)._outSym;
                            string inVar = ((VendorNetStmt.VSysFunc1)stm)._inVal;
                            FSharpList<Tuple<bool, string>> axp = ((VendorNetStmt.VSysFunc1)stm)._enableContacts;
                            // Reserves sysV, the same amount the cursor advances at the end of
                            // this case.
                            EnsureRowFits(isFc, xCursor, maxWaxr, sysV);
                            rungCount = rungCount + 1;
                            // Left rail height sysH equals the MOVE block's height.
                            int pwrId = AppendLeftPowerRail(indent, enLenShort, orLenStart, buf, blkCounter, maxWaxr, xCursor.contents, sysH);
                            // Enable contacts, pairs of a flag and a symbol, are chained from the
                            // left rail; Item1 holds the connections into EN and Item2 is used as
                            // the x past which the input variable is placed.
                            var enChainResult = BuildContactChain(alwaysOnSym, indent, enLenShort, orLenStart, buf, blkCounter, conCounter, pwrId, maxWaxr.contents + 50, xCursor.contents, axp);
                            FSharpList<Connection> enOutArg = enChainResult.Item1;
                            int prevBottom = enChainResult.Item2;
                            int movId_1 = prevBottom + 10;
                            // Input variable y is the row top plus sysExtra - powerB, e.g. 24 - 3
                            // = 21 in the larger layout.
                            int inputConId = WriteInVariable(indent, powerA, powerB, buf, blkCounter, conCounter, movId_1, xCursor.contents + sysExtra - powerB, inVar);
                            // MOVE block x is 110 past the input variable; the output variable
                            // goes another 140 past the block.
                            int fedRelY = movId_1 + 110;
                            blkCounter.contents = blkCounter.contents + 1;
                            int blkIdA = blkCounter.contents;
                            // executionOrderId is drawn from conCounter, separately from the
                            // localId.
                            conCounter.contents = conCounter.contents + 1;
                            int idOutConA = conCounter.contents;
                            buf.Append(Sprintf<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>("%s<block localId=\"%d\" typeName=\"%s\" width=\"120\" height=\"%d\" executionOrderId=\"%d\">\n").Invoke(indent).Invoke(blkIdA).Invoke("MOVE").Invoke(sysH).Invoke(idOutConA));
                            buf.Append(Sprintf<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>("%s  <position x=\"%d\" y=\"%d\"/>\n").Invoke(indent).Invoke(fedRelY).Invoke(xCursor.contents));
                            buf.Append(Sprintf<FSharpFunc<string, string>>("%s  <inputVariables>\n").Invoke(indent));
                            buf.Append(Sprintf<FSharpFunc<string, string>>("%s    <variable formalParameter=\"EN\">\n").Invoke(indent));
                            // EN at relY orLenStart takes every connection from the contact chain;
                            // IN at relY sysExtra takes the input variable.
                            AppendConnectionPointIn(buf, (indent + "      "), 0, orLenStart, enOutArg);
                            buf.Append(Sprintf<FSharpFunc<string, string>>("%s    </variable>\n").Invoke(indent));
                            buf.Append(Sprintf<FSharpFunc<string, string>>("%s    <variable formalParameter=\"IN\">\n").Invoke(indent));
                            AppendConnectionPointIn(buf, (indent + "      "), 0, sysExtra, SingleConnection(inputConId, FSharpOption<string>.None));
                            buf.Append(Sprintf<FSharpFunc<string, string>>("%s    </variable>\n").Invoke(indent));
                            buf.Append(Sprintf<FSharpFunc<string, string>>("%s  </inputVariables>\n").Invoke(indent));
                            buf.Append(Sprintf<FSharpFunc<string, string>>("%s  <inOutVariables/>\n").Invoke(indent));
                            buf.Append(Sprintf<FSharpFunc<string, string>>("%s  <outputVariables>\n").Invoke(indent));
                            // Output pins sit on the right edge x=120: ENO level with EN, and OUT
                            // at sysExtra, level with IN.
                            buf.Append(Sprintf<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>("%s    <variable formalParameter=\"ENO\">\n%s      <connectionPointOut><relPosition x=\"120\" y=\"%d\"/></connectionPointOut>\n%s    </variable>\n").Invoke(indent).Invoke(indent).Invoke(orLenStart).Invoke(indent));
                            buf.Append(Sprintf<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>("%s    <variable formalParameter=\"OUT\">\n%s      <connectionPointOut><relPosition x=\"120\" y=\"%d\"/></connectionPointOut>\n%s    </variable>\n").Invoke(indent).Invoke(indent).Invoke(sysExtra).Invoke(indent));
                            buf.Append(Sprintf<FSharpFunc<string, string>>("%s  </outputVariables>\n").Invoke(indent));
                            buf.Append(Sprintf<FSharpFunc<string, string>>("%s</block>\n").Invoke(indent));
                            int chainArg3 = fedRelY + 140;
                            // Output variable uses the same y offset as the input variable and
                            // reads the block's OUT pin.
                            WriteOutVariable(indent, powerA, powerB, buf, blkCounter, conCounter, chainArg3, xCursor.contents + sysExtra - powerB, outSym, SingleConnection(blkIdA, FSharpOption<string>.Some("OUT")));
                            // Right rail is fed from the block's ENO, so power flow passes through
                            // the block.
                            AppendRightPowerRail(indent, enLenShort, orLenStart, buf, blkCounter, chainArg3 + 110, xCursor.contents, sysH, SingleConnection(blkIdA, FSharpOption<string>.Some("ENO")));
                            // Advances by sysV, which exceeds the block height sysH (42 vs 36, or
                            // 20 vs 18), leaving a gap below the row.
                            xCursor.contents = xCursor.contents + sysV;
                        }
                        else
                        {
                            if (tag == 3)
                            { // VSysFunc2
                                string out2Sym = ((VendorNetStmt.VSysFunc2)stm)._outSym;
                                string out2Ty = ((VendorNetStmt.VSysFunc2)stm)._outDt;
                                VendorSysOp2 raw = ((VendorNetStmt.VSysFunc2)stm)._op;
                                string in2B = ((VendorNetStmt.VSysFunc2)stm)._in2;
                                string in1B = ((VendorNetStmt.VSysFunc2)stm)._in1;
                                FSharpList<Tuple<bool, string>> axr = ((VendorNetStmt.VSysFunc2)stm)._enableContacts;
                                // Reserves sysV2, the amount the cursor advances at the end of
                                // this case.
                                EnsureRowFits(isFc, xCursor, maxWaxr, sysV2);
                                rungCount = rungCount + 1;
                                // Left rail height powV equals the block height.
                                int pwrId_1 = AppendLeftPowerRail(indent, enLenShort, orLenStart, buf, blkCounter, maxWaxr, xCursor.contents, powV);
                                var enChainResult_1 = BuildContactChain(alwaysOnSym, indent, enLenShort, orLenStart, buf, blkCounter, conCounter, pwrId_1, maxWaxr.contents + 50, xCursor.contents, axr);
                                FSharpList<Connection> enOutArg_1 = enChainResult_1.Item1;
                                int movId_2 = enChainResult_1.Item2 + 10;
                                // Both input variables share one x; their y offsets are sysExtra2
                                // - powerB and sysH2 - powerB (21 and 33 in the larger layout),
                                // level with IN1 and IN2.
                                int inputConId1 = WriteInVariable(indent, powerA, powerB, buf, blkCounter, conCounter, movId_2, xCursor.contents + sysExtra2 - powerB, in1B);
                                int inputConId2 = WriteInVariable(indent, powerA, powerB, buf, blkCounter, conCounter, movId_2, xCursor.contents + sysH2 - powerB, in2B);
                                int fedRelY_1 = movId_2 + 110;
                                blkCounter.contents = blkCounter.contents + 1;
                                int blkId2 = blkCounter.contents;
                                conCounter.contents = conCounter.contents + 1;
                                int idOutCon2 = conCounter.contents;
                                // The operator's name becomes the block's typeName.
                                string opName = VendorUserFbIr.sysOp2Name(raw);
                                // An exact, case-sensitive match on "BOOL" decides whether the
                                // result drives a coil or an output variable.
                                bool isBool = string.Equals(out2Ty, "BOOL");
                                buf.Append(Sprintf<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>("%s<block localId=\"%d\" typeName=\"%s\" width=\"120\" height=\"%d\" executionOrderId=\"%d\">\n").Invoke(indent).Invoke(blkId2).Invoke(opName).Invoke(powV).Invoke(idOutCon2));
                                buf.Append(Sprintf<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>("%s  <position x=\"%d\" y=\"%d\"/>\n").Invoke(indent).Invoke(fedRelY_1).Invoke(xCursor.contents));
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s  <inputVariables>\n").Invoke(indent));
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s    <variable formalParameter=\"EN\">\n").Invoke(indent));
                                AppendConnectionPointIn(buf, (indent + "      "), 0, orLenStart, enOutArg_1);
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s    </variable>\n").Invoke(indent));
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s    <variable formalParameter=\"IN1\">\n").Invoke(indent));
                                AppendConnectionPointIn(buf, (indent + "      "), 0, sysExtra2, SingleConnection(inputConId1, FSharpOption<string>.None));
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s    </variable>\n").Invoke(indent));
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s    <variable formalParameter=\"IN2\">\n").Invoke(indent));
                                AppendConnectionPointIn(buf, (indent + "      "), 0, sysH2, SingleConnection(inputConId2, FSharpOption<string>.None));
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s    </variable>\n").Invoke(indent));
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s  </inputVariables>\n").Invoke(indent));
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s  <inOutVariables/>\n").Invoke(indent));
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s  <outputVariables>\n").Invoke(indent));
                                buf.Append(Sprintf<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>("%s    <variable formalParameter=\"ENO\">\n%s      <connectionPointOut><relPosition x=\"120\" y=\"%d\"/></connectionPointOut>\n%s    </variable>\n").Invoke(indent).Invoke(indent).Invoke(orLenStart).Invoke(indent));
                                buf.Append(Sprintf<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>("%s    <variable formalParameter=\"OUT\">\n%s      <connectionPointOut><relPosition x=\"120\" y=\"%d\"/></connectionPointOut>\n%s    </variable>\n").Invoke(indent).Invoke(indent).Invoke(sysExtra2).Invoke(indent));
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s  </outputVariables>\n").Invoke(indent));
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s</block>\n").Invoke(indent));
                                int chainArg = fedRelY_1 + 140;
                                // For a BOOL result, a coil offset by sysExtra2 - orLenStart (14
                                // in the larger layout) reads OUT, and the right rail is fed from
                                // the coil; ENO is not wired in this branch.
                                if (isBool)
                                {
                                    int coilId = WriteCoil(indent, enLenShort, orLenStart, buf, blkCounter, conCounter, chainArg, xCursor.contents + sysExtra2 - orLenStart, out2Sym, SingleConnection(blkId2, FSharpOption<string>.Some("OUT")));
                                    AppendRightPowerRail(indent, enLenShort, orLenStart, buf, blkCounter, chainArg + 110, xCursor.contents, powV, SingleConnection(coilId, FSharpOption<string>.None));
                                }
                                else
                                {
                                    // Otherwise an output variable reads OUT and the rail is fed
                                    // from ENO, as in the one-input case.
                                    WriteOutVariable(indent, powerA, powerB, buf, blkCounter, conCounter, chainArg, xCursor.contents + sysExtra2 - powerB, out2Sym, SingleConnection(blkId2, FSharpOption<string>.Some("OUT")));
                                    AppendRightPowerRail(indent, enLenShort, orLenStart, buf, blkCounter, chainArg + 110, xCursor.contents, powV, SingleConnection(blkId2, FSharpOption<string>.Some("ENO")));
                                }
                                // Advances by sysV2, which exceeds the block height powV (54 vs
                                // 48, or 26 vs 24).
                                xCursor.contents = xCursor.contents + sysV2;
                            }
                            else
                            { // VUserFbCall
                                FSharpList<Tuple<string, FSharpOption<string>>> fbOuts = ((VendorNetStmt.VUserFbCall)stm)._outBindings;
                                string instName = ((VendorNetStmt.VUserFbCall)stm)._instName;
                                FSharpList<Tuple<string, string>> fbIns = ((VendorNetStmt.VUserFbCall)stm)._inBindings;
                                string fbName = ((VendorNetStmt.VUserFbCall)stm)._fbName;
                                // The F# Map indexer throws KeyNotFoundException when fbName has
                                // no spec.
                                var spec = fbMap[fbName];
                                // Bindings become maps keyed by pin name; where a name repeats,
                                // Map.ofList keeps the last binding.
                                var inMap = MapModule.OfList(fbIns);
                                var outMap = MapModule.OfList(fbOuts);
                                // Rows are 1 plus the larger of the input and output counts; the
                                // extra row holds EN and ENO.
                                int h0a = 1 + spec.specInputs.Length;
                                int h1b = 1 + spec.specOutputs.Length;
                                int tmpv_1 = h0a < h1b ? h1b : h0a;
                                int rowsCount = tmpv_1;
                                // Row height is rowsCount*paX + paY, but at least paPitch: in the
                                // larger layout, 3 inputs and 1 output give 4*6+12 = 36 > 28,
                                // while one of each gives 24, so 28 is used.
                                int tmpv_2 = paPitch < rowsCount * paX + paY ? rowsCount * paX + paY : paPitch;
                                int winRowH = tmpv_2;
                                // Reserves the row height plus the eqowB gap, matching the final
                                // advance.
                                EnsureRowFits(isFc, xCursor, maxWaxr, winRowH + eqowB);
                                rungCount = rungCount + 1;
                                // The left rail's id feeds EN directly; FB calls have no enable
                                // contacts.
                                int fbCallBx = AppendLeftPowerRail(indent, enLenShort, orLenStart, buf, blkCounter, maxWaxr, xCursor.contents, winRowH);
                                int inConnAx = maxWaxr.contents + 60;
                                // Called once per spec input with its index; it places input
                                // variables from x maxWaxr+60 using inMap and returns, per input,
                                // the pin name, its relY on the block and the id to connect from.
                                FSharpList<Tuple<string, int, int>> aInputCons = ListModule.MapIndexed(new PinPlacer(indent, powerA, powerB, axR, paX, buf, blkCounter, conCounter, xCursor, inMap, inConnAx), spec.specInputs);
                                // FB block x is 120 past the input variables; the block is 180
                                // wide and winRowH tall.
                                int inOutY = inConnAx + 120;
                                blkCounter.contents = blkCounter.contents + 1;
                                int fbCallId = blkCounter.contents;
                                conCounter.contents = conCounter.contents + 1;
                                int idOutConB = conCounter.contents;
                                buf.Append(Sprintf<FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>>>>("%s<block localId=\"%d\" typeName=\"%s\" instanceName=\"%s\" width=\"180\" height=\"%d\" executionOrderId=\"%d\">\n").Invoke(indent).Invoke(fbCallId).Invoke(VendorUserFbIr.xmlEscape(fbName)).Invoke(VendorUserFbIr.xmlEscape(instName)).Invoke(winRowH).Invoke(idOutConB));
                                buf.Append(Sprintf<FSharpFunc<string, FSharpFunc<int, FSharpFunc<int, string>>>>("%s  <position x=\"%d\" y=\"%d\"/>\n").Invoke(indent).Invoke(inOutY).Invoke(xCursor.contents));
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s  <inputVariables>\n").Invoke(indent));
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s    <variable formalParameter=\"EN\">\n").Invoke(indent));
                                AppendConnectionPointIn(buf, (indent + "      "), 0, orLenStart, SingleConnection(fbCallBx, FSharpOption<string>.None));
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s    </variable>\n").Invoke(indent));
                                // One input pin per spec input, in spec order, each connected from
                                // the id PinPlacer returned.
                                foreach (var h7 in aInputCons)
                                {
                                    string conId_3 = h7.Item1;
                                    int src_2 = h7.Item2;
                                    int rowIdx = h7.Item3;
                                    buf.Append(Sprintf<FSharpFunc<string, FSharpFunc<string, string>>>("%s    <variable formalParameter=\"%s\">\n").Invoke(indent).Invoke(VendorUserFbIr.xmlEscape(conId_3)));
                                    AppendConnectionPointIn(buf, (indent + "      "), 0, src_2, SingleConnection(rowIdx, FSharpOption<string>.None));
                                    buf.Append(Sprintf<FSharpFunc<string, string>>("%s    </variable>\n").Invoke(indent));
                                }
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s  </inputVariables>\n").Invoke(indent));
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s  <inOutVariables/>\n").Invoke(indent));
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s  <outputVariables>\n").Invoke(indent));
                                buf.Append(Sprintf<FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>("%s    <variable formalParameter=\"ENO\">\n%s      <connectionPointOut><relPosition x=\"180\" y=\"%d\"/></connectionPointOut>\n%s    </variable>\n").Invoke(indent).Invoke(indent).Invoke(orLenStart).Invoke(indent));
                                // Output pins sit at x=180 with relY axR + index*paX (18, 24, 30
                                // in the larger layout); every spec output is declared, bound or
                                // not.
                                foreach (var h8 in ListModule.Indexed(spec.specOutputs))
                                {
                                    var pin = h8.Item2;
                                    int rowIdx_1 = h8.Item1;
                                    int rowAxr = axR + rowIdx_1 * paX;
                                    buf.Append(Sprintf<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<int, FSharpFunc<string, string>>>>>>("%s    <variable formalParameter=\"%s\">\n%s      <connectionPointOut><relPosition x=\"180\" y=\"%d\"/></connectionPointOut>\n%s    </variable>\n").Invoke(indent).Invoke(VendorUserFbIr.xmlEscape(pin.pinName)).Invoke(indent).Invoke(rowAxr).Invoke(indent));
                                }
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s  </outputVariables>\n").Invoke(indent));
                                buf.Append(Sprintf<FSharpFunc<string, string>>("%s</block>\n").Invoke(indent));
                                int outVarX = inOutY + 200;
                                // Output variables go 200 past the block's x, only for bound
                                // outputs, at the row top plus the pin's relY minus powerB.
                                foreach (var h9 in ListModule.Indexed(spec.specOutputs))
                                {
                                    var pin = h9.Item2;
                                    int rowIdx_2 = h9.Item1;
                                    var matchValue_1 = MapModule.TryFind(pin.pinName, outMap);
                                    // TryFind yields an option of an option and a None at either
                                    // level is null, so a pin absent from outMap and a pin bound
                                    // to None both get no variable.
                                    FSharpOption<string> binding = matchValue_1 != null ? matchValue_1.Value : null;
                                    if (binding != null)
                                    {
                                        string netName = binding.Value;
                                        int relY = xCursor.contents + axR + rowIdx_2 * paX;
                                        WriteOutVariable(indent, powerA, powerB, buf, blkCounter, conCounter, outVarX, relY - powerB, netName, SingleConnection(fbCallId, FSharpOption<string>.Some(pin.pinName)));
                                    }
                                }
                                // Right rail sits 120 past the output variables and is fed from
                                // the block's ENO.
                                AppendRightPowerRail(indent, enLenShort, orLenStart, buf, blkCounter, outVarX + 120, xCursor.contents, winRowH, SingleConnection(fbCallId, FSharpOption<string>.Some("ENO")));
                                // Advances by the row height plus the eqowB gap.
                                xCursor.contents = xCursor.contents + winRowH + eqowB;
                            }
                        }
                    }
                }
            }
            // Returns the XML, the count of non-comment statements and the final localId counter
            // value.
            return new Tc6RenderedLdBody(buf.ToString(), rungCount, blkCounter.contents);
        }
    }
}
