using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.Abstractions;

public static partial class DwgR2018Writer
{
    /// <summary>
    /// Writes the document as an AutoCAD 2018 (AC1032) DWG file: handles are taken from one seed,
    /// the objects are built, the sections of fl.aop are written as data pages, followed by the
    /// section map, the section page map and a copy of the encrypted file header.
    /// </summary>
    public static byte[] fromDxfDocument(DxfDocument doc)
    {
        FSharpRef<ulong> nextSeed = new FSharpRef<ulong>(1UL);
        ulong hBlockCtrl = nextSeed.contents++, hLayerCtrl = nextSeed.contents++, hStyleCtrl = nextSeed.contents++;
        ulong hLTypeCtrl = nextSeed.contents++, hViewCtrl = nextSeed.contents++, hUcsCtrl = nextSeed.contents++;
        ulong hVPortCtrl = nextSeed.contents++, hAppIdCtrl = nextSeed.contents++, hDimStyleCtrl = nextSeed.contents++;
        var ltypeHandles = new Dictionary<string, ulong>();
        foreach (var lt in AddressParsing.DxfWriterHelpers.LinetypeDefinitions) ltypeHandles[lt.Item1] = nextSeed.contents++;

        // A drawing without paper layouts still gets one empty A3 layout, as in the DXF output.
        var paperLayouts = doc.InternalPaperLayouts;
        if (paperLayouts.IsEmpty)
        {
            var a3 = new DxfSheetSpec(420.0, 297.0, "", "", "", "", "", "", "", "", "", "", "", "");
            paperLayouts = FSharpList<Tuple<DxfPaperLayoutSpec, FSharpList<DxfInternal.Entity>>>.Cons(new Tuple<DxfPaperLayoutSpec, FSharpList<DxfInternal.Entity>>(new DxfPaperLayoutSpec("Layout1", 1, a3, -1.0, "mm", FSharpList<DxfViewportSpec>.Empty), FSharpList<DxfInternal.Entity>.Empty), FSharpList<Tuple<DxfPaperLayoutSpec, FSharpList<DxfInternal.Entity>>>.Empty);
        }
        var dimBlocks = doc.InternalDimensionBlocks;

        // The layer table holds the DXF table layers and every further layer an entity names.
        var layerList = new List<DxfLayer>();
        var layerMap = new Dictionary<string, DxfLayer>();
        foreach (var lay in doc.tableLayers()) AddLayerIfAbsent(layerList, layerMap, lay);
        foreach (var ent in doc.InternalEntities) AddLayerForEntity(layerList, layerMap, ent);
        foreach (var paper in paperLayouts) foreach (var ent in paper.Item2) AddLayerForEntity(layerList, layerMap, ent);
        foreach (var dim in dimBlocks) foreach (var ent in dim.Item2) AddLayerForEntity(layerList, layerMap, ent);
        var layerHandles = new Dictionary<string, ulong>();
        foreach (var lay in layerList) layerHandles[lay.layerName] = nextSeed.contents++;

        ulong hStyleStandard = nextSeed.contents++, hStyleMelronor = nextSeed.contents++, hVPortActive = nextSeed.contents++;
        ulong hAppIdAcad = nextSeed.contents++, hDimStyleStandard = nextSeed.contents++, hRootDict = nextSeed.contents++;
        ulong hDictGroup = nextSeed.contents++, hDictLayout = nextSeed.contents++, hDictMLineStyle = nextSeed.contents++;
        ulong hDictPlotSettings = nextSeed.contents++, hDictColor = nextSeed.contents++, hMLineStyleStd = nextSeed.contents++;
        ulong hModelRecord = nextSeed.contents++, hModelBegin = nextSeed.contents++, hModelEnd = nextSeed.contents++, hLayoutModel = nextSeed.contents++;

        var paperBlocks = ListModule.MapIndexed(new PaperBlockFactory(nextSeed), paperLayouts);
        var symbolBlocks = ListModule.Map(new SymbolBlockFactory(nextSeed), AddressParsing.DxfWriterHelpers.SymbolLibrary);
        var namedBlocks = ListModule.Map(new NamedBlockFactory(nextSeed), dimBlocks);
        var blockRecordLookup = new Dictionary<string, ulong>();
        foreach (var blk in ListModule.Append(symbolBlocks, namedBlocks)) blockRecordLookup[blk.Item1] = blk.Item4;

        // Every entity is numbered before any object is written, so the insert lists are complete.
        var insertRefsByBlock = new Dictionary<string, List<ulong>>();
        var modelEntitiesWithHandles = MapEntitiesWithHandles(insertRefsByBlock, nextSeed, doc.InternalEntities);
        var symbolBlocksWithHandles = ListModule.Map(new SymbolBlockEntitiesMapper(nextSeed, insertRefsByBlock), symbolBlocks);
        var dimBlocksWithHandles = ListModule.Map(new DimBlockEntitiesMapper(nextSeed, insertRefsByBlock), namedBlocks);
        var paperBlocksWithHandles = ListModule.Map(new PaperBlockViewportMapper(nextSeed, insertRefsByBlock), paperBlocks);
        ulong hPaperPrimaryRecord = paperBlocksWithHandles.Head.Item2;
        ulong finalHandSeed = nextSeed.contents;

        // modelExtents gives minX, minY, maxX, maxY.
        var ext = doc.modelExtents();
        var handleOffsets = new Dictionary<ulong, long>();
        var sections = new Dictionary<string, MemoryStream>();
        sections["AcDb:AcDbObjects"] = BuildObjectsSection(doc, layerList, hBlockCtrl, hLayerCtrl, hStyleCtrl, hLTypeCtrl, hViewCtrl, hUcsCtrl, hVPortCtrl, hAppIdCtrl, hDimStyleCtrl, ltypeHandles, layerHandles, hStyleStandard, hStyleMelronor, "malgun.ttf", hVPortActive, hAppIdAcad, hDimStyleStandard, hRootDict, hDictGroup, hDictLayout, hDictMLineStyle, hDictPlotSettings, hDictColor, hMLineStyleStd, hModelRecord, hModelBegin, hModelEnd, hLayoutModel, hPaperPrimaryRecord, blockRecordLookup, insertRefsByBlock, modelEntitiesWithHandles, symbolBlocksWithHandles, dimBlocksWithHandles, paperBlocksWithHandles, ext.Item2, ext.Item1, ext.Item4, ext.Item3, handleOffsets, null);
        sections["AcDb:Header"] = WriteHeaderSection(doc, hBlockCtrl, hLayerCtrl, hStyleCtrl, hLTypeCtrl, hViewCtrl, hUcsCtrl, hVPortCtrl, hAppIdCtrl, hDimStyleCtrl, ltypeHandles, layerHandles, hStyleMelronor, hDimStyleStandard, hRootDict, hDictGroup, hDictLayout, hDictMLineStyle, hDictPlotSettings, hDictColor, hMLineStyleStd, hModelRecord, hPaperPrimaryRecord, finalHandSeed, ext.Item2, ext.Item1, ext.Item4, ext.Item3, null);
        sections["AcDb:AuxHeader"] = WriteFileHeaderData(finalHandSeed, null);
        sections["AcDb:Classes"] = WriteClassesSection(paperBlocksWithHandles, null);
        sections["AcDb:Handles"] = BuildHandleMapSection(handleOffsets, null);
        sections["AcDb:RevHistory"] = WriteZeroedRecords(null);
        sections["AcDb:SummaryInfo"] = WriteSummaryInfoSection(null);
        sections["AcDb:Preview"] = WritePreviewSection(null);
        sections["AcDb:AppInfo"] = WriteAppInfoSection(null);

        // The first 0x100 bytes (version, addresses, encrypted file header) are filled in last.
        MemoryStream fileStream = new MemoryStream();
        fileStream.Write(new byte[0x100], 0, 0x100);
        var descriptors = new List<DwgAc1032Internal.SectionDescriptor>();
        var descriptorByName = new Dictionary<string, DwgAc1032Internal.SectionDescriptor>();
        var localPages = new List<DwgAc1032Internal.LocalSectionPage>();
        foreach (string name in AddressParsing.fl.aop)
        {
            // Summary, preview and application info are stored uncompressed in small pages.
            int pageSize = name == "AcDb:SummaryInfo" ? 0x100 : name == "AcDb:Preview" ? 0x400 : name == "AcDb:AppInfo" ? 0x300 : 0x7400;
            WriteSectionPages(fileStream, descriptors, descriptorByName, localPages, name, sections[name], pageSize == 0x7400, pageSize);
        }

        // Section map: five header words, then per section its 96-byte description and its pages.
        MemoryStream sectionMap = new MemoryStream();
        foreach (int v in new[] { descriptors.Count, 2, 0x7400, 0, descriptors.Count }) sectionMap.Write(BitConverter.GetBytes(v), 0, 4);
        foreach (var d in descriptors)
        {
            sectionMap.Write(BitConverter.GetBytes(d.CompressedSize), 0, 8);
            foreach (int v in new[] { d.PageCount, (int)d.DecompressedSize, 0, d.CompressedCode, d.SectionId, 0 }) sectionMap.Write(BitConverter.GetBytes(v), 0, 4);
            byte[] nameBytes = new byte[64];
            Encoding.ASCII.GetBytes(d.Name, 0, d.Name.Length, nameBytes, 0);
            sectionMap.Write(nameBytes, 0, 64);
            foreach (var page in d.Pages) PageStreamWriterFactory.Default.Invoke(page).Invoke(sectionMap);
        }
        int sectionMapId = localPages.Count + 1;
        int pageMapId = localPages.Count + 2;
        PadToPageBoundary(fileStream, null);
        long sectionMapAddr = fileStream.Position;
        byte[] sectionMapPage = SystemPage(0x4163003B, sectionMap.ToArray());
        fileStream.Write(sectionMapPage, 0, sectionMapPage.Length);

        // The page map lists every page in file order with its size, itself included last; its
        // own size is found by writing it until the size stops changing.
        PadToPageBoundary(fileStream, null);
        long pageMapAddr = fileStream.Position;
        byte[] pageMapPage = new byte[0];
        int pageMapSize;
        do
        {
            pageMapSize = pageMapPage.Length;
            MemoryStream pageMap = new MemoryStream();
            foreach (var page in localPages)
            {
                pageMap.Write(BitConverter.GetBytes(page.PageNumber), 0, 4);
                pageMap.Write(BitConverter.GetBytes((int)page.Size), 0, 4);
            }
            foreach (int v in new[] { sectionMapId, sectionMapPage.Length, pageMapId, pageMapSize }) pageMap.Write(BitConverter.GetBytes(v), 0, 4);
            pageMapPage = SystemPage(0x41630E3B, pageMap.ToArray());
        }
        while (pageMapPage.Length != pageMapSize);
        fileStream.Write(pageMapPage, 0, pageMapPage.Length);
        long secondHeaderAddr = fileStream.Position;

        // The file header data at 0x80, masked with the magic sequence; its CRC32 is taken with
        // the CRC field zero. The same masked bytes close the file as the second header.
        MemoryStream fh = new MemoryStream();
        fh.Write(Encoding.ASCII.GetBytes("AcFssFcAJMB\0"), 0, 12);
        foreach (int v in new[] { 0, 0x6C, 4, 0, 0, 0, 1, pageMapId }) fh.Write(BitConverter.GetBytes(v), 0, 4);
        fh.Write(BitConverter.GetBytes(secondHeaderAddr - 0x100), 0, 8);
        fh.Write(BitConverter.GetBytes(secondHeaderAddr), 0, 8);
        foreach (int v in new[] { 0, pageMapId, 0x20, 0x80, 0x40, pageMapId }) fh.Write(BitConverter.GetBytes(v), 0, 4);
        fh.Write(BitConverter.GetBytes(pageMapAddr - 0x100), 0, 8);
        foreach (int v in new[] { sectionMapId, pageMapId, 0, 0 }) fh.Write(BitConverter.GetBytes(v), 0, 4);
        byte[] fileHeader = fh.ToArray();
        Buffer.BlockCopy(BitConverter.GetBytes(DwgAc1032Internal.computeCrc32(0U, fileHeader, 0, fileHeader.Length)), 0, fileHeader, 104, 4);
        for (int i = 0; i < fileHeader.Length; i++) fileHeader[i] ^= DwgAc1032Internal.magicSequence[i];
        fileStream.Write(fileHeader, 0, fileHeader.Length);

        // Version, release bytes, preview address, code page 30 and the summary/app info addresses
        // (each the page's address past its 32-byte header).
        byte[] bytes = fileStream.ToArray();
        Encoding.ASCII.GetBytes("AC1032", 0, 6, bytes, 0);
        bytes[0x0C] = 3;
        Buffer.BlockCopy(BitConverter.GetBytes((int)descriptorByName["AcDb:Preview"].Pages[0].Seeker + 0x20), 0, bytes, 0x0D, 4);
        bytes[0x11] = (byte)DwgAc1032Internal.acadVersionCode;
        bytes[0x12] = (byte)DwgAc1032Internal.acadMaintenanceVer;
        Buffer.BlockCopy(BitConverter.GetBytes((short)30), 0, bytes, 0x13, 2);
        Buffer.BlockCopy(BitConverter.GetBytes((int)descriptorByName["AcDb:SummaryInfo"].Pages[0].Seeker + 0x20), 0, bytes, 0x20, 4);
        Buffer.BlockCopy(BitConverter.GetBytes(0x80), 0, bytes, 0x28, 4);
        Buffer.BlockCopy(BitConverter.GetBytes((int)descriptorByName["AcDb:AppInfo"].Pages[0].Seeker + 0x20), 0, bytes, 0x2C, 4);
        Buffer.BlockCopy(fileHeader, 0, bytes, 0x80, fileHeader.Length);
        return bytes;
    }

    /// <summary>
    /// A system page (section map or page map): type, data size, stored size, compression 2 and an
    /// Adler32 over the header (checksum field zero) continued over the LZ77 data.
    /// </summary>
    internal static byte[] SystemPage(int pageType, byte[] data)
    {
        MemoryStream compressed = new MemoryStream();
        CompressLz77(data, 0, data.Length, compressed);
        byte[] stored = compressed.ToArray();
        byte[] header = new byte[20];
        int[] words = { pageType, data.Length, stored.Length, 2 };
        for (int i = 0; i < words.Length; i++) Buffer.BlockCopy(BitConverter.GetBytes(words[i]), 0, header, i * 4, 4);
        uint checksum = DwgAc1032Internal.computeAdler32(DwgAc1032Internal.computeAdler32(0U, header, 0, 20), stored, 0, stored.Length);
        Buffer.BlockCopy(BitConverter.GetBytes(checksum), 0, header, 16, 4);
        byte[] page = new byte[20 + stored.Length];
        Buffer.BlockCopy(header, 0, page, 0, 20);
        Buffer.BlockCopy(stored, 0, page, 20, stored.Length);
        return page;
    }
}
