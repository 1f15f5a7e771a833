/*
 * Builds a bundle from a user function-block program, made of three texts: a controller export XML
 * document, a structured-text companion and an HMI tag CSV. The XML declares the controller, I/O
 * modules, one add-on instruction per user FB, controller tags, a single ladder program and a
 * periodic task. renderBundle first derives a controller name, the per-FB rung bodies and the main
 * routine rungs. It then appends the XML in a fixed element order into one StringBuilder. The
 * tag-to-address map from buildLogixIoPointMap feeds the extra module entries, the tag description
 * prefixes and the companion renderer config. All three texts are hashed together, and the hash is
 * returned with them in a RockwellL5xAoiBundle.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using Melronor.Codegen;


namespace Melronor.Export.PlcVendors.RockwellL5x
{
    public static partial class RockwellL5xAoiEmitter
    {
        /// <summary>
        /// projectName overrides prog.ProjectName unless it is null, empty or whitespace.
        /// scanPeriodMs sets the task rate, clamped to at least 1, while the companion program
        /// keeps prog.ScanPeriodMs. Before writing any XML it builds two maps over prog.UserFbs,
        /// one from key to spec and one from key to rendered rungs. It also renders the main
        /// routine once, so that routine's rung count can be reported.
        /// </summary>
        public static RockwellL5xAoiBundle renderBundle(VendorUserFbProgram prog, int scanPeriodMs, string projectName)
        {
            // ---- Controller name slug ≤ 32 chars -----------------------------------
            string prjRaw = String.IsNullOrWhiteSpace(projectName) ? prog.ProjectName : projectName;
            // Only the controller name uses the slug; the raw name still goes into the controller
            // description and becomes the companion program's project name.
            string lcTag = VendorUserFbIr.cleanVendorSlug(prjRaw);
            // An empty slug falls back to a fixed default name. A slug longer than 32 characters
            // is cut to 32 and then stripped of trailing underscores: a 40-character slug whose
            // 31st and 32nd characters are underscores ends up 30 characters long. Shorter slugs
            // pass unchanged.
            string controllerName = String.IsNullOrEmpty(lcTag)
                ? "MELRONOR_LOGIX_CTRL"
                : (lcTag.Length > 32 ? lcTag.Substring(0, 32).TrimEnd('_') : lcTag);

            // ---- UserFb lookup -----------------------------------------------------
            var fbByName = MapModule.OfList(
                ListModule.Map<VendorUserFbSpec, Tuple<string, VendorUserFbSpec>>(UserFbKeyMapper.Instance, prog.UserFbs));

            // ---- Per-AOI RLL renderer ----------------------------------------------
            var bodyMap = MapModule.OfList(
                ListModule.Map<VendorUserFbSpec, Tuple<string, FSharpList<RllRungRecord>>>(
                    new UserFbRungsMapper(fbByName), prog.UserFbs));

            // ---- Controller RLL main routine --------------------------------------
            var mainRungs = RockwellL5xAoiEmitter.renderRllRoutine(
                fbByName,
                "SYS_ALWAYS_ON", "SYS_ALWAYS_OFF",
                ListModule.OfArray(new[] {
                    new Tuple<FSharpOption<string>, string>(
                        FSharpOption<string>.Some("System Always-ON / Always-OFF Constant Contacts"),
                        "OTE(SYS_ALWAYS_ON);"),
                    new Tuple<FSharpOption<string>, string>(
                        null,
                        "XIO(SYS_ALWAYS_ON)OTE(SYS_ALWAYS_OFF);")
                }),
                prog.MainStmts);

            // The main routine's rungs already exist at this point. The two preamble rungs handed
            // to renderRllRoutine are an unconditional OTE that holds SYS_ALWAYS_ON true, and an
            // XIO of that bit driving SYS_ALWAYS_OFF, so the latter stays false. Only the first
            // carries a rung comment; the null option leaves the second without one. The whole XML
            // document is then appended to this one builder.
            var sb = new StringBuilder();

            // Document envelope
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>\n");
            // The controller name is XML-escaped because it lands inside an attribute value. The
            // same escaped name is written into the Controller element below, so TargetName and
            // Name stay equal.
            sb.Append(PrintfModule.PrintFormatToStringThen(
                new PrintfFormat<FSharpFunc<string,string>,Unit,string,string,string>(
                    "<RSLogix5000Content SchemaRevision=\"1.0\" SoftwareRevision=\"33.00\" TargetName=\"%s\" TargetType=\"Controller\" ContainsContext=\"false\" Owner=\"ValleZo MELRONOR\" ExportDate=\"Thu Jan 01 00:00:00 1970\" ExportOptions=\"NoRawData L5KData DecoratedData AllProjDocTrans\">\n")).Invoke(VendorUserFbIr.xmlEscape(controllerName)));
            sb.Append(PrintfModule.PrintFormatToStringThen(
                new PrintfFormat<FSharpFunc<string,string>,Unit,string,string,string>(
                    "  <Controller Use=\"Target\" Name=\"%s\" ProcessorType=\"1756-L83E\" MajorRev=\"33\" MinorRev=\"11\" TimeSlice=\"20\" ShareUnusedTimeSlice=\"1\" ProjectCreationDate=\"Thu Jan 01 00:00:00 1970\" LastModifiedDate=\"Thu Jan 01 00:00:00 1970\">\n")).Invoke(VendorUserFbIr.xmlEscape(controllerName)));
            // The description shows the raw project name, not the slug, inside CDATA, so it goes
            // through the CDATA escaper rather than xmlEscape. The text before the bar is the same
            // format tag passed to the companion config and to the returned bundle.
            sb.Append(PrintfModule.PrintFormatToStringThen(
                new PrintfFormat<FSharpFunc<string,string>,Unit,string,string,string>(
                    "    <Description><![CDATA[ROCKWELL_L5X_AOI_MINRUNG/1 | %s]]></Description>\n")).Invoke(MitsubishiGxw3.MitsubishiGxw3Emitter.EscapeCdata(prjRaw)));
            // No user-defined structures are emitted. Tag types below therefore come from
            // logixDataType, the fixed BOOL/DINT/REAL tags or the add-on definitions written in
            // this document.
            sb.Append("    <DataTypes/>\n");

            // ---- Module topology ---------------------------------------------------
            // Tag name → LogixIO address lookup for tag rendering below.
            var logixIoMap = buildLogixIoPointMap(prog.Globals);
            // The local chassis entry and the modules named DI_Slot1, AI_Slot2, DO_Slot3 and
            // AO_Slot4 are written unconditionally, in that order.
            sb.Append("    <Modules>\n");
            sb.Append("      <Module Name=\"Local\" CatalogNumber=\"1756-L83E\" Vendor=\"1\" ProductType=\"14\" ProductCode=\"167\" Major=\"33\" Minor=\"11\" ParentModule=\"Local\" ParentModPortId=\"1\" Inhibited=\"false\" MajorFault=\"true\">\n");
            sb.Append("        <Ports><Port Id=\"1\" Address=\"0\" Type=\"ICP\" Upstream=\"false\"/></Ports>\n");
            sb.Append("      </Module>\n");
            sb.Append("      <Module Name=\"DI_Slot1\" CatalogNumber=\"1756-IB32\" Vendor=\"1\" ProductType=\"7\" ProductCode=\"26\" Major=\"3\" Minor=\"1\" ParentModule=\"Local\" ParentModPortId=\"1\" Inhibited=\"false\" MajorFault=\"false\">\n");
            sb.Append("        <Ports><Port Id=\"1\" Address=\"1\" Type=\"ICP\" Upstream=\"true\"/></Ports>\n");
            sb.Append("      </Module>\n");
            sb.Append("      <Module Name=\"AI_Slot2\" CatalogNumber=\"1756-IF16\" Vendor=\"1\" ProductType=\"10\" ProductCode=\"36\" Major=\"1\" Minor=\"1\" ParentModule=\"Local\" ParentModPortId=\"1\" Inhibited=\"false\" MajorFault=\"false\">\n");
            sb.Append("        <Ports><Port Id=\"1\" Address=\"2\" Type=\"ICP\" Upstream=\"true\"/></Ports>\n");
            sb.Append("      </Module>\n");
            sb.Append("      <Module Name=\"DO_Slot3\" CatalogNumber=\"1756-OB32\" Vendor=\"1\" ProductType=\"7\" ProductCode=\"28\" Major=\"3\" Minor=\"1\" ParentModule=\"Local\" ParentModPortId=\"1\" Inhibited=\"false\" MajorFault=\"false\">\n");
            sb.Append("        <Ports><Port Id=\"1\" Address=\"3\" Type=\"ICP\" Upstream=\"true\"/></Ports>\n");
            sb.Append("      </Module>\n");
            sb.Append("      <Module Name=\"AO_Slot4\" CatalogNumber=\"1756-OF8\" Vendor=\"1\" ProductType=\"10\" ProductCode=\"30\" Major=\"1\" Minor=\"1\" ParentModule=\"Local\" ParentModPortId=\"1\" Inhibited=\"false\" MajorFault=\"false\">\n");
            sb.Append("        <Ports><Port Id=\"1\" Address=\"4\" Type=\"ICP\" Upstream=\"true\"/></Ports>\n");
            sb.Append("      </Module>\n");
            // Add modules for the further slots that the LogixIO addresses refer to.
            {
                // IoSlotParser picks a slot number out of each address value, and values for which
                // it returns None are skipped. The numbers are deduplicated and sorted ascending,
                // so each slot yields one entry and the output order does not depend on map order.
                FSharpList<int> suppSlots = SeqModule.ToList(SeqModule.Sort(SeqModule.Distinct(
                    SeqModule.Choose<string, int>(IoSlotParser.Instance, logixIoMap.Values))));
                FSharpList<int> suppSlotsList = suppSlots;
                foreach (var sc in suppSlotsList)
                {
                    // The slot number alone picks the module kind. From 201 upward, odd slots
                    // become AI_Slot and even slots AO_Slot entries; below that, odd slots become
                    // DI_Slot and even slots DO_Slot. For example, 7 gives DI_Slot7, 8 gives
                    // DO_Slot8, 201 gives AI_Slot201 and 202 gives AO_Slot202. The branch order
                    // matters, because the later odd test would otherwise catch 201.
                    if (sc >= 201 && sc % 2 == 1)
                        sb.Append(PrintfModule.PrintFormatToStringThen(
                            new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>(
                                "      <Module Name=\"AI_Slot%d\" CatalogNumber=\"1756-IF16\" Vendor=\"1\" ProductType=\"10\" ProductCode=\"36\" Major=\"1\" Minor=\"1\" ParentModule=\"Local\" ParentModPortId=\"1\" Inhibited=\"false\" MajorFault=\"false\">\n")).Invoke(sc));
                    else if (sc >= 202 && sc % 2 == 0)
                        sb.Append(PrintfModule.PrintFormatToStringThen(
                            new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>(
                                "      <Module Name=\"AO_Slot%d\" CatalogNumber=\"1756-OF8\" Vendor=\"1\" ProductType=\"10\" ProductCode=\"30\" Major=\"1\" Minor=\"1\" ParentModule=\"Local\" ParentModPortId=\"1\" Inhibited=\"false\" MajorFault=\"false\">\n")).Invoke(sc));
                    else if (sc % 2 == 1)
                        sb.Append(PrintfModule.PrintFormatToStringThen(
                            new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>(
                                "      <Module Name=\"DI_Slot%d\" CatalogNumber=\"1756-IB32\" Vendor=\"1\" ProductType=\"7\" ProductCode=\"26\" Major=\"3\" Minor=\"1\" ParentModule=\"Local\" ParentModPortId=\"1\" Inhibited=\"false\" MajorFault=\"false\">\n")).Invoke(sc));
                    else
                        sb.Append(PrintfModule.PrintFormatToStringThen(
                            new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>(
                                "      <Module Name=\"DO_Slot%d\" CatalogNumber=\"1756-OB32\" Vendor=\"1\" ProductType=\"7\" ProductCode=\"28\" Major=\"3\" Minor=\"1\" ParentModule=\"Local\" ParentModPortId=\"1\" Inhibited=\"false\" MajorFault=\"false\">\n")).Invoke(sc));
                    // Each added module's port address equals its slot number, just as each fixed
                    // module's port address equals its slot suffix.
                    sb.Append(PrintfModule.PrintFormatToStringThen(
                        new PrintfFormat<FSharpFunc<int, string>, Unit, string, string, int>(
                            "        <Ports><Port Id=\"1\" Address=\"%d\" Type=\"ICP\" Upstream=\"true\"/></Ports>\n")).Invoke(sc));
                    sb.Append("      </Module>\n");
                }
            }
            sb.Append("    </Modules>\n");

            // ---- AddOnInstructionDefinitions --------------------------------------
            sb.Append("    <AddOnInstructionDefinitions>\n");
            // One definition per user FB, in prog.UserFbs order. Each holds hidden
            // EnableIn/EnableOut parameters, then inputs, outputs, local tags and a single RLL
            // routine named Logic.
            foreach (var fb in prog.UserFbs)
            {
                // aoiName is the key into bodyMap below. toAoiName is also applied to FB instance
                // types, so a definition and its instances share one name.
                string aoiName = toAoiName(fb.Name);

                sb.Append(PrintfModule.PrintFormatToStringThen(
                    new PrintfFormat<FSharpFunc<string,string>,Unit,string,string,string>(
                        "      <AddOnInstructionDefinition Name=\"%s\" Revision=\"1.0\" ExecutePrescan=\"false\" ExecutePostscan=\"false\" ExecuteEnableInFalse=\"false\" CreatedDate=\"1970-01-01T00:00:00.000Z\" CreatedBy=\"ValleZo MELRONOR\" EditedDate=\"1970-01-01T00:00:00.000Z\" EditedBy=\"ValleZo MELRONOR\" SoftwareRevision=\"v33.00\">\n")).Invoke(aoiName));
                // FB, pin and tag comments go into CDATA sections through the CDATA escaper, while
                // values placed in attributes go through xmlEscape instead.
                sb.Append(PrintfModule.PrintFormatToStringThen(
                    new PrintfFormat<FSharpFunc<string,string>,Unit,string,string,string>(
                        "        <Description><![CDATA[%s]]></Description>\n")).Invoke(MitsubishiGxw3.MitsubishiGxw3Emitter.EscapeCdata(fb.Comment)));
                sb.Append("        <Parameters>\n");
                // EnableIn and EnableOut come before the user pins and are declared hidden,
                // optional and read-only.
                sb.Append("          <Parameter Name=\"EnableIn\" TagType=\"Base\" DataType=\"BOOL\" Usage=\"Input\" Radix=\"Decimal\" Required=\"false\" Visible=\"false\" ExternalAccess=\"Read Only\"/>\n");
                sb.Append("          <Parameter Name=\"EnableOut\" TagType=\"Base\" DataType=\"BOOL\" Usage=\"Output\" Radix=\"Decimal\" Required=\"false\" Visible=\"false\" ExternalAccess=\"Read Only\"/>\n");

                // Inputs
                foreach (var pin in fb.Inputs)
                {
                    // logixRadixAttr yields an attribute fragment spliced directly after Usage
                    // with no separating space in the format. It must therefore be empty or begin
                    // with a space. The decorated default is escaped later because it sits in a
                    // Value attribute.
                    var   dt = logixDataType(pin.DataType);
                    var   ra = logixRadixAttr(dt);
                    var   dv = logixDecoratedValue(dt, pin.InitValue);
                    sb.Append(FSharpFunc<string,string>.InvokeFast(PrintfModule.PrintFormatToStringThen(
                        new PrintfFormat<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>,
                            Unit,string,string,Tuple<string,string,string>>(
                            "          <Parameter Name=\"%s\" TagType=\"Base\" DataType=\"%s\" Usage=\"Input\"%s Required=\"true\" Visible=\"true\" ExternalAccess=\"Read/Write\">\n")), pin.Name, dt, ra));
                    sb.Append(PrintfModule.PrintFormatToStringThen(
                        new PrintfFormat<FSharpFunc<string,string>,Unit,string,string,string>(
                            "            <Description><![CDATA[%s]]></Description>\n")).Invoke(MitsubishiGxw3.MitsubishiGxw3Emitter.EscapeCdata(pin.Comment)));
                    // The default value reuses the parameter's data type and radix fragment, so a
                    // change to the type mapping affects both elements together.
                    sb.Append(FSharpFunc<string,string>.InvokeFast(PrintfModule.PrintFormatToStringThen(
                        new PrintfFormat<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>,
                            Unit,string,string,Tuple<string,string,string>>(
                            "            <DefaultData Format=\"Decorated\"><DataValue DataType=\"%s\"%s Value=\"%s\"/></DefaultData>\n")), dt, ra, VendorUserFbIr.xmlEscape(dv)));
                    sb.Append("          </Parameter>\n");
                }

                // Outputs
                foreach (var pin in fb.Outputs)
                {
                    // Outputs use the same type, radix and default mapping as inputs, but are
                    // declared with Usage Output and read-only external access.
                    var   dt = logixDataType(pin.DataType);
                    var   ra = logixRadixAttr(dt);
                    var   dv = logixDecoratedValue(dt, pin.InitValue);
                    sb.Append(FSharpFunc<string,string>.InvokeFast(PrintfModule.PrintFormatToStringThen(
                        new PrintfFormat<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>,
                            Unit,string,string,Tuple<string,string,string>>(
                            "          <Parameter Name=\"%s\" TagType=\"Base\" DataType=\"%s\" Usage=\"Output\"%s Required=\"true\" Visible=\"true\" ExternalAccess=\"Read Only\">\n")), pin.Name, dt, ra));
                    sb.Append(PrintfModule.PrintFormatToStringThen(
                        new PrintfFormat<FSharpFunc<string,string>,Unit,string,string,string>(
                            "            <Description><![CDATA[%s]]></Description>\n")).Invoke(MitsubishiGxw3.MitsubishiGxw3Emitter.EscapeCdata(pin.Comment)));
                    sb.Append(FSharpFunc<string,string>.InvokeFast(PrintfModule.PrintFormatToStringThen(
                        new PrintfFormat<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>,
                            Unit,string,string,Tuple<string,string,string>>(
                            "            <DefaultData Format=\"Decorated\"><DataValue DataType=\"%s\"%s Value=\"%s\"/></DefaultData>\n")), dt, ra, VendorUserFbIr.xmlEscape(dv)));
                    sb.Append("          </Parameter>\n");
                }

                sb.Append("        </Parameters>\n");
                // The two constant local tags are written before the FB's own internals in every
                // definition. This gives each add-on instruction its own BOOL 1 and 0 pair
                // alongside the controller-scope SYS_ALWAYS_ON and SYS_ALWAYS_OFF.
                sb.Append("        <LocalTags>\n");

                // Always-ON / Always-OFF local constants.
                sb.Append("          <LocalTag Name=\"LOCAL_ALWAYS_ON\" DataType=\"BOOL\" Radix=\"Decimal\" ExternalAccess=\"None\">\n");
                sb.Append("            <DefaultData Format=\"Decorated\"><DataValue DataType=\"BOOL\" Radix=\"Decimal\" Value=\"1\"/></DefaultData>\n");
                sb.Append("          </LocalTag>\n");
                sb.Append("          <LocalTag Name=\"LOCAL_ALWAYS_OFF\" DataType=\"BOOL\" Radix=\"Decimal\" ExternalAccess=\"None\">\n");
                sb.Append("            <DefaultData Format=\"Decorated\"><DataValue DataType=\"BOOL\" Radix=\"Decimal\" Value=\"0\"/></DefaultData>\n");
                sb.Append("          </LocalTag>\n");

                // Core internal state tags.
                foreach (var intl in fb.Internals)
                {
                    // Internals become local tags with no external access. Their data type, radix
                    // and default use the same mapping as the pins.
                    var   dt = logixDataType(intl.DataType);
                    var   ra = logixRadixAttr(dt);
                    var   dv = logixDecoratedValue(dt, intl.InitValue);
                    sb.Append(FSharpFunc<string,string>.InvokeFast(PrintfModule.PrintFormatToStringThen(
                        new PrintfFormat<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>,
                            Unit,string,string,Tuple<string,string,string>>(
                            "          <LocalTag Name=\"%s\" DataType=\"%s\"%s ExternalAccess=\"None\">\n")), intl.Name, dt, ra));
                    sb.Append(PrintfModule.PrintFormatToStringThen(
                        new PrintfFormat<FSharpFunc<string,string>,Unit,string,string,string>(
                            "            <Description><![CDATA[%s]]></Description>\n")).Invoke(MitsubishiGxw3.MitsubishiGxw3Emitter.EscapeCdata(intl.Comment)));
                    sb.Append(FSharpFunc<string,string>.InvokeFast(PrintfModule.PrintFormatToStringThen(
                        new PrintfFormat<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>,
                            Unit,string,string,Tuple<string,string,string>>(
                            "            <DefaultData Format=\"Decorated\"><DataValue DataType=\"%s\"%s Value=\"%s\"/></DefaultData>\n")), dt, ra, VendorUserFbIr.xmlEscape(dv)));
                    sb.Append("          </LocalTag>\n");
                }

                sb.Append("        </LocalTags>\n");
                // Per-AOI RLL routine.
                sb.Append("        <Routines>\n");
                // Every definition's single routine carries the same name, Logic, and holds only
                // the rungs stored for this FB.
                sb.Append("          <Routine Name=\"Logic\" Type=\"RLL\">\n");
                // bodyMap is indexed rather than searched, so the key UserFbRungsMapper produced
                // for this FB must equal toAoiName(fb.Name); otherwise the F# Map indexer throws
                // KeyNotFoundException. The rungs were rendered before any XML and are only
                // formatted here.
                appendRllRungsXml(sb, "            ", bodyMap[aoiName]);
                sb.Append("          </Routine>\n");
                sb.Append("        </Routines>\n");
                sb.Append("      </AddOnInstructionDefinition>\n");
            }
            sb.Append("    </AddOnInstructionDefinitions>\n");

            // ---- Controller Tags ---------------------------------------------------
            sb.Append("    <Tags>\n");
            // Five fixed controller tags come before the program globals: the always-on/always-off
            // pair used by the main routine preamble, and one BOOL, one DINT and one REAL sink
            // tag.
            AppendTagXml(sb, "SYS_ALWAYS_ON",    "BOOL", "TRUE",  "System Always-ON Contact Tag");
            AppendTagXml(sb, "SYS_ALWAYS_OFF",   "BOOL", "FALSE", "System Always-OFF Contact Tag");
            AppendTagXml(sb, "DUMMY_BOOL_SINK",  "BOOL", "FALSE", "Unbound AOI BOOL Output Sink");
            AppendTagXml(sb, "DUMMY_DINT_SINK",  "DINT", "0",     "Unbound AOI DINT Output Sink");
            AppendTagXml(sb, "DUMMY_REAL_SINK",  "REAL", "0.0",   "Unbound AOI REAL Output Sink");

            // Globals follow in prog.Globals order, each with its mapped type, external access,
            // description and decorated default data.
            foreach (var g in prog.Globals)
            {
                var dt = logixDataType(g.DataType);
                string ra = logixRadixAttr(dt);
                string extAccess;
                // An HMI tag is read/write when its HMI access is exactly "RW" or its category is
                // exactly "PHYS_IN_VALID"; other HMI tags are read-only. A tag that is not an HMI
                // tag is always read/write. For example, an HMI tag with access "R" and any other
                // category becomes Read Only, and "rw" does not match, since the comparison is
                // case-sensitive.
                if (g.IsHmiTag && (g.HmiAccess == "RW" || g.HmiCategory == "PHYS_IN_VALID"))
                    extAccess = "Read/Write";
                else if (g.IsHmiTag)
                    extAccess = "Read Only";
                else
                    extAccess = "Read/Write";

                // Compose Description as "[LogixIO <address>] original-comment".
                string desc = FSharpFunc<VendorAddressBinding, string>.InvokeFast(AddressCollisionValidator.formatChannelComment, g.Binding, g.Comment);
                // The description starts from the binding-aware channel comment. When the tag name
                // has an entry in logixIoMap, the address is prefixed as "[LogixIO address]
                // comment"; otherwise the channel comment is used unchanged.
                string combinedComment;
                FSharpOption<string> logixKey = MapModule.TryFind(g.Name, logixIoMap);
                // MapModule.TryFind returns None, which is null from C#, when the name has no
                // address, so this null check is the absence test.
                if (logixKey != null)
                {
                    string bitPath = logixKey.Value;
                    combinedComment = FSharpFunc<string,string>.InvokeFast(PrintfModule.PrintFormatToStringThen(
                        new PrintfFormat<FSharpFunc<string,FSharpFunc<string,string>>,Unit,string,string,Tuple<string,string>>(
                            "[LogixIO %s] %s")), bitPath, desc);
                }
                else
                    combinedComment = desc;

                sb.Append(FSharpFunc<string,string>.InvokeFast(PrintfModule.PrintFormatToStringThen(
                    new PrintfFormat<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>,
                        Unit,string,string,Tuple<string,string,string,string>>(
                        "      <Tag Name=\"%s\" TagType=\"Base\" DataType=\"%s\"%s Constant=\"false\" ExternalAccess=\"%s\">\n")), g.Name, dt, ra, extAccess));
                sb.Append(PrintfModule.PrintFormatToStringThen(
                    new PrintfFormat<FSharpFunc<string,string>,Unit,string,string,string>(
                        "        <Description><![CDATA[%s]]></Description>\n")).Invoke(MitsubishiGxw3.MitsubishiGxw3Emitter.EscapeCdata(combinedComment)));
                // Global tags write their default through appendDecoratedTagDataXml rather than
                // through an inline DataValue element as the pins do.
                appendDecoratedTagDataXml(sb, "        ", dt, g.InitValue);
                sb.Append("      </Tag>\n");
            }

            // Each FB instance becomes a controller tag whose data type is the add-on instruction
            // name, so every instance type must match a definition emitted above. These tags carry
            // no radix and no default data.
            foreach (var fi in prog.FbInstances)
            {
                var aoiName = toAoiName(fi.FbName);
                sb.Append(FSharpFunc<string,string>.InvokeFast(PrintfModule.PrintFormatToStringThen(
                    new PrintfFormat<FSharpFunc<string,FSharpFunc<string,string>>,Unit,string,string,Tuple<string,string>>(
                        "      <Tag Name=\"%s\" TagType=\"Base\" DataType=\"%s\" Constant=\"false\" ExternalAccess=\"Read/Write\">\n")), fi.InstanceName, aoiName));
                sb.Append(PrintfModule.PrintFormatToStringThen(
                    new PrintfFormat<FSharpFunc<string,string>,Unit,string,string,string>(
                        "        <Description><![CDATA[%s]]></Description>\n")).Invoke(MitsubishiGxw3.MitsubishiGxw3Emitter.EscapeCdata(fi.Comment)));
                sb.Append("      </Tag>\n");
            }
            sb.Append("    </Tags>\n");

            // ---- Programs ----------------------------------------------------------
            sb.Append("    <Programs>\n");
            // The ScheduledProgram entry in the task must name this program exactly for the task
            // to run it. The companion config and the returned bundle repeat the same name.
            sb.Append("      <Program Name=\"DS2_LOGIX_MAIN\" TestEdits=\"false\" MainRoutineName=\"MainRoutine\" Disabled=\"false\" UseAsFolder=\"false\">\n");
            sb.Append("        <Tags/>\n");
            sb.Append("        <Routines>\n");
            sb.Append("          <Routine Name=\"MainRoutine\" Type=\"RLL\">\n");
            // The main routine rungs were rendered before the XML began, and their count is
            // reported in the bundle as the main rung count.
            appendRllRungsXml(sb, "            ", mainRungs);
            sb.Append("          </Routine>\n");
            sb.Append("        </Routines>\n");
            sb.Append("      </Program>\n");
            sb.Append("    </Programs>\n");

            // Rates below 1 are clamped, so a scanPeriodMs of 0 or -10 gives a rate of 1. The
            // clamped value is also passed to the companion renderer config.
            int periodicMs = scanPeriodMs < 1 ? 1 : scanPeriodMs;
            sb.Append("    <Tasks>\n");
            sb.Append(PrintfModule.PrintFormatToStringThen(
                new PrintfFormat<FSharpFunc<int,string>,Unit,string,string,int>(
                    "      <Task Name=\"MainTask\" Type=\"PERIODIC\" Rate=\"%d\" Priority=\"10\" Watchdog=\"500\" DisableUpdateOutputs=\"false\" InhibitTask=\"false\">\n")).Invoke(periodicMs));
            sb.Append("        <ScheduledPrograms>\n");
            sb.Append("          <ScheduledProgram Name=\"DS2_LOGIX_MAIN\"/>\n");
            sb.Append("        </ScheduledPrograms>\n");
            sb.Append("      </Task>\n");
            sb.Append("    </Tasks>\n");
            sb.Append("  </Controller>\n");
            sb.Append("</RSLogix5000Content>\n");

            // The finished XML is captured once here because it is both returned and hashed.
            string l5xSrc = sb.ToString();

            // ---- USER_FB_NET/1 companion ------------------------------------------
            var companionProg = new VendorUserFbProgram(
                prjRaw,
                prog.ScanPeriodMs,
                ListModule.Map<VendorGlobalSym, VendorGlobalSym>(GlobalSymCopier.Instance, prog.Globals),
                prog.ExternalsUsed,
                ListModule.Map<VendorUserFbSpec, VendorUserFbSpec>(UserFbCopier.Instance, prog.UserFbs),
                ListModule.Map<VendorFbInstance, VendorFbInstance>(FbInstanceCopier.Instance, prog.FbInstances),
                ListModule.Map<VendorNetStmt, VendorNetStmt>(NetStmtCopier.Instance, prog.MainStmts),
                prog.FlatRungCount,
                prog.MinimizedRungCount,
                prog.UserFbBodyRungCount,
                prog.RungReductionPct);

            // The companion program is a copy of prog with each list passed through its copier,
            // and with the resolved raw project name in place of prog.ProjectName. Its
            // ScanPeriodMs stays prog.ScanPeriodMs, while this config carries the clamped rate,
            // the controller name, the always-on tag and an address lookup over the same
            // logixIoMap.
            var cfg = new Tc6UserFbCore.Tc6RenderConfig(
                "ROCKWELL_L5X_AOI_MINRUNG/1",
                "ROCKWELL_AUTOMATION",
                "MELRONOR Studio 5000 L5X Exporter",
                "1.2",
                "ControlLogix 1756-L83E / CompactLogix 5380",
                "DS2_LOGIX_MAIN",
                controllerName,
                "Controller",
                "MainTask",
                periodicMs,
                new IoAddressLookup(logixIoMap),
                "SYS_ALWAYS_ON",
                null);

            // The companion text is the second part of the bundle and the second part of the
            // hashed input.
            string st = Tc6UserFbCore.renderCompanionSt(cfg, companionProg);

            // ---- FTView Machine Editor Tag CSV (Analog + Digital + String) ----------
            var tagCsv = new StringBuilder();
            // The header fixes six columns, and each row below must supply its fields in this
            // order.
            tagCsv.Append("TagName,PlcShortcutAddress,DataType,Access,Category,Description\n");
            // tagCount is reported in the bundle. It grows only for HMI globals that are not
            // physical outputs and whose address string contains ":O.", not once per CSV row.
            int tagCount = 0;
            foreach (var g in prog.Globals)
            {
                // Only HMI globals become CSV rows, and physical outputs are left out even when
                // they are flagged as HMI.
                if (!g.IsHmiTag) continue;
                if (g.IsPhysicalOutput) continue;

                FSharpOption<string> logixAddr = MapModule.TryFind(g.Name, logixIoMap);
                if (logixAddr != null)
                {
                    string probeForInput = logixAddr.Value;
                    if (probeForInput.Contains(":O.")) tagCount++;
                }

                // The kind is picked case-insensitively from the declared type: "bool" or "BOOL"
                // gives Digital, "String" gives String, and every other type, such as REAL or
                // DINT, gives Analog.
                string hmiKind;
                string typeUpper = g.DataType.ToUpperInvariant();
                if (string.Equals(typeUpper, "BOOL"))        hmiKind = "Digital";
                else if (string.Equals(typeUpper, "STRING")) hmiKind = "String";
                else                                         hmiKind = "Analog";

                // For example, a tag named "Pump1" becomes "::[MELRONOR_PLC]Pump1".
                string plcAddr = PrintfModule.PrintFormatToStringThen(
                    new PrintfFormat<FSharpFunc<string,string>,Unit,string,string,string>("::[MELRONOR_PLC]%s")).Invoke(g.Name);

                // The six placeholders are filled in two steps: InvokeFast applies the first five
                // values, and Invoke applies the sixth, the escaped channel comment. Every field
                // except the kind, which is one of three fixed words, passes through csvEscape.
                tagCsv.Append(FSharpFunc<string,string>.InvokeFast(PrintfModule.PrintFormatToStringThen(
                    new PrintfFormat<FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,FSharpFunc<string,string>>>>>>,
                        Unit,string,string,Tuple<string,string,string,string,string,string>>(
                        "%s,%s,%s,%s,%s,%s\n")),
                    VendorUserFbIr.csvEscape(g.Name),
                    VendorUserFbIr.csvEscape(plcAddr),
                    hmiKind,
                    VendorUserFbIr.csvEscape(g.HmiAccess),
                    VendorUserFbIr.csvEscape(g.HmiCategory)
                ).Invoke(
                    VendorUserFbIr.csvEscape(FSharpFunc<VendorAddressBinding, string>.InvokeFast(AddressCollisionValidator.formatChannelComment, g.Binding, g.Comment))
                ));
            }
            string tagCsvStr = tagCsv.ToString();

            // The hash covers the XML, the companion text and the CSV in that order, joined by a
            // "\n---\n" separator and encoded as UTF-8, so a change in any part changes the hash.
            // Convert.ToHexString returns upper-case hex, which is lowered here and given a
            // "sha256:" prefix.
            string sha = "sha256:" + Convert.ToHexString(
                SHA256.HashData(Encoding.UTF8.GetBytes(l5xSrc + "\n---\n" + st + "\n---\n" + tagCsvStr))
            ).ToLowerInvariant();

            // The bundle pairs fixed format and target labels with the user FB names in
            // prog.UserFbs order and their count. It also carries the rung statistics taken from
            // prog, the rendered main routine's own rung count, tagCount, the three texts and the
            // hash.
            return new RockwellL5xAoiBundle(
                "ROCKWELL_L5X_AOI_MINRUNG/1",
                "ROCKWELL_AUTOMATION",
                "ControlLogix 5580 / CompactLogix 5380 (1756-L83E)",
                "Studio 5000 Logix Designer v33 (.L5X AOI + RLL Mnemonic + FTView CSV)",
                "DS2_LOGIX_MAIN",
                ListModule.Map(FSharpFunc<VendorUserFbSpec, string>.FromConverter(s => s.Name), prog.UserFbs),
                prog.UserFbs.Length,
                prog.UserFbBodyRungCount,
                prog.FlatRungCount,
                prog.MinimizedRungCount,
                mainRungs.Length,
                prog.RungReductionPct,
                tagCount,
                l5xSrc,
                st,
                tagCsvStr,
                sha);
        }
    }
}
