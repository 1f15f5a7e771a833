/*
 * Holds a fixed catalogue of PLC vendor export descriptors, export option specifications and
 * vendor tag sets as static read-only F# lists and sets, built once when the class is first
 * initialised. Several of the derived fields read PlcVendorsExportProvider's own vendor list and
 * groups, not the Vendors field declared here. The static methods give structural ordering,
 * equality and hashing for VendorDescriptor and PlcVendorOptions. Each walks the fields in a fixed
 * order and returns at the first ordinal string difference, or folds the field hashes through the
 * same seed-plus-shift step.
 */
using Microsoft.FSharp.Core;

namespace AddressValidation
{
    static class VendorCatalog
    {
        /// <summary>
        /// Cons puts the tag at the head of Empty, so this list holds exactly that one string.
        /// </summary>
        internal static readonly Microsoft.FSharp.Collections.FSharpList<string> PlcServiceTags = Microsoft.FSharp.Collections.FSharpList<string>.Cons("SVC-10-PLC", Microsoft.FSharp.Collections.FSharpList<string>.Empty);

        /// <summary>
        /// Seven descriptors in this order: xgi, tia, gxw3, l5x, sysmac, codesys, twincat. Each
        /// nested Cons puts its written element at the head, so the order written is the list
        /// order. Each descriptor takes a key, an alias list, a title, three further text values,
        /// an address convention from AddressCollisionValidator and a file-name list. Five vendors
        /// share conventionIecIndexed, tia uses conventionS7ByteOffset and gxw3 uses
        /// conventionMelsecDevice. The file lists hold between four and nine names; tia has nine.
        /// </summary>
        internal static readonly Microsoft.FSharp.Collections.FSharpList<Melronor.Export.PlcVendors.VendorDescriptor> Vendors = Microsoft.FSharp.Collections.FSharpList<Melronor.Export.PlcVendors.VendorDescriptor>.Cons(new Melronor.Export.PlcVendors.VendorDescriptor("xgi", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ls", Microsoft.FSharp.Collections.FSharpList<string>.Cons("xg5000", Microsoft.FSharp.Collections.FSharpList<string>.Empty)), "LS ELECTRIC XG5000 (XGI)", "ls-xg5000-zip", "-ls-xg5000.zip", "ls-xg5000", Melronor.Export.PlcVendors.AddressCollisionValidator.conventionIecIndexed, Microsoft.FSharp.Collections.FSharpList<string>.Cons("ls_xgi_userfb_project.xgwx", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ls_xgi_userfb.st", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ls_xgi_local_variables.tsv", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ls_xpbuilder_tags.csv", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ls_xg5000_project.xml", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ls_xg5000_symbols.csv", Microsoft.FSharp.Collections.FSharpList<string>.Cons("ls_xgi_io_param.xml", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))))), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.PlcVendors.VendorDescriptor>.Cons(new Melronor.Export.PlcVendors.VendorDescriptor("tia", Microsoft.FSharp.Collections.FSharpList<string>.Cons("siemens", Microsoft.FSharp.Collections.FSharpList<string>.Empty), "Siemens TIA Portal Openness (S7-1500)", "siemens-tia-zip", "-siemens-tia.zip", "siemens-tia", Melronor.Export.PlcVendors.AddressCollisionValidator.conventionS7ByteOffset, Microsoft.FSharp.Collections.FSharpList<string>.Cons("siemens_tia_blocks_lad.xml", Microsoft.FSharp.Collections.FSharpList<string>.Cons("siemens_tia_userfb.scl", Microsoft.FSharp.Collections.FSharpList<string>.Cons("siemens_tia_global_db.xml", Microsoft.FSharp.Collections.FSharpList<string>.Cons("siemens_tia_plc_tags.xml", Microsoft.FSharp.Collections.FSharpList<string>.Cons("siemens_wincc_hmi_tags.xml", Microsoft.FSharp.Collections.FSharpList<string>.Cons("siemens_s7_1500.scl", Microsoft.FSharp.Collections.FSharpList<string>.Cons("siemens_flgnet_lad.xml", Microsoft.FSharp.Collections.FSharpList<string>.Cons("siemens_tia_hw_config.aml", Microsoft.FSharp.Collections.FSharpList<string>.Cons("import-to-tia-openness.ps1", Microsoft.FSharp.Collections.FSharpList<string>.Empty)))))))))), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.PlcVendors.VendorDescriptor>.Cons(new Melronor.Export.PlcVendors.VendorDescriptor("gxw3", Microsoft.FSharp.Collections.FSharpList<string>.Cons("mitsubishi", Microsoft.FSharp.Collections.FSharpList<string>.Empty), "Mitsubishi GX Works3 (MELSEC iQ-R)", "mitsubishi-gxw3-zip", "-mitsubishi-gxw3.zip", "mitsubishi-gxw3", Melronor.Export.PlcVendors.AddressCollisionValidator.conventionMelsecDevice, Microsoft.FSharp.Collections.FSharpList<string>.Cons("mitsubishi_gxw3_userfb.xml", Microsoft.FSharp.Collections.FSharpList<string>.Cons("mitsubishi_gxw3_userfb.st", Microsoft.FSharp.Collections.FSharpList<string>.Cons("mitsubishi_gxw3_global_labels.csv", Microsoft.FSharp.Collections.FSharpList<string>.Cons("mitsubishi_got2000_tags.csv", Microsoft.FSharp.Collections.FSharpList<string>.Cons("mitsubishi_gxw3_global_labels_native.csv", Microsoft.FSharp.Collections.FSharpList<string>.Cons("mitsubishi_iqr_module_map.json", Microsoft.FSharp.Collections.FSharpList<string>.Empty))))))), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.PlcVendors.VendorDescriptor>.Cons(new Melronor.Export.PlcVendors.VendorDescriptor("l5x", Microsoft.FSharp.Collections.FSharpList<string>.Cons("rockwell", Microsoft.FSharp.Collections.FSharpList<string>.Empty), "Rockwell Studio 5000 Logix Designer", "rockwell-studio5000-zip", "-rockwell-studio5000.zip", "rockwell-studio5000", Melronor.Export.PlcVendors.AddressCollisionValidator.conventionIecIndexed, Microsoft.FSharp.Collections.FSharpList<string>.Cons("rockwell_studio5000_aoi.l5x", Microsoft.FSharp.Collections.FSharpList<string>.Cons("rockwell_studio5000_aoi.st", Microsoft.FSharp.Collections.FSharpList<string>.Cons("rockwell_ftview_hmi_tags.csv", Microsoft.FSharp.Collections.FSharpList<string>.Cons("rockwell_studio5000_project.l5x", Microsoft.FSharp.Collections.FSharpList<string>.Empty))))), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.PlcVendors.VendorDescriptor>.Cons(new Melronor.Export.PlcVendors.VendorDescriptor("sysmac", Microsoft.FSharp.Collections.FSharpList<string>.Cons("omron", Microsoft.FSharp.Collections.FSharpList<string>.Empty), "Omron Sysmac Studio (NJ/NX)", "omron-sysmac-zip", "-omron-sysmac.zip", "omron-sysmac", Melronor.Export.PlcVendors.AddressCollisionValidator.conventionIecIndexed, Microsoft.FSharp.Collections.FSharpList<string>.Cons("omron_sysmac_userfb.xml", Microsoft.FSharp.Collections.FSharpList<string>.Cons("omron_sysmac_userfb.st", Microsoft.FSharp.Collections.FSharpList<string>.Cons("omron_sysmac_ethercat_tags.tsv", Microsoft.FSharp.Collections.FSharpList<string>.Cons("omron_na_hmi_tags.csv", Microsoft.FSharp.Collections.FSharpList<string>.Empty))))), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.PlcVendors.VendorDescriptor>.Cons(new Melronor.Export.PlcVendors.VendorDescriptor("codesys", Microsoft.FSharp.Collections.FSharpList<string>.Cons("codesys3", Microsoft.FSharp.Collections.FSharpList<string>.Empty), "CODESYS V3.5", "codesys-v3-zip", "-codesys-v3.zip", "codesys-v3", Melronor.Export.PlcVendors.AddressCollisionValidator.conventionIecIndexed, Microsoft.FSharp.Collections.FSharpList<string>.Cons("codesys_v3_userfb.xml", Microsoft.FSharp.Collections.FSharpList<string>.Cons("codesys_v3_userfb.st", Microsoft.FSharp.Collections.FSharpList<string>.Cons("codesys_v3_symbol_config.xml", Microsoft.FSharp.Collections.FSharpList<string>.Cons("codesys_webvisu_hmi_tags.csv", Microsoft.FSharp.Collections.FSharpList<string>.Empty))))), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.PlcVendors.VendorDescriptor>.Cons(new Melronor.Export.PlcVendors.VendorDescriptor("twincat", Microsoft.FSharp.Collections.FSharpList<string>.Cons("beckhoff", Microsoft.FSharp.Collections.FSharpList<string>.Empty), "Beckhoff TwinCAT 3.1 XAE", "beckhoff-twincat3-zip", "-beckhoff-twincat3.zip", "beckhoff-twincat3", Melronor.Export.PlcVendors.AddressCollisionValidator.conventionIecIndexed, Microsoft.FSharp.Collections.FSharpList<string>.Cons("beckhoff_twincat3_userfb.xml", Microsoft.FSharp.Collections.FSharpList<string>.Cons("beckhoff_twincat3_userfb.st", Microsoft.FSharp.Collections.FSharpList<string>.Cons("beckhoff_twincat3_ethercat_links.tsv", Microsoft.FSharp.Collections.FSharpList<string>.Cons("beckhoff_tchmi_tags.csv", Microsoft.FSharp.Collections.FSharpList<string>.Empty))))), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.PlcVendors.VendorDescriptor>.Empty)))))));

        /// <summary>
        /// Maps PlcVendorsExportProvider.vendors, not the Vendors field above, through
        /// SharedTargetsOf. The result is one tag set per vendor in that list's order; an empty
        /// source list gives an empty result.
        /// </summary>
        internal static readonly Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpSet<string>> VendorTagSets = Microsoft.FSharp.Collections.ListModule.Map<Melronor.Export.PlcVendors.VendorDescriptor, Microsoft.FSharp.Collections.FSharpSet<string>>(Melronor.Export.PlcVendors.PlcVendorsExportProvider.TargetsOfVendorFunction.SharedTargetsOf, Melronor.Export.PlcVendors.PlcVendorsExportProvider.vendors);

        /// <summary>
        /// TargetGroups is read once, during type initialisation; every later read of this field
        /// returns the value obtained then.
        /// </summary>
        internal static readonly Microsoft.FSharp.Collections.FSharpList<Microsoft.FSharp.Collections.FSharpSet<string>> GroupedTagSets = Melronor.Export.PlcVendors.PlcVendorsExportProvider.TargetGroups;

        /// <summary>
        /// UnionMany merges every set in FormatGroups into one sorted set, so a tag found in
        /// several groups appears once; an empty FormatGroups yields an empty set.
        /// </summary>
        internal static readonly Microsoft.FSharp.Collections.FSharpSet<string> AllVendorTags = Microsoft.FSharp.Collections.SetModule.UnionMany<string>(Melronor.Export.PlcVendors.PlcVendorsExportProvider.FormatGroups);

        /// <summary>
        /// One key per descriptor of PlcVendorsExportProvider.vendors, produced by SharedFormatKey
        /// and kept in list order. Any repeated keys stay repeated here, unlike in the set-based
        /// fields.
        /// </summary>
        internal static readonly Microsoft.FSharp.Collections.FSharpList<string> VendorKeys = Microsoft.FSharp.Collections.ListModule.Map<Melronor.Export.PlcVendors.VendorDescriptor, string>(Melronor.Export.PlcVendors.PlcVendorsExportProvider.VendorFormatKeySelector.SharedFormatKey, Melronor.Export.PlcVendors.PlcVendorsExportProvider.vendors);

        /// <summary>
        /// Building an FSharpSet from StudioFormats sorts the ids and drops duplicates, so
        /// membership tests here ignore how often or in what order an id appears in the source.
        /// </summary>
        internal static readonly Microsoft.FSharp.Collections.FSharpSet<string> KnownVendorIds = new Microsoft.FSharp.Collections.FSharpSet<string>(Melronor.Export.PlcVendors.PlcVendorsExportProvider.StudioFormats);

        /// <summary>
        /// Six option specs in this order: tiaVersion, xgiCpuModel, xgiEthernetIp,
        /// xgiXgtServerPort, iqrCpuModel, targetProfile. A string kind given Some list limits the
        /// option to that list's values; targetProfile's list has exactly one entry. For
        /// xgiEthernetIp, the null cast is how F# represents None, so that option carries no value
        /// list. xgiXgtServerPort is an integer kind bounded by 1 and 65535, the range of nonzero
        /// TCP port numbers.
        /// </summary>
        internal static readonly Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec> ExportOptionSpecs = Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("tiaVersion", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString(Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Melronor.Export.PlcVendors.SiemensTia.TiaHardwareAmlAndOpennessEmitter.allowedTiaVersions)), false, "TIA Portal version written into the hardware AML, the Openness script and the Engineering version attribute (default V18)."), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("xgiCpuModel", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString(Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Melronor.Export.PlcVendors.LsXgi.XgiHardwareParamEmitter.allowedCpuModels)), false, "XGI CPU placed in base 0 slot 1 of ls_xgi_io_param.xml (default XGI-CPUUN)."), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("xgiEthernetIp", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString((Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>)null), false, "IPv4 address of the XGL-EFMTB Ethernet module (default 192.168.9.102)."), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("xgiXgtServerPort", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKInt(1L, 65535L), false, "XGT server TCP port of the XGL-EFMTB module (default 2004)."), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("iqrCpuModel", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString(Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Melronor.Export.PlcVendors.MitsubishiGxw3.Gxw3NativeLabelCsvEmitter.allowedCpuModels)), false, "MELSEC iQ-R CPU listed in mitsubishi_iqr_module_map.json (default R08CPU)."), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Cons(new Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec("targetProfile", Melronor.Export.Abstractions.ExportOptionsValidator.OptionKind.NewKString(Microsoft.FSharp.Core.FSharpOption<Microsoft.FSharp.Collections.FSharpList<string>>.Some(Microsoft.FSharp.Collections.FSharpList<string>.Cons("LS_XG5000_XGI_COMPACT/1", Microsoft.FSharp.Collections.FSharpList<string>.Empty))), false, "LS XG5000 target profile accepted for compatibility with the MCP export request."), Microsoft.FSharp.Collections.FSharpList<Melronor.Export.Abstractions.ExportOptionsValidator.OptionSpec>.Empty))))));

        /// <summary>
        /// Passing false tells UTF8Encoding to emit no byte order mark, so its GetPreamble is empty
        /// and written text starts with the first content byte.
        /// </summary>
        internal static readonly System.Text.UTF8Encoding Utf8NoBom = new System.Text.UTF8Encoding(false);

        /// <summary>
        /// A single adapter instance is created at type initialisation and shared by every reader
        /// of this field.
        /// </summary>
        internal static readonly Melronor.Export.Abstractions.IExportProvider ExportProvider = new Melronor.Export.PlcVendors.PlcVendorsExportProvider.ExportProviderAdapter();

        internal static int InstanceCount;

        /// <summary>
        /// Orders two descriptors by ZipFormatName, then ZipSuffixText, then RootPath, then
        /// ConventionName, and returns the first non-zero ordinal result. Only when all four match
        /// does it compare the file-name lists. KeyName, AliasList and TitleText take no part in
        /// this order. The unit parameter carries no data.
        /// </summary>
        internal static int CompareVendors(Melronor.Export.PlcVendors.VendorDescriptor @this, Melronor.Export.PlcVendors.VendorDescriptor obj, Microsoft.FSharp.Core.Unit unitVar)
        {
            int formatOrder;
            // CompareOrdinal compares UTF-16 code units, so the result does not depend on culture,
            // and a null string sorts before any non-null one. For example, "ls-xg5000-zip"
            // against "siemens-tia-zip" is negative because 'l' comes before 's'.
            formatOrder = string.CompareOrdinal(@this.ZipFormatName, obj.ZipFormatName);

            // Both non-zero branches return the value as it is; only an exact tie moves on to the
            // next key.
            if (formatOrder < 0)
            {
                return formatOrder;
            }
            else if (formatOrder > 0)
            {
                return formatOrder;
            }
            else
            {
                int suffixOrder = string.CompareOrdinal(@this.ZipSuffixText, obj.ZipSuffixText);

                if (suffixOrder < 0)
                {
                    return suffixOrder;
                }
                else if (suffixOrder > 0)
                {
                    return suffixOrder;
                }
                else
                {
                    int rootOrder = string.CompareOrdinal(@this.RootPath, obj.RootPath);

                    if (rootOrder < 0)
                    {
                        return rootOrder;
                    }
                    else if (rootOrder > 0)
                    {
                        return rootOrder;
                    }
                    else
                    {
                        int conventionOrder = string.CompareOrdinal(@this.ConventionName, obj.ConventionName);

                        if (conventionOrder < 0)
                        {
                            return conventionOrder;
                        }
                        else if (conventionOrder > 0)
                        {
                            return conventionOrder;
                        }
                        else
                        {
                            // GenericComparer applies F# structural comparison, which compares
                            // strings ordinally, so the final step agrees with the ordinal keys
                            // before it.
                            System.Collections.IComparer comparer = Microsoft.FSharp.Core.LanguagePrimitives.GenericComparer;
                            Microsoft.FSharp.Collections.FSharpList<string> fileNames = @this.FileNameList;
                            Microsoft.FSharp.Collections.FSharpList<string> otherFileNames = obj.FileNameList;
                            // The lists compare element by element from the head, and the first
                            // differing name decides. When one list is a prefix of the other, the
                            // shorter list sorts first.
                            return fileNames.CompareTo(otherFileNames, comparer);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same key order as CompareVendors. The only difference is that the caller's
        /// comparer, not the F# generic one, decides the final file-name list step.
        /// </summary>
        internal static int CompareVendorsWith(System.Collections.IComparer comp, Melronor.Export.PlcVendors.VendorDescriptor @this, Melronor.Export.PlcVendors.VendorDescriptor objTemp, Microsoft.FSharp.Core.Unit unitVar)
        {
            int formatOrder = string.CompareOrdinal(@this.ZipFormatName, objTemp.ZipFormatName);

            if (formatOrder < 0)
            {
                return formatOrder;
            }
            else if (formatOrder > 0)
            {
                return formatOrder;
            }
            else
            {
                int suffixOrder = string.CompareOrdinal(@this.ZipSuffixText, objTemp.ZipSuffixText);

                if (suffixOrder < 0)
                {
                    return suffixOrder;
                }
                else if (suffixOrder > 0)
                {
                    return suffixOrder;
                }
                else
                {
                    int rootOrder = string.CompareOrdinal(@this.RootPath, objTemp.RootPath);

                    if (rootOrder < 0)
                    {
                        return rootOrder;
                    }
                    else if (rootOrder > 0)
                    {
                        return rootOrder;
                    }
                    else
                    {
                        int conventionOrder = string.CompareOrdinal(@this.ConventionName, objTemp.ConventionName);

                        if (conventionOrder < 0)
                        {
                            return conventionOrder;
                        }
                        else if (conventionOrder > 0)
                        {
                            return conventionOrder;
                        }
                        else
                        {
                            Microsoft.FSharp.Collections.FSharpList<string> fileNames = @this.FileNameList;
                            Microsoft.FSharp.Collections.FSharpList<string> otherFileNames = objTemp.FileNameList;
                            // comp is passed to the list comparison unchanged; a comparer that is
                            // not ordinal can order file names differently from the four string
                            // keys above.
                            return fileNames.CompareTo(otherFileNames, comp);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Combines all eight descriptor fields into one int, starting with the file-name list and
        /// ending with KeyName. Each step computes seed + fieldHash + (hash &lt;&lt; 6) + (hash
        /// &gt;&gt; 2) with the same fixed seed, so field order changes the result. For example,
        /// with hash = 4 before a step the mixed term is 256 + 1 = 257. Every field VendorsEqual
        /// checks is included, so descriptors it accepts get equal hashes, provided comp hashes
        /// lists consistently with its own equality.
        /// </summary>
        internal static int HashVendor(System.Collections.IEqualityComparer comp, Melronor.Export.PlcVendors.VendorDescriptor @this, Microsoft.FSharp.Core.Unit unitVar)
        {
            int hash = 0;
            // Because hash starts at 0, both shifted terms are zero in this first step, so the
            // result is just the seed plus the list hash taken through comp.
            hash = (-1640531527 + @this.FileNameList.GetHashCode(comp)) + ((hash << 6) + (hash >> 2));

            int conventionSeed = -1640531527;
            string text = @this.ConventionName;
            int conventionHash;
            // A null string contributes 0 instead of throwing, which fits string.Equals treating
            // two nulls as equal.
            if (text == null)
            {
                conventionHash = 0;
            }
            else
            {
                // String hashes come from the string's own GetHashCode, not from comp. On .NET
                // Core this is randomised per process, so these values differ between runs.
                conventionHash = text.GetHashCode();
            }
            // >> on an int is an arithmetic shift, so a negative running hash keeps its sign in
            // that term; for example, -8 >> 2 is -2.
            hash = (conventionSeed + conventionHash) + ((hash << 6) + (hash >> 2));

            int rootSeed = -1640531527;
            text = @this.RootPath;
            int rootHash;
            if (text == null)
            {
                rootHash = 0;
            }
            else
            {
                rootHash = text.GetHashCode();
            }
            hash = (rootSeed + rootHash) + ((hash << 6) + (hash >> 2));

            int suffixSeed = -1640531527;
            text = @this.ZipSuffixText;
            int suffixHash;
            if (text == null)
            {
                suffixHash = 0;
            }
            else
            {
                suffixHash = text.GetHashCode();
            }
            hash = (suffixSeed + suffixHash) + ((hash << 6) + (hash >> 2));

            int formatSeed = -1640531527;
            text = @this.ZipFormatName;
            int formatHash;
            if (text == null)
            {
                formatHash = 0;
            }
            else
            {
                formatHash = text.GetHashCode();
            }
            hash = (formatSeed + formatHash) + ((hash << 6) + (hash >> 2));

            int titleSeed = -1640531527;
            text = @this.TitleText;
            int titleHash;
            if (text == null)
            {
                titleHash = 0;
            }
            else
            {
                titleHash = text.GetHashCode();
            }
            hash = (titleSeed + titleHash) + ((hash << 6) + (hash >> 2));
            // Like the file-name list, the alias list is hashed through comp, which keeps it in
            // step with the comp-based list equality in VendorsEqual.
            hash = (-1640531527 + @this.AliasList.GetHashCode(comp)) + ((hash << 6) + (hash >> 2));

            int keySeed = -1640531527;
            text = @this.KeyName;
            int keyHash;
            if (text == null)
            {
                keyHash = 0;
            }
            else
            {
                keyHash = text.GetHashCode();
            }
            // KeyName is added after the last shift. Two descriptors that differ only in key
            // therefore differ in hash by exactly the difference of their key string hashes.
            hash = (keySeed + keyHash) + ((hash << 6) + (hash >> 2));
            return hash;
        }

        /// <summary>
        /// Returns true only when all eight fields match, checking KeyName first and FileNameList
        /// last; the first mismatch returns false without looking further. Strings use the static
        /// string.Equals, which is ordinal and accepts nulls, and both lists use Equals with the
        /// comp passed in.
        /// </summary>
        internal static bool VendorsEqual(Melronor.Export.PlcVendors.VendorDescriptor @this, Melronor.Export.PlcVendors.VendorDescriptor obj, System.Collections.IEqualityComparer comp, Microsoft.FSharp.Core.Unit unitVar)
        {
            if (string.Equals(@this.KeyName, obj.KeyName))
            {
                Microsoft.FSharp.Collections.FSharpList<string> mine = @this.AliasList;
                Microsoft.FSharp.Collections.FSharpList<string> theirs = obj.AliasList;
                // The alias lists are checked right after the key, so a mismatch here skips the
                // six remaining checks.
                if (mine.Equals(theirs, comp))
                {
                    if (string.Equals(@this.TitleText, obj.TitleText))
                    {
                        if (string.Equals(@this.ZipFormatName, obj.ZipFormatName))
                        {
                            if (string.Equals(@this.ZipSuffixText, obj.ZipSuffixText))
                            {
                                if (string.Equals(@this.RootPath, obj.RootPath))
                                {
                                    if (string.Equals(@this.ConventionName, obj.ConventionName))
                                    {
                                        // mine and theirs are reused for the file-name lists. Once
                                        // every earlier field has matched, this comparison alone
                                        // decides the result.
                                        mine = @this.FileNameList;
                                        theirs = obj.FileNameList;
                                        return mine.Equals(theirs, comp);
                                    }
                                    else
                                    {
                                        return false;
                                    }
                                }
                                else
                                {
                                    return false;
                                }
                            }
                            else
                            {
                                return false;
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Orders options by XgiCpuModelName, IP address text, XGT port, iQ-R CPU model and finally
        /// TargetProfileName, then TiaVersionText last, so options that differ only in TIA
        /// version do not compare as 0.
        /// </summary>
        internal static int CompareOptionsGeneric(Melronor.Export.PlcVendors.PlcVendorOptions @this, Melronor.Export.PlcVendors.PlcVendorOptions obj, Microsoft.FSharp.Core.Unit unitVar)
        {
            int cpuOrder;
            cpuOrder = string.CompareOrdinal(@this.XgiCpuModelName, obj.XgiCpuModelName);

            if (cpuOrder < 0)
            {
                return cpuOrder;
            }
            else if (cpuOrder > 0)
            {
                return cpuOrder;
            }
            else
            {
                int ipOrder = string.CompareOrdinal(@this.XgiEthernetIpAddress, obj.XgiEthernetIpAddress);

                if (ipOrder < 0)
                {
                    return ipOrder;
                }
                else if (ipOrder > 0)
                {
                    return ipOrder;
                }
                else
                {
                    int portOrder;
                    int port = @this.XgiXgtPortNumber;
                    int otherPort = obj.XgiXgtPortNumber;
                    // Yields -1, 0 or 1 from two comparisons; port - otherPort could overflow when
                    // the ints are far apart. For example, 502 against 2004 gives 0 - 1 = -1.
                    portOrder = (port > otherPort ? 1 : 0) - (port < otherPort ? 1 : 0);

                    if (portOrder < 0)
                    {
                        return portOrder;
                    }
                    else if (portOrder > 0)
                    {
                        return portOrder;
                    }
                    else
                    {
                        int iqrOrder = string.CompareOrdinal(@this.IqrCpuModelName, obj.IqrCpuModelName);

                        if (iqrOrder < 0)
                        {
                            return iqrOrder;
                        }
                        else if (iqrOrder > 0)
                        {
                            return iqrOrder;
                        }
                        else
                        {
                            int profileOrder = string.CompareOrdinal(@this.TargetProfileName, obj.TargetProfileName);
                            // A result of 0 here means all six fields matched under ordinal string
                            // comparison and integer order.
                            return profileOrder != 0 ? profileOrder : string.CompareOrdinal(@this.TiaVersionText, obj.TiaVersionText);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same body and key order as CompareOptionsGeneric. Neither method takes a comparer, so
        /// both use ordinal strings and plain integer order for the port.
        /// </summary>
        internal static int CompareOptions(Melronor.Export.PlcVendors.PlcVendorOptions @this, Melronor.Export.PlcVendors.PlcVendorOptions objTemp, Microsoft.FSharp.Core.Unit unitVar)
        {
            int cpuOrder = string.CompareOrdinal(@this.XgiCpuModelName, objTemp.XgiCpuModelName);

            if (cpuOrder < 0)
            {
                return cpuOrder;
            }
            else if (cpuOrder > 0)
            {
                return cpuOrder;
            }
            else
            {
                int ipOrder = string.CompareOrdinal(@this.XgiEthernetIpAddress, objTemp.XgiEthernetIpAddress);

                if (ipOrder < 0)
                {
                    return ipOrder;
                }
                else if (ipOrder > 0)
                {
                    return ipOrder;
                }
                else
                {
                    int portOrder;
                    int port = @this.XgiXgtPortNumber;
                    int otherPort = objTemp.XgiXgtPortNumber;
                    portOrder = (port > otherPort ? 1 : 0) - (port < otherPort ? 1 : 0);

                    if (portOrder < 0)
                    {
                        return portOrder;
                    }
                    else if (portOrder > 0)
                    {
                        return portOrder;
                    }
                    else
                    {
                        int iqrOrder = string.CompareOrdinal(@this.IqrCpuModelName, objTemp.IqrCpuModelName);

                        if (iqrOrder < 0)
                        {
                            return iqrOrder;
                        }
                        else if (iqrOrder > 0)
                        {
                            return iqrOrder;
                        }
                        else
                        {
                            int profileOrder = string.CompareOrdinal(@this.TargetProfileName, objTemp.TargetProfileName);
                            return profileOrder != 0 ? profileOrder : string.CompareOrdinal(@this.TiaVersionText, objTemp.TiaVersionText);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Folds the six fields that CompareOptions orders by into one int, from TargetProfileName
        /// through TiaVersionText, using the same seed-plus-shift step as HashVendor. Options that
        /// compare as 0 have equal fields and therefore get equal hashes.
        /// </summary>
        internal static int HashOptions(Melronor.Export.PlcVendors.PlcVendorOptions @this, Microsoft.FSharp.Core.Unit unitVar)
        {
            int hash = 0;

            int profileSeed = -1640531527;
            string text = @this.TargetProfileName;
            int profileHash;
            if (text == null)
            {
                profileHash = 0;
            }
            else
            {
                profileHash = text.GetHashCode();
            }
            // Starting from 0, this step leaves the seed plus the profile name's hash, or the seed
            // alone when the name is null.
            hash = (profileSeed + profileHash) + ((hash << 6) + (hash >> 2));

            int iqrSeed = -1640531527;
            text = @this.IqrCpuModelName;
            int iqrHash;
            if (text == null)
            {
                iqrHash = 0;
            }
            else
            {
                iqrHash = text.GetHashCode();
            }
            hash = (iqrSeed + iqrHash) + ((hash << 6) + (hash >> 2));
            // The port enters as its own int value, not as a hash. For port 2004, this step adds
            // seed + 2004 to the mixed previous hash.
            hash = (-1640531527 + @this.XgiXgtPortNumber) + ((hash << 6) + (hash >> 2));

            int ipSeed = -1640531527;
            text = @this.XgiEthernetIpAddress;
            int ipHash;
            if (text == null)
            {
                ipHash = 0;
            }
            else
            {
                ipHash = text.GetHashCode();
            }
            hash = (ipSeed + ipHash) + ((hash << 6) + (hash >> 2));

            int cpuSeed = -1640531527;
            text = @this.XgiCpuModelName;
            int cpuHash;
            if (text == null)
            {
                cpuHash = 0;
            }
            else
            {
                cpuHash = text.GetHashCode();
            }
            hash = (cpuSeed + cpuHash) + ((hash << 6) + (hash >> 2));

            int tiaSeed = -1640531527;
            text = @this.TiaVersionText;
            int tiaHash;
            if (text == null)
            {
                tiaHash = 0;
            }
            else
            {
                tiaHash = text.GetHashCode();
            }
            // TiaVersionText is added after the final shift. Options that differ only in TIA
            // version therefore differ in hash by the difference of their version string hashes,
            // and they hash equal only if those string hashes are equal.
            hash = (tiaSeed + tiaHash) + ((hash << 6) + (hash >> 2));
            return hash;
        }
    }
}
