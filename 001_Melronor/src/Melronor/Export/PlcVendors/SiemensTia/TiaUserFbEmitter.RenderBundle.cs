/*
 * Turns a VendorUserFbProgram into five text artifacts for a TIA Portal V18 import. They are an
 * Openness XML document with every user FB, a fixed main FB, its instance DB and a cyclic OB; an
 * SCL source for the same blocks plus two global DBs; an XML document for those two DBs; a PLC tag
 * table; and a WinCC HMI tag table. Every global symbol is first given a storage kind in
 * globalStore, explicit hardware addresses before auto-assigned ones, and all later filters,
 * lookups and renderers read that one dictionary. The five texts are joined in a fixed order and
 * hashed with SHA-256, and the hash, the texts and counts taken from the program are returned
 * together.
 */
using System.Collections; using System; using System.Collections.Generic; using System.Linq; using System.Text; using System.Text.RegularExpressions; using System.IO; using Microsoft.FSharp.Core; using Microsoft.FSharp.Collections; using Melronor.Codegen; using System.Security.Cryptography; 
namespace Melronor.Export.PlcVendors.SiemensTia
{

/// Render TIA Portal Openness V18 User-Defined Function Block (UserFB) 
/// Program Bundle expressed in LAD Ladder + SCL.
public static partial class TiaUserFbEmitter{
  /// <summary>
  /// Builds all five artifacts in one pass over prog and returns them with their combined hash.
  /// User FBs, FB instances and globals are emitted in list order, so the same input always gives
  /// the same text and the same hash.
  /// </summary>
  internal static TiaUserFbBundle renderBundle(VendorUserFbProgram prog, string rawProjectName){
    // A null, empty or whitespace-only project name falls back to the fixed default. The result is
    // used only in the SCL header comment and as the second argument of the OB call network unit.
    string safeProj = string.IsNullOrWhiteSpace(rawProjectName) ? "MELRONOR_TIA_PROJECT" : rawProjectName;
    // Name-to-spec lookup used by every renderer to resolve FB calls. Map.ofList keeps the last
    // entry for a repeated name, so two FBs sharing a name resolve to the later one.
    FSharpMap<string, VendorUserFbSpec> fbLookup = MapModule.OfList<string, VendorUserFbSpec>(ListModule.Map<VendorUserFbSpec, Tuple<string, VendorUserFbSpec>>(FuncConvert.FromFunc<VendorUserFbSpec, Tuple<string, VendorUserFbSpec>>((VendorUserFbSpec x) => Tuple.Create<string, VendorUserFbSpec>(x.Name, x)), prog.UserFbs));
    // seenIds, seenOffsets, canonHwByOffset and the four counters below are handed to every
    // ResolveChannelAddress call in both passes. Each call therefore sees whatever earlier calls
    // left in them.
    HashSet<int> seenIds = new HashSet<int>();
    HashSet<int> seenOffsets = new HashSet<int>();
    // Mutable ref cells rather than plain ints, so a value changed inside ResolveChannelAddress
    // persists for the next call.
    FSharpRef<int> autoI = new FSharpRef<int>(512);
    FSharpRef<int> autoQ = new FSharpRef<int>(256);
    FSharpRef<int> autoMwI = new FSharpRef<int>(512);
    FSharpRef<int> autoMwQ = new FSharpRef<int>(256);
    // Keys compare case-insensitively, so offsets spelled with different letter case share one
    // entry.
    Dictionary<string, string> canonHwByOffset = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    // Built-in always-true BOOL placed at the head of the global list. It goes through the same
    // classification and filters as user globals.
    VendorGlobalSym sysOn = new VendorGlobalSym("SYS_ALWAYS_ON", "BOOL", VendorAddressBinding.UnboundInternal, "TRUE", "TIA Always-True Helper Bit", false, "RO", "SYSTEM", false);
    FSharpList<VendorGlobalSym> allGlobals = FSharpList<VendorGlobalSym>.Cons(sysOn, prog.Globals);
    // Global name to storage kind. Keys are case-insensitive, so two globals whose names differ
    // only in case share one slot.
    Dictionary<string, TiaStorageKind> globalStore = new Dictionary<string, TiaStorageKind>(StringComparer.OrdinalIgnoreCase);
    // Chooses the input or output PLC-tag storage case from the direction flag.
    TiaStorageKind ToPlcTagStorage(bool isOutput, string addr) => isOutput ? TiaStorageKind.NewStorePlcTagOut(addr) : TiaStorageKind.NewStorePlcTagIn(addr);
    // First pass resolves only ExplicitHardware bindings, so fixed addresses are recorded in the
    // shared sets before any auto-assigned address is chosen in the second pass.
    foreach (var variable in allGlobals)
    {
      switch (variable.Binding)
      {
        case VendorAddressBinding.ExplicitHardware vEx:
        {
          // The raw address is passed as Some, which routes ResolveChannelAddress down its
          // explicit path. The second pass passes null for auto-assigned channels.
          string emittedAddr = ResolveChannelAddress(seenIds, seenOffsets, canonHwByOffset, autoI, autoQ, autoMwI, autoMwQ, vEx.isOutput, vEx.dataType, FSharpOption<string>.Some(vEx.rawAddr));
          globalStore[variable.Name] = vEx.isOutput ? TiaStorageKind.NewStorePlcTagOut(emittedAddr) : TiaStorageKind.NewStorePlcTagIn(emittedAddr);
          break;
        }
        default:
          break;
      }
    }
    // Second pass classifies every name the first pass left unassigned. For a repeated name, only
    // its first occurrence in this pass is classified.
    foreach (var variable in allGlobals)
    {
      if (globalStore.ContainsKey(variable.Name))
        continue;
      // Arms are tried in order: hardware bindings become PLC tags, a binding whose Tag is 3 goes
      // to the HMI DB only if it is an HMI tag and not a physical output, and everything else
      // lands in the state DB.
      globalStore[variable.Name] = variable.Binding switch 
      {
        VendorAddressBinding.ExplicitHardware vEx =>
          ToPlcTagStorage(vEx.isOutput, ResolveChannelAddress(seenIds, seenOffsets, canonHwByOffset, autoI, autoQ, autoMwI, autoMwQ, vEx.isOutput, vEx.dataType, FSharpOption<string>.Some(vEx.rawAddr))),
        VendorAddressBinding.AutoTemplateIo vAt =>
          ToPlcTagStorage(vAt.isOutput, ResolveChannelAddress(seenIds, seenOffsets, canonHwByOffset, autoI, autoQ, autoMwI, autoMwQ, vAt.isOutput, vAt.dataType, null)),
        { Tag: 3 } when variable.IsHmiTag && !variable.IsPhysicalOutput => TiaStorageKind.StoreHmiDb,
        _ => TiaStorageKind.StoreStateDb,
      };
    }
    // The next five values are derived from globalStore alone, so any symbol set added to it after
    // this point would not reach them.
    FSharpFunc<string, TiaStorageKind> renderKind = new StorageKindLookup(globalStore);
    FSharpFunc<string, string> renderAddr = new StorageSymbolMapper(globalStore);
    // The two filters decide membership of DB_DS2_STATE and DB_MELRONOR_HMI. The same lists drive
    // both the SCL DBs and the XML DBs, which keeps the two forms in step.
    FSharpList<VendorGlobalSym> stateTags = ListModule.Filter<VendorGlobalSym>(new DataBlockTagFilter(globalStore), allGlobals);
    FSharpList<VendorGlobalSym> hmiTags = ListModule.Filter<VendorGlobalSym>(new GlobalSymStorageFilter(globalStore), allGlobals);
    // One (symbol, isOutput, address) entry per symbol the mapper chooses. It feeds both the SCL
    // comment block and the PLC tag table.
    FSharpList<Tuple<VendorGlobalSym, bool, string>> xmlTagRegistry = ListModule.Choose<VendorGlobalSym, Tuple<VendorGlobalSym, bool, string>>(new PlcTagAddressMapper(globalStore), allGlobals);
    // FB bodies are rendered with one shared selector, not with globalStore, so symbol
    // classification does not change how FB internals are stored.
    FSharpFunc<string, TiaStorageKind> fbStorage = StateDbStorageSelector.Instance;
    // FB name to its compiled networks. Each FB is rendered once here, and the XML loop below
    // looks its networks up by name.
    FSharpMap<string, FSharpList<CompileUnitSpec>> compiledFbs = MapModule.OfList<string, FSharpList<CompileUnitSpec>>(ListModule.Map<VendorUserFbSpec, Tuple<string, FSharpList<CompileUnitSpec>>>(new UserFbRenderer(fbLookup, fbStorage), prog.UserFbs));
    // Networks for the main FB's LAD body. Its count is also returned in the bundle.
    FSharpList<CompileUnitSpec> mainOb1Rungs = renderFlgNet(false, renderKind, fbLookup, prog.MainStmts);
    // Maps a name s to "#s". In TIA SCL, a leading # marks a block-local variable.
    FSharpFunc<string, string> hashPrefix = PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("#%s"));
    // SCL body lines for the main FB. They are written verbatim into FB_MELRONOR_MAIN's BEGIN
    // section.
    FSharpList<string> mainLocalLines = VendorUserFbIr.renderStLines(fbLookup, renderAddr, hashPrefix, prog.MainStmts);
    // Shared ID counter for the FB document. Each block reads it and then increments it, and
    // emitXmlFlgNet receives the same cell.
    FSharpRef<int> objCounter = new FSharpRef<int>(0);
    StringBuilder xmlMulti = new StringBuilder();
    // Only the FB/OB document uses objCounter. The other three XML documents number their objects
    // on their own.
    var e = xmlMulti.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
    e = xmlMulti.Append("<Document>\n");
    e = xmlMulti.Append("  <Engineering version=\"V18\"/>\n");
    // Always-true local added to every user FB's Static section and VAR block, in both the XML and
    // the SCL.
    VendorLocalDecl always0n = new VendorLocalDecl("SYS_ALWAYS_ON", "BOOL", "TRUE", "Local Always-True Bit");
    // One SW.Blocks.FB element per user FB, in list order, before the main FB.
    foreach (var fb in prog.UserFbs)
    {
      int fbId = objCounter.contents;
      objCounter.contents = objCounter.contents + 1;
      // Cons builds a new list, so fb.Internals itself is left unchanged.
      FSharpList<VendorLocalDecl> cleanInternals = FSharpList<VendorLocalDecl>.Cons(always0n, fb.Internals);
      // The FB takes the counter's current value as its ID before its networks are emitted.
      e = xmlMulti.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("  <SW.Blocks.FB ID=\"%d\">\n")).Invoke(fbId));
      e = xmlMulti.Append("    <AttributeList>\n");
      e = xmlMulti.Append("      <AutoNumber>false</AutoNumber>\n");
      e = xmlMulti.Append("      <Interface>\n");
      // The TIA Openness Interface v5 namespace, repeated for every block interface.
      e = xmlMulti.Append("        <Sections xmlns=\"http://www.siemens.com/automation/Openness/SW/Interface/v5\">\n");
      e = xmlMulti.Append("          <Section Name=\"Input\">\n");
      FSharpList<VendorPinDecl> inPins = fb.Inputs;
      foreach (var pin in inPins)
      {
        // Names and start values are XML-escaped. The type name from tiaTypeName is inserted as
        // returned.
        var fmt = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("            <Member Name=\"%s\" Datatype=\"%s\">\n              <StartValue>%s</StartValue>\n            </Member>\n");
        e = xmlMulti.Append(FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen(fmt), VendorUserFbIr.xmlEscape(pin.Name), tiaTypeName(pin.DataType), VendorUserFbIr.xmlEscape(pin.InitValue)));
      }
      e = xmlMulti.Append("          </Section>\n");
      e = xmlMulti.Append("          <Section Name=\"Output\">\n");
      FSharpList<VendorPinDecl> outPins = fb.Outputs;
      foreach (var pin in outPins)
      {
        var fmt2 = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("            <Member Name=\"%s\" Datatype=\"%s\">\n              <StartValue>%s</StartValue>\n            </Member>\n");
        e = xmlMulti.Append(FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen(fmt2), VendorUserFbIr.xmlEscape(pin.Name), tiaTypeName(pin.DataType), VendorUserFbIr.xmlEscape(pin.InitValue)));
      }
      e = xmlMulti.Append("          </Section>\n");
      // InOut, Temp and Constant are always emitted empty. Outputs and internals come only from
      // fb.Outputs and cleanInternals.
      e = xmlMulti.Append("          <Section Name=\"InOut\"/>\n");
      e = xmlMulti.Append("          <Section Name=\"Static\">\n");
      foreach (var intLoc in cleanInternals)
      {
        var fmt3 = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("            <Member Name=\"%s\" Datatype=\"%s\">\n              <StartValue>%s</StartValue>\n            </Member>\n");
        e = xmlMulti.Append(FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen(fmt3), VendorUserFbIr.xmlEscape(intLoc.Name), tiaTypeName(intLoc.DataType), VendorUserFbIr.xmlEscape(intLoc.InitValue)));
      }
      e = xmlMulti.Append("          </Section>\n");
      e = xmlMulti.Append("          <Section Name=\"Temp\"/>\n");
      e = xmlMulti.Append("          <Section Name=\"Constant\"/>\n");
      e = xmlMulti.Append("        </Sections>\n");
      e = xmlMulti.Append("      </Interface>\n");
      e = xmlMulti.Append("      <MemoryLayout>Optimized</MemoryLayout>\n");
      // The XML block name is escaped here. The SCL FUNCTION_BLOCK header below uses fb.Name
      // unescaped.
      e = xmlMulti.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("      <Name>%s</Name>\n")).Invoke(VendorUserFbIr.xmlEscape(fb.Name)));
      // AutoNumber is false, so TIA uses this BlockNumber as given.
      e = xmlMulti.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("      <Number>%d</Number>\n")).Invoke(fb.BlockNumber));
      e = xmlMulti.Append("      <ProgrammingLanguage>LAD</ProgrammingLanguage>\n");
      e = xmlMulti.Append("    </AttributeList>\n");
      e = xmlMulti.Append("    <ObjectList>\n");
      // Map indexing throws if the name were missing. The keys come from the same prog.UserFbs
      // list, so each FB finds its entry.
      FSharpList<CompileUnitSpec> fbUnits = compiledFbs[fb.Name];
      foreach (var unit in fbUnits)
      {
        // Each compiled network goes into the FB's ObjectList, with objCounter passed along.
        emitXmlFlgNet(objCounter, xmlMulti, unit);
      }
      e = xmlMulti.Append("    </ObjectList>\n");
      e = xmlMulti.Append("  </SW.Blocks.FB>\n");
    }
    // The main FB's ID is taken only after all user FBs and their networks are emitted.
    int mainFbId = objCounter.contents;
    objCounter.contents = objCounter.contents + 1;
    e = xmlMulti.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("  <SW.Blocks.FB ID=\"%d\">\n")).Invoke(mainFbId));
    e = xmlMulti.Append("    <AttributeList>\n");
    e = xmlMulti.Append("      <AutoNumber>false</AutoNumber>\n");
    e = xmlMulti.Append("      <Interface>\n");
    e = xmlMulti.Append("        <Sections xmlns=\"http://www.siemens.com/automation/Openness/SW/Interface/v5\">\n");
    e = xmlMulti.Append("          <Section Name=\"Input\"/>\n");
    e = xmlMulti.Append("          <Section Name=\"Output\"/>\n");
    e = xmlMulti.Append("          <Section Name=\"InOut\"/>\n");
    e = xmlMulti.Append("          <Section Name=\"Static\">\n");
    // Each FB instance becomes a Static member of the main FB, which makes it a multi-instance.
    FSharpList<VendorFbInstance> mainInstances = prog.FbInstances;
    foreach (var inst in mainInstances)
    {
      // The FB type name is wrapped in escaped quotes, so TIA reads it as a quoted block
      // reference: instance "M1" of FB "Motor" becomes Datatype="&quot;Motor&quot;".
      var fmt4 = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("            <Member Name=\"%s\" Datatype=\"&quot;%s&quot;\"/>\n");
      e = xmlMulti.Append(FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen(fmt4), VendorUserFbIr.xmlEscape(inst.InstanceName), VendorUserFbIr.xmlEscape(inst.FbName)));
    }
    e = xmlMulti.Append("          </Section>\n");
    e = xmlMulti.Append("          <Section Name=\"Temp\"/>\n");
    e = xmlMulti.Append("          <Section Name=\"Constant\"/>\n");
    e = xmlMulti.Append("        </Sections>\n");
    e = xmlMulti.Append("      </Interface>\n");
    e = xmlMulti.Append("      <MemoryLayout>Optimized</MemoryLayout>\n");
    // FB_MELRONOR_MAIN, DB_DS2_INST and their numbers must match the instance DB below, the OB call
    // network, and the SCL source. The import links them only by name.
    e = xmlMulti.Append("      <Name>FB_MELRONOR_MAIN</Name>\n");
    e = xmlMulti.Append("      <Number>100</Number>\n");
    e = xmlMulti.Append("      <ProgrammingLanguage>LAD</ProgrammingLanguage>\n");
    e = xmlMulti.Append("    </AttributeList>\n");
    e = xmlMulti.Append("    <ObjectList>\n");
    // The main FB's networks come from the main statement list rendered earlier.
    FSharpList<CompileUnitSpec> mainUnits = mainOb1Rungs;
    foreach (var unit in mainUnits)
    {
      emitXmlFlgNet(objCounter, xmlMulti, unit);
    }
    e = xmlMulti.Append("    </ObjectList>\n");
    e = xmlMulti.Append("  </SW.Blocks.FB>\n");
    // Instance DB for FB_MELRONOR_MAIN. It has no interface of its own; InstanceOfName ties it to
    // the FB.
    int instDbId = objCounter.contents;
    objCounter.contents = objCounter.contents + 1;
    e = xmlMulti.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("  <SW.Blocks.InstanceDB ID=\"%d\">\n")).Invoke(instDbId));
    e = xmlMulti.Append("    <AttributeList>\n");
    e = xmlMulti.Append("      <AutoNumber>false</AutoNumber>\n");
    e = xmlMulti.Append("      <InstanceOfName>FB_MELRONOR_MAIN</InstanceOfName>\n");
    e = xmlMulti.Append("      <InstanceOfType>FB</InstanceOfType>\n");
    e = xmlMulti.Append("      <MemoryLayout>Optimized</MemoryLayout>\n");
    e = xmlMulti.Append("      <Name>DB_DS2_INST</Name>\n");
    e = xmlMulti.Append("      <Number>100</Number>\n");
    e = xmlMulti.Append("    </AttributeList>\n");
    e = xmlMulti.Append("  </SW.Blocks.InstanceDB>\n");
    // The period is clamped to at least 1 ms. For example, ScanPeriodMs 10 gives 10 ms and
    // CyclicTime 10000 µs, while 0 or a negative value gives 1 ms and 1000 µs.
    int dynamicCycleMs = prog.ScanPeriodMs;
    int requiredCyclicMs = 1 < dynamicCycleMs ? dynamicCycleMs : 1;
    int dynamicCycleMicroseconds = requiredCyclicMs * 1000;
    // The OB comes last in the document and takes the last block ID from the counter.
    int obId = objCounter.contents;
    objCounter.contents = objCounter.contents + 1;
    e = xmlMulti.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("  <SW.Blocks.OB ID=\"%d\">\n")).Invoke(obId));
    e = xmlMulti.Append("    <AttributeList>\n");
    e = xmlMulti.Append("      <AutoNumber>false</AutoNumber>\n");
    // CyclicTime is written in microseconds. The SCL title and the returned bundle use the
    // millisecond value instead.
    e = xmlMulti.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("      <CyclicTime>%d</CyclicTime>\n")).Invoke(dynamicCycleMicroseconds));
    e = xmlMulti.Append("      <Interface>\n");
    e = xmlMulti.Append("        <Sections xmlns=\"http://www.siemens.com/automation/Openness/SW/Interface/v5\">\n");
    e = xmlMulti.Append("          <Section Name=\"Temp\"/>\n");
    e = xmlMulti.Append("          <Section Name=\"Constant\"/>\n");
    e = xmlMulti.Append("        </Sections>\n");
    e = xmlMulti.Append("      </Interface>\n");
    e = xmlMulti.Append("      <MemoryLayout>Optimized</MemoryLayout>\n");
    // The OB name and number are fixed and do not change with the period.
    e = xmlMulti.Append("      <Name>OB30_MELRONOR_CYC10MS</Name>\n");
    e = xmlMulti.Append("      <Number>30</Number>\n");
    e = xmlMulti.Append("      <PhaseOffset>0</PhaseOffset>\n");
    e = xmlMulti.Append("      <ProgrammingLanguage>LAD</ProgrammingLanguage>\n");
    e = xmlMulti.Append("      <SecondaryType>CyclicInterrupt</SecondaryType>\n");
    e = xmlMulti.Append("    </AttributeList>\n");
    e = xmlMulti.Append("    <ObjectList>\n");
    // A fixed call network: power rail into the EN of FB_MELRONOR_MAIN using instance DB_DS2_INST,
    // with ENO left open. Its UIds are local to this network.
    var ob1InvokeFlgNet = string.Join("\n", new string[]
        {
          "            <FlgNet xmlns=\"http://www.siemens.com/automation/Openness/SW/NetworkSource/FlgNet/v4\">",
          "              <Parts>",
          "                <Call UId=\"21\">",
          "                  <CallInfo Name=\"FB_MELRONOR_MAIN\" BlockType=\"FB\">",
          "                    <Instance Scope=\"GlobalVariable\" UId=\"22\">",
          "                      <Component Name=\"DB_DS2_INST\"/>",
          "                    </Instance>",
          "                  </CallInfo>",
          "                </Call>",
          "              </Parts>",
          "              <Wires>",
          "                <Wire UId=\"23\">",
          "                  <Powerrail/>",
          "                  <NameCon UId=\"21\" Name=\"en\"/>",
          "                </Wire>",
          "                <Wire UId=\"24\">",
          "                  <NameCon UId=\"21\" Name=\"eno\"/>",
          "                  <OpenCon UId=\"25\"/>",
          "                </Wire>",
          "              </Wires>",
          "            </FlgNet>"
        });
    // Wraps the fixed call network as a compile unit so it goes through the same emitXmlFlgNet
    // path as the generated networks.
    var invokeUnit = new CompileUnitSpec("Invoke Multi-Instance MELRONOR Master FB", safeProj, ob1InvokeFlgNet);
    emitXmlFlgNet(objCounter, xmlMulti, invokeUnit);
    e = xmlMulti.Append("    </ObjectList>\n");
    e = xmlMulti.Append("  </SW.Blocks.OB>\n");
    e = xmlMulti.Append("</Document>\n");
    // First artifact done. Its text is part of the hash input.
    string xmlMultiInstanceFb = ((object)xmlMulti).ToString();
    StringBuilder scl = new StringBuilder();
    // Header comment naming the profile and the chosen project name.
    e = scl.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("// [TIA-USERFB-MINRUNG-1] Profile: SIEMENS_TIA_USERFB_MINRUNG/1 | CPU: S7-1500/S7-1200 | Project: %s\n\n")).Invoke(safeProj));
    // TailOrNull is null only on the empty F# list, so the PLC tag comment block is written only
    // when at least one tag exists.
    if (xmlTagRegistry.TailOrNull != null)
    {
      e = scl.Append("// Physical PLC Tags (MELRONOR_IO_Tags — imported via siemens_tia_plc_tags.xml):\n");
      FSharpList<Tuple<VendorGlobalSym, bool, string>> temp334 = xmlTagRegistry;
      // Walks the F# list by head and tail until reaching the empty list.
      while (temp334.TailOrNull != null)
      {
        Tuple<VendorGlobalSym, bool, string> xmlEntry = temp334.HeadOrDefault;
        bool isOut = xmlEntry.Item2;
        VendorGlobalSym vr = xmlEntry.Item1;
        string tag = xmlEntry.Item3;
        string dir = isOut ? "OUTPUT" : "INPUT";
        // Builds the trailing comment from the binding and the symbol's own comment.
        string comment = FSharpFunc<VendorAddressBinding, string>.InvokeFast<string>(AddressCollisionValidator.formatChannelComment, vr.Binding, vr.Comment);
        var fmt = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>, Unit, string, string, Tuple<string, string, string, string, string, string>>("//   PLC_TAG %s \"%s\" : %s AT %s := %s; // %s\n");
        // These lines are SCL comments only. For example, an input tag "Start" of BOOL at some
        // address with init FALSE becomes "//   PLC_TAG INPUT "Start" : Bool AT <addr> := FALSE;
        // // ...". The real tags come from the separate tag table.
        e = scl.Append(FSharpFunc<string, string>.InvokeFast<string, string, string, FSharpFunc<string, string>>(PrintfModule.PrintFormatToStringThen(fmt), dir, vr.Name, tiaTypeName(vr.DataType), tag, vr.InitValue).Invoke(comment));
        temp334 = temp334.TailOrNull;
      }
      e = scl.Append("\n");
    }
    // State DB, holding the same members as the first GlobalDB in the state/HMI XML document.
    e = scl.Append("DATA_BLOCK \"DB_DS2_STATE\"\n{ S7_Optimized_Access := 'TRUE' }\nVERSION : 0.1\nNON_RETAIN\n   VAR\n");
    foreach (var ln in stateTags)
    {
      var fmt2 = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>, Unit, string, string, Tuple<string, string, string, string>>("      %s : %s := %s; // %s\n");
      // The comment sits after // on one line, so it goes through FlattenLineBreaks first.
      e = scl.Append(FSharpFunc<string, string>.InvokeFast<string, string, string>(PrintfModule.PrintFormatToStringThen(fmt2), ln.Name, tiaTypeName(ln.DataType), ln.InitValue, FlattenLineBreaks(ln.Comment)));
    }
    // The BEGIN section assigns each member its init value again, in declaration order.
    e = scl.Append("   END_VAR\nBEGIN\n");
    foreach (var ln in stateTags)
    {
      var fmt3 = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("   %s := %s;\n");
      e = scl.Append(FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen(fmt3), ln.Name, ln.InitValue));
    }
    e = scl.Append("END_DATA_BLOCK\n\n");
    // HMI DB. Each member's comment carries its HMI access and category in brackets.
    e = scl.Append("DATA_BLOCK \"DB_MELRONOR_HMI\"\n{ S7_Optimized_Access := 'TRUE' }\nVERSION : 0.1\nNON_RETAIN\n   VAR\n");
    foreach (var ln2 in hmiTags)
    {
      var fmt4 = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>>>>, Unit, string, string, Tuple<string, string, string, string, string, string>>("      %s : %s := %s; // [%s/%s] %s\n");
      e = scl.Append(FSharpFunc<string, string>.InvokeFast<string, string, string, FSharpFunc<string, string>>(PrintfModule.PrintFormatToStringThen(fmt4), ln2.Name, tiaTypeName(ln2.DataType), ln2.InitValue, ln2.HmiAccess, ln2.HmiCategory).Invoke(FlattenLineBreaks(ln2.Comment)));
    }
    e = scl.Append("   END_VAR\nBEGIN\n");
    foreach (var ln2 in hmiTags)
    {
      var fmt5 = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("   %s := %s;\n");
      e = scl.Append(FSharpFunc<string, string>.InvokeFast<string>(PrintfModule.PrintFormatToStringThen(fmt5), ln2.Name, ln2.InitValue));
    }
    e = scl.Append("END_DATA_BLOCK\n\n");
    // One SCL FUNCTION_BLOCK per user FB, with the same members as its XML interface, including
    // the always-true local.
    foreach (var fb in prog.UserFbs)
    {
      FSharpList<VendorLocalDecl> cleanInternals = FSharpList<VendorLocalDecl>.Cons(always0n, fb.Internals);
      e = scl.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("FUNCTION_BLOCK \"%s\"\n{ S7_Optimized_Access := 'TRUE' }\nVERSION : 0.1\n")).Invoke(fb.Name));
      e = scl.Append("   VAR_INPUT\n");
      foreach (var mn in fb.Inputs)
      {
        var fmt6 = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("      %s : %s := %s;\n");
        e = scl.Append(FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen(fmt6), mn.Name, tiaTypeName(mn.DataType), mn.InitValue));
      }
      e = scl.Append("   END_VAR\n   VAR_OUTPUT\n");
      foreach (var mn in fb.Outputs)
      {
        var fmt7 = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("      %s : %s := %s;\n");
        e = scl.Append(FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen(fmt7), mn.Name, tiaTypeName(mn.DataType), mn.InitValue));
      }
      e = scl.Append("   END_VAR\n   VAR\n");
      foreach (var mn2 in cleanInternals)
      {
        var fmt8 = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("      %s : %s := %s;\n");
        e = scl.Append(FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen(fmt8), mn2.Name, tiaTypeName(mn2.DataType), mn2.InitValue));
      }
      e = scl.Append("   END_VAR\nBEGIN\n");
      // Each body line is passed through toTiaLocalScl and indented by three spaces.
      foreach (var sln in fb.StBodyLines)
      {
        e = scl.Append("   ");
        e = scl.Append(toTiaLocalScl(sln));
        e = scl.Append("\n");
      }
      e = scl.Append("END_FUNCTION_BLOCK\n\n");
    }
    // Main FB with only a VAR section: one member per FB instance, typed by the quoted FB name.
    e = scl.Append("FUNCTION_BLOCK \"FB_MELRONOR_MAIN\"\n{ S7_Optimized_Access := 'TRUE' }\nVERSION : 0.1\n   VAR\n");
    foreach (var mn3 in prog.FbInstances)
    {
      var fmt9 = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("      %s : \"%s\"; // %s\n");
      e = scl.Append(FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen(fmt9), mn3.InstanceName, mn3.FbName, FlattenLineBreaks(mn3.Comment)));
    }
    e = scl.Append("   END_VAR\nBEGIN\n");
    // Same F# list walk as above, over the main FB's SCL lines.
    FSharpList<string> mainSclLines = mainLocalLines;
    while (mainSclLines.TailOrNull != null)
    {
      string sl = mainSclLines.HeadOrDefault;
      e = scl.Append("   ");
      e = scl.Append(sl);
      e = scl.Append("\n");
      mainSclLines = mainSclLines.TailOrNull;
    }
    e = scl.Append("END_FUNCTION_BLOCK\n\n");
    // An instance DB declared by naming the FB type. It has no variables of its own; its layout
    // comes from FB_MELRONOR_MAIN.
    e = scl.Append("DATA_BLOCK \"DB_DS2_INST\"\n{ S7_Optimized_Access := 'TRUE' }\nVERSION : 0.1\nNON_RETAIN\n\"FB_MELRONOR_MAIN\"\nBEGIN\nEND_DATA_BLOCK\n\n");
    // OB30 calls the main FB through its instance DB. The title shows the clamped period in
    // milliseconds.
    e = scl.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("ORGANIZATION_BLOCK \"OB30_MELRONOR_CYC10MS\"\nTITLE = \"Cyclic Interrupt (%d ms)\"\n{ S7_Optimized_Access := 'TRUE' }\nVERSION : 0.1\nBEGIN\n   \"DB_DS2_INST\"();\nEND_ORGANIZATION_BLOCK\n")).Invoke(requiredCyclicMs));
    string sclSource = ((object)scl).ToString();
    // Second XML document: the two global DBs. Their IDs 0 and 1 are local to this document.
    StringBuilder stg0 = new StringBuilder();
    e = stg0.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
    e = stg0.Append("<Document>\n");
    e = stg0.Append("  <Engineering version=\"V18\"/>\n");
    e = stg0.Append("  <SW.Blocks.GlobalDB ID=\"0\">\n");
    e = stg0.Append("    <AttributeList>\n");
    e = stg0.Append("      <AutoNumber>false</AutoNumber>\n");
    e = stg0.Append("      <Interface>\n");
    e = stg0.Append("        <Sections xmlns=\"http://www.siemens.com/automation/Openness/SW/Interface/v5\">\n");
    e = stg0.Append("          <Section Name=\"Static\">\n");
    // Members come from stateTags, the same list used for the SCL DB_DS2_STATE.
    foreach (var ln3 in stateTags)
    {
      var fmt10 = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("            <Member Name=\"%s\" Datatype=\"%s\">\n              <StartValue>%s</StartValue>\n            </Member>\n");
      e = stg0.Append(FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen(fmt10), VendorUserFbIr.xmlEscape(ln3.Name), tiaTypeName(ln3.DataType), VendorUserFbIr.xmlEscape(ln3.InitValue)));
    }
    e = stg0.Append("          </Section>\n");
    e = stg0.Append("        </Sections>\n");
    e = stg0.Append("      </Interface>\n");
    e = stg0.Append("      <MemoryLayout>Optimized</MemoryLayout>\n");
    e = stg0.Append("      <Name>DB_DS2_STATE</Name>\n");
    // DB number 10 for the state DB and 11 for the HMI DB. AutoNumber is false, so these numbers
    // are kept.
    e = stg0.Append("      <Number>10</Number>\n");
    e = stg0.Append("      <ProgrammingLanguage>DB</ProgrammingLanguage>\n");
    e = stg0.Append("    </AttributeList>\n");
    e = stg0.Append("  </SW.Blocks.GlobalDB>\n");
    e = stg0.Append("  <SW.Blocks.GlobalDB ID=\"1\">\n");
    e = stg0.Append("    <AttributeList>\n");
    e = stg0.Append("      <AutoNumber>false</AutoNumber>\n");
    e = stg0.Append("      <Interface>\n");
    e = stg0.Append("        <Sections xmlns=\"http://www.siemens.com/automation/Openness/SW/Interface/v5\">\n");
    e = stg0.Append("          <Section Name=\"Static\">\n");
    // Members come from hmiTags, the same list used for the SCL DB_MELRONOR_HMI.
    foreach (var ln4 in hmiTags)
    {
      var fmt11 = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, FSharpFunc<string, string>>>, Unit, string, string, Tuple<string, string, string>>("            <Member Name=\"%s\" Datatype=\"%s\">\n              <StartValue>%s</StartValue>\n            </Member>\n");
      e = stg0.Append(FSharpFunc<string, string>.InvokeFast<string, string>(PrintfModule.PrintFormatToStringThen(fmt11), VendorUserFbIr.xmlEscape(ln4.Name), tiaTypeName(ln4.DataType), VendorUserFbIr.xmlEscape(ln4.InitValue)));
    }
    e = stg0.Append("          </Section>\n");
    e = stg0.Append("        </Sections>\n");
    e = stg0.Append("      </Interface>\n");
    e = stg0.Append("      <MemoryLayout>Optimized</MemoryLayout>\n");
    e = stg0.Append("      <Name>DB_MELRONOR_HMI</Name>\n");
    e = stg0.Append("      <Number>11</Number>\n");
    e = stg0.Append("      <ProgrammingLanguage>DB</ProgrammingLanguage>\n");
    e = stg0.Append("    </AttributeList>\n");
    e = stg0.Append("  </SW.Blocks.GlobalDB>\n");
    e = stg0.Append("</Document>\n");
    string xmlStatePlcDb = ((object)stg0).ToString();
    // Third XML document: the PLC tag table built from xmlTagRegistry.
    StringBuilder stg1 = new StringBuilder();
    e = stg1.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
    e = stg1.Append("<Document>\n");
    e = stg1.Append("  <Engineering version=\"V18\"/>\n");
    e = stg1.Append("  <SW.Tags.PlcTagTable ID=\"0\">\n");
    e = stg1.Append("    <AttributeList>\n");
    e = stg1.Append("      <Name>MELRONOR_IO_Tags</Name>\n");
    e = stg1.Append("    </AttributeList>\n");
    e = stg1.Append("    <ObjectList>\n");
    int tagId = 0;
    FSharpList<Tuple<VendorGlobalSym, bool, string>> temp352 = xmlTagRegistry;
    while (temp352.TailOrNull != null)
    {
      Tuple<VendorGlobalSym, bool, string> xmlEntry = temp352.HeadOrDefault;
      int currentId = tagId;
      VendorGlobalSym vr = xmlEntry.Item1;
      string tag = xmlEntry.Item3;
      // The table itself holds ID 0, so tags are numbered from 1. For example, three entries get
      // IDs 1, 2 and 3.
      e = stg1.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("      <SW.Tags.PlcTag ID=\"%d\" CompositionName=\"Tags\">\n")).Invoke(currentId + 1));
      e = stg1.Append("        <AttributeList>\n");
      e = stg1.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("          <DataTypeName>%s</DataTypeName>\n")).Invoke(tiaTypeName(vr.DataType)));
      // The resolved address from the registry is written as the logical address, XML-escaped.
      e = stg1.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("          <LogicalAddress>%s</LogicalAddress>\n")).Invoke(VendorUserFbIr.xmlEscape(tag)));
      e = stg1.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("          <Name>%s</Name>\n")).Invoke(VendorUserFbIr.xmlEscape(vr.Name)));
      e = stg1.Append("        </AttributeList>\n");
      e = stg1.Append("      </SW.Tags.PlcTag>\n");
      tagId = tagId + 1;
      temp352 = temp352.TailOrNull;
    }
    e = stg1.Append("    </ObjectList>\n");
    e = stg1.Append("  </SW.Tags.PlcTagTable>\n");
    e = stg1.Append("</Document>\n");
    string xmlPlcTagTable = ((object)stg1).ToString();
    // Fourth XML document: WinCC HMI tags, one per hmiTags member.
    StringBuilder stg2 = new StringBuilder();
    e = stg2.Append("<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
    e = stg2.Append("<Document>\n");
    e = stg2.Append("  <Engineering version=\"V18\"/>\n");
    e = stg2.Append("  <Hmi.Tag.TagTable ID=\"0\">\n");
    e = stg2.Append("    <AttributeList>\n");
    e = stg2.Append("      <Name>MELRONOR_WinCC_HMI_Tags</Name>\n");
    e = stg2.Append("    </AttributeList>\n");
    e = stg2.Append("    <ObjectList>\n");
    // hmiTagIdCounter is not used for IDs. It is a tally returned in the bundle, while
    // rootHmiTagCount numbers the tags.
    int hmiTagIdCounter = 0;
    int rootHmiTagCount = 0;
    foreach (var ln5 in hmiTags)
    {
      int currentId = rootHmiTagCount;
      // A tag adds 0, 1 or 2 to the tally: one if its storage kind's Tag is 1, one more if it is a
      // physical output.
      if (GetStorageKind(globalStore, ln5.Name).Tag == 1)
        hmiTagIdCounter = hmiTagIdCounter + 1;
      if (ln5.IsPhysicalOutput)
        hmiTagIdCounter = hmiTagIdCounter + 1;
      // Only the exact, case-sensitive string "RW" gives ReadWrite. Any other value, including
      // null, gives ReadOnly.
      string accessMode = string.Equals(ln5.HmiAccess, "RW") ? "ReadWrite" : "ReadOnly";
      // IDs start at 1 because the table holds ID 0.
      e = stg2.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>("      <Hmi.Tag.Tag ID=\"%d\" CompositionName=\"Tags\">\n")).Invoke(currentId + 1));
      e = stg2.Append("        <AttributeList>\n");
      e = stg2.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("          <AccessMode>%s</AccessMode>\n")).Invoke(accessMode));
      // Acquisition cycle and connection name are fixed for every tag.
      e = stg2.Append("          <AcquisitionCycle>100 ms</AcquisitionCycle>\n");
      e = stg2.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("          <Category>%s</Category>\n")).Invoke(VendorUserFbIr.xmlEscape(ln5.HmiCategory)));
      e = stg2.Append("          <Connection>HMI_Connection_S7_1500</Connection>\n");
      e = stg2.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("          <DataTypeName>%s</DataTypeName>\n")).Invoke(tiaTypeName(ln5.DataType)));
      e = stg2.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("          <Name>%s</Name>\n")).Invoke(VendorUserFbIr.xmlEscape(ln5.Name)));
      // Every HMI tag points into DB_MELRONOR_HMI by name. This relies on hmiTags being exactly the
      // members placed in that DB.
      e = stg2.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("          <PlcTag>DB_MELRONOR_HMI.%s</PlcTag>\n")).Invoke(VendorUserFbIr.xmlEscape(ln5.Name)));
      // The comment is XML-escaped but not flattened, because XML text may span lines.
      e = stg2.Append(PrintfModule.PrintFormatToStringThen(new PrintfFormat<FSharpFunc<string, string>, Unit, string, string, string>("          <Comment>%s</Comment>\n")).Invoke(VendorUserFbIr.xmlEscape(ln5.Comment)));
      e = stg2.Append("        </AttributeList>\n");
      e = stg2.Append("      </Hmi.Tag.Tag>\n");
      rootHmiTagCount = rootHmiTagCount + 1;
    }
    e = stg2.Append("    </ObjectList>\n");
    e = stg2.Append("  </Hmi.Tag.TagTable>\n");
    e = stg2.Append("</Document>\n");
    string xmlWincchHmiTags = ((object)stg2).ToString();
    // The artifacts are joined in a fixed order with "\n---\n" separators, so reordering them or
    // changing any text changes the hash.
    string rawCombined = string.Concat(new string[] { xmlMultiInstanceFb, "\n---\n", sclSource, "\n---\n", xmlStatePlcDb, "\n---\n", xmlPlcTagTable, "\n---\n", xmlWincchHmiTags });
    // SHA-256 over the UTF-8 bytes, written as lowercase hex behind a "sha256:" prefix.
    string cryptHash = string.Concat("sha256:", Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(rawCombined))).ToLowerInvariant());
    // The clamped period is passed twice. The FB names and count come from prog.UserFbs, the rung
    // count from the main networks, and the HMI tally from the loop above.
    return new TiaUserFbBundle("SIEMENS_TIA_USERFB_MINRUNG/1", "SIEMENS", "S7-1500 / S7-1200 (CPU 1515-2 PN)", "TIA Portal Openness V18 (Multi-Instance UserFB LAD/SCL)", "FB_MELRONOR_MAIN", requiredCyclicMs, "CYCLIC_INTERRUPT_OB30", requiredCyclicMs, ListModule.Map<VendorUserFbSpec, string>(FuncConvert.FromFunc<VendorUserFbSpec, string>((VendorUserFbSpec x) => x.Name), prog.UserFbs), prog.UserFbs.Length, prog.UserFbBodyRungCount, prog.FlatRungCount, prog.MinimizedRungCount, mainOb1Rungs.Length, prog.RungReductionPct, hmiTagIdCounter, xmlMultiInstanceFb, sclSource, xmlStatePlcDb, xmlPlcTagTable, xmlWincchHmiTags, cryptHash);
  }
}
}
