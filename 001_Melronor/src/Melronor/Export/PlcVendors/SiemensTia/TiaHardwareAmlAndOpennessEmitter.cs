/*
 * Turns a program's global symbols and a PLC tag table XML into an AutomationML hardware document
 * plus a PowerShell Openness import script. buildModules keeps only the tags whose symbols have an
 * explicit hardware binding and a parseable address. It assigns each one a module kind and a start
 * byte aligned to that module's width, then groups and orders the result into numbered modules.
 * build chooses the version, renders both texts and hashes them together into a checksum. verify
 * and provenanceOf check the rendered AML's element names and ID uniqueness and turn the outcome
 * into a provenance value.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using AddressValidation;
using Melronor.Codegen;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.PlcVendors.SiemensTia;

/// <summary>
/// SIMATIC TIA CAx/AutomationML hardware configuration plus the paired V18/V19/V20 Openness import script.
/// </summary>
public static partial class TiaHardwareAmlAndOpennessEmitter
{
    public static FSharpList<string> allowedTiaVersions => TiaHelpers.SupportedVersions;

    internal static CultureInfo InvariantCulture => TiaHelpers.InvariantCulture;

    /// <summary>
    /// Both patterns are used by byteOf on a trimmed, upper-cased address, with the bit pattern
    /// taking precedence when both match.
    /// </summary>
    internal static Regex s7Bit => TiaHelpers.BitAddressPattern;

    internal static Regex s7Wide => TiaHelpers.SizedAddressPattern;

    /// <summary>
    /// Compares each item with an ordinal, case-sensitive test and returns at the first match, so
    /// an empty list yields false.
    /// </summary>
    internal static bool ContainsString<T>(string value, T state, FSharpList<string> values)
    {
        foreach (string item in values)
        {
            if (string.Equals(value, item))
            {
                return true;
            }
        }
        return false;
    }

    // The catalogue entries are deliberately generic S7-1500 analogue/digital modules.
    internal static Tuple<string, string, string, int> moduleOf(string direction, string dataType)
    {
        // Only the data type is compared case-insensitively; the direction has to be exactly
        // "INPUT" or "OUTPUT", and a null data type throws here.
        bool isBool = string.Equals(dataType.ToUpperInvariant(), "BOOL");
        // Any input becomes DI or AI by type alone, whereas a non-bool output, or a direction that
        // is neither string, falls through to AQ. The fourth tuple item is used by buildModules as
        // the byte span for aligning start addresses.
        if (string.Equals(direction, "INPUT"))
        {
            return isBool
                ? Tuple.Create("DI", "DI 16x24VDC HF", "6ES7 521-1BH00-0AB0", 2)
                : Tuple.Create("AI", "AI 8xU/I/RTD/TC ST", "6ES7 531-7KF00-0AB0", 32);
        }
        if (string.Equals(direction, "OUTPUT") && isBool)
        {
            return Tuple.Create("DQ", "DQ 16x24VDC/0.5A ST", "6ES7 522-1BH01-0AB0", 2);
        }
        return Tuple.Create("AQ", "AQ 4xU/I ST", "6ES7 532-5HD00-0AB0", 32);
    }

    internal static FSharpOption<int> byteOf(string logicalAddress)
    {
        // Trimming and upper-casing first lets inputs such as " i 5.3" match the same patterns as
        // "I 5.3".
        string s = logicalAddress.Trim().ToUpperInvariant();
        Match bit = s7Bit.Match(s);
        Match wide = s7Wide.Match(s);
        // When the bit pattern matches, its second group holds the byte number; the sized pattern
        // keeps it in the third group. Returns None when neither pattern matches.
        if (bit.Success)
        {
            return FSharpOption<int>.Some(int.Parse(bit.Groups[2].Value, InvariantCulture));
        }
        if (wide.Success)
        {
            return FSharpOption<int>.Some(int.Parse(wide.Groups[3].Value, InvariantCulture));
        }
        return FSharpOption<int>.None;
    }

    /// <summary>
    /// Gives the module sort order DI, DQ, AI, and places every other kind, including AQ, last.
    /// </summary>
    internal static int KindRank(string kind)
    {
        if (string.Equals(kind, "DI")) return 0;
        if (string.Equals(kind, "DQ")) return 1;
        if (string.Equals(kind, "AI")) return 2;
        return 3;
    }

    /// <summary>
    /// Group explicitly bound PLC tags into signal modules and return them with the sorted names of
    /// the symbols that have no physical address.
    /// </summary>
    public static Tuple<FSharpList<TiaIoModule>, FSharpList<string>> buildModules(VendorUserFbProgram prog, string plcTagsXml)
    {
        // Ordinal keys by symbol name, so a later global with the same name overwrites an earlier
        // one. Each value holds the trimmed raw address, the output flag and the symbol comment.
        var explicitByName = new Dictionary<string, Tuple<string, bool, string>>(StringComparer.Ordinal);
        foreach (VendorGlobalSym g in prog.Globals)
        {
            if (g.Binding is VendorAddressBinding.ExplicitHardware hardware)
            {
                explicitByName[g.Name] = Tuple.Create(hardware.rawAddr.Trim(), hardware.isOutput, g.Comment);
            }
        }

        // Unbound symbols are reported separately and sorted ordinally, so the list comes out the
        // same regardless of declaration order.
        FSharpList<string> unbound = ListModule.OfSeq(
            prog.Globals
                .Where(g => g.Binding.IsUnboundInternal)
                .Select(g => g.Name)
                .OrderBy(name => name, StringComparer.Ordinal));

        var rows = new List<Tuple<Tuple<string, string, string, int>, TiaIoChannel>>();
        // Drives the grouping from the tag XML, not from the globals, so an explicitly bound
        // symbol without a tag entry produces no channel.
        foreach (Tuple<string, string, string> tag in readPlcTags(plcTagsXml))
        {
            string name = tag.Item1;
            string dataType = tag.Item2;
            string logicalAddress = tag.Item3;
            bool found = explicitByName.TryGetValue(name, out Tuple<string, bool, string> binding);
            FSharpOption<int> startByte = byteOf(logicalAddress);
            // An F# None option is represented as null, so this skips tags whose logical address
            // matches neither address pattern, together with tags whose name has no explicit
            // binding.
            if (!found || startByte == null)
            {
                continue;
            }
            // The direction comes from the DSL binding's output flag, not from the tag table.
            string direction = binding.Item2 ? "OUTPUT" : "INPUT";
            Tuple<string, string, string, int> module = moduleOf(direction, dataType);
            int width = module.Item4;
            // Integer division aligns the start byte down to the module width. For example, byte 5
            // of a digital signal (width 2) maps to 4, and byte 70 of an analogue one (width 32)
            // maps to 64, so neighbouring addresses share a module.
            rows.Add(Tuple.Create(
                Tuple.Create(module.Item1, module.Item2, module.Item3, startByte.Value / width * width),
                new TiaIoChannel(name, logicalAddress, binding.Item1, dataType, direction, binding.Item3)));
        }

        // Groups by the whole tuple (kind, name, order number, aligned start), which compares
        // structurally, then orders by kind rank and start byte. The index after sorting numbers
        // the modules from 2 upward.
        List<TiaIoModule> modules = rows
            .GroupBy(row => row.Item1)
            .OrderBy(group => KindRank(group.Key.Item1))
            .ThenBy(group => group.Key.Item4)
            .Select((group, index) =>
            {
                string kind = group.Key.Item1;
                int start = group.Key.Item4;
                // The per-kind position counts the distinct aligned starts of the same kind that
                // lie below this one, plus one. For example, DI groups at bytes 0 and 4 become
                // DI_1 and DI_2.
                int position = rows
                    .Where(row => string.Equals(row.Item1.Item1, kind) && row.Item1.Item4 < start)
                    .Select(row => row.Item1.Item4)
                    .Distinct()
                    .Count() + 1;
                // The sort is ordinal, so "I 10.0" comes before "I 2.0". The tag name breaks ties,
                // which keeps the channel order deterministic.
                IEnumerable<TiaIoChannel> channels = group
                    .Select(row => row.Item2)
                    .OrderBy(c => c.LogicalAddressValue, StringComparer.Ordinal)
                    .ThenBy(c => c.TagNameValue, StringComparer.Ordinal);
                return new TiaIoModule(
                    2 + index,
                    kind + "_" + position.ToString(CultureInfo.InvariantCulture),
                    group.Key.Item2,
                    group.Key.Item3,
                    kind,
                    start,
                    ListModule.OfSeq(channels));
            })
            .ToList();

        return Tuple.Create(ListModule.OfSeq(modules), unbound);
    }

    internal static XElement role(string path)
    {
        // Prefixes the role path with the role class library name, so role("Tag") refers to
        // AutomationProjectConfigurationRoleClassLib/Tag.
        return new XElement(XName.Get("RoleRequirements"), new XAttribute(XName.Get("RefBaseRoleClassPath"), "AutomationProjectConfigurationRoleClassLib/" + path));
    }

    internal static FSharpFunc<TiaIoChannel, object> ChannelElementFactory(string scope)
    {
        // The element ID comes from the scope and the tag name alone, so identical inputs
        // reproduce identical IDs on each run. The five attributes are copied straight from the
        // channel's stored values.
        return FSharpFunc<TiaIoChannel, object>.FromConverter(c =>
            element(
                c.TagNameValue,
                VendorUserFbIr.deterministicGuid("melronor-tia-aml:", scope + ":" + c.TagNameValue),
                ListModule.OfArray(new object[]
                {
                    attribute("DataType", "xs:string", c.DataTypeValue),
                    attribute("LogicalAddress", "xs:string", c.LogicalAddressValue),
                    attribute("DeclaredDslAddress", "xs:string", c.DeclaredAddressValue),
                    attribute("Direction", "xs:string", c.DirectionValue),
                    attribute("Comment", "xs:string", c.CommentValue),
                    role("Tag")
                })));
    }

    /// <summary>
    /// Produce a complete import bundle.
    /// </summary>
    public static TiaHardwareAml build(VendorUserFbProgram prog, string plcTagsXml, string tiaVersion, string projectName, int scanPeriodMs)
    {
        // A version that isAllowedTiaVersion rejects falls back to V18. An accepted one is
        // normalised, so an accepted " v19 " becomes "V19".
        string version = isAllowedTiaVersion(tiaVersion) ? tiaVersion.Trim().ToUpperInvariant() : "V18";
        Tuple<FSharpList<TiaIoModule>, FSharpList<string>> built = buildModules(prog, plcTagsXml);
        FSharpList<TiaIoModule> modules = built.Item1;
        FSharpList<string> unbound = built.Item2;
        string aml = renderAml(version, projectName, modules, unbound);
        string script = renderOpennessScript(version, projectName, scanPeriodMs);
        // The hash covers the AML, a fixed separator and the script in that order, so a change to
        // either text changes the checksum. The hex digits are lower-cased after the "sha256:"
        // prefix.
        string checksum = "sha256:" + Convert.ToHexString(SHA256.HashData(EngineeringCommon.utf8.GetBytes(aml + "\n---\n" + script))).ToLowerInvariant();
        // The CPU name and order number are fixed for every bundle; only the modules vary with the
        // input.
        return new TiaHardwareAml(version, "CPU 1515-2 PN", "6ES7 515-2AM02-0AB0", modules, unbound, aml, script, checksum);
    }

    public static FSharpResult<Unit, FSharpList<string>> verify(byte[] amlBytes)
    {
        // Checks that each of the five element names appears; if any are missing, their error list
        // is returned unchanged and the uniqueness check is skipped.
        FSharpResult<Unit, FSharpList<string>> required = XmlSchemaVerifier.requireElements(
            amlBytes,
            ListModule.OfArray(new[] { "CAEXFile", "InstanceHierarchy", "InternalElement", "RoleRequirements", "Attribute" }));
        if (required.IsError)
        {
            return FSharpResult<Unit, FSharpList<string>>.NewError(required.ErrorValue);
        }
        // Runs only after the presence check succeeds, and then requires every InternalElement ID
        // value to be distinct.
        return XmlSchemaVerifier.checkUniqueAttributeValues(amlBytes, FSharpOption<string>.Some("InternalElement"), "ID");
    }

    public static VerificationProvenance provenanceOf(byte[] amlBytes)
    {
        // Any verification error maps to the not-run provenance; a passing document is labelled
        // with the structural check identifier.
        if (verify(amlBytes).IsError)
        {
            return ExportProvenance.notRun;
        }
        return ExportProvenance.structural("CAEX-APC-STRUCT-1");
    }

    /// <summary>
    /// Generated Openness script; the generator never executes it.
    /// </summary>
    public static string renderOpennessScript(string tiaVersion, string projectName, int scanPeriodMs)
    {
        // In build this receives the already-normalised version. Here it is only trimmed and
        // upper-cased, then written into the header, the Engineering-version note and the
        // -TiaVersion default.
        string version = tiaVersion.Trim().ToUpperInvariant();
        // A null project name is treated as empty, and an empty slug falls back to
        // MELRONOR_PROJECT as the default project name.
        string safeName = VendorUserFbIr.cleanVendorSlug(projectName ?? "");
        string projectStem = string.Equals(safeName, "") ? "MELRONOR_PROJECT" : safeName;
        // The script resolves bundle paths from the parent of its own folder and stops unless all
        // five block, tag and hardware files exist, while the HMI tag file stays optional. The CAx
        // hardware import has to run first because Find-PlcSoftware looks for the PLC software
        // created by that import. After it come the tag table, the global DB, the LAD blocks and
        // the SCL source. The finally block closes the project and disposes the portal on both
        // success and error. The scan period is clamped to at least 1 ms, so 0 is printed as 1.
        string[] lines =
        {
            "#Requires -Version 5.1",
            "<#",
            " MELRONOR Import-To-TIA-Openness.ps1 (generated text; the generator never executes it).",
            " Target TIA Portal Openness: " + version + " (V18/V19/V20 selectable with -TiaVersion).",
            " Preconditions on the engineering PC: TIA Portal with Openness installed, the current user is a member of",
            " the local Windows group 'Siemens TIA Openness', the Openness firewall exception is active, and this script",
            " was unblocked (Unblock-File). Bundle status stays vendorIdeImport=NOT_RUN until an engineer records the result.",
            " Blocks in 01_blocks declare <Engineering version=\"" + version + "\"/>; TIA Portal rejects SimaticML of another version.",
            "#>",
            "param(",
            "    [ValidateSet('V18','V19','V20')][string]$TiaVersion = '" + version + "',",
            "    [string]$ProjectDirectory = (Join-Path $PSScriptRoot 'tia-project'),",
            "    [string]$ProjectName = '" + projectStem + "',",
            "    [switch]$Compile,",
            "    [switch]$WithUserInterface",
            ")",
            "$ErrorActionPreference = 'Stop'",
            "$bundleRoot = Split-Path -Parent $PSScriptRoot",
            "$amlPath = Join-Path $bundleRoot '03_hardware\\siemens_tia_hw_config.aml'",
            "$tagsPath = Join-Path $bundleRoot '02_tags\\siemens_tia_plc_tags.xml'",
            "$blocksPath = Join-Path $bundleRoot '01_blocks\\siemens_tia_blocks_lad.xml'",
            "$globalDbPath = Join-Path $bundleRoot '01_blocks\\siemens_tia_global_db.xml'",
            "$sclPath = Join-Path $bundleRoot '01_blocks\\siemens_tia_userfb.scl'",
            "$hmiTagsPath = Join-Path $bundleRoot '05_hmi\\siemens_wincc_hmi_tags.xml'",
            "$logDirectory = Join-Path $PSScriptRoot 'logs'",
            "foreach ($required in @($amlPath, $tagsPath, $blocksPath, $globalDbPath, $sclPath)) {",
            "    if (-not (Test-Path -LiteralPath $required)) { throw \"Bundle file missing: $required\" }",
            "}",
            "if (-not (Test-Path -LiteralPath $logDirectory)) { New-Item -ItemType Directory -Path $logDirectory | Out-Null }",
            "",
            "function Find-OpennessAssembly {",
            "    param([string]$Version)",
            "    $candidates = @()",
            "    foreach ($root in @(${env:ProgramFiles}, ${env:ProgramFiles(x86)})) {",
            "        if ($root) { $candidates += (Join-Path $root \"Siemens\\Automation\\Portal $Version\\PublicAPI\\$Version\\Siemens.Engineering.dll\") }",
            "    }",
            "    $registryKey = \"HKLM:\\SOFTWARE\\Siemens\\Automation\\Openness\\$Version\\PublicAPI\\$Version\"",
            "    if (Test-Path $registryKey) {",
            "        $registered = (Get-ItemProperty -Path $registryKey -ErrorAction SilentlyContinue).'Siemens.Engineering'",
            "        if ($registered) { $candidates += $registered }",
            "    }",
            "    foreach ($candidate in $candidates) { if (Test-Path -LiteralPath $candidate) { return $candidate } }",
            "    throw \"Siemens.Engineering.dll for TIA Portal $Version was not found. Install TIA Portal Openness $Version or pass -TiaVersion.\"",
            "}",
            "",
            "function Invoke-GetService {",
            "    param([object]$Owner, [string]$ServiceTypeName)",
            "    $serviceType = [System.AppDomain]::CurrentDomain.GetAssemblies() | ForEach-Object { $_.GetType($ServiceTypeName, $false) } | Where-Object { $_ } | Select-Object -First 1",
            "    if (-not $serviceType) { throw \"Openness type not found: $ServiceTypeName\" }",
            "    $method = $Owner.GetType().GetMethods() | Where-Object { $_.Name -eq 'GetService' -and $_.IsGenericMethodDefinition } | Select-Object -First 1",
            "    return $method.MakeGenericMethod($serviceType).Invoke($Owner, $null)",
            "}",
            "",
            "function Find-PlcSoftware {",
            "    param([object]$Project)",
            "    foreach ($device in $Project.Devices) {",
            "        foreach ($deviceItem in $device.DeviceItems) {",
            "            $container = Invoke-GetService -Owner $deviceItem -ServiceTypeName 'Siemens.Engineering.HW.Features.SoftwareContainer'",
            "            if ($container -and $container.Software -and $container.Software.GetType().Name -eq 'PlcSoftware') { return $container.Software }",
            "        }",
            "    }",
            "    throw 'No PLC software was created by the hardware import; check logs\\cax-import.log.'",
            "}",
            "",
            "$assemblyPath = Find-OpennessAssembly -Version $TiaVersion",
            "Add-Type -Path $assemblyPath",
            "Write-Host \"Openness assembly: $assemblyPath\"",
            "$mode = if ($WithUserInterface) { [Siemens.Engineering.TiaPortalMode]::WithUserInterface } else { [Siemens.Engineering.TiaPortalMode]::WithoutUserInterface }",
            "$tia = New-Object Siemens.Engineering.TiaPortal($mode)",
            "$project = $null",
            "try {",
            "    $projectDir = New-Object System.IO.DirectoryInfo($ProjectDirectory)",
            "    if (-not $projectDir.Exists) { $projectDir.Create() }",
            "    $project = $tia.Projects.Create($projectDir, $ProjectName)",
            "    Write-Host \"Project created: $($project.Path.FullName)\"",
            "",
            "    # 1. Hardware: CAx AutomationML import (station, rail, CPU, I/O modules, tag table)",
            "    $cax = Invoke-GetService -Owner $project -ServiceTypeName 'Siemens.Engineering.Cax.CaxProvider'",
            "    $caxLog = New-Object System.IO.FileInfo((Join-Path $logDirectory 'cax-import.log'))",
            "    $caxOk = $cax.Import((New-Object System.IO.FileInfo($amlPath)), $caxLog, [Siemens.Engineering.Cax.CaxImportOptions]::MoveToParsedFile)",
            "    Write-Host \"CAx import result: $caxOk (log: $($caxLog.FullName))\"",
            "    $plc = Find-PlcSoftware -Project $project",
            "",
            "    # 2. PLC tag table (SimaticML)",
            "    $plc.TagTableGroup.TagTables.Import((New-Object System.IO.FileInfo($tagsPath)), [Siemens.Engineering.ImportOptions]::Override) | Out-Null",
            "    Write-Host 'PLC tag table imported.'",
            "",
            "    # 3. Blocks: SimaticML global DB and LAD blocks, then the SCL source as a cross-check",
            "    $plc.BlockGroup.Blocks.Import((New-Object System.IO.FileInfo($globalDbPath)), [Siemens.Engineering.ImportOptions]::Override) | Out-Null",
            "    $plc.BlockGroup.Blocks.Import((New-Object System.IO.FileInfo($blocksPath)), [Siemens.Engineering.ImportOptions]::Override) | Out-Null",
            "    Write-Host 'SimaticML blocks imported.'",
            "    $source = $plc.ExternalSourceGroup.ExternalSources.CreateFromFile('melronor_userfb_scl', $sclPath)",
            "    Write-Host \"External SCL source registered: $($source.Name) (generate blocks from it only when replacing the LAD import).\"",
            "",
            "    # 4. Optional software compile",
            "    if ($Compile) {",
            "        $compilable = Invoke-GetService -Owner $plc -ServiceTypeName 'Siemens.Engineering.Compiler.ICompilable'",
            "        $result = $compilable.Compile()",
            "        Write-Host \"Compile state: $($result.State) errors=$($result.ErrorCount) warnings=$($result.WarningCount)\"",
            "        foreach ($message in $result.Messages) { Write-Host \"  $($message.State): $($message.Description)\" }",
            "    }",
            "    $project.Save()",
            "    Write-Host 'Saved. Record vendorIdeImport for this bundle manually; OB30 cycle expected: " + Math.Max(1, scanPeriodMs).ToString(CultureInfo.InvariantCulture) + " ms.'",
            "    if (Test-Path -LiteralPath $hmiTagsPath) { Write-Host \"WinCC tags are in $hmiTagsPath; import them into the HMI device after adding one.\" }",
            "}",
            "finally {",
            "    if ($project) { $project.Close() }",
            "    $tia.Dispose()",
            "}"
        };
        // Joins with LF and appends a final newline. The doubled backslashes in the C# literals
        // come out as single backslashes in the emitted Windows paths.
        return string.Join("\n", lines) + "\n";
    }
}
