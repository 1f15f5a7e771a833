/*
 * Helpers for vendor PLC code generation that mint global symbols through DeclareGlobalSymbol,
 * append guarded statements to a caller-owned statement list, and record each non-literal token
 * they read or write in the shared externalsUsed set. Callers pass all shared state explicitly:
 * the usedNames set, the globals list, counters held in FSharpRef cells, and dictionaries keyed by
 * input symbol that make the GetOrCreate helpers return a cached name on repeat calls.
 * Sample-valid and previous-valid helpers declare symbols at once but queue work: value/snapshot
 * pairs that EmitSampleValidInits later turns into coils, and scan-end update closures. The two
 * RunWith...TokenView methods swap the shared token-view cells around a callback and restore them
 * afterwards.
 */
using System;
using System.Collections.Generic;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;
using Melronor.Ir;
using Melronor.Core;

namespace Melronor.Codegen
{
    public static partial class VendorUserFbIr
    {
        /// <summary>
        /// Builds a BOOL, REAL or other-typed temporary global and returns the name
        /// DeclareGlobalSymbol gives back, so callers must use the return value rather than assume
        /// the composed name. Example: scratchIdx holds 4 and hintPrefix is "X", so the counter
        /// becomes 5. The name is "X_5" when isXgiReadable is set, or "TMP_PLC_5" when it is not.
        /// The comment is "PLC Intermediate (X #5)".
        /// </summary>
        internal static string CreateTempPlcSymbol(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, string hintPrefix, string dt)
        {
            // The counter is bumped before any text is built, so the name and its comment share
            // one number, and no two calls on the same cell reuse an index.
            scratchIdx.contents = scratchIdx.contents + 1;
            string defaultValue;
            // string.Equals is ordinal and case-sensitive, so only exactly "BOOL" gets FALSE and
            // only "REAL" gets 0.0. Every other type string, including a lower-case "bool", falls
            // back to "0".
            if (string.Equals(dt, "BOOL"))
            {
                defaultValue = "FALSE";
            }
            else
            {
                if (string.Equals(dt, "REAL"))
                {
                    defaultValue = "0.0";
                }
                else
                {
                    defaultValue = "0";
                }
            }
            VendorSymbolPolicy policy_ = policy;
            HashSet<string> usedNames_ = usedNames;
            List<VendorGlobalSym> globals_ = globals;
            HashSet<string> externalsUsed_ = externalsUsed;
            FSharpRef<int> nextHmiBoolIdx_ = nextHmiBoolIdx;
            FSharpRef<int> nextHmiWordIdx_ = nextHmiWordIdx;
            FSharpFunc<string, FSharpFunc<int, string>> formatStr;
            string noteText;
            if (isXgiReadable)
            {
                formatStr = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("%s_%d"));
                noteText = FSharpFunc<string, int>.InvokeFast(new VendorUserFbIr.NameFormatterFactory(formatStr), hintPrefix, scratchIdx.contents);
            }
            else
            {
                noteText = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("TMP_PLC_%d")).Invoke(scratchIdx.contents);
            }
            string varName_ = noteText;
            string dt_ = dt;
            string defaultValue_ = defaultValue;
            // formatStr is reused for the comment pattern, and the same hintPrefix and index are
            // applied to it.
            formatStr = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, FSharpFunc<int, string>>, Unit, string, string, Tuple<string, int>>("PLC Intermediate (%s #%d)"));
            return DeclareGlobalSymbol(policy_, usedNames_, globals_, externalsUsed_, nextHmiBoolIdx_, nextHmiWordIdx_, varName_, dt_, defaultValue_, null, FSharpFunc<string, int>.InvokeFast(new VendorUserFbIr.NameFormatterPartialFactory(formatStr), hintPrefix, scratchIdx.contents), false, "RO", "INTERNAL", false);
        }

        /// <summary>
        /// Null or empty tokens, and tokens isLiteralToken accepts, are ignored. Because
        /// HashSet.Add discards duplicates, recording the same symbol many times leaves one entry.
        /// </summary>
        internal static void RecordExternalSymbol(HashSet<string> externalsUsed, string tok)
        {
            if (!string.IsNullOrEmpty(tok) && !isLiteralToken(tok))
            {
                var _ = externalsUsed.Add(tok);
            }
        }

        /// <summary>
        /// Appends a MOVE of inVal into outSym under the enable contacts, recording every symbol
        /// it reads or writes as used.
        /// </summary>
        internal static void EmitGuardedMove(HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpList<Tuple<bool, string>> enableContacts, string dt, string inVal, string outSym)
        {
            // Item2 of each contact is its symbol name. The contacts are recorded alongside the
            // operands, so the guard's inputs count as used as well.
            foreach (Tuple<bool, string> contact in enableContacts)
            {
                RecordExternalSymbol(externalsUsed, contact.Item2);
            }
            RecordExternalSymbol(externalsUsed, inVal);
            RecordExternalSymbol(externalsUsed, outSym);
            // The same dt is passed as both the input and the output data type, so a move never
            // converts between types.
            mainStmts.Add(VendorNetStmt.NewVSysFunc1(enableContacts, VendorSysOp1.VMove, dt, inVal, dt, outSym));
        }

        /// <summary>
        /// Appends a two-input system function (compare or arithmetic) under the enable contacts,
        /// recording every symbol it reads or writes as used.
        /// </summary>
        internal static void EmitGuardedOp2(HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpList<Tuple<bool, string>> enableContacts, VendorSysOp2 op, string inDt, string in1, string in2, string outDt, string outSym)
        {
            // Contacts, both inputs and the output are recorded before the statement is appended.
            // This is the same order EmitGuardedMove uses.
            foreach (Tuple<bool, string> contact in enableContacts)
            {
                RecordExternalSymbol(externalsUsed, contact.Item2);
            }
            RecordExternalSymbol(externalsUsed, in1);
            RecordExternalSymbol(externalsUsed, in2);
            RecordExternalSymbol(externalsUsed, outSym);
            mainStmts.Add(VendorNetStmt.NewVSysFunc2(enableContacts, op, inDt, in1, in2, outDt, outSym));
        }

        /// <summary>
        /// Walks a bool tree recursively and records each atom's symbol. Tags 1 and 2 are the
        /// constant nodes that ResolveBoolTreeToSymbol maps to TRUE and FALSE, so they add nothing.
        /// Tags 3 (And) and 4 (Or) recurse into each child in list order. Any other tag records
        /// nothing. Recursion depth equals the tree's nesting depth.
        /// </summary>
        internal static void CollectExternalSymbols(HashSet<string> externalsUsed, VendorBoolTree t)
        {
            switch (t.Tag)
            {
            case 0:
                RecordExternalSymbol(externalsUsed, ((VendorBoolTree.VBAtom)(object)t)._sym);
                return;
            case 1:
            case 2:
                return;
            case 4:
                FSharpList<VendorBoolTree> items_ = ((VendorBoolTree.VBOr)(object)t).item;
                while (!ListModule.IsEmpty(items_))
                {
                    VendorBoolTree x_ = items_.HeadOrDefault;
                    FSharpList<VendorBoolTree> xs_ = items_.TailOrNull;
                    CollectExternalSymbols(externalsUsed, x_);
                    items_ = xs_;
                }
                return;
            case 3:
                items_ = ((VendorBoolTree.VBAnd)(object)t).item;
                while (!ListModule.IsEmpty(items_))
                {
                    VendorBoolTree x_2 = items_.HeadOrDefault;
                    FSharpList<VendorBoolTree> xs_ = items_.TailOrNull;
                    CollectExternalSymbols(externalsUsed, x_2);
                    items_ = xs_;
                }
                return;
            }
        }

        /// <summary>
        /// Records the target and every atom in the original tree first. This means symbols are
        /// registered even if splitting later moves them under intermediate symbols.
        /// </summary>
        internal static void EmitBoolTreeToTarget(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, VendorBoolTree tree, string targetSym)
        {
            RecordExternalSymbol(externalsUsed, targetSym);
            CollectExternalSymbols(externalsUsed, tree);
            var ret = new VendorUserFbIr.SubTreeEmitter(externalsUsed, mainStmts);
            var emitTmp = new VendorUserFbIr.ContinuationNameFactory(policy, isXgiReadable, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, targetSym);
            // splitWideBoolTree receives the fixed arguments 22 and 16 together with emitTmp,
            // which is built over the same shared state and targetSym, and ret, which appends to
            // mainStmts. The tree it returns is emitted into targetSym.
            EmitSubTree(externalsUsed, mainStmts, splitWideBoolTree(22, 16, emitTmp, ret, tree), targetSym);
        }

        /// <summary>
        /// Turns a contact list into a bool tree and emits it into targetSym. Each contact's Item1
        /// becomes the atom flag and Item2 becomes its symbol.
        /// </summary>
        internal static void EmitContactsToTarget(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, FSharpList<Tuple<bool, string>> contacts, string targetSym)
        {
            var policy_ = policy;
            var isXgiReadable_ = isXgiReadable;
            var usedNames_ = usedNames;
            var globals_ = globals;
            var externalsUsed_ = externalsUsed;
            var mainStmts_ = mainStmts;
            var nextHmiBoolIdx_ = nextHmiBoolIdx;
            var nextHmiWordIdx_ = nextHmiWordIdx;
            var scratchIdx_ = scratchIdx;
            VendorBoolTree tree;
            // For an F# list only the empty list has a null TailOrNull, so no contacts yields
            // VBTrue and the target is driven unconditionally.
            if (contacts.TailOrNull == null)
            {
                tree = VendorBoolTree.VBTrue;
            }
            else if (contacts.TailOrNull.TailOrNull == null)
            {
                tree = VendorBoolTree.NewVBAtom(contacts.HeadOrDefault.Item1, contacts.HeadOrDefault.Item2);
            }
            else
            {
                // Two or more contacts are each mapped through BoolAtomFactory2 and joined under
                // one VBAnd. For example, [(true,"A");(false,"B")] gives VBAnd over two atoms.
                var contacts_ = contacts;
                tree = VendorBoolTree.NewVBAnd(ListModule.Map(VendorUserFbIr.BoolAtomFactory2.Instance, contacts_));
            }
            EmitBoolTreeToTarget(policy_, isXgiReadable_, usedNames_, globals_, externalsUsed_, mainStmts_, nextHmiBoolIdx_, nextHmiWordIdx_, scratchIdx_, tree, targetSym);
        }

        /// <summary>
        /// Returns a name that can stand for the tree's value. Constants return the literals TRUE
        /// and FALSE with no statement emitted. An atom whose _isNo flag is set returns its own
        /// symbol. Every other tree gets a new BOOL temporary, and statements are emitted to drive
        /// it.
        /// </summary>
        internal static string ResolveBoolTreeToSymbol(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, string hintName, string cmt, VendorBoolTree tree)
        {
            switch (tree.Tag)
            {
            case 1:
                return "TRUE";
            case 2:
                return "FALSE";
            case 0:
                if (((VendorBoolTree.VBAtom)(object)tree)._isNo)
                {
                    string sym_ = ((VendorBoolTree.VBAtom)(object)tree)._sym;
                    RecordExternalSymbol(externalsUsed, sym_);
                    return sym_;
                }
                // An atom with _isNo false breaks out here instead of returning. It therefore
                // falls through to the temporary path just like And and Or trees do.
                break;
            }
            // The temporary is declared from hintName with initial value FALSE and the caller's
            // comment, and then the tree is emitted into it.
            string tmp_ = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, hintName, "BOOL", "FALSE", null, cmt, false, "RO", "INTERNAL", false);
            EmitBoolTreeToTarget(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, tree, tmp_);
            return tmp_;
        }

        internal static bool IsUntouchedPassiveWork(FSharpSet<string> originTouchedPassiveSet, IrWork x)
        {
            // All four conditions must hold: the work started finished, belongs to a passive
            // system, is not the origin work, and its Id is absent from originTouchedPassiveSet.
            return x.InitialFinished && x.SystemKind.Equals(SystemKind.PassiveSystem, LanguagePrimitives.GenericEqualityComparer) && !x.IsOriginWork && !SetModule.Contains(x.Id, originTouchedPassiveSet);
        }

        /// <summary>
        /// Example: sid "S1" with suffix "RDY" gives "S1_RDY" in readable mode and "W_S1_RDY"
        /// otherwise.
        /// </summary>
        internal static string ComposeWorkSymbolName(bool isXgiReadable, string sid, string suffix)
        {
            if (isXgiReadable)
            {
                return sid + "_" + suffix;
            }
            return "W_" + sid + "_" + suffix;
        }

        internal static void CreateApiHandshakeSymbols(VendorSymbolPolicy policy, ControlProjectIr ir, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, Dictionary<Tuple<string, string>, string> apiCmdInByRound, Dictionary<Tuple<string, string>, string> apiBusyOutByRound, Dictionary<Tuple<string, string>, string> apiDoneOutByRound, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, Unit unitVar)
        {
            // Iterates the F# list by head and tail so each API round is visited once, in order.
            FSharpList<IrApiRound> ar_ = ir.ApiRounds;
            while (!ListModule.IsEmpty(ar_))
            {
                IrApiRound r_ = ar_.HeadOrDefault;
                FSharpList<IrApiRound> ars_ = ar_.TailOrNull;
                // Symbols are declared only if ir.Works has at least one match for
                // CommandWorkMatcher and at least one for WorkObserveFilter. These two matches may
                // be different works.
                if (ListModule.Exists(new VendorUserFbIr.CommandWorkMatcher(r_), ir.Works) && ListModule.Exists(new VendorUserFbIr.WorkObserveFilter(r_), ir.Works))
                {
                    // The slug comes from cleanSlugByPolicy applied to "System_Api". The
                    // dictionary key uses the raw SystemName and ApiName, so lookups do not depend
                    // on slug cleaning.
                    string sid = cleanSlugByPolicy(policy, r_.SystemName + "_" + r_.ApiName);
                    Tuple<string, string> key = new Tuple<string, string>(r_.SystemName, r_.ApiName);
                    // Assigning by indexer overwrites any earlier entry for the same key. A
                    // repeated system/API pair therefore leaves the last declared names in all
                    // three maps.
                    apiCmdInByRound[key] = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, "API_" + sid + "_CMD_IN", "BOOL", "FALSE", null, r_.SystemName + "." + r_.ApiName + " Inbound Command", false, "RO", "HMI_CMD", false);
                    // Busy and Done are declared with the HMI_STATE category and a true flag,
                    // while the inbound command uses HMI_CMD with false.
                    apiBusyOutByRound[key] = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, "API_" + sid + "_BUSY_OUT", "BOOL", "FALSE", null, r_.SystemName + "." + r_.ApiName + " Inbound Busy", true, "RO", "HMI_STATE", false);
                    apiDoneOutByRound[key] = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, "API_" + sid + "_DONE_OUT", "BOOL", "FALSE", null, r_.SystemName + "." + r_.ApiName + " Inbound Done", true, "RO", "HMI_STATE", false);
                }
                ar_ = ars_;
            }
        }

        internal static string GetOrCreateSampleValidSymbol(VendorSymbolPolicy policy, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, Dictionary<string, string> sampleValidByInSym, Dictionary<string, string> sampleValidVarByInSym, List<Tuple<string, string>> sampleValidDeferredInit, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, string inSym, bool initValid)
        {
            string snapBool_;
            // On a cache hit the snapshot name is returned. If initValid is set, both the IO_V_
            // value symbol and the snapshot are first raised to initial TRUE; an existing TRUE is
            // never lowered back to FALSE.
            if (sampleValidByInSym.TryGetValue(inSym, out snapBool_))
            {
                string valBool_;
                if (initValid)
                {
                    if (sampleValidVarByInSym.TryGetValue(inSym, out valBool_))
                    {
                        // Globals are matched by the exact names stored in the caches, and entries
                        // already initialised to TRUE are left alone.
                        for (int i_ = 0; i_ <= globals.Count - 1; i_++)
                        {
                            if ((string.Equals(globals[i_].tagName, valBool_) || string.Equals(globals[i_].tagName, snapBool_)) && !string.Equals(globals[i_].tagInitValue, "TRUE"))
                            {
                                List<VendorGlobalSym> globals_ = globals;
                                int item_ = i_;
                                VendorGlobalSym gv_ = globals[i_];
                                // The entry is replaced with a new VendorGlobalSym. Every field is
                                // copied except the initial value, which becomes TRUE.
                                globals_[item_] = new VendorGlobalSym(gv_.tagName, gv_.tagDataType, gv_.tagBinding, "TRUE", gv_.tagComment, gv_.tagIsHmi, gv_.tagHmiAccess, gv_.tagHmiCategory, gv_.tagIsPhysicalOutput);
                            }
                        }
                    }
                }
                return snapBool_;
            }
            string stem_;
            // Known input prefixes are cut off without further cleaning. For example, "IO_I_PB1"
            // gives stem "PB1" and "INPUT_PB1" gives "PB1". Any other name goes through
            // cleanSlugByPolicy.
            if (inSym.StartsWith("IO_I_", StringComparison.Ordinal))
            {
                stem_ = inSym.Substring(5);
            }
            else
            {
                if (inSym.StartsWith("IO_IN_", StringComparison.Ordinal) || inSym.StartsWith("INPUT_", StringComparison.Ordinal))
                {
                    stem_ = inSym.Substring(6);
                }
                else
                {
                    stem_ = cleanSlugByPolicy(policy, inSym);
                }
            }
            string slug_ = stem_;
            string defaultValue = initValid ? "TRUE" : "FALSE";
            // The value symbol starts TRUE or FALSE according to initValid and is declared in the
            // PHYS_IN_VALID category.
            string valBool_2 = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, "IO_V_" + slug_, "BOOL", defaultValue, null, "Input Sample Valid " + inSym, true, "RO", "PHYS_IN_VALID", false);
            string snapName_ = "SAMPLE_VALID_" + slug_;
            string snapVarName_;
            // "SAMPLE_VALID_" is 13 characters long, so a slug of up to 25 characters keeps the
            // full name. Longer slugs are compacted with argument 18 and get a six-character uid
            // suffix from computeUid("sv", slug), which keeps distinct long slugs apart.
            if (snapName_.Length <= 38)
            {
                snapVarName_ = snapName_;
            }
            else
            {
                string uidSuffix_ = CoreEngine.computeUid("sv", slug_).Substring(0, 6);
                snapVarName_ = "SAMPLE_VALID_" + compactReadableSlug(18, slug_) + "_" + uidSuffix_;
            }
            string snapBool_2 = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, snapVarName_, "BOOL", defaultValue, FSharpOption<VendorAddressBinding>.Some(VendorAddressBinding.UnboundInternal), "B0 Sample Valid Snapshot " + inSym, false, "RO", "WORK_INTERNAL", false);
            // Both caches are filled under the raw inSym. The pair is queued for
            // EmitSampleValidInits, and the snapshot name, not the IO_V_ name, is returned.
            sampleValidByInSym[inSym] = snapBool_2;
            sampleValidVarByInSym[inSym] = valBool_2;
            sampleValidDeferredInit.Add(new Tuple<string, string>(valBool_2, snapBool_2));
            return snapBool_2;
        }

        /// <summary>
        /// Each queued (value, snapshot) pair becomes a coil that copies the value symbol into its
        /// snapshot, appended in queue order. The queue is cleared afterwards, so a second call
        /// emits only pairs queued since the first.
        /// </summary>
        internal static void EmitSampleValidInits(HashSet<string> externalsUsed, List<Tuple<string, string>> sampleValidDeferredInit, List<VendorNetStmt> b0SampleValidStmts, Unit unitVar0)
        {
            using (var a_ = sampleValidDeferredInit.GetEnumerator())
            {
                while (a_.MoveNext())
                {
                    var p_ = a_.Current;
                    string valBool_ = p_.Item1;
                    string snapBool_ = p_.Item2;
                    RecordExternalSymbol(externalsUsed, valBool_);
                    RecordExternalSymbol(externalsUsed, snapBool_);
                    b0SampleValidStmts.Add(VendorNetStmt.NewVBoolCoil(VendorBoolTree.NewVBAtom(true, valBool_), snapBool_));
                }
            }
            sampleValidDeferredInit.Clear();
        }

        /// <summary>
        /// A name of at most 36 characters is kept as is. Example: "PREV_VALID_" is 11 characters
        /// plus a 25-character stem, which makes 36 and stays unchanged. One more character
        /// triggers shortening.
        /// </summary>
        internal static string ComposeBoundedName(string prefix, string stem)
        {
            string full_ = prefix + stem;
            if (full_.Length <= 36)
            {
                return full_;
            }
            // The uid depends on both prefix and stem, so the same stem under different prefixes
            // gets different suffixes.
            string uidSuffix_ = CoreEngine.computeUid(prefix, stem).Substring(0, 6);
            string shortened_ = compactReadableSlug(18, stem).TrimEnd('_');
            // If compaction leaves nothing but underscores, only the prefix and uid remain, which
            // avoids a doubled underscore.
            if (string.IsNullOrEmpty(shortened_))
            {
                return prefix + uidSuffix_;
            }
            return prefix + shortened_ + "_" + uidSuffix_;
        }

        internal static string GetOrCreatePrevSampleValid(VendorSymbolPolicy policy, bool isXgiReadable, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, List<VendorNetStmt> mainStmts, Dictionary<string, string> prevSampleValidByInSym, List<FSharpFunc<Unit, Unit>> deferredScanEndUpdates, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, FSharpRef<int> scratchIdx, string inSym, string svSym)
        {
            string prevBool_;
            // The cache is keyed by inSym only. A later call with a different svSym for the same
            // input returns the first symbol and queues nothing new.
            if (prevSampleValidByInSym.TryGetValue(inSym, out prevBool_))
            {
                return prevBool_;
            }
            string stem_ = InputSymbolStem(policy, inSym);
            string prevBool_2 = DeclareGlobalSymbol(policy, usedNames, globals, externalsUsed, nextHmiBoolIdx, nextHmiWordIdx, ComposeBoundedName("PREV_VALID_", stem_), "BOOL", "FALSE", FSharpOption<VendorAddressBinding>.Some(VendorAddressBinding.UnboundInternal), "Prev Sample Valid " + inSym, false, "RO", "WORK_INTERNAL", false);
            prevSampleValidByInSym[inSym] = prevBool_2;
            // The update is queued instead of emitted. It captures the shared state, svSym, type
            // BOOL and the new symbol, and the caller decides when deferredScanEndUpdates run.
            deferredScanEndUpdates.Add(new VendorUserFbIr.DeferredPrevRawUpdate(policy, isXgiReadable, usedNames, globals, externalsUsed, mainStmts, nextHmiBoolIdx, nextHmiWordIdx, scratchIdx, svSym, "BOOL", prevBool_2));
            return prevBool_2;
        }

        internal static string ResolveChannelName(ControlProjectIr ir, Dictionary<string, string> workSid, string ioPrefix, IoChannelBindingV2 ch, Unit unitVar)
        {
            string rhsTag_;
            // Sources are tried in priority order: plant channel, then PLC address, then a
            // matching work's sid, then the logical path. A null option is None, and values that
            // are only whitespace are skipped.
            if (ch.PlantChannel != null && !string.IsNullOrWhiteSpace(ch.PlantChannel.Value))
            {
                rhsTag_ = cleanXgiReadableSlug(ch.PlantChannel.Value);
            }
            else if (ch.PlcAddressOpt != null && !string.IsNullOrWhiteSpace(ch.PlcAddressOpt.Value))
            {
                rhsTag_ = cleanXgiReadableSlug(ch.PlcAddressOpt.Value);
            }
            else
            {
                FSharpOption<IrWork> work_ = ListModule.TryFind(new VendorUserFbIr.ChannelPathFilter(ch), ir.Works);
                // The workSid indexer throws KeyNotFoundException if the matched work's Id has no
                // sid entry.
                rhsTag_ = work_ != null ? workSid[work_.Value.Id] : cleanXgiReadableSlug(ch.LogicalPath);
            }
            return ioPrefix + "_" + rhsTag_;
        }

        /// <summary>
        /// Saves both shared cells, runs fn with the given work id and the plain view (false), then
        /// restores the old values in finally. This keeps nested calls and exceptions from leaking
        /// the temporary view.
        /// </summary>
        internal static T RunWithPlainTokenView<T>(FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpOption<string> widOpt, FSharpFunc<Unit, T> fn)
        {
            FSharpOption<string> oldWid_ = currentTokenWorkIdOpt.contents;
            bool oldView_ = useCmdTokenView.contents;
            currentTokenWorkIdOpt.contents = widOpt;
            useCmdTokenView.contents = false;
            T r_;
            try
            {
                r_ = fn.Invoke(null);
            }
            finally
            {
                currentTokenWorkIdOpt.contents = oldWid_;
                useCmdTokenView.contents = oldView_;
            }
            return r_;
        }

        /// <summary>
        /// The same save, run and restore sequence as the plain variant, except the command-token
        /// view flag is set to true while fn runs.
        /// </summary>
        internal static T RunWithCmdTokenView<T>(FSharpRef<FSharpOption<string>> currentTokenWorkIdOpt, FSharpRef<bool> useCmdTokenView, FSharpOption<string> widOpt, FSharpFunc<Unit, T> fn)
        {
            FSharpOption<string> oldWid_ = currentTokenWorkIdOpt.contents;
            bool oldView_ = useCmdTokenView.contents;
            currentTokenWorkIdOpt.contents = widOpt;
            useCmdTokenView.contents = true;
            T r_;
            try
            {
                r_ = fn.Invoke(null);
            }
            finally
            {
                currentTokenWorkIdOpt.contents = oldWid_;
                useCmdTokenView.contents = oldView_;
            }
            return r_;
        }

        internal static bool MatchesSymRef(string rawRef, string normRaw, SymRefEntry e)
        {
            // An exact path match wins first. Otherwise the normalized path is compared with
            // normRaw, which the caller must already have passed through the same normalization.
            return string.Equals(e.Path, rawRef) || string.Equals(TypedPlcIr.NormalizeReference(e.Path), normRaw);
        }

        internal static bool ContainsValue<T>(string value, T e, FSharpList<string> xs1)
        {
            // Linear ordinal search of the list, returning true at the first equal element and
            // false for an empty list.
            while (!ListModule.IsEmpty(xs1))
            {
                FSharpList<string> xs_ = xs1;
                FSharpList<string> t_ = xs_.TailOrNull;
                string x_ = xs_.HeadOrDefault;
                if (string.Equals(value, x_))
                {
                    return true;
                }
                xs1 = t_;
            }
            return false;
        }

        internal static FSharpOption<SymRefEntry> FindSymRefEntry(FSharpList<SymRefEntry> allEntries, string rawRef, string normRaw, string cat, FSharpList<string> scopes)
        {
            // Returns the first entry in list order accepted by ScopedRefMatcher for the given
            // reference, category and scopes, or None if no entry matches.
            return ListModule.TryFind(new VendorUserFbIr.ScopedRefMatcher(rawRef, normRaw, cat, scopes), allEntries);
        }
    }
}
