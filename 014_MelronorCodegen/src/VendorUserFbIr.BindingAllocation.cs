/*
 * Turns project IR data into vendor function-block specs, symbol tables and an SDF document. The
 * snapshot block builder uses the rung counter and the single-contact coil helper to assemble its
 * body. The comparison and hash helpers order and hash symbol reference entries field by field.
 * The scope helpers expand a dotted scope into its ancestor prefixes. The allocation helpers hand
 * out I/O and HMI slot indices from counters owned by the caller, so indices grow across calls in
 * call order only when the same refs are passed to every call in one allocation run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Core.CompilerServices;
using Microsoft.FSharp.Collections;
using Melronor.Core;
using Melronor.Ir;
using Melronor.Codegen;

namespace Melronor.Codegen
{
    public static partial class VendorUserFbIr
    {
        /// <summary>
        /// Counts the statements that are not VComment entries, walking the list cell by cell
        /// through TailOrNull.
        /// </summary>
        public static int countLogicRungs(FSharpList<VendorNetStmt> stmts)
        {
            // An empty F# list has a null tail, so it returns 0 without entering the loop.
            if (stmts.TailOrNull is null)
            {
                return 0;
            }
            int c = 0;
            FSharpList<VendorNetStmt> currentStmts = stmts;
            FSharpList<VendorNetStmt> restStmts = currentStmts.TailOrNull;
            // The loop stops at the terminal empty cell, so each real element is visited once; the
            // checked addition throws OverflowException rather than wrapping.
            while (restStmts is not null)
            {
                VendorNetStmt head = currentStmts.HeadOrDefault;
                c = checked(c + (head.IsVComment ? 0 : 1));
                currentStmts = restStmts;
                restStmts = currentStmts.TailOrNull;
            }
            return c;
        }

        /// <summary>
        /// Builds one coil statement whose condition is the AND of the given contacts, each tuple
        /// being (positive, symbol).
        /// </summary>
        internal static VendorNetStmt simpleContactsCoil(FSharpList<Tuple<bool, string>> cs, string coilSym)
        {
            VendorBoolTree boolExpr;
            FSharpList<Tuple<bool, string>> matchValue = cs;
            // With no contacts the condition is VBTrue, so the coil is driven unconditionally.
            if (matchValue.TailOrNull is null)
            {
                boolExpr = VendorBoolTree.VBTrue;
            }
            else
            {
                FSharpList<Tuple<bool, string>> matchValue2 = matchValue;
                // A null tail-of-tail means exactly one contact, which becomes a bare atom with no
                // And wrapper.
                if (matchValue2.TailOrNull.TailOrNull is null)
                {
                    string sym = matchValue2.HeadOrDefault.Item2;
                    bool positive = matchValue2.HeadOrDefault.Item1;
                    boolExpr = VendorBoolTree.NewVBAtom(positive, sym);
                }
                else
                {
                    FSharpList<Tuple<bool, string>> csRef = cs;
                    // Two or more contacts are each mapped through BoolAtomFactory and combined
                    // under a single VBAnd.
                    boolExpr = VendorBoolTree.NewVBAnd(ListModule.Map<Tuple<bool, string>, VendorBoolTree>(BoolAtomFactory.Instance, csRef));
                }
            }
            return VendorNetStmt.NewVBoolCoil(boolExpr, coilSym);
        }

        /// <summary>
        /// Builds the fixed snapshot block spec: 32 BOOL inputs, 32 BOOL outputs, one copy rung per
        /// output and a matching ST line for each rung.
        /// </summary>
        public static VendorUserFbSpec buildFbSnap16()
        {
            ListCollector<VendorPinDecl> listCollector = new ListCollector<VendorPinDecl>();
            ulong gi = 0uL;
            // gi counts iterations while n supplies the 1-based number, formatted with two digits,
            // so the names run GIN_01 to GIN_16.
            int n = 1;
            while (gi < 16uL)
            {
                int i = n;
                listCollector.Add(new VendorPinDecl(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("GIN_%02d")).Invoke(i), "BOOL", "FALSE", PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Work #%02d Going Input")).Invoke(i)));
                n++;
                // gi never goes past 16 here, so the checked ushort cast cannot throw.
                gi = checked((ushort)(gi + 1uL));
            }
            FSharpList<VendorPinDecl> goingInPins = listCollector.Close();
            ListCollector<VendorPinDecl> listCollector2 = new ListCollector<VendorPinDecl>();
            gi = 0uL;
            n = 1;
            while (gi < 16uL)
            {
                int i2 = n;
                listCollector2.Add(new VendorPinDecl(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("FIN_%02d")).Invoke(i2), "BOOL", "FALSE", PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Work #%02d Finish Input")).Invoke(i2)));
                n++;
                gi = checked((ushort)(gi + 1uL));
            }
            FSharpList<VendorPinDecl> finInPins = listCollector2.Close();
            ListCollector<VendorPinDecl> listCollector3 = new ListCollector<VendorPinDecl>();
            gi = 0uL;
            n = 1;
            while (gi < 16uL)
            {
                int i3 = n;
                listCollector3.Add(new VendorPinDecl(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("GSNAP_%02d")).Invoke(i3), "BOOL", "FALSE", PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Work #%02d Going Snapshot")).Invoke(i3)));
                n++;
                gi = checked((ushort)(gi + 1uL));
            }
            FSharpList<VendorPinDecl> goingSnapPins = listCollector3.Close();
            ListCollector<VendorPinDecl> listCollector4 = new ListCollector<VendorPinDecl>();
            gi = 0uL;
            n = 1;
            while (gi < 16uL)
            {
                int i4 = n;
                listCollector4.Add(new VendorPinDecl(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("FSNAP_%02d")).Invoke(i4), "BOOL", "FALSE", PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Work #%02d Finish Snapshot")).Invoke(i4)));
                n++;
                gi = checked((ushort)(gi + 1uL));
            }
            // Inputs are all 16 going pins followed by all 16 finish pins, and outputs follow the
            // same order for the snapshot pins, so pin order follows list order.
            FSharpList<VendorPinDecl> inPins = ListModule.Append<VendorPinDecl>(goingInPins, finInPins);
            FSharpList<VendorPinDecl> outPins = ListModule.Append<VendorPinDecl>(goingSnapPins, listCollector4.Close());
            System.Collections.Generic.List<VendorNetStmt> bodyList = new System.Collections.Generic.List<VendorNetStmt>();
            System.Collections.Generic.List<string> stLines = new System.Collections.Generic.List<string>();
            // The leading comment statement is part of the body, but countLogicRungs leaves it
            // out.
            bodyList.Add(VendorNetStmt.NewVComment("[B0] Atomic 16-Work Pure-Bit Snapshot (SCAN-1 Simultaneous Semantics)"));
            for (int w = 1; w < 17; w++)
            {
                string goingInSym = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("GIN_%02d")).Invoke(w);
                string goingSnapSym = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("GSNAP_%02d")).Invoke(w);
                string finInSym = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("FIN_%02d")).Invoke(w);
                string finSnapSym = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("FSNAP_%02d")).Invoke(w);
                // Each work gets two single-contact rungs: for w = 3, GSNAP_03 follows GIN_03 and
                // FSNAP_03 follows FIN_03.
                bodyList.Add(simpleContactsCoil(FSharpList<Tuple<bool, string>>.Cons(new Tuple<bool, string>(true, goingInSym), FSharpList<Tuple<bool, string>>.Empty), goingSnapSym));
                bodyList.Add(simpleContactsCoil(FSharpList<Tuple<bool, string>>.Cons(new Tuple<bool, string>(true, finInSym), FSharpList<Tuple<bool, string>>.Empty), finSnapSym));
                // The ST text mirrors the rungs in the same order, for example "GSNAP_03 :=
                // GIN_03;" then "FSNAP_03 := FIN_03;".
                stLines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s := %s;")).Invoke(goingSnapSym).Invoke(goingInSym));
                stLines.Add(PrintfModule.PrintFormatToStringThen<FSharpFunc<string, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("%s := %s;")).Invoke(finSnapSym).Invoke(finInSym));
            }
            FSharpList<VendorNetStmt> body = SeqModule.ToList<VendorNetStmt>(bodyList);
            // The rung count passed here is 32, which is the 33 body statements minus the leading
            // comment.
            return new VendorUserFbSpec("FB_MELRONOR_SNAP16", 101, "B0 16-Work Atomic 2-Buffer State Snapshot", inPins, outPins, FSharpList<VendorLocalDecl>.Empty, body, countLogicRungs(body), SeqModule.ToList<string>(stLines));
        }

        /// <summary>
        /// Orders two entries lexicographically by ReferenceName, then Path, then Scope2, then
        /// Kind, then Value, and the first nonzero result decides.
        /// </summary>
        internal static int CompareRefEntries(VendorUserFbIr.SymRefEntry self, VendorUserFbIr.SymRefEntry obj, Unit unitVar)
        {
            int num;
            // Only the Kind comparison below reads genericComparer.
            IComparer genericComparer = LanguagePrimitives.GenericComparer;
            // CompareOrdinal compares by character code with no culture or case folding, so "B"
            // sorts before "a".
            num = string.CompareOrdinal(self.ReferenceName, obj.ReferenceName);

            if (num < 0)
            {
                return num;
            }

            if (num > 0)
            {
                return num;
            }

            genericComparer = LanguagePrimitives.GenericComparer;
            int num2 = string.CompareOrdinal(self.Path, obj.Path);

            if (num2 < 0)
            {
                return num2;
            }

            if (num2 > 0)
            {
                return num2;
            }

            genericComparer = LanguagePrimitives.GenericComparer;
            int num3 = string.CompareOrdinal(self.Scope2, obj.Scope2);

            if (num3 < 0)
            {
                return num3;
            }

            if (num3 > 0)
            {
                return num3;
            }

            genericComparer = LanguagePrimitives.GenericComparer;
            int num4 = self.Kind.CompareTo(obj.Kind, genericComparer);

            if (num4 < 0)
            {
                return num4;
            }

            if (num4 > 0)
            {
                return num4;
            }

            genericComparer = LanguagePrimitives.GenericComparer;
            // Reached only when the first four keys are equal, so a 0 here means the entries tie
            // on all five compared keys.
            return string.CompareOrdinal(self.Value, obj.Value);
        }

        /// <summary>
        /// Uses the same key order as CompareRefEntries, but Kind is compared with the caller's
        /// comparer, so an outer structural comparison carries its comparer down.
        /// </summary>
        internal static int CompareRefEntriesWith(IComparer comp, VendorUserFbIr.SymRefEntry self, VendorUserFbIr.SymRefEntry objTemp, Unit unitVar)
        {
            int num = string.CompareOrdinal(self.ReferenceName, objTemp.ReferenceName);

            if (num < 0)
            {
                return num;
            }

            if (num > 0)
            {
                return num;
            }

            int num2 = string.CompareOrdinal(self.Path, objTemp.Path);

            if (num2 < 0)
            {
                return num2;
            }

            if (num2 > 0)
            {
                return num2;
            }

            int num3 = string.CompareOrdinal(self.Scope2, objTemp.Scope2);

            if (num3 < 0)
            {
                return num3;
            }

            if (num3 > 0)
            {
                return num3;
            }

            int num4 = self.Kind.CompareTo(objTemp.Kind, comp);

            if (num4 < 0)
            {
                return num4;
            }

            if (num4 > 0)
            {
                return num4;
            }

            return string.CompareOrdinal(self.Value, objTemp.Value);
        }

        /// <summary>
        /// Folds six fields into one hash, Value first and SymbolName last. Each step adds the
        /// field hash and two shifted copies of the running value to the constant, so reordering
        /// the fields changes the result. Null strings contribute 0, and Kind is hashed through
        /// comp.
        /// </summary>
        internal static int GetRefEntryHash(IEqualityComparer comp, VendorUserFbIr.SymRefEntry self, Unit unitVar)
        {
            int num = 0;
            num = -1640531527 + (((self.Value != null) ? self.Value.GetHashCode() : 0) + (num << 6) + (num >> 2));
            num = -1640531527 + (self.Kind.GetHashCode(comp) + (num << 6) + (num >> 2));
            num = -1640531527 + (((self.Scope2 != null) ? self.Scope2.GetHashCode() : 0) + (num << 6) + (num >> 2));
            num = -1640531527 + (((self.Path != null) ? self.Path.GetHashCode() : 0) + (num << 6) + (num >> 2));
            num = -1640531527 + (((self.ReferenceName != null) ? self.ReferenceName.GetHashCode() : 0) + (num << 6) + (num >> 2));
            return -1640531527 + (((self.SymbolName != null) ? self.SymbolName.GetHashCode() : 0) + (num << 6) + (num >> 2));
        }

        /// <summary>
        /// Returns the scope followed by each ancestor, cutting at the last '.' each time and
        /// ending with "". For example, "Plant.Line1.Cell" gives ["Plant.Line1.Cell",
        /// "Plant.Line1", "Plant", ""], while null or "" gives [""].
        /// </summary>
        internal static FSharpList<string> ScopePrefixes(string current)
        {
            if (string.IsNullOrEmpty(current))
            {
                return FSharpList<string>.Cons("", FSharpList<string>.Empty);
            }
            // A segment with no dot falls back to "", which ends the recursion on the next call.
            int num = current.LastIndexOf('.');
            return FSharpList<string>.Cons(current, ScopePrefixes((num < 0) ? "" : current.Substring(0, num)));
        }

        /// <summary>
        /// Builds the lookup contexts for a scope: its own prefixes, then the prefixes of the scope
        /// with its bracket groups removed. "A[1].B" gives ["A[1].B", "A[1]", "", "A.B", "A"],
        /// because Distinct keeps only first occurrences. Regex.Replace rejects null, so scope must
        /// be non-null here.
        /// </summary>
        internal static FSharpList<string> contexts(string scope)
        {
            FSharpList<string> item = ScopePrefixes(scope);
            // Removes each bracket group together with its contents, so "Cell[2].Robot" becomes
            // "Cell.Robot".
            string input = System.Text.RegularExpressions.Regex.Replace(scope, "\\[[^\\]]*\\]", "");
            // When nothing was removed the second list stays empty, and no prefixes are computed
            // twice.
            FSharpList<string> item2 = string.Equals(input, scope) ? FSharpList<string>.Empty : ScopePrefixes(input);
            return ListModule.Distinct<string>(ListModule.Append<string>(item, item2));
        }

        /// <summary>
        /// Chooses the name of the system an API belongs to, or None.
        /// </summary>
        internal static FSharpOption<string> ResolveApiSystemName(ControlProjectIr ir, FSharpList<Tuple<string, SystemKind>> sysNames, ApiDecl api)
        {
            FSharpList<Tuple<string, SystemKind>> matchValue = sysNames;
            // With exactly one candidate system, its name is returned without looking at the API.
            if (matchValue.TailOrNull is not null)
            {
                FSharpList<Tuple<string, SystemKind>> matchValue2 = matchValue;
                if (matchValue2.TailOrNull.TailOrNull is null)
                {
                    string name = matchValue2.HeadOrDefault.Item1;
                    return FSharpOption<string>.Some(name);
                }
            }
            FSharpList<Tuple<string, SystemKind>> sysList = sysNames;
            // Takes the first present one of ShortcutRef, StatusExprOpt and CommandRef; F# None is
            // null, so ?? skips absent options.
            FSharpOption<string> targetName = api.ShortcutRef ?? api.StatusExprOpt ?? api.CommandRef;
            // With no reference at all it falls back to the first system, or to None for an empty
            // list.
            if (targetName is null)
            {
                FSharpOption<Tuple<string, SystemKind>> headSys = ListModule.TryHead<Tuple<string, SystemKind>>(sysList);
                if (headSys is null)
                {
                    return null;
                }
                Tuple<string, SystemKind> value = headSys.Value;
                return FSharpOption<string>.Some(value.Item1);
            }
            string target = targetName.Value;
            // Otherwise the first system for which SystemApiResolver yields a name wins; the
            // result is None when none matches, including for an empty list.
            return ListModule.TryPick<Tuple<string, SystemKind>, string>(new SystemApiResolver(ir, target), sysList);
        }

        public static SdfDocument synthesizeSdfFromIr(ControlProjectIr ir)
        {
            // Candidate systems come from works, then variables, then observes. DistinctBy on the
            // name keeps the first pair, so when a name appears with two kinds, the kind from the
            // earliest source wins.
            FSharpList<Tuple<string, SystemKind>> distinctSystems = ListModule.DistinctBy<Tuple<string, SystemKind>, string>(SystemNameSelector.Instance, ListModule.Append<Tuple<string, SystemKind>>(ListModule.Map<IrWork, Tuple<string, SystemKind>>(WorkSystemKeyMapper.Instance, ir.Works), ListModule.Append<Tuple<string, SystemKind>>(ListModule.Map<IrScopedVariable, Tuple<string, SystemKind>>(ScopedVariableSystemMapper.Instance, ir.Variables), ListModule.Map<IrScopedObserve, Tuple<string, SystemKind>>(ObserveSystemKeyMapper.Instance, ir.Observes))));
            // When ScopedApis is non-empty, only those are grouped. Otherwise ir.Apis is paired
            // with systems by ApiSystemChooser against distinctSystems, and any API the chooser
            // drops appears in no group.
            FSharpMap<string, FSharpList<Tuple<string, ApiDecl>>> apisBySystem = (ir.ScopedApis.TailOrNull is not null) ? MapModule.OfList<string, FSharpList<Tuple<string, ApiDecl>>>(ListModule.GroupBy<Tuple<string, ApiDecl>, string>(ApiDeclKeySelector.Instance, ir.ScopedApis)) : MapModule.OfList<string, FSharpList<Tuple<string, ApiDecl>>>(ListModule.GroupBy<Tuple<string, ApiDecl>, string>(ApiDeclNameSelector.Instance, ListModule.Choose<ApiDecl, Tuple<string, ApiDecl>>(new ApiSystemChooser(ir, distinctSystems), ir.Apis)));
            // Produces one SystemDecl per distinct system, in the same order, each built with
            // access to the grouped API map.
            FSharpList<SystemDecl> augmentedSystems = ListModule.Map<Tuple<string, SystemKind>, SystemDecl>(new SystemDeclBuilder(ir, apisBySystem), distinctSystems);
            FSharpList<ProductDecl> productDecls = ListModule.Map<IrProductSchema, ProductDecl>(ProductDeclMapper.Instance, ir.Products);
            // The namespace and format strings are fixed, while the language version, project
            // fields and ID registry come straight from ir.
            return new SdfDocument("urn:melronor:sdf:1.0", "melronor-sdf/1.0", ir.LanguageVersion, new ProjectDecl(ir.ProjectUid, ir.ProjectName, ir.ActiveSystems, productDecls, augmentedSystems), ir.Minted4IdRegistry);
        }

        /// <summary>
        /// Hands out the next auto template I/O index from one of four independent counters, chosen
        /// by direction and type. It returns the current value and then advances the counter, so
        /// with an input BOOL counter at 0 the first call binds 0 and the next binds 1.
        /// </summary>
        internal static VendorAddressBinding AllocateAutoIoBinding(FSharpRef<int> nextAutoInBoolIdx, FSharpRef<int> nextAutoInWordIdx, FSharpRef<int> nextAutoOutBoolIdx, FSharpRef<int> nextAutoOutWordIdx, bool isOutput, string dt)
        {
            if (isOutput)
            {
                // Only the exact ordinal "BOOL" takes the BOOL counter; any other type, including
                // "bool", takes the word counter.
                if (string.Equals(dt, "BOOL"))
                {
                    int ox = nextAutoOutBoolIdx.contents;
                    nextAutoOutBoolIdx.contents++;
                    return VendorAddressBinding.NewAutoTemplateIo(ox, true, dt);
                }
                int ox2 = nextAutoOutWordIdx.contents;
                nextAutoOutWordIdx.contents++;
                return VendorAddressBinding.NewAutoTemplateIo(ox2, true, dt);
            }
            if (string.Equals(dt, "BOOL"))
            {
                int ix = nextAutoInBoolIdx.contents;
                nextAutoInBoolIdx.contents++;
                return VendorAddressBinding.NewAutoTemplateIo(ix, false, dt);
            }
            int ix2 = nextAutoInWordIdx.contents;
            nextAutoInWordIdx.contents++;
            return VendorAddressBinding.NewAutoTemplateIo(ix2, false, dt);
        }

        /// <summary>
        /// Uses the same return-then-increment scheme for HMI mailbox slots, with separate BOOL and
        /// word counters.
        /// </summary>
        internal static VendorAddressBinding AllocateHmiBinding(FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, string dt)
        {
            if (string.Equals(dt, "BOOL"))
            {
                int hx = nextHmiBoolIdx.contents;
                nextHmiBoolIdx.contents++;
                return VendorAddressBinding.NewHmiMailboxSlot(hx, dt);
            }
            int hx2 = nextHmiWordIdx.contents;
            nextHmiWordIdx.contents++;
            return VendorAddressBinding.NewHmiMailboxSlot(hx2, dt);
        }

        /// <summary>
        /// Claims a global symbol name, records its binding and metadata in globals, and returns
        /// the claimed name for callers to use instead of preferred.
        /// </summary>
        internal static string DeclareGlobalSymbol(VendorSymbolPolicy policy, HashSet<string> usedNames, List<VendorGlobalSym> globals, HashSet<string> externalsUsed, FSharpRef<int> nextHmiBoolIdx, FSharpRef<int> nextHmiWordIdx, string preferred, string dt, string initVal, FSharpOption<VendorAddressBinding> explicitBindingOpt, string comment, bool isHmi, string hmiAccess, string hmiCat, bool isPhysOut)
        {
            // Passes the preferred name and a key of preferred and comment joined by '|' to
            // claimVendorSymByPolicy against the shared usedNames set.
            string nm = claimVendorSymByPolicy(policy, usedNames, preferred, preferred + "|" + comment);
            // An explicit binding always wins. Otherwise non-HMI symbols and physical outputs stay
            // unbound internal, and only the remaining HMI symbols consume an HMI slot, so isHmi
            // with isPhysOut leaves the counters unchanged.
            VendorAddressBinding vab = (explicitBindingOpt is not null) ? explicitBindingOpt.Value : ((!isHmi || isPhysOut) ? VendorAddressBinding.UnboundInternal : AllocateHmiBinding(nextHmiBoolIdx, nextHmiWordIdx, dt));
            globals.Add(new VendorGlobalSym(nm, dt, vab, initVal, comment, isHmi, hmiAccess, hmiCat, isPhysOut));
            // The result of Add is discarded, so declaring the same name again leaves the set
            // unchanged.
            bool _ = externalsUsed.Add(nm);
            return nm;
        }
    }
}
