/*
 * Turns vendor XML into parsed ladder and net structures and resolves operand values for them
 * against caller-supplied environments. XGI rungs become element lists with lookup tables, and XGI
 * operands resolve through the environment, then the "_ON" constant, then a typed literal. A TIA
 * net goes through parseTiaFlgNet, which fills access and part tables from its Parts section and
 * wiring tables from its Wires section, then freezes them into a TiaFlgNetUnit. At evaluation time
 * ResolveTiaWireSource reads that unit, the global and local dictionaries, and a pin-output
 * dictionary that callers fill as parts are evaluated. The comparison, hash and equality helpers
 * give TiaPartSpec and TiaBlockDef structural behaviour.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Linq;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Ir;

namespace Melronor.ArtifactScan {
    public static partial class ArtifactScanVendor {
        /// <summary>
        /// Each "Element" child is converted once, and the same part list then feeds three
        /// selectors: a map keyed by int pairs, coil triples, and box calls. MapModule.OfList keeps
        /// the later entry when two elements yield the same key.
        /// </summary>
        internal static XgiParsedRung parseXgiRung(XElement rEl) {
            FSharpList<XgiElem> parts = ListModule.Map<XElement, XgiElem>(XgiElemConverter.Instance, xChildren(rEl, "Element"));
            return new XgiParsedRung(parts, MapModule.OfList<Tuple<int, int>, string>(ListModule.Choose<XgiElem, Tuple<Tuple<int, int>, string>>(TermLookupSelector.Instance, parts)), ListModule.Choose<XgiElem, Tuple<int, int, string>>(CoilSelector.Instance, parts), ListModule.Choose<XgiElem, XgiBoxCall>(BoxCallSelector.Instance, parts));
        }
        
        /// <summary>
        /// The environment is checked first, so an env entry named "_ON" shadows the built-in
        /// constant. The literal is parsed with dtHint as its type and an empty name map. Only when
        /// all three steps fail is a MissingSymbolFault returned that names the token.
        /// </summary>
        internal static FSharpResult<ScalarValue, ArtifactScanFault> ResolveXgiOperand(Dictionary<string, global::Melronor.Ir.ScalarValue> env, string dtHint, string tok) {
            ScalarValue direct = null;
            if (env.TryGetValue(tok, out direct)) {
                return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(direct);
            }
            // This is an ordinal, case-sensitive match, so "_on" is not treated as true here.
            if (string.Equals(tok, "_ON")) {
                return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(ScalarValue.NewBooleanValue(true));
            }
            FSharpOption<ScalarValue> literal = parseTypedLiteral(FSharpOption<string>.Some(dtHint), MapModule.Empty<string, int>(), tok);
            if (literal != null) {
                return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(literal.Value);
            }
            return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewMissingSymbolFault(string.Concat("Undefined XGI operand: ", tok)));
        }
        
        /// <summary>
        /// Records the edge in both directions and creates a neighbour list on first use. Repeated
        /// calls append repeated entries. When a equals b, the single list for a receives a twice,
        /// once from each half.
        /// </summary>
        internal static void AddUndirectedEdge(Dictionary<(int, int), List<(int, int)>> adj, (int, int) a, (int, int) b) {
            List<(int, int)> lstA = null;
            if (adj.TryGetValue(a, out lstA)) {
                lstA.Add(b);
            } else {
                var newList = new List<(int, int)>();
                newList.Add(b);
                adj[a] = newList;
            }
            lstA = null;
            if (adj.TryGetValue(b, out lstA)) {
                lstA.Add(a);
            } else {
                var newList = new List<(int, int)>();
                newList.Add(a);
                adj[b] = newList;
            }
        }
        
        /// <summary>
        /// Orders lexicographically by Aliases, Family, Article, Revision, then Suffix, and returns
        /// at the first field that differs. Sets and options use F#'s generic comparer. Strings use
        /// ordinal comparison, where a null string sorts before any non-null one.
        /// </summary>
        internal static int CompareTiaPartSpec(TiaPartSpec @this, TiaPartSpec obj, Unit unitVar) {
            int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>((IComparer)LanguagePrimitives.GenericComparer, @this.Aliases, obj.Aliases);
            if (result < 0) {
                return result;
            }
            if (result > 0) {
                return result;
            }
            result = string.CompareOrdinal(@this.Family, obj.Family);
            if (result < 0) {
                return result;
            }
            if (result > 0) {
                return result;
            }
            result = string.CompareOrdinal(@this.Article, obj.Article);
            if (result < 0) {
                return result;
            }
            if (result > 0) {
                return result;
            }
            result = string.CompareOrdinal(@this.Revision, obj.Revision);
            if (result < 0) {
                return result;
            }
            if (result > 0) {
                return result;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>((IComparer)LanguagePrimitives.GenericComparer, @this.Suffix, obj.Suffix);
        }
        
        /// <summary>
        /// Follows the same field order as CompareTiaPartSpec, but the Aliases set and the Suffix
        /// option are compared with the supplied comparer. The three strings are still compared
        /// ordinally.
        /// </summary>
        internal static int CompareTiaPartSpecWithComparer(IComparer comp, TiaPartSpec @this, TiaPartSpec objTemp, Unit unitVar) {
            int result = LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpSet<string>>(comp, @this.Aliases, objTemp.Aliases);
            if (result < 0) {
                return result;
            }
            if (result > 0) {
                return result;
            }
            result = string.CompareOrdinal(@this.Family, objTemp.Family);
            if (result < 0) {
                return result;
            }
            if (result > 0) {
                return result;
            }
            result = string.CompareOrdinal(@this.Article, objTemp.Article);
            if (result < 0) {
                return result;
            }
            if (result > 0) {
                return result;
            }
            result = string.CompareOrdinal(@this.Revision, objTemp.Revision);
            if (result < 0) {
                return result;
            }
            if (result > 0) {
                return result;
            }
            return LanguagePrimitives.HashCompare.GenericComparisonWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Suffix, objTemp.Suffix);
        }
        
        /// <summary>
        /// Folds seven fields in reverse declaration order, Suffix first and Number last. Each step
        /// adds the constant, the field hash, and (hash &lt;&lt; 6) + (hash &gt;&gt; 2) of the
        /// running value. For the first step hash is 0, so the result is just the constant plus
        /// Suffix's hash. Null strings contribute 0, and int overflow wraps because C# arithmetic
        /// is unchecked by default.
        /// </summary>
        internal static int GetTiaPartSpecHashCode(IEqualityComparer comp, TiaPartSpec @this, Unit unitVar) {
            int hash = 0;
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpOption<string>>(comp, @this.Suffix) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((@this.Revision == null ? 0 : @this.Revision.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((@this.Article == null ? 0 : @this.Article.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((@this.Family == null ? 0 : @this.Family.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (LanguagePrimitives.HashCompare.GenericHashWithComparerIntrinsic<FSharpSet<string>>(comp, @this.Aliases) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + ((@this.Name2 == null ? 0 : @this.Name2.GetHashCode()) + ((hash << 6) + (hash >> 2)));
            hash = -1640531527 + (@this.Number + ((hash << 6) + (hash >> 2)));
            return hash;
        }
        
        internal static bool EqualsTiaBlockDef(TiaBlockDef @this, TiaBlockDef obj, IEqualityComparer comp, Unit unitVar) {
            if (obj != null) {
                if (string.Equals(@this.BlockName, obj.BlockName)) {
                    FSharpList<Tuple<string, string, ScalarValue>> mine = @this.InputPins;
                    FSharpList<Tuple<string, string, ScalarValue>> theirs = obj.InputPins;
                    if (mine.Equals(theirs, comp)) {
                        mine = @this.OutputPins;
                        theirs = obj.OutputPins;
                        if (mine.Equals(theirs, comp)) {
                            mine = @this.StaticValues;
                            theirs = obj.StaticValues;
                            if (mine.Equals(theirs, comp)) {
                                FSharpList<Tuple<string, string>> myRefs = @this.SubInstanceRefs;
                                FSharpList<Tuple<string, string>> theirRefs = obj.SubInstanceRefs;
                                if (myRefs.Equals(theirRefs, comp)) {
                                    FSharpList<TiaFlgNetUnit> myUnits = @this.UnitItems;
                                    FSharpList<TiaFlgNetUnit> theirUnits = obj.UnitItems;
                                    return myUnits.Equals(theirUnits, comp);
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
            return false;
        }
        
        /// <summary>
        /// Reading .Value needs wiresContainer to be Some, which is why parseTiaFlgNet only calls
        /// this when a Wires child exists. In each Wire the first child element is the source and
        /// every later child is a sink. pinSrcs maps a sink pin to the source that drives it.
        /// identSinks maps a source pin to the ident UIds it writes.
        /// </summary>
        internal static void CollectWireSources(FSharpOption<XElement> wiresContainer, Dictionary<Tuple<int, string>, TiaWireSrc> pinSrcs, Dictionary<Tuple<int, string>, List<int>> identSinks, Unit unitVar) {
            XElement wiresEl = wiresContainer.Value;
            foreach (XElement wireEl in xChildren(wiresEl, "Wire")) {
                FSharpList<XElement> endpoints = SeqModule.ToList<XElement>(wireEl.Elements());
                // A Wire with no child elements has neither source nor sinks, so it is skipped.
                if (endpoints.IsEmpty) {
                    continue;
                }
                FSharpList<XElement> rest = endpoints.Tail;
                XElement first = endpoints.Head;
                FSharpOption<TiaWireSrc> tOpt;
                string kind = first.Name.LocalName;
                // A Powerrail source needs no attributes. An IdentCon needs UId. A NameCon needs
                // both UId and Name. Any other kind, or a missing attribute, drops the whole wire,
                // including its sinks.
                if (string.Equals(kind, "Powerrail")) {
                    tOpt = FSharpOption<TiaWireSrc>.Some(TiaWireSrc.WPowerrail);
                } else if (string.Equals(kind, "IdentCon")) {
                    FSharpOption<string> uidOpt = xAttr(first, "UId");
                    FSharpFunc<string, TiaWireSrc> makeSource = WireSourceFactory.Instance;
                    if (uidOpt != null) {
                        tOpt = FSharpOption<TiaWireSrc>.Some(makeSource.Invoke(uidOpt.Value));
                    } else {
                        tOpt = null;
                    }
                } else if (string.Equals(kind, "NameCon")) {
                    FSharpOption<string> uidOpt = xAttr(first, "UId");
                    FSharpOption<string> pinOpt = xAttr(first, "Name");
                    if (uidOpt != null && pinOpt != null) {
                        // LanguagePrimitives.ParseInt32 throws on a UId that is not a valid
                        // integer, so malformed wiring raises an exception rather than being
                        // skipped.
                        tOpt = FSharpOption<TiaWireSrc>.Some(TiaWireSrc.NewWPin(LanguagePrimitives.ParseInt32(uidOpt.Value), pinOpt.Value));
                    } else {
                        tOpt = null;
                    }
                } else {
                    tOpt = null;
                }
                if (tOpt == null) {
                    continue;
                }
                TiaWireSrc source = tOpt.Value;
                foreach (XElement sinkEl in rest) {
                    string sinkKind = sinkEl.Name.LocalName;
                    if (string.Equals(sinkKind, "NameCon")) {
                        FSharpOption<string> uidOpt = xAttr(sinkEl, "UId");
                        FSharpOption<string> pinOpt = xAttr(sinkEl, "Name");
                        if (uidOpt != null && pinOpt != null) {
                            // The indexer overwrites, so if two wires feed the same (UId, Name)
                            // pin, the wire read last decides its source.
                            pinSrcs[new Tuple<int, string>(LanguagePrimitives.ParseInt32(uidOpt.Value), pinOpt.Value)] = source;
                        }
                    } else if (string.Equals(sinkKind, "IdentCon")) {
                        FSharpOption<string> uidOpt = xAttr(sinkEl, "UId");
                        // An IdentCon sink is recorded only when the source is a pin output. A
                        // powerrail or ident source feeding an ident is ignored. Sink UIds are
                        // appended in document order and duplicates are kept.
                        if (source is TiaWireSrc.WPin && uidOpt != null) {
                            TiaWireSrc.WPin pinSource = (TiaWireSrc.WPin)source;
                            Tuple<int, string> key = new Tuple<int, string>(pinSource._uid, pinSource._pin);
                            List<int> sinks = null;
                            if (identSinks.TryGetValue(key, out sinks)) {
                                sinks.Add(LanguagePrimitives.ParseInt32(uidOpt.Value));
                            } else {
                                sinks = new List<int>();
                                sinks.Add(LanguagePrimitives.ParseInt32(uidOpt.Value));
                                identSinks[key] = sinks;
                            }
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Only the first Parts and the first Wires child are used. Missing sections leave the
        /// matching tables empty rather than failing. The mutable dictionaries are filled in place
        /// and then copied into F# maps and a list.
        /// </summary>
        internal static TiaFlgNetUnit parseTiaFlgNet(XElement flgEl) {
            FSharpOption<XElement> partsOpt = ListModule.TryHead<XElement>(xChildren(flgEl, "Parts"));
            FSharpOption<XElement> wiresOpt = ListModule.TryHead<XElement>(xChildren(flgEl, "Wires"));
            Dictionary<int, TiaAccessSpec> accessMap = new Dictionary<int, TiaAccessSpec>();
            List<TiaPartSpec> parts = new List<TiaPartSpec>();
            if (partsOpt != null) {
                ArtifactScanVendor.collectPartsRecursive(partsOpt, accessMap, parts, null);
            }
            Dictionary<Tuple<int, string>, TiaWireSrc> pinSrcs = new Dictionary<Tuple<int, string>, TiaWireSrc>();
            Dictionary<Tuple<int, string>, List<int>> identSinks = new Dictionary<Tuple<int, string>, List<int>>();
            if (wiresOpt != null) {
                ArtifactScanVendor.CollectWireSources(wiresOpt, pinSrcs, identSinks, null);
            }
            // F# maps are ordered by key, so the Dictionary enumeration order has no effect on the
            // result. The parts list keeps the order collectPartsRecursive added them in.
            return new TiaFlgNetUnit(MapModule.OfSeq<int, TiaAccessSpec>(SeqModule.Map<KeyValuePair<int, TiaAccessSpec>, Tuple<int, TiaAccessSpec>>(AccessSpecEntryToTuple.Instance, (IEnumerable<KeyValuePair<int, TiaAccessSpec>>) (accessMap))), SeqModule.ToList<TiaPartSpec>(((IEnumerable<TiaPartSpec>) (parts))), MapModule.OfSeq<Tuple<int, string>, TiaWireSrc>(SeqModule.Map<KeyValuePair<Tuple<int, string>, TiaWireSrc>, Tuple<Tuple<int, string>, TiaWireSrc>>(WireSourcePairMapper.Instance, (IEnumerable<KeyValuePair<Tuple<int, string>, TiaWireSrc>>) (pinSrcs))), MapModule.OfSeq<Tuple<int, string>, FSharpList<int>>(SeqModule.Map<KeyValuePair<Tuple<int, string>, List<int>>, Tuple<Tuple<int, string>, FSharpList<int>>>(SinkListPairMapper.Instance, (IEnumerable<KeyValuePair<Tuple<int, string>, List<int>>>) (identSinks))));
        }
        
        /// <summary>
        /// In local scope the lookup order is local, then global. In global scope it is global,
        /// then local as a fallback. For example, a symbol defined in both resolves to the local
        /// value in local scope and to the global value in global scope. A symbol in neither yields
        /// a MissingSymbolFault.
        /// </summary>
        internal static FSharpResult<ScalarValue, ArtifactScanFault> LookupTiaSymbol(Dictionary<string, global::Melronor.Ir.ScalarValue> globalEnv, Dictionary<string, global::Melronor.Ir.ScalarValue> localEnv, bool isGlobalScope, string sym) {
            if (!isGlobalScope) {
                if (localEnv.ContainsKey(sym)) {
                    return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(localEnv[sym]);
                }
            }
            if (globalEnv.ContainsKey(sym)) {
                return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(globalEnv[sym]);
            }
            if (localEnv.ContainsKey(sym)) {
                return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(localEnv[sym]);
            }
            return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewMissingSymbolFault("Undefined TIA symbol: " + sym));
        }
        
        /// <summary>
        /// In local scope, a symbol that already exists locally is overwritten there, coerced to
        /// its local declared type if localTypes has one. Every other write, including any write in
        /// global scope, goes to globalEnv, where an absent key is created. Only global writes are
        /// appended to writtenOpt when it is given, once per write, so repeated writes repeat the
        /// name.
        /// </summary>
        internal static void AssignTiaSymbol(Dictionary<string, global::Melronor.Ir.ScalarValue> globalEnv, FSharpMap<string, string> globalTypes, Dictionary<string, global::Melronor.Ir.ScalarValue> localEnv, FSharpMap<string, string> localTypes, bool isGlobalScope, FSharpOption<List<string>> writtenOpt, string sym, ScalarValue sv) {
            if (!isGlobalScope) {
                if (localEnv.ContainsKey(sym)) {
                    localEnv[sym] = coerceToType(MapModule.TryFind<string, string>(sym, localTypes), sv);
                    return;
                }
            }
            globalEnv[sym] = coerceToType(MapModule.TryFind<string, string>(sym, globalTypes), sv);
            if (writtenOpt != null) {
                writtenOpt.Value.Add(sym);
            }
        }
        
        /// <summary>
        /// UIds come from the unit's AccessSpecs table, and an unknown UId yields a
        /// MissingSymbolFault. A symbol access defers to LookupTiaSymbol with the same scope rules.
        /// Every other spec is handled as a TiaConst.
        /// </summary>
        internal static FSharpResult<ScalarValue, ArtifactScanFault> ResolveTiaAccess(Dictionary<string, global::Melronor.Ir.ScalarValue> globalEnv, Dictionary<string, global::Melronor.Ir.ScalarValue> localEnv, bool isGlobalScope, TiaFlgNetUnit u, int accUid, FSharpOption<string> dtHintOpt) {
            FSharpOption<TiaAccessSpec> specOpt = MapModule.TryFind<int, TiaAccessSpec>(accUid, u.AccessSpecs);
            if (specOpt == null) {
                return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewMissingSymbolFault(PrintfModule.PrintFormatToStringThen<FSharpFunc<int, string>>(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("Missing TIA Access UId=%d")).Invoke(accUid)));
            }
            TiaAccessSpec spec = specOpt.Value;
            if (!(spec is TiaAccessSpec.TiaSymbol)) {
                TiaAccessSpec.TiaConst constSpec = (TiaAccessSpec.TiaConst)spec;
                string raw = constSpec._rawVal;
                string dt = constSpec._dt;
                string dtHint;
                // A caller-supplied type hint takes precedence over the constant's own declared
                // type. For example, a raw value typed INT is parsed as REAL when dtHintOpt is
                // Some "REAL". A parse failure is reported as a TypeMismatchFault, not a missing
                // symbol.
                if (dtHintOpt != null) {
                    dtHint = dtHintOpt.Value;
                } else {
                    dtHint = dt;
                }
                FSharpOption<ScalarValue> literal = parseTypedLiteral(FSharpOption<string>.Some(dtHint), MapModule.Empty<string, int>(), raw);
                if (literal != null) {
                    return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(literal.Value);
                }
                return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewTypeMismatchFault(string.Concat("Invalid TIA constant: ", raw)));
            }
            string varName = ((TiaAccessSpec.TiaSymbol)spec)._symName;
            return ArtifactScanVendor.LookupTiaSymbol(globalEnv, localEnv, isGlobalScope, varName);
        }
        
        /// <summary>
        /// An ident source resolves through its access spec. Any source that is neither an ident
        /// nor a pin, such as the power rail, reads as boolean true. A pin source reads the value
        /// already stored for that (UId, pin) in pinOutVals.
        /// </summary>
        internal static FSharpResult<ScalarValue, ArtifactScanFault> ResolveTiaWireSource(Dictionary<string, global::Melronor.Ir.ScalarValue> globalEnv, Dictionary<string, global::Melronor.Ir.ScalarValue> localEnv, bool isGlobalScope, TiaFlgNetUnit u, Dictionary<Tuple<int, string>, global::Melronor.Ir.ScalarValue> pinOutVals, TiaWireSrc src, FSharpOption<string> dtHintOpt) {
            if (src is TiaWireSrc.WIdent) {
                var identSource = ((TiaWireSrc.WIdent)src);
                return ArtifactScanVendor.ResolveTiaAccess(globalEnv, localEnv, isGlobalScope, u, identSource._uid, dtHintOpt);
            }
            if (!(src is TiaWireSrc.WPin)) {
                return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(ScalarValue.NewBooleanValue(true));
            }
            var pinSource = ((TiaWireSrc.WPin)src);
            int uid = pinSource._uid;
            string pin = pinSource._pin;
            ScalarValue sv = null;
            // Callers must evaluate the producing part and store its output before evaluating any
            // part that consumes it. Otherwise the lookup misses and the unevaluated-source fault
            // below is returned.
            if (pinOutVals.TryGetValue(new Tuple<int, string>(uid, pin), out sv)) {
                return FSharpResult<ScalarValue, ArtifactScanFault>.NewOk(sv);
            }
            FSharpFunc<int, FSharpFunc<string, string>> format = PrintfModule.PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<string, string>>>(new PrintfFormat<FSharpFunc<int, FSharpFunc<string, string>>, Unit, string, string, Tuple<int, string>>("Unevaluated TIA wire source (%d, %s)"));
            return FSharpResult<ScalarValue, ArtifactScanFault>.NewError(ArtifactScanFault.NewMissingSymbolFault(FSharpFunc<int, string>.InvokeFast<string>(format, uid, pin)));
        }
    }
}
