/*
 * Builds the binary sections of an AC1032 drawing file from a DxfDocument: header variables,
 * classes, summary, preview and app info blocks, the objects section, the handle map, and the
 * paged section layout that may be LZ77-compressed. Handles come from one shared FSharpRef<ulong>
 * counter, which the factory classes at the end advance in call order. EntityHandleAssigner also
 * fills insertRefsByBlock, so every handle and insert reference must be assigned before
 * BuildObjectsSection runs. Each object is staged in a DwgMergedWriter and closed by akp, which
 * records its position in handleOffsets, so BuildHandleMapSection must run after the objects are
 * written. WriteSectionPages and alo then cut each finished section stream into pages, each with a
 * masked header and checksums.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Microsoft.FSharp.Core;
using Microsoft.FSharp.Collections;

namespace Melronor.Export.Abstractions;

public static partial class DwgR2018Writer
{
    /// <summary>
    /// Adds a layer only when its name is new. layerMap answers the lookup and layerList keeps
    /// first-seen order, which BuildObjectsSection later uses for both the layer control list and
    /// the layer objects. Both collections must be updated together, as here, or the control list
    /// and the handle lookups drift apart.
    /// </summary>
    internal static void AddLayerIfAbsent(List<DxfLayer> layerList, Dictionary<string, DxfLayer> layerMap, DxfLayer lay)
    {
        // The first layer registered under a name wins. A later DxfLayer with the same name but
        // another colour, line type or weight is ignored without notice.
        if (layerMap.ContainsKey(lay.layerName)) return;
        layerMap[lay.layerName] = lay;
        layerList.Add(lay);
    }

    /// <summary>
    /// Makes sure the layer an entity refers to exists. An unknown name gets a default layer with
    /// colour index 7, line type "Continuous" and weight 0.25. For example, an ECircle on "Holes"
    /// adds DxfLayer("Holes", 7, "Continuous", 0.25), unless "Holes" was registered earlier with
    /// its own settings.
    /// </summary>
    internal static void AddLayerForEntity(List<DxfLayer> layerList, Dictionary<string, DxfLayer> layerMap, DxfInternal.Entity ent)
    {
        // The pattern match resolves which layer an entity would use. Attribute definitions always
        // go to "0", and dimensions use their dimLayer value as the layer name. Any case not
        // listed is cast to ELine, which throws InvalidCastException for any other type.
        var name = ent switch
        {
            DxfInternal.Entity.EPolyline z => z._layer,
            DxfInternal.Entity.ECircle z => z._layer,
            DxfInternal.Entity.ArcEntity z => z._layer,
            DxfInternal.Entity.EText z => z._layer,
            DxfInternal.Entity.EMText z => z._layer,
            DxfInternal.Entity.ESolid z => z._layer,
            DxfInternal.Entity.AttDefEntity => "0",
            DxfInternal.Entity.EDimension z => z.item.dimLayer,
            DxfInternal.Entity.EInsert z => z.item.LayerName,
            _ => ((DxfInternal.Entity.ELine)ent)._layer
        };
        // Checking here as well as inside AddLayerIfAbsent avoids building a throwaway DxfLayer
        // for a name that is already present.
        if (layerMap.ContainsKey(name)) return;
        AddLayerIfAbsent(layerList, layerMap, new DxfLayer(name, 7, "Continuous", 0.25));
    }

    /// <summary>
    /// A null name is read as "Continuous", and any name without a handle falls back to the
    /// "Continuous" handle, so a "DASHED" missing from ltypeHandles yields Continuous. If
    /// "Continuous" itself is missing, the indexer throws KeyNotFoundException.
    /// </summary>
    internal static ulong ResolveLineTypeHandle(Dictionary<string, ulong> ltypeHandles, string name)
    {
        return ltypeHandles.TryGetValue(name ?? "Continuous", out var h) ? h : ltypeHandles["Continuous"];
    }

    /// <summary>
    /// Layers follow the same fallback rule: a null or unknown name resolves to the handle of layer
    /// "0". The dictionary must hold "0", or the indexer throws.
    /// </summary>
    internal static ulong ResolveLayerHandle(Dictionary<string, ulong> layerHandles, string name)
    {
        return layerHandles.TryGetValue(name ?? "0", out var h) ? h : layerHandles["0"];
    }

    /// <summary>
    /// ListModule.Map walks the list in order, so entities take their handles from nextSeed in list
    /// order, and the counter ends past the last one. Inserts are also appended to
    /// insertRefsByBlock as a side effect. Calling this twice on the same list would allocate a
    /// second, different set of handles and register every insert twice.
    /// </summary>
    internal static FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>> MapEntitiesWithHandles(Dictionary<string, List<ulong>> insertRefsByBlock, FSharpRef<ulong> nextSeed, FSharpList<DxfInternal.Entity> ents)
    {
        return ListModule.Map(new EntityHandleAssigner(insertRefsByBlock, nextSeed), ents);
    }

    /// <summary>
    /// Writes the header variables as one fixed sequence of bit-coded values. Only
    /// doc.dimensionScale, the extents, the handle seed and the object handles vary between calls.
    /// No field carries a tag or a length, so adding, removing or reordering any write shifts every
    /// field after it. main, text and handles are separate streams of the merged writer, and each
    /// value must stay in the stream it goes to now.
    /// </summary>
    internal static MemoryStream WriteHeaderSection(DxfDocument doc, ulong hBlockCtrl, ulong hLayerCtrl, ulong hStyleCtrl, ulong hLTypeCtrl, ulong hViewCtrl, ulong hUcsCtrl, ulong hVPortCtrl, ulong hAppIdCtrl, ulong hDimStyleCtrl, Dictionary<string, ulong> ltypeHandles, Dictionary<string, ulong> layerHandles, ulong hStyleMelronor, ulong hDimStyleStandard, ulong hRootDict, ulong hDictGroup, ulong hDictLayout, ulong hDictMLineStyle, ulong hDictPlotSettings, ulong hDictColor, ulong hMLineStyleStd, ulong hModelRecord, ulong hPaperPrimaryRecord, ulong finalHandSeed, double extMinY, double extMinX, double extMaxY, double extMaxX, Unit unitVar0)
    {
        DwgAc1032Internal.DwgMergedWriter str = new DwgAc1032Internal.DwgMergedWriter();
        str.SavePositionForSize();

        str.main.WriteBitLongLong(0L);
        str.main.WriteBitDouble(412148564080.0);
        str.main.WriteBitDouble(1.0);
        str.main.WriteBitDouble(1.0);
        str.main.WriteBitDouble(1.0);

        string tM = "m";
        str.text.WriteVariableText(tM);
        str.text.WriteVariableText("");
        str.text.WriteVariableText("");
        str.text.WriteVariableText("");

        str.main.WriteBitLong(24);
        str.main.WriteBitLong(0);
        // This run of 17 single-bit flags, and the four on the next line, is counted rather than
        // named. Each WriteBit is one field, so change a flag by flipping its argument, never by
        // adding or dropping a call.
        str.main.WriteBit(true); str.main.WriteBit(true); str.main.WriteBit(false); str.main.WriteBit(false); str.main.WriteBit(true); str.main.WriteBit(true); str.main.WriteBit(false); str.main.WriteBit(false);
        str.main.WriteBit(false); str.main.WriteBit(false); str.main.WriteBit(true); str.main.WriteBit(false); str.main.WriteBit(false); str.main.WriteBit(false); str.main.WriteBit(false); str.main.WriteBit(true); str.main.WriteBit(true);

        str.main.WriteBit(false); str.main.WriteBit(true); str.main.WriteBit(false); str.main.WriteBit(false);

        str.main.WriteBitShort(1);
        str.main.WriteBitShort(3020);
        str.main.WriteBitShort(2); str.main.WriteBitShort(2); str.main.WriteBitShort(0); str.main.WriteBitShort(0);
        str.main.WriteBitShort(1); str.main.WriteBitShort(0);
        str.main.WriteBitLong(0); str.main.WriteBitLong(0); str.main.WriteBitLong(0);
        // The loop runs for i = 1 to 5 and writes five zero shorts. Every loop in this method uses
        // the same 1-based bounds, so "i < 6" means five writes, "i < 7" six and "i < 5" four.
        for (int i = 1; i < 6; i++) str.main.WriteBitShort(0);

        str.main.WriteBitShort(8);
        str.main.WriteBitShort(6);
        str.main.WriteBitShort(6); str.main.WriteBitShort(6); str.main.WriteBitShort(6); str.main.WriteBitShort(6); str.main.WriteBitShort(6); str.main.WriteBitShort(6);
        str.main.WriteBitShort(3);
        str.main.WriteBitShort(70);
        str.main.WriteBitShort(0);
        str.main.WriteBitShort(64);
        str.main.WriteBitShort(4);
        str.main.WriteBitShort(0);
        str.main.WriteBitShort(50);

        str.main.WriteBitDouble(1.0);
        str.main.WriteBitDouble(2.5);
        str.main.WriteBitDouble(1.0);
        str.main.WriteBitDouble(1.0);
        str.main.WriteBitDouble(0.0); str.main.WriteBitDouble(0.0); str.main.WriteBitDouble(0.0);
        str.main.WriteBitDouble(0.0); str.main.WriteBitDouble(0.0);
        for (int i = 1; i < 6; i++) str.main.WriteBitDouble(0.0);
        str.main.WriteBitDouble(0.0); str.main.WriteBitDouble(0.0); str.main.WriteBitDouble(0.0); str.main.WriteBitDouble(0.0);
        str.main.WriteBitDouble(0.5);
        str.main.WriteBitDouble(20.0);
        str.main.WriteBitDouble(1.0);

        string tDot = ".";
        str.text.WriteVariableText(tDot);

        // Both dates come from the shared fixedTimestampUtc rather than the clock, so the written
        // dates do not depend on when the export runs.
        str.main.WriteDateTime(DwgAc1032Internal.fixedTimestampUtc);
        str.main.WriteDateTime(DwgAc1032Internal.fixedTimestampUtc);
        str.main.WriteBitLong(0); str.main.WriteBitLong(0); str.main.WriteBitLong(0);
        str.main.WriteBitLong(0); str.main.WriteBitLong(0); str.main.WriteBitLong(0); str.main.WriteBitLong(0);
        str.main.WriteCmColorIndex(256);

        // The handle seed goes into the main stream with code 0, unlike the references after it,
        // which go to the handle stream. WriteFileHeaderData writes the same value, so both
        // methods must receive the same number.
        str.main.HandleReference(0, finalHandSeed);
        // These six references are, in order: layer "0", hStyleMelronor, the "ByLayer" line type,
        // a null handle, hDimStyleStandard and hMLineStyleStd. Layer and line type go through the
        // resolvers, so a missing "ByLayer" entry becomes the Continuous handle instead of
        // throwing.
        str.handles.HandleReference(5, ResolveLayerHandle(layerHandles, "0"));
        str.handles.HandleReference(5, hStyleMelronor);
        str.handles.HandleReference(5, ResolveLineTypeHandle(ltypeHandles, "ByLayer"));
        str.handles.HandleReference(5, 0UL);
        str.handles.HandleReference(5, hDimStyleStandard);
        str.handles.HandleReference(5, hMLineStyleStd);

        str.main.WriteBitDouble(0.0);
        str.main.Write3BitDouble(0.0, 0.0, 0.0);
        str.main.Write3BitDouble(0.0, 0.0, 0.0);
        // These fixed 420 by 297 values are the same size that the model layout gets in
        // BuildObjectsSection, and the size that WriteLayoutObject pairs with its A3 plot settings
        // name.
        str.main.Write3BitDouble(420.0, 297.0, 0.0);
        str.main.WriteRawDouble(0.0); str.main.WriteRawDouble(0.0);
        str.main.WriteRawDouble(420.0); str.main.WriteRawDouble(297.0);
        str.main.WriteBitDouble(0.0);
        str.main.Write3BitDouble(0.0, 0.0, 0.0);
        str.main.Write3BitDouble(1.0, 0.0, 0.0);
        str.main.Write3BitDouble(0.0, 1.0, 0.0);
        str.handles.HandleReference(5, 0UL); str.handles.HandleReference(5, 0UL);
        str.main.WriteBitShort(0);
        str.handles.HandleReference(5, 0UL);
        for (int i = 1; i < 7; i++) str.main.Write3BitDouble(0.0, 0.0, 0.0);
        str.main.Write3BitDouble(0.0, 0.0, 0.0);
        // The caller's extents are written unchanged here. The raw doubles on the next two lines
        // widen them to include the fixed 0..420 by 0..297 area. For example, extMinX -10, extMinY
        // 5, extMaxX 300 and extMaxY 400 give -10, 0, 420 and 400.
        str.main.Write3BitDouble(extMinX, extMinY, 0.0);
        str.main.Write3BitDouble(extMaxX, extMaxY, 0.0);
        str.main.WriteRawDouble(Math.Min(0.0, extMinX)); str.main.WriteRawDouble(Math.Min(0.0, extMinY));
        str.main.WriteRawDouble(Math.Max(420.0, extMaxX)); str.main.WriteRawDouble(Math.Max(297.0, extMaxY));

        str.main.WriteBitDouble(0.0);
        str.main.Write3BitDouble(0.0, 0.0, 0.0);
        str.main.Write3BitDouble(1.0, 0.0, 0.0);
        str.main.Write3BitDouble(0.0, 1.0, 0.0);
        str.handles.HandleReference(5, 0UL); str.handles.HandleReference(5, 0UL);
        str.main.WriteBitShort(0);
        str.handles.HandleReference(5, 0UL);
        for (int i = 1; i < 7; i++) str.main.Write3BitDouble(0.0, 0.0, 0.0);

        string tEmpty = "";
        str.text.WriteVariableText(tEmpty); str.text.WriteVariableText(tEmpty);
        // doc.dimensionScale opens a block of dimension settings that BuildObjectsSection writes
        // again, value for value, into the STANDARD dimension style object. A change to one copy
        // needs the same change in the other.
        str.main.WriteBitDouble(doc.dimensionScale);
        str.main.WriteBitDouble(2.5);
        str.main.WriteBitDouble(1.0);
        str.main.WriteBitDouble(6.0);
        str.main.WriteBitDouble(1.2);
        str.main.WriteBitDouble(0.0); str.main.WriteBitDouble(0.0); str.main.WriteBitDouble(0.0); str.main.WriteBitDouble(0.0);
        str.main.WriteBitDouble(1.0);
        // PI / 4 is 45 degrees in radians, about 0.7854.
        str.main.WriteBitDouble(Math.PI / 4.0);
        str.main.WriteBitShort(0); str.main.WriteCmColorIndex(0);
        str.main.WriteBit(false); str.main.WriteBit(false); str.main.WriteBit(false); str.main.WriteBit(false); str.main.WriteBit(false); str.main.WriteBit(false);
        str.main.WriteBitShort(1); str.main.WriteBitShort(8); str.main.WriteBitShort(0); str.main.WriteBitShort(0);
        str.main.WriteBitDouble(2.5); str.main.WriteBitDouble(2.5); str.main.WriteBitDouble(0.0); str.main.WriteBitDouble(25.4);
        str.main.WriteBitDouble(1.0); str.main.WriteBitDouble(0.0); str.main.WriteBitDouble(1.0);
        str.main.WriteBitDouble(0.8); str.main.WriteBitDouble(0.0);
        str.main.WriteBit(false);
        str.main.WriteBitShort(2);
        str.main.WriteBit(false); str.main.WriteBit(false); str.main.WriteBit(false); str.main.WriteBit(false);
        str.main.WriteCmColorIndex(0); str.main.WriteCmColorIndex(0); str.main.WriteCmColorIndex(0);
        str.main.WriteBitShort(0); str.main.WriteBitShort(2); str.main.WriteBitShort(2); str.main.WriteBitShort(2); str.main.WriteBitShort(2); str.main.WriteBitShort(0); str.main.WriteBitShort(0); str.main.WriteBitShort(2); str.main.WriteBitShort((short)46); str.main.WriteBitShort(0); str.main.WriteBitShort(0);
        str.main.WriteBit(false); str.main.WriteBit(false); str.main.WriteBitShort(1); str.main.WriteBitShort(0); str.main.WriteBitShort(0); str.main.WriteBitShort(0);
        str.main.WriteBit(false);
        str.main.WriteBitShort(3);
        str.main.WriteBit(false); str.main.WriteBit(false);
        str.main.WriteBitDouble(100.0);
        str.text.WriteVariableText("");
        str.main.WriteBitDouble(100.0);
        str.text.WriteVariableText("");

        // Seven null references follow hStyleMelronor: the two loops write four and then three.
        str.handles.HandleReference(5, hStyleMelronor);
        for (int i = 1; i < 5; i++) str.handles.HandleReference(5, 0UL);
        for (int i = 1; i < 4; i++) str.handles.HandleReference(5, 0UL);

        // The nine table control handles use code 3, the group and multiline-style dictionaries
        // use code 5, and the root dictionary comes last with code 3.
        str.main.WriteBitShort(-2); str.main.WriteBitShort(-2);
        str.handles.HandleReference(3, hBlockCtrl);
        str.handles.HandleReference(3, hLayerCtrl);
        str.handles.HandleReference(3, hStyleCtrl);
        str.handles.HandleReference(3, hLTypeCtrl);
        str.handles.HandleReference(3, hViewCtrl);
        str.handles.HandleReference(3, hUcsCtrl);
        str.handles.HandleReference(3, hVPortCtrl);
        str.handles.HandleReference(3, hAppIdCtrl);
        str.handles.HandleReference(3, hDimStyleCtrl);
        str.handles.HandleReference(5, hDictGroup);
        str.handles.HandleReference(5, hDictMLineStyle);
        str.handles.HandleReference(3, hRootDict);

        str.main.WriteBitShort(1);
        str.main.WriteBitShort(70);
        str.text.WriteVariableText("");
        str.text.WriteVariableText("");
        // hDictLayout, hDictPlotSettings and hDictColor are placed between null references at
        // fixed positions. Each null here is a slot of its own and cannot be removed.
        str.handles.HandleReference(5, hDictLayout);
        str.handles.HandleReference(5, hDictPlotSettings);
        str.handles.HandleReference(5, 0UL);
        str.handles.HandleReference(5, hDictColor);
        str.handles.HandleReference(5, 0UL);
        str.handles.HandleReference(5, 0UL);
        str.handles.HandleReference(5, 0UL);

        str.main.WriteBitLong(10269);
        str.main.WriteBitShort(4); str.main.WriteBitShort(0);
        string tGuid0 = "{00000000-0000-0000-0000-000000000000}";
        str.text.WriteVariableText(tGuid0);
        string tGuid1 = "{00000000-0000-0000-0000-000000000001}";
        str.text.WriteVariableText(tGuid1);
        str.main.WriteByte(127);
        str.main.WriteByte(0); str.main.WriteByte(0); str.main.WriteByte(1); str.main.WriteByte(2); str.main.WriteByte(0);
        str.main.WriteBitShort(257); str.main.WriteBitShort(1);
        str.main.WriteByte(0); str.main.WriteByte(0);

        string tCol = "";
        str.text.WriteVariableText(tCol);

        // hPaperPrimaryRecord comes before hModelRecord, followed by the ByLayer, ByBlock and
        // Continuous line types. Each line type name resolves with the Continuous fallback, so a
        // missing entry does not throw as long as "Continuous" exists.
        str.handles.HandleReference(5, hPaperPrimaryRecord);
        str.handles.HandleReference(5, hModelRecord);
        str.handles.HandleReference(5, ResolveLineTypeHandle(ltypeHandles, "ByLayer"));
        str.handles.HandleReference(5, ResolveLineTypeHandle(ltypeHandles, "ByBlock"));
        str.handles.HandleReference(5, ResolveLineTypeHandle(ltypeHandles, "Continuous"));

        str.main.WriteBit(false); str.main.WriteBitLong(0); str.main.WriteBitLong(0);
        str.main.WriteBitDouble(0.0); str.main.WriteBitDouble(2.0); str.main.WriteBitDouble(6.0); str.main.WriteBitDouble(2.0); str.main.WriteBitDouble(50.0);
        str.main.WriteBitDouble(0.0); str.main.WriteByte(0); str.main.WriteByte(1);
        str.main.WriteBitDouble(0.0);
        str.main.WriteBitDouble(0.0); str.main.WriteBitDouble(Math.PI / 2.0); str.main.WriteBitDouble(Math.PI / 2.0);
        str.main.WriteBitDouble(0.0); str.main.WriteBitDouble(0.0);
        str.main.WriteBitShort(7); str.main.WriteByte(1);
        str.main.WriteBitDouble(37.5665); str.main.WriteBitDouble(126.978);
        str.main.WriteBitDouble(0.0);
        str.main.WriteBitLong(-8000); str.main.WriteByte(1); str.main.WriteByte(48); str.main.WriteByte(2); str.main.WriteByte(0);
        str.main.WriteBit(false); str.main.WriteCmColorIndex(1);
        str.handles.HandleReference(5, 0UL); str.handles.HandleReference(5, 0UL); str.handles.HandleReference(5, 0UL);
        str.main.WriteByte(0); str.main.WriteBitDouble(0.0);
        for (int i = 1; i < 5; i++) str.main.WriteBitShort(-1);
        str.main.WriteBitLong(0); str.main.WriteBitLong(0); str.main.WriteBit(false);

        // The section body is read from main's buffer after WriteSpearShift, so whatever that call
        // leaves in main is the whole body.
        str.WriteSpearShift();
        byte[] mainData = str.main.Buffer.ToArray();

        MemoryStream finalHdrStream = new MemoryStream();
        // The frame is a 16-byte start sentinel, a 4-byte body length, 4 zero bytes, the body, a
        // 2-byte CRC and a 16-byte end sentinel. A 100-byte body gives 16 + 4 + 4 + 100 + 2 + 16 =
        // 142 bytes. BitConverter uses the machine's byte order, which is little-endian on the
        // usual .NET platforms.
        finalHdrStream.Write(DwgAc1032Internal.headerSentinelStart, 0, 16);
        byte[] szBytes = BitConverter.GetBytes(mainData.Length);
        byte[] bitBytes = BitConverter.GetBytes(0);
        // The CRC is chained: each call is seeded with the previous result. It therefore covers
        // the length, the zero word and the body in that order, but not the sentinels.
        ushort chkHdr = DwgAc1032Internal.computeCrc8(0xC0C1, szBytes, 0, 4);
        chkHdr = DwgAc1032Internal.computeCrc8(chkHdr, bitBytes, 0, 4);
        chkHdr = DwgAc1032Internal.computeCrc8(chkHdr, mainData, 0, mainData.Length);
        finalHdrStream.Write(szBytes, 0, 4); finalHdrStream.Write(bitBytes, 0, 4); finalHdrStream.Write(mainData, 0, mainData.Length);
        finalHdrStream.Write(BitConverter.GetBytes(chkHdr), 0, 2);
        finalHdrStream.Write(DwgAc1032Internal.headerSentinelEnd, 0, 16);

        // The stream comes back with its position after the end sentinel. A caller that reads it
        // has to rewind it or go by its length.
        return finalHdrStream;
    }

    /// <summary>
    /// Writes the class list: a fixed pair of class records, framed like the header section by
    /// sentinels, length, zero word and chained CRC, plus eight zero bytes after the end sentinel.
    /// The only input it uses is the number of paper blocks.
    /// </summary>
    internal static MemoryStream WriteClassesSection(FSharpList<Tuple<string, ulong, ulong, ulong, ulong, string, int, Tuple<double, double, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>, FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>>>> paperBlocksWithHandles, Unit unitVar0)
    {
        DwgAc1032Internal.DwgMergedWriter str = new DwgAc1032Internal.DwgMergedWriter();
        str.SavePositionForSize();

        // This is one more than the paper block count; two paper layouts give 3. It is stored as
        // the first of the three trailing numbers of the second record.
        int totalClasses = 1 + paperBlocksWithHandles.Length;
        var classList = FSharpList<Tuple<short, short, string, string, string, bool, short, Tuple<int, int, int>>>.Cons(
            new Tuple<short, short, string, string, string, bool, short, Tuple<int, int, int>>((short)500, (short)1, "ObjectDBX Classes", "AcDbDictionaryWithDefault", "ACDBDICTIONARYWDFLT", false, (short)499, new Tuple<int, int, int>(0, 22, 42)),
            FSharpList<Tuple<short, short, string, string, string, bool, short, Tuple<int, int, int>>>.Cons(
                new Tuple<short, short, string, string, string, bool, short, Tuple<int, int, int>>((short)501, (short)0, "ObjectDBX Classes", "AcDbLayout", "LAYOUT", false, (short)499, new Tuple<int, int, int>(totalClasses, 0, 0)),
                FSharpList<Tuple<short, short, string, string, string, bool, short, Tuple<int, int, int>>>.Empty));

        // 501 equals the first tuple item of the last record in classList. The bit after it is a
        // fixed flag.
        str.main.WriteBitLong(501); str.main.WriteBit(true);
        // Each record is written as two shorts, three strings (tuple items 3, 4 and 5 in that
        // order), one bit, one short and five longs. The write order below fixes which item lands
        // where, not the local variable names.
        foreach (var cl in classList)
        {
            bool wao = cl.Item6;
            short proxyFlags = cl.Item2;
            int cOj = cl.Rest.Item3;
            short instances = cl.Item7;
            int dM = cl.Rest.Item1;
            string appName = cl.Item5;
            int cPp = cl.Rest.Item2;
            string cppClassName = cl.Item4;
            short version = cl.Item1;
            string dxfName = cl.Item3;

            str.main.WriteBitShort(version);
            str.main.WriteBitShort(proxyFlags);
            str.text.WriteVariableText(dxfName);
            str.text.WriteVariableText(cppClassName);
            str.text.WriteVariableText(appName);
            str.main.WriteBit(wao);
            str.main.WriteBitShort(instances);
            str.main.WriteBitLong(dM); str.main.WriteBitLong(cPp); str.main.WriteBitLong(cOj);
            str.main.WriteBitLong(0); str.main.WriteBitLong(0);
        }

        str.WriteSpearShift();
        byte[] classData = str.main.Buffer.ToArray();

        MemoryStream finalClssStream = new MemoryStream();
        finalClssStream.Write(DwgAc1032Internal.classesSentinelStart, 0, 16);
        byte[] szBytes = BitConverter.GetBytes(classData.Length);
        byte[] strBitBytes = BitConverter.GetBytes(0);
        ushort chkClss = DwgAc1032Internal.computeCrc8(0xC0C1, szBytes, 0, 4);
        chkClss = DwgAc1032Internal.computeCrc8(chkClss, strBitBytes, 0, 4);
        chkClss = DwgAc1032Internal.computeCrc8(chkClss, classData, 0, classData.Length);
        finalClssStream.Write(szBytes, 0, 4); finalClssStream.Write(strBitBytes, 0, 4); finalClssStream.Write(classData, 0, classData.Length);
        finalClssStream.Write(BitConverter.GetBytes(chkClss), 0, 2);
        finalClssStream.Write(DwgAc1032Internal.classesSentinelEnd, 0, 16);
        // Unlike the header section, this frame ends with eight extra zero bytes after the end
        // sentinel.
        finalClssStream.Write(BitConverter.GetBytes(0L), 0, 8);
        return finalClssStream;
    }

    /// <summary>
    /// Builds the summary block from constants only: eight null-terminated strings, two zero ints,
    /// two copies of fixedTimestampUtc and trailing zero fields. Nothing from the document reaches
    /// it.
    /// </summary>
    internal static MemoryStream WriteSummaryInfoSection(Unit unitVar0)
    {
        DwgAc1032Internal.DwgBitStream summary = new DwgAc1032Internal.DwgBitStream();
        summary.WriteTextUnicodeNullTerm("MELRONOR Engineering CAD");
        summary.WriteTextUnicodeNullTerm("");
        summary.WriteTextUnicodeNullTerm("MELRONOR Platform");
        summary.WriteTextUnicodeNullTerm("MELRONOR;AC1032;ISO7200");
        summary.WriteTextUnicodeNullTerm("Deterministic AC1032 UTF-16LE Unicode CAD export");
        summary.WriteTextUnicodeNullTerm("MELRONOR Platform");
        summary.WriteTextUnicodeNullTerm("1");
        summary.WriteTextUnicodeNullTerm("");
        summary.WriteRawInt(0); summary.WriteRawInt(0);
        summary.Write8BitJulianDate(DwgAc1032Internal.fixedTimestampUtc);
        summary.Write8BitJulianDate(DwgAc1032Internal.fixedTimestampUtc);
        summary.WriteRawUShort(0); summary.WriteRawInt(0); summary.WriteRawInt(0);
        return summary.Buffer;
    }

    /// <summary>
    /// A minimal preview: the start sentinel, a raw long 1, one zero byte and the end sentinel. No
    /// image data is written.
    /// </summary>
    internal static MemoryStream WritePreviewSection(Unit unitVar0)
    {
        DwgAc1032Internal.DwgBitStream prv = new DwgAc1032Internal.DwgBitStream();
        prv.WriteBytes(DwgAc1032Internal.previewSentinelStart, 0, DwgAc1032Internal.previewSentinelStart.Length);
        prv.WriteRawLong(1L);
        prv.WriteByte(0);
        prv.WriteBytes(DwgAc1032Internal.previewSentinelEnd, 0, DwgAc1032Internal.previewSentinelEnd.Length);
        return prv.Buffer;
    }

    /// <summary>
    /// Lays out the app info block as a count of 3 with a name string, another 3, and then three
    /// strings, each preceded by 16 zero bytes. The three strings are a version string, a writer
    /// description and an XML product line built from a printf-style format.
    /// </summary>
    internal static MemoryStream WriteAppInfoSection(Unit unitVar0)
    {
        DwgAc1032Internal.DwgBitStream appinfo = new DwgAc1032Internal.DwgBitStream();
        byte[] pad16 = new byte[16];
        appinfo.WriteRawInt(3);
        appinfo.WriteTextUnicodeNullTerm("AppInfoDataList");
        appinfo.WriteRawInt(3);
        appinfo.WriteBytes(pad16, 0, 16);
        appinfo.WriteTextUnicodeNullTerm("2.2.3.0");
        appinfo.WriteBytes(pad16, 0, 16);
        appinfo.WriteTextUnicodeNullTerm("MELRONOR AC1032 Native Unicode DWG Writer");
        appinfo.WriteBytes(pad16, 0, 16);
        // An F# printf format with two %s holes. PrintFormatToStringThen turns it into a curried
        // function that takes the build value first and the registry value second.
        var prodInfoFormat = new PrintfFormat<FSharpFunc<string, FSharpFunc<string, string>>, Unit, string, string, Tuple<string, string>>("<ProductInformation name=\"MELRONOR\" build_version=\"%s\" registry_version=\"%s\" install_id_string=\"MELRONOR\" registry_localeID=\"1042\"/>");
        FSharpFunc<string, FSharpFunc<string, string>> formatter = PrintfModule.PrintFormatToStringThen(prodInfoFormat);
        // InvokeFast applies both arguments through StringFormatApplier and its
        // ComposedStringFunction, so the same version text fills both attributes of the XML line.
        string prodInfoXml = FSharpFunc<string, string>.InvokeFast(new StringFormatApplier(formatter), "2.2.3.0", "2.2.3.0");
        appinfo.WriteTextUnicodeNullTerm(prodInfoXml);
        return appinfo.Buffer;
    }

    /// <summary>
    /// Writes three 4-byte zero words, 12 bytes in all; the loop runs for i = 1, 2, 3.
    /// </summary>
    internal static MemoryStream WriteZeroedRecords(Unit unitVar0)
    {
        MemoryStream md3 = new MemoryStream();
        for (int i = 1; i < 4; i++)
        {
            md3.Write(BitConverter.GetBytes(0U), 0, 4);
        }
        return md3;
    }

    /// <summary>
    /// Writes the fixed file header data block. Besides constants, it holds two copies of the fixed
    /// timestamp and the handle seed, which must equal the value WriteHeaderSection writes.
    /// </summary>
    internal static MemoryStream WriteFileHeaderData(ulong finalHandSeed, Unit unitVar0)
    {
        DwgAc1032Internal.DwgBitStream objectMap = new DwgAc1032Internal.DwgBitStream();
        objectMap.WriteByte(255); objectMap.WriteByte(119);
        objectMap.WriteByte(1);
        objectMap.WriteRawShort(33); objectMap.WriteRawShort(228);
        objectMap.WriteRawLong(1L); objectMap.WriteRawLong(-1L);
        objectMap.WriteRawShort(1); objectMap.WriteRawShort(0); objectMap.WriteRawLong(0L);
        objectMap.WriteRawShort(33); objectMap.WriteRawShort(228);
        objectMap.WriteRawShort(33); objectMap.WriteRawShort(228);
        objectMap.WriteRawShort(5); objectMap.WriteRawShort(2195);
        objectMap.WriteRawShort(5); objectMap.WriteRawShort(2195);
        objectMap.WriteRawShort(0); objectMap.WriteRawShort(1);
        for (int i = 1; i < 6; i++) objectMap.WriteRawLong(0L);
        objectMap.Write8BitJulianDate(DwgAc1032Internal.fixedTimestampUtc);
        objectMap.Write8BitJulianDate(DwgAc1032Internal.fixedTimestampUtc);
        // The unsigned seed is cast to a signed long. The cast keeps the bit pattern, so the eight
        // bytes written are the seed's own.
        objectMap.WriteRawLong((long)finalHandSeed);
        objectMap.WriteRawLong(0L); objectMap.WriteRawShort(0); objectMap.WriteRawShort(1);
        objectMap.WriteRawLong(0L); objectMap.WriteRawLong(0L); objectMap.WriteRawLong(0L); objectMap.WriteRawLong(1L);
        for (int i = 1; i < 5; i++) objectMap.WriteRawLong(0L);
        objectMap.WriteRawShort(0); objectMap.WriteRawShort(0); objectMap.WriteRawShort(0);
        return objectMap.Buffer;
    }

    /// <summary>
    /// Wraps SizePrefixWriter so akp can write an object's byte size in its 2- or 4-byte form.
    /// </summary>
    internal static FSharpFunc<uint, Unit> CreateSizeWriter(Stream ms)
    {
        return new SizePrefixWriter(ms);
    }

    /// <summary>
    /// Wraps UnsignedVarintWriter, which akp uses for the bit count of the handle stream.
    /// </summary>
    internal static FSharpFunc<ulong, Unit> CreateHandleWriter(Stream ms)
    {
        return new UnsignedVarintWriter(ms);
    }

    /// <summary>
    /// Starts a non-entity object. It clears the merged writer, then writes the type code and the
    /// object's own handle with code 0 in the main stream, and the owner with code 4 in the handle
    /// stream, surrounded by fixed zero and flag fields. Objects here follow the pattern header,
    /// body, akp; the reset keeps leftover bytes from an earlier object out of this one.
    /// </summary>
    internal static void WriteObjectHeader(DwgAc1032Internal.DwgMergedWriter mw, short objType, ulong handle, ulong ownerHandle)
    {
        mw.ResetStream();
        mw.main.WriteObjectType(objType);
        mw.main.HandleReference(0, handle); mw.main.WriteBitShort(0);
        mw.handles.HandleReference(4, ownerHandle);
        mw.main.WriteBitLong(0); mw.main.WriteBit(true); mw.main.WriteBit(false);
    }

    /// <summary>
    /// Starts an entity the same way, adding the two-bit entity mode, a fixed colour index 256,
    /// line type scale 1.0, the layer reference and the line type mode. The owner handle is written
    /// only for mode 0. BuildObjectsSection uses mode 0 for block children, attributes and block
    /// begin/end; model space children use mode 2 and primary paper children use mode 1.
    /// </summary>
    internal static void WriteEntityHeader(DwgAc1032Internal.DwgMergedWriter mw, short objType, ulong handle, byte entMode, ulong ownerHandle, ulong layerHandle, byte ltypeMode, ulong ltypeHandle)
    {
        mw.ResetStream();
        mw.main.WriteObjectType(objType);
        mw.main.HandleReference(0, handle);
        mw.main.WriteBitShort(0); mw.main.WriteBit(false);
        mw.main.Write2Bits(entMode);
        if (entMode == 0) mw.handles.HandleReference(4, ownerHandle);
        mw.main.WriteBitLong(0); mw.main.WriteBit(true); mw.main.WriteBit(false);
        mw.main.WriteEnColorIndex(256);
        mw.main.WriteBitDouble(1.0);
        mw.handles.HandleReference(5, layerHandle);
        mw.main.Write2Bits(ltypeMode);
        // Only line type mode 3 adds an explicit line type handle. Every call shown passes mode 0
        // with handle 0, so no entity carries a line type reference of its own.
        if (ltypeMode == 3) mw.handles.HandleReference(5, ltypeHandle);
        mw.main.Write2Bits(0); mw.main.WriteByte(0); mw.main.Write2Bits(0); mw.main.WriteBit(false); mw.main.WriteBit(false); mw.main.WriteBit(false); mw.main.WriteBitShort(0);
        mw.main.WriteByte(29);
    }

    /// <summary>
    /// Writes a block record (type 49) owned by the block control. It lists, in order: hBeg, each
    /// handle in ownedHandles, hEnd, every insert that names this block, and then hLay. Because
    /// insertRefsByBlock is read here, all entity handles, including those inside other blocks,
    /// must already be assigned; an insert created later would be missing from this record.
    /// </summary>
    internal static void WriteBlockHeader(ulong hBlockCtrl, Dictionary<string, List<ulong>> insertRefsByBlock, Dictionary<ulong, long> handleOffsets, MemoryStream objStream, DwgAc1032Internal.DwgMergedWriter mw, string bName, bool isAnon, bool hasAtts, ulong hRec, ulong hBeg, ulong hEnd, ulong hLay, FSharpList<ulong> ownedHandles)
    {
        WriteObjectHeader(mw, 49, hRec, hBlockCtrl);
        // Anonymous blocks keep only the first two characters of their name, so "*D12" is written
        // as "*D". A one-character anonymous name stays whole.
        mw.text.WriteVariableText(isAnon && bName.Length >= 2 ? bName.Substring(0, 2) : bName);
        mw.main.WriteBitShort(0); mw.main.WriteBit(isAnon); mw.main.WriteBit(hasAtts);
        mw.main.WriteBit(false); mw.main.WriteBit(false); mw.main.WriteBit(false);
        // The count covers ownedHandles only; it does not include the begin and end handles
        // written further down.
        mw.main.WriteBitLong(ownedHandles.Length);
        mw.main.Write3BitDouble(0.0, 0.0, 0.0); mw.text.WriteVariableText("");
        // A block that no insert names gets an empty list. It then writes just the terminating
        // zero byte below and no insert references.
        FSharpList<ulong> insertHandles = insertRefsByBlock.TryGetValue(bName, out var lst) ? ListModule.OfSeq(lst) : FSharpList<ulong>.Empty;
        var xxx = insertHandles;
        // The empty F# list has a null tail, so this loop runs once per insert and writes a byte 1
        // for each, before the terminating 0.
        while (xxx.TailOrNull != null)
        {
            mw.main.WriteByte(1);
            xxx = xxx.TailOrNull;
        }
        mw.main.WriteByte(0);
        mw.text.WriteVariableText("");
        mw.main.WriteBitLong(0); mw.main.WriteBitShort(4); mw.main.WriteBit(true); mw.main.WriteByte(0);
        mw.handles.HandleReference(5, 0UL);
        mw.handles.HandleReference(3, hBeg);
        // BuildObjectsSection passes owned handles with viewports first and entities second, which
        // is the order WriteBlockBody writes the objects in.
        var yyy = ownedHandles;
        while (yyy.TailOrNull != null)
        {
            ulong ent_off = yyy.HeadOrDefault;
            mw.handles.HandleReference(3, ent_off);
            yyy = yyy.TailOrNull;
        }
        mw.handles.HandleReference(3, hEnd);
        var zzz = insertHandles;
        while (zzz.TailOrNull != null)
        {
            ulong ins_off = zzz.HeadOrDefault;
            mw.handles.HandleReference(4, ins_off);
            zzz = zzz.TailOrNull;
        }
        mw.handles.HandleReference(5, hLay);
        akp(handleOffsets, objStream, mw, hRec);
    }

    /// <summary>
    /// Writes one text style (type 53) owned by the style control. It holds the name, fixed flags
    /// and sizes, the font file name, an empty second file name, and a code-5 reference back to the
    /// control.
    /// </summary>
    internal static void WriteTextStyle(ulong hStyleCtrl, Dictionary<ulong, long> handleOffsets, MemoryStream objStream, DwgAc1032Internal.DwgMergedWriter mw, ulong hSt, string name, string fileName)
    {
        WriteObjectHeader(mw, 53, hSt, hStyleCtrl); mw.text.WriteVariableText(name); mw.main.WriteBitShort(0);
        mw.main.WriteBit(false); mw.main.WriteBit(false); mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(1.0); mw.main.WriteBitDouble(0.0); mw.main.WriteByte(0); mw.main.WriteBitDouble(2.5);
        mw.text.WriteVariableText(fileName); mw.text.WriteVariableText(""); mw.handles.HandleReference(5, hStyleCtrl);
        akp(handleOffsets, objStream, mw, hSt);
    }

    /// <summary>
    /// Writes the text body shared by texts, attributes and attribute definitions. dataFlags starts
    /// at 53 and gains one bit for each optional field left out: 2 when both justifications are 0,
    /// 8 for zero rotation, 0x40 for hJust 0 and 0x80 for vJust 0. For hJust 1, vJust 0 and
    /// rotation 0, the flags are 53 | 8 | 0x80 = 189, and the body carries the alignment point and
    /// hJust but no rotation and no vJust.
    /// </summary>
    internal static void WriteTextBody(ulong hStyleMelronor, DwgAc1032Internal.DwgMergedWriter mw, double x, double y, double height, double rotDeg, string txt, int hJust, int vJust)
    {
        byte dataFlags = 53; bool notDef = hJust != 0 || vJust != 0;
        if (!notDef) dataFlags |= 2; if (rotDeg == 0.0) dataFlags |= 8; if (hJust == 0) dataFlags |= 0x40; if (vJust == 0) dataFlags |= 0x80;
        mw.main.WriteByte(dataFlags);
        mw.main.WriteRawDouble(x); mw.main.WriteRawDouble(y);
        // With a non-default justification, the alignment point is written with the insertion
        // point as its default value, so it always equals x and y.
        if (notDef) { mw.main.WriteBitDoubleWithDefault(x, x); mw.main.WriteBitDoubleWithDefault(y, y); }
        mw.main.WriteBitExtrusion(0.0, 0.0, 1.0); mw.main.WriteBitThickness(0.0);
        // Degrees become radians here: 90 gives about 1.5708.
        if (rotDeg != 0.0) mw.main.WriteRawDouble(rotDeg * Math.PI / 180.0);
        mw.main.WriteRawDouble(height);
        mw.text.WriteVariableText(txt);
        if (hJust != 0) mw.main.WriteBitShort((short)hJust);
        if (vJust != 0) mw.main.WriteBitShort((short)vJust);
        // Every text body references hStyleMelronor, whatever entity it belongs to.
        mw.handles.HandleReference(5, hStyleMelronor);
    }

    /// <summary>
    /// Writes a viewport (type 34) on layer "0". It takes the paper centre and size, the model view
    /// height and the model centre (as raw doubles) from vp, and writes the remaining values as
    /// constants. The owner and mode come from the enclosing block, so the same method serves the
    /// overall sheet viewport and the user viewports.
    /// </summary>
    internal static void WriteViewportEntity(Dictionary<string, ulong> layerHandles, Dictionary<ulong, long> handleOffsets, MemoryStream objStream, DwgAc1032Internal.DwgMergedWriter mw, ulong hVp, byte entMode, ulong ownerHandle, DxfViewportSpec vp, bool isOverallPaperVp)
    {
        WriteEntityHeader(mw, 34, hVp, entMode, ownerHandle, ResolveLayerHandle(layerHandles, "0"), 0, 0UL);
        mw.main.Write3BitDouble(vp.CenterPaperXValue, vp.CenterPaperYValue, 0.0);
        mw.main.WriteBitDouble(vp.WidthPaperMmValue); mw.main.WriteBitDouble(vp.HeightPaperMmValue);
        mw.main.Write3BitDouble(0.0, 0.0, 0.0);
        mw.main.Write3BitDouble(0.0, 0.0, 1.0);
        mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(vp.ModelViewHeightMmValue); mw.main.WriteBitDouble(50.0);
        mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(0.0);
        mw.main.WriteRawDouble(vp.ModelCenterXValue); mw.main.WriteRawDouble(vp.ModelCenterYValue);
        mw.main.WriteRawDouble(0.0); mw.main.WriteRawDouble(0.0);
        mw.main.WriteRawDouble(10.0); mw.main.WriteRawDouble(10.0);
        mw.main.WriteRawDouble(10.0); mw.main.WriteRawDouble(10.0);
        mw.main.WriteBitShort(1000);
        mw.main.WriteBitShort(5);
        mw.main.WriteBitLong(0);
        mw.main.WriteBitLong(isOverallPaperVp ? 32864 : 32864);
        mw.text.WriteVariableText("");
        mw.main.WriteByte(0);
        mw.main.WriteBit(true); mw.main.WriteBit(false);
        mw.main.Write3BitDouble(0.0, 0.0, 0.0);
        mw.main.Write3BitDouble(1.0, 0.0, 0.0);
        mw.main.Write3BitDouble(0.0, 1.0, 0.0);
        mw.main.WriteBitDouble(0.0);
        mw.main.WriteBitShort(0);
        mw.main.WriteBitShort(0);
        mw.main.WriteBit(true); mw.main.WriteByte(1);
        mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(0.0);
        mw.main.WriteCmColorIndex(0);
        mw.handles.HandleReference(5, 0UL); mw.handles.HandleReference(5, 0UL); mw.handles.HandleReference(5, 0UL);
        mw.handles.HandleReference(4, 0UL); mw.handles.HandleReference(5, 0UL); mw.handles.HandleReference(4, 0UL); mw.handles.HandleReference(3, 0UL);
        akp(handleOffsets, objStream, mw, hVp);
    }

    /// <summary>
    /// Writes a multiline text (type 44). Its text is the concatenation of DxfInternal.mtextChunks,
    /// and its insertion point, width and height come from the entity. The insertion point and
    /// width appear a second time in the trailing fixed block.
    /// </summary>
    internal static void WriteMTextEntity(Dictionary<string, ulong> layerHandles, ulong hStyleMelronor, Dictionary<ulong, long> handleOffsets, MemoryStream objStream, DwgAc1032Internal.DwgMergedWriter mw, byte entMode, ulong ownerHandle, ulong hEnt, DxfInternal.Entity ent, Unit unitVar)
    {
        var z = (DxfInternal.Entity.EMText)ent;
        double y = z._y; double x = z._x; double tw = z._width; string t = z._text; string lay = z._layer; double h = z._height;
        WriteEntityHeader(mw, 44, hEnt, entMode, ownerHandle, ResolveLayerHandle(layerHandles, lay), 0, 0UL);
        // Concat with an empty separator joins the chunks back into one string, with nothing
        // inserted between them.
        string full = Microsoft.FSharp.Core.StringModule.Concat("", DxfInternal.mtextChunks(t));
        mw.main.Write3BitDouble(x, y, 0.0);
        mw.main.Write3BitDouble(0.0, 0.0, 1.0); mw.main.Write3BitDouble(1.0, 0.0, 0.0);
        // These are the rectangle width tw, a zero, and the text height h.
        mw.main.WriteBitDouble(tw); mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(h);
        mw.main.WriteBitShort(1); mw.main.WriteBitShort(1);
        mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(0.0);
        mw.text.WriteVariableText(full);
        mw.handles.HandleReference(5, hStyleMelronor);
        mw.main.WriteBitShort(1);
        mw.main.WriteBitDouble(1.0);
        mw.main.WriteBit(false);
        mw.main.WriteBitLong(0);
        mw.main.WriteBit(true);
        mw.main.WriteBitShort(4);
        mw.main.WriteBit(true);
        mw.handles.HandleReference(5, 0UL);
        mw.main.WriteBitLong(1);
        mw.main.Write3BitDouble(1.0, 0.0, 0.0); mw.main.Write3BitDouble(x, y, 0.0); mw.main.WriteBitDouble(tw); mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(0.0);
        mw.main.WriteBitShort(0);
        akp(handleOffsets, objStream, mw, hEnt);
    }

    /// <summary>
    /// Writes a dimension (type 21) from the entity's DimensionData. It holds the text midpoint,
    /// the override text or an empty string, the measured value, hDimStyleStandard, the block named
    /// by dimBlock, three definition points, and the angle converted to radians.
    /// </summary>
    internal static void WriteDimensionEntity(Dictionary<string, ulong> layerHandles, ulong hDimStyleStandard, Dictionary<string, ulong> blockRecordLookup, Dictionary<ulong, long> handleOffsets, MemoryStream objStream, DwgAc1032Internal.DwgMergedWriter mw, byte entMode, ulong ownerHandle, ulong hEnt, DxfInternal.Entity ent, Unit unitVar)
    {
        var z = (DxfInternal.Entity.EDimension)ent;
        DxfInternal.DimensionData dt = z.item;
        WriteEntityHeader(mw, 21, hEnt, entMode, ownerHandle, ResolveLayerHandle(layerHandles, dt.dimLayer), 0, 0UL);
        mw.main.WriteByte(0);
        mw.main.Write3BitDouble(0.0, 0.0, 1.0);
        mw.main.WriteRawDouble(dt.textMid.Item1); mw.main.WriteRawDouble(dt.textMid.Item2);
        mw.main.WriteBitDouble(0.0);
        mw.main.WriteByte(0);
        // An F# None option is null here. A missing override therefore writes an empty string, and
        // Some value writes textValue of that value.
        mw.text.WriteVariableText(dt.overrideText == null ? "" : DxfInternal.textValue(dt.overrideText.Value));
        mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(0.0);
        mw.main.Write3BitDouble(1.0, 1.0, 1.0); mw.main.WriteBitDouble(0.0);
        mw.main.WriteBitShort(5); mw.main.WriteBitShort(1);
        mw.main.WriteBitDouble(1.0); mw.main.WriteBitDouble(dt.measurement);
        mw.main.WriteBit(false); mw.main.WriteBit(false); mw.main.WriteBit(false);
        mw.main.WriteRawDouble(0.0); mw.main.WriteRawDouble(0.0);
        mw.handles.HandleReference(5, hDimStyleStandard);
        // A dimension links to the block whose name equals dimBlock, or to 0 when no such block
        // exists.
        ulong anonHandle = blockRecordLookup.TryGetValue(dt.dimBlock, out var h) ? h : 0UL;
        mw.handles.HandleReference(5, anonHandle);
        mw.main.Write3BitDouble(dt.startPoint.Item1, dt.startPoint.Item2, 0.0); mw.main.Write3BitDouble(dt.endPoint.Item1, dt.endPoint.Item2, 0.0);
        mw.main.Write3BitDouble(dt.defPoint.Item1, dt.defPoint.Item2, 0.0);
        mw.main.WriteBitDouble(0.0);
        // An angleDeg of 30 gives 30 * PI / 180, about 0.5236.
        mw.main.WriteBitDouble(dt.angleDeg * Math.PI / 180.0);
        akp(handleOffsets, objStream, mw, hEnt);
    }

    /// <summary>
    /// Writes an insert (type 7). When it has attributes, each attribute (type 2) and then a
    /// closing object (type 6) follow right after it, all owned by the insert. The insert lists its
    /// attribute handles and seqHandle before akp closes it, so the objects that follow must use
    /// exactly those handles.
    /// </summary>
    internal static void WriteInsertEntity(Dictionary<string, ulong> layerHandles, ulong hStyleMelronor, ulong hModelRecord, Dictionary<string, ulong> blockRecordLookup, Dictionary<ulong, long> handleOffsets, MemoryStream objStream, DwgAc1032Internal.DwgMergedWriter mw, byte entMode, ulong ownerHandle, ulong seqHandle, ulong hEnt, DxfInternal.Entity ent, FSharpList<ulong> attHandles, Unit unitVar)
    {
        var z = (DxfInternal.Entity.EInsert)ent;
        DxfInternal.InsertData d = z.item;
        WriteEntityHeader(mw, 7, hEnt, entMode, ownerHandle, ResolveLayerHandle(layerHandles, d.LayerName), 0, 0UL);
        mw.main.Write3BitDouble(d.PosX, d.PosY, 0.0);
        // A scale of exactly 1.0 is written as the two-bit code 3 with no number. Any other value,
        // such as 2.0, uses code 2 followed by the raw scale, which is the single scale value
        // stored.
        if (d.Scale == 1.0) mw.main.Write2Bits(3);
        else { mw.main.Write2Bits(2); mw.main.WriteRawDouble(d.Scale); }
        mw.main.WriteBitDouble(d.RotationDeg * Math.PI / 180.0);
        mw.main.Write3BitDouble(0.0, 0.0, 1.0);
        // An AttribList is non-empty when its tail is not null. Only then are the count, the
        // attribute handles and seqHandle written.
        bool hasSeq = d.AttribList.TailOrNull != null;
        mw.main.WriteBit(hasSeq);
        if (hasSeq) mw.main.WriteBitLong(d.AttribList.Length);
        // A block name missing from blockRecordLookup falls back to hModelRecord instead of
        // failing.
        ulong actualBlockHandle = blockRecordLookup.TryGetValue(d.BlockName, out var h) ? h : hModelRecord;
        mw.handles.HandleReference(5, actualBlockHandle);
        if (hasSeq)
        {
            var xxx = attHandles;
            while (xxx.TailOrNull != null)
            {
                ulong ah = xxx.HeadOrDefault;
                mw.handles.HandleReference(3, ah);
                xxx = xxx.TailOrNull;
            }
            mw.handles.HandleReference(3, seqHandle);
        }
        akp(handleOffsets, objStream, mw, hEnt);

        if (hasSeq)
        {
            ulong attLayH = ResolveLayerHandle(layerHandles, d.LayerName);
            // ListModule.Zip pairs attribute handles with attribute data and throws when the
            // lengths differ. EntityHandleAssigner keeps them equal by taking exactly one handle
            // per AttribList entry.
            var pairZip = ListModule.Zip(attHandles, d.AttribList);
            var yyy = pairZip;
            while (yyy.TailOrNull != null)
            {
                var pair = yyy.HeadOrDefault;
                ulong ah = pair.Item1;
                DxfInternal.AttribData att = pair.Item2;
                // Each attribute uses entity mode 0 with the insert as owner, and the insert's
                // layer.
                WriteEntityHeader(mw, 2, ah, 0, hEnt, attLayH, 0, 0UL);
                WriteTextBody(hStyleMelronor, mw, att.PosX, att.PosY, att.Height, att.RotationDeg, att.ValueText, att.HorizJustify, att.VertJustify);
                // After the text body come two fixed bytes, the tag, a zero short, a zero byte and
                // a false bit.
                mw.main.WriteByte(0);
                mw.main.WriteByte(1);
                mw.text.WriteVariableText(att.TagName);
                mw.main.WriteBitShort(0);
                mw.main.WriteByte(0);
                mw.main.WriteBit(false);
                akp(handleOffsets, objStream, mw, ah);
                yyy = yyy.TailOrNull;
            }
            // The closing object carries only an entity header. Its handle is the seqHandle
            // already listed in the insert.
            WriteEntityHeader(mw, 6, seqHandle, 0, hEnt, attLayH, 0, 0UL);
            akp(handleOffsets, objStream, mw, seqHandle);
        }
    }

    /// <summary>
    /// Dispatches on the entity case. Each case writes a header and the geometry, then closes with
    /// akp; multiline text, dimensions and inserts go to their own methods. A case not listed here
    /// writes nothing and gets no entry in handleOffsets.
    /// </summary>
    internal static void WriteEntity(Dictionary<string, ulong> layerHandles, ulong hStyleMelronor, ulong hDimStyleStandard, ulong hModelRecord, Dictionary<string, ulong> blockRecordLookup, Dictionary<ulong, long> handleOffsets, MemoryStream objStream, DwgAc1032Internal.DwgMergedWriter mw, byte entMode, ulong ownerHandle, ulong hEnt, DxfInternal.Entity ent, FSharpList<ulong> attHandles, ulong seqHandle)
    {
        switch (ent)
        {
            case DxfInternal.Entity.ELine z:
                {
                    double y2 = z._y2, y1 = z._y1, x2 = z._x2, x1 = z._x1;
                    string lay = z._layer;
                    WriteEntityHeader(mw, 19, hEnt, entMode, ownerHandle, ResolveLayerHandle(layerHandles, lay), 0, 0UL);
                    // Line coordinates are written after the leading true bit as x1, x2, y1, y2,
                    // with each end value coded against its start value. No z values are written.
                    mw.main.WriteBit(true); mw.main.WriteRawDouble(x1); mw.main.WriteBitDoubleWithDefault(x2, x1); mw.main.WriteRawDouble(y1); mw.main.WriteBitDoubleWithDefault(y2, y1);
                    mw.main.WriteBitThickness(0.0); mw.main.WriteBitExtrusion(0.0, 0.0, 1.0);
                    akp(handleOffsets, objStream, mw, hEnt); break;
                }
            case DxfInternal.Entity.EPolyline z:
                {
                    FSharpList<Tuple<double, double>> vertices = z._points;
                    string lay = z._layer;
                    bool isClosed = z._closed;
                    WriteEntityHeader(mw, 77, hEnt, entMode, ownerHandle, ResolveLayerHandle(layerHandles, lay), 0, 0UL);
                    // Flag 512 marks a closed polyline; open ones write 0.
                    short lwPolyFlags = isClosed ? (short)512 : (short)0;
                    // The vertex count is written even for an empty list; in that case no
                    // coordinates follow.
                    mw.main.WriteBitShort(lwPolyFlags); mw.main.WriteBitLong(vertices.Length);
                    if (vertices.TailOrNull != null)
                    {
                        Tuple<double, double> firstV = vertices.HeadOrDefault;
                        double y1 = firstV.Item2, x1 = firstV.Item1;
                        var restVerts = vertices.TailOrNull;
                        // Only the first vertex is written as raw doubles; each later vertex is
                        // coded against the previous one. For (0,0), (10,0), (10,5), the second
                        // vertex is coded against (0,0) and the third against (10,0).
                        mw.main.WriteRawDouble(x1); mw.main.WriteRawDouble(y1);
                        Tuple<double, double> prevV = new Tuple<double, double>(x1, y1);
                        var rem = restVerts;
                        while (rem.TailOrNull != null)
                        {
                            Tuple<double, double> cV = rem.HeadOrDefault;
                            mw.main.Write2BitDoubleWithDefault(cV, prevV);
                            prevV = cV;
                            rem = rem.TailOrNull;
                        }
                    }
                    akp(handleOffsets, objStream, mw, hEnt); break;
                }
            case DxfInternal.Entity.ECircle z:
                {
                    double r = z._radius; string lay = z._layer; double cy = z._cy; double cx = z._cx;
                    WriteEntityHeader(mw, 18, hEnt, entMode, ownerHandle, ResolveLayerHandle(layerHandles, lay), 0, 0UL);
                    mw.main.Write3BitDouble(cx, cy, 0.0); mw.main.WriteBitDouble(r); mw.main.WriteBitThickness(0.0); mw.main.WriteBitExtrusion(0.0, 0.0, 1.0);
                    akp(handleOffsets, objStream, mw, hEnt); break;
                }
            case DxfInternal.Entity.ArcEntity z:
                {
                    double s = z._startDeg, r = z._radius; string lay = z._layer; double e = z._endDeg, cy = z._cy, cx = z._cx;
                    WriteEntityHeader(mw, 17, hEnt, entMode, ownerHandle, ResolveLayerHandle(layerHandles, lay), 0, 0UL);
                    mw.main.Write3BitDouble(cx, cy, 0.0); mw.main.WriteBitDouble(r); mw.main.WriteBitThickness(0.0); mw.main.WriteBitExtrusion(0.0, 0.0, 1.0);
                    // Start and end angles are converted to radians: 0 and 90 degrees become 0 and
                    // about 1.5708.
                    mw.main.WriteBitDouble(s * Math.PI / 180.0); mw.main.WriteBitDouble(e * Math.PI / 180.0);
                    akp(handleOffsets, objStream, mw, hEnt); break;
                }
            case DxfInternal.Entity.EText z:
                {
                    double y = z._y, x = z._x; int vAlign = z._vJust; string t = z._text, lay = z._layer; double d = z._height; int hAlign = z._hJust; double r3 = z._rotationDeg;
                    WriteEntityHeader(mw, 1, hEnt, entMode, ownerHandle, ResolveLayerHandle(layerHandles, lay), 0, 0UL);
                    WriteTextBody(hStyleMelronor, mw, x, y, d, r3, t, hAlign, vAlign);
                    akp(handleOffsets, objStream, mw, hEnt); break;
                }
            case DxfInternal.Entity.EMText: { WriteMTextEntity(layerHandles, hStyleMelronor, handleOffsets, objStream, mw, entMode, ownerHandle, hEnt, ent, null); break; }
            case DxfInternal.Entity.ESolid z:
                {
                    double y3 = z._p3.Item2, y2 = z._p2.Item2, y1 = z._p1.Item2;
                    double x3 = z._p3.Item1, x2 = z._p2.Item1, x1 = z._p1.Item1;
                    string lay = z._layer;
                    WriteEntityHeader(mw, 31, hEnt, entMode, ownerHandle, ResolveLayerHandle(layerHandles, lay), 0, 0UL);
                    // The fourth corner repeats the third, so the solid is written as the triangle
                    // _p1, _p2, _p3.
                    mw.main.WriteBitThickness(0.0); mw.main.WriteBitDouble(0.0);
                    mw.main.WriteRawDouble(x1); mw.main.WriteRawDouble(y1);
                    mw.main.WriteRawDouble(x2); mw.main.WriteRawDouble(y2);
                    mw.main.WriteRawDouble(x3); mw.main.WriteRawDouble(y3);
                    mw.main.WriteRawDouble(x3); mw.main.WriteRawDouble(y3);
                    mw.main.WriteBitExtrusion(0.0, 0.0, 1.0); akp(handleOffsets, objStream, mw, hEnt); break;
                }
            case DxfInternal.Entity.AttDefEntity z:
                {
                    // Attribute definitions always go on layer "0" and are written with rotation
                    // 0. After the text body come the tag, fixed fields and then the prompt.
                    WriteEntityHeader(mw, 3, hEnt, entMode, ownerHandle, ResolveLayerHandle(layerHandles, "0"), 0, 0UL);
                    WriteTextBody(hStyleMelronor, mw, z._x, z._y, z._height, 0.0, z._value, z._hJust, z._vJust);
                    mw.main.WriteByte(0);
                    mw.main.WriteByte(1);
                    mw.text.WriteVariableText(z._tag);
                    mw.main.WriteBitShort(0);
                    mw.main.WriteByte(0);
                    mw.main.WriteBit(false);
                    mw.main.WriteByte(0);
                    mw.text.WriteVariableText(z._prompt);
                    akp(handleOffsets, objStream, mw, hEnt); break;
                }
            case DxfInternal.Entity.EDimension: { WriteDimensionEntity(layerHandles, hDimStyleStandard, blockRecordLookup, handleOffsets, objStream, mw, entMode, ownerHandle, hEnt, ent, null); break; }
            case DxfInternal.Entity.EInsert: { WriteInsertEntity(layerHandles, hStyleMelronor, hModelRecord, blockRecordLookup, handleOffsets, objStream, mw, entMode, ownerHandle, seqHandle, hEnt, ent, attHandles, null); break; }
        }
    }

    /// <summary>
    /// Writes a block's contents in file order: a block-begin entity (type 4) carrying the name,
    /// every viewport, every entity, then a block-end entity (type 5). Begin and end use mode 0
    /// with hRec as owner. The children use entModeForChildren, which BuildObjectsSection sets to 2
    /// for model space, 1 for the primary paper block and 0 for all other blocks.
    /// </summary>
    internal static void WriteBlockBody(Dictionary<string, ulong> layerHandles, ulong hStyleMelronor, ulong hDimStyleStandard, ulong hModelRecord, Dictionary<string, ulong> blockRecordLookup, Dictionary<ulong, long> handleOffsets, MemoryStream objStream, DwgAc1032Internal.DwgMergedWriter mw, string bName, bool isAnon, byte entModeForChildren, ulong hRec, ulong hBeg, ulong hEnd, FSharpList<Tuple<ulong, DxfViewportSpec, bool>> vpList, FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>> entList)
    {
        WriteEntityHeader(mw, 4, hBeg, 0, hRec, ResolveLayerHandle(layerHandles, "0"), 0, 0UL);
        // The name is truncated by the same anonymous-block rule as in WriteBlockHeader, so the
        // record and the begin entity carry the same text.
        mw.text.WriteVariableText(isAnon && bName.Length >= 2 ? bName.Substring(0, 2) : bName);
        akp(handleOffsets, objStream, mw, hBeg);

        var vpRem = vpList;
        while (vpRem.TailOrNull != null)
        {
            var vpSpec = vpRem.HeadOrDefault;
            WriteViewportEntity(layerHandles, handleOffsets, objStream, mw, vpSpec.Item1, entModeForChildren, hRec, vpSpec.Item2, vpSpec.Item3);
            vpRem = vpRem.TailOrNull;
        }

        var entIter = entList;
        while (entIter.TailOrNull != null)
        {
            var tupleItem = entIter.HeadOrDefault;
            // Each tuple is (entity handle, entity, attribute handles, seqend handle); the last
            // two items matter only for inserts.
            WriteEntity(layerHandles, hStyleMelronor, hDimStyleStandard, hModelRecord, blockRecordLookup, handleOffsets, objStream, mw, entModeForChildren, hRec, tupleItem.Item1, tupleItem.Item2, tupleItem.Item3, tupleItem.Item4);
            entIter = entIter.TailOrNull;
        }

        WriteEntityHeader(mw, 5, hEnd, 0, hRec, ResolveLayerHandle(layerHandles, "0"), 0, 0UL);
        akp(handleOffsets, objStream, mw, hEnd);
    }

    /// <summary>
    /// Writes a dictionary (type 42): the entry count, fixed fields, then each key as text with its
    /// value handle, code 2, in the handle stream. An empty list writes count 0 and no entries.
    /// </summary>
    internal static void WriteDictionary(Dictionary<ulong, long> handleOffsets, MemoryStream objStream, DwgAc1032Internal.DwgMergedWriter mw, ulong hDict, ulong ownerH, FSharpList<Tuple<string, ulong>> entries)
    {
        WriteObjectHeader(mw, 42, hDict, ownerH);
        mw.main.WriteBitLong(entries.Length);
        mw.main.WriteBitShort(1);
        mw.main.WriteByte(0);
        var xxx = entries;
        while (xxx.TailOrNull != null)
        {
            Tuple<string, ulong> kv = xxx.HeadOrDefault;
            string key = kv.Item1;
            ulong h = kv.Item2;
            mw.text.WriteVariableText(key);
            mw.handles.HandleReference(2, h);
            xxx = xxx.TailOrNull;
        }
        akp(handleOffsets, objStream, mw, hDict);
    }

    /// <summary>
    /// Writes a layout (type 82) owned by the layout dictionary. It holds plot settings sized pw by
    /// ph, the layout name and tab order, limits and extents from 0,0 to pw,ph, the associated
    /// block record, and the viewports.
    /// </summary>
    internal static void WriteLayoutObject(ulong hDictLayout, Dictionary<ulong, long> handleOffsets, MemoryStream objStream, DwgAc1032Internal.DwgMergedWriter mw, ulong hLay, string layName, int tabOrd, double pw, double ph, ulong hAssocBlk, FSharpList<ulong> vpHandles)
    {
        WriteObjectHeader(mw, 82, hLay, hDictLayout);
        // The plot settings name is picked by width alone. 841 maps to the A1 name, 420 or 594 to
        // the A3 name, and 297 or anything under 400 to the A4 name.
        string canonicalPlotSettingsName = pw >= 800.0 ? "ISO_full_bleed_A1_(841.00_x_594.00_MM)" : (pw >= 400.0 ? "ISO_full_bleed_A3_(420.00_x_297.00_MM)" : "ISO_full_bleed_A4_(297.00_x_210.00_MM)");

        mw.text.WriteVariableText("");
        mw.text.WriteVariableText("none_device");
        mw.main.WriteBitShort(688);
        mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(pw); mw.main.WriteBitDouble(ph);
        mw.text.WriteVariableText(canonicalPlotSettingsName);
        mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(0.0); mw.main.WriteBitShort(1); mw.main.WriteBitShort(0); mw.main.WriteBitShort(1);
        mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(pw); mw.main.WriteBitDouble(ph); mw.main.WriteBitDouble(1.0); mw.main.WriteBitDouble(1.0);
        mw.text.WriteVariableText("monochrome.ctb"); mw.main.WriteBitShort(0); mw.main.WriteBitDouble(1.0); mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(0.0);
        mw.main.WriteBitShort(0); mw.main.WriteBitShort(2);
        mw.main.WriteBitShort(300);
        mw.handles.HandleReference(5, 0UL);
        mw.handles.HandleReference(4, 0UL);
        mw.text.WriteVariableText(layName);
        mw.main.WriteBitLong(tabOrd);
        mw.main.WriteBitShort(1);
        mw.main.Write3BitDouble(0.0, 0.0, 0.0);
        mw.main.WriteRawDouble(0.0); mw.main.WriteRawDouble(0.0);
        mw.main.WriteRawDouble(pw); mw.main.WriteRawDouble(ph);
        mw.main.Write3BitDouble(0.0, 0.0, 0.0);
        mw.main.Write3BitDouble(1.0, 0.0, 0.0);
        mw.main.Write3BitDouble(0.0, 1.0, 0.0);
        mw.main.WriteBitDouble(0.0);
        mw.main.WriteBitShort(0);
        mw.main.Write3BitDouble(0.0, 0.0, 0.0);
        mw.main.Write3BitDouble(pw, ph, 0.0);
        // The viewport count is followed by the associated block and then the first viewport
        // handle, which is 0 when there is none. After two null references, the full list is
        // written, first viewport included.
        mw.main.WriteBitLong(vpHandles.Length);
        mw.handles.HandleReference(4, hAssocBlk);
        ulong firstVpH = vpHandles.TailOrNull == null ? 0UL : vpHandles.HeadOrDefault;
        mw.handles.HandleReference(4, firstVpH);

        mw.handles.HandleReference(5, 0UL);
        mw.handles.HandleReference(5, 0UL);

        var xxx = vpHandles;
        while (xxx.TailOrNull != null)
        {
            ulong vh = xxx.HeadOrDefault;
            mw.handles.HandleReference(4, vh);
            xxx = xxx.TailOrNull;
        }

        akp(handleOffsets, objStream, mw, hLay);
    }

    /// <summary>
    /// Writes every object into one stream in a fixed order. The order is: block control and
    /// records; the layer, style and line type tables; the view, UCS, viewport, app id and
    /// dimension style tables; all block contents; the dictionaries; the multiline style; and the
    /// layouts. akp records each object's position in handleOffsets, so that dictionary is complete
    /// only when this method returns. paperBlocksWithHandles must hold at least one element,
    /// because Head and Tail throw on an empty F# list.
    /// </summary>
    internal static MemoryStream BuildObjectsSection(DxfDocument doc, List<DxfLayer> layerList, ulong hBlockCtrl, ulong hLayerCtrl, ulong hStyleCtrl, ulong hLTypeCtrl, ulong hViewCtrl, ulong hUcsCtrl, ulong hVPortCtrl, ulong hAppIdCtrl, ulong hDimStyleCtrl, Dictionary<string, ulong> ltypeHandles, Dictionary<string, ulong> layerHandles, ulong hStyleStandard, ulong hStyleMelronor, string fontFile, ulong hVPortActive, ulong hAppIdAcad, ulong hDimStyleStandard, ulong hRootDict, ulong hDictGroup, ulong hDictLayout, ulong hDictMLineStyle, ulong hDictPlotSettings, ulong hDictColor, ulong hMLineStyleStd, ulong hModelRecord, ulong hModelBegin, ulong hModelEnd, ulong hLayoutModel, ulong hPaperPrimaryRecord, Dictionary<string, ulong> blockRecordLookup, Dictionary<string, List<ulong>> insertRefsByBlock, FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>> modelEntitiesWithHandles, FSharpList<Tuple<string, bool, bool, ulong, ulong, ulong, ulong, Tuple<FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>>>> symbolBlocksWithHandles, FSharpList<Tuple<string, bool, bool, ulong, ulong, ulong, ulong, Tuple<FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>>>> dimBlocksWithHandles, FSharpList<Tuple<string, ulong, ulong, ulong, ulong, string, int, Tuple<double, double, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>, FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>>>> paperBlocksWithHandles, double extMinY, double extMinX, double extMaxY, double extMaxX, Dictionary<ulong, long> handleOffsets, Unit unitVar0)
    {
        MemoryStream objStream = new MemoryStream();
        // A four-byte value comes before the objects, so the first recorded offset is 4.
        objStream.Write(BitConverter.GetBytes(3530), 0, 4);
        DwgAc1032Internal.DwgMergedWriter mw = new DwgAc1032Internal.DwgMergedWriter();

        // Every paper block after the first becomes an ordinary block record through
        // SymbolBlockTupleMapper. It keeps its handles and is listed after the symbol and
        // dimension blocks.
        var extraPaperBlocks = ListModule.Map(SymbolBlockTupleMapper.Default, paperBlocksWithHandles.Tail);
        // allBlocks fixes the order of the control list, the block records and the block contents
        // alike.
        var allBlocks = ListModule.Append(symbolBlocksWithHandles, ListModule.Append(dimBlocksWithHandles, extraPaperBlocks));

        WriteObjectHeader(mw, 48, hBlockCtrl, 0UL);
        mw.main.WriteBitLong(allBlocks.Length);
        // The model and primary paper records are neither counted nor listed with code 2; they
        // follow as the two code-3 references.
        foreach (var blk in allBlocks) mw.handles.HandleReference(2, blk.Item4);
        mw.handles.HandleReference(3, hModelRecord);
        mw.handles.HandleReference(3, hPaperPrimaryRecord);
        akp(handleOffsets, objStream, mw, hBlockCtrl);

        // Model space owns only the entity handles; the attribute and seqend handles of inserts
        // are not listed here.
        WriteBlockHeader(hBlockCtrl, insertRefsByBlock, handleOffsets, objStream, mw, "*Model_Space", false, false, hModelRecord, hModelBegin, hModelEnd, hLayoutModel, ListModule.Map(EntityFirstHandleSelector.Default, modelEntitiesWithHandles));

        var primaryPaper = paperBlocksWithHandles.Head;
        var primaryVps = primaryPaper.Rest.Item3;
        ulong hPaperRec = primaryPaper.Item2;
        string paperName = primaryPaper.Item1;
        ulong hPaperLayout = primaryPaper.Item5;
        var primaryEnts = primaryPaper.Rest.Item4;
        ulong hPaperEnd = primaryPaper.Item4;
        ulong hPaperBegin = primaryPaper.Item3;
        // The primary paper block owns its viewports first, with the overall sheet viewport at the
        // head, and then its entities.
        WriteBlockHeader(hBlockCtrl, insertRefsByBlock, handleOffsets, objStream, mw, paperName, false, false, hPaperRec, hPaperBegin, hPaperEnd, hPaperLayout, ListModule.Append(ListModule.Map(ViewportKeyPicker.Default, primaryVps), ListModule.Map(EntityHandleSelector.Default, primaryEnts)));

        foreach (var blk in allBlocks)
        {
            WriteBlockHeader(hBlockCtrl, insertRefsByBlock, handleOffsets, objStream, mw, blk.Item1, blk.Item2, blk.Item3, blk.Item4, blk.Item5, blk.Item6, blk.Item7, ListModule.Append(ListModule.Map(ViewportKeyReader.Default, blk.Rest.Item2), ListModule.Map(EntityHandleReader.Default, blk.Rest.Item1)));
        }

        WriteObjectHeader(mw, 50, hLayerCtrl, 0UL);
        // layerHandles must hold a handle for every layer in layerList; otherwise the indexer
        // throws KeyNotFoundException.
        mw.main.WriteBitLong(layerList.Count);
        foreach (var lay in layerList) mw.handles.HandleReference(2, layerHandles[lay.layerName]);
        akp(handleOffsets, objStream, mw, hLayerCtrl);
        foreach (var lay in layerList)
        {
            ulong hLayer = layerHandles[lay.layerName];
            WriteObjectHeader(mw, 51, hLayer, hLayerCtrl);
            mw.text.WriteVariableText(lay.layerName);
            mw.main.WriteBitShort(0);
            short lwIndex = DwgAc1032Internal.lineWeightToDwgIndex(lay.layerLineWeightMm);
            // The line weight index is shifted left five bits and combined with 16: index 3 gives
            // 3 << 5 | 16 = 112.
            mw.main.WriteBitShort((short)((lwIndex << 5) | 16));
            mw.main.WriteCmColorIndex((short)lay.layerColorIndex);
            mw.handles.HandleReference(5, 0UL); mw.handles.HandleReference(5, 0UL); mw.handles.HandleReference(5, 0UL);
            // The layer's line type uses the Continuous fallback, so an unknown name does not
            // throw.
            mw.handles.HandleReference(5, ResolveLineTypeHandle(ltypeHandles, lay.layerLineType));
            mw.handles.HandleReference(5, 0UL);
            akp(handleOffsets, objStream, mw, hLayer);
        }

        WriteObjectHeader(mw, 52, hStyleCtrl, 0UL);
        // Exactly two styles, hStyleStandard and hStyleMelronor, matching the two WriteTextStyle
        // calls that follow.
        mw.main.WriteBitLong(2);
        mw.handles.HandleReference(2, hStyleStandard);
        mw.handles.HandleReference(2, hStyleMelronor);
        akp(handleOffsets, objStream, mw, hStyleCtrl);
        WriteTextStyle(hStyleCtrl, handleOffsets, objStream, mw, hStyleStandard, "Standard", "txt");
        WriteTextStyle(hStyleCtrl, handleOffsets, objStream, mw, hStyleMelronor, "MELRONOR_KO", fontFile);

        // The control lists every definition except ByBlock and ByLayer (matched
        // case-insensitively) with code 2, then those two with code 3. Those two lookups use the
        // exact keys "ByBlock" and "ByLayer", which must exist in ltypeHandles.
        var namedLineTypes = ListModule.Filter(NotBlockOrLayerFilter.Default, AddressParsing.DxfWriterHelpers.LinetypeDefinitions);
        WriteObjectHeader(mw, 56, hLTypeCtrl, 0UL);
        mw.main.WriteBitLong(namedLineTypes.Length);
        foreach (var lt in namedLineTypes) mw.handles.HandleReference(2, ltypeHandles[lt.Item1]);
        mw.handles.HandleReference(3, ltypeHandles["ByBlock"]);
        mw.handles.HandleReference(3, ltypeHandles["ByLayer"]);
        akp(handleOffsets, objStream, mw, hLTypeCtrl);
        // Unlike the control list, this loop writes all definitions, ByBlock and ByLayer included,
        // so every name needs a handle.
        foreach (var lt in AddressParsing.DxfWriterHelpers.LinetypeDefinitions)
        {
            FSharpList<double> dashes = lt.Item3;
            string ltName = lt.Item1;
            string ltDesc = lt.Item2;
            ulong hLt = ltypeHandles[ltName];
            WriteObjectHeader(mw, 57, hLt, hLTypeCtrl);
            mw.text.WriteVariableText(ltName);
            mw.main.WriteBitShort(0);
            mw.text.WriteVariableText(ltDesc);
            double patternLength = 0.0;
            // The pattern length is the sum of the absolute dash values: 12.5 and -6.25 give
            // 18.75.
            foreach (double dash in dashes) patternLength += Math.Abs(dash);
            mw.main.WriteBitDouble(patternLength);
            mw.main.WriteByte((byte)65);
            // The dash count is stored in a single byte, the form this cast produces.
            mw.main.WriteByte((byte)dashes.Length);
            foreach (double dash in dashes)
            {
                mw.main.WriteBitDouble(dash);
                mw.main.WriteBitShort(0);
                mw.main.WriteRawDouble(0.0); mw.main.WriteRawDouble(0.0);
                mw.main.WriteBitDouble(1.0); mw.main.WriteBitDouble(0.0);
                mw.main.WriteBitShort(0);
            }
            mw.handles.HandleReference(5, 0UL);
            // Writes one null reference, plus one more per dash.
            for (int i = 0; i < dashes.Length; i++) mw.handles.HandleReference(5, 0UL);
            akp(handleOffsets, objStream, mw, hLt);
        }

        WriteObjectHeader(mw, 60, hViewCtrl, 0UL);
        mw.main.WriteBitLong(0);
        akp(handleOffsets, objStream, mw, hViewCtrl);
        WriteObjectHeader(mw, 62, hUcsCtrl, 0UL);
        mw.main.WriteBitLong(0);
        akp(handleOffsets, objStream, mw, hUcsCtrl);
        WriteObjectHeader(mw, 64, hVPortCtrl, 0UL);
        mw.main.WriteBitLong(1);
        mw.handles.HandleReference(2, hVPortActive);
        akp(handleOffsets, objStream, mw, hVPortCtrl);

        WriteObjectHeader(mw, 65, hVPortActive, hVPortCtrl);
        mw.text.WriteVariableText("*Active");
        mw.main.WriteBitShort(0);
        // View height and width are the extents plus a 40-unit margin, never less than 297 by 420.
        // Y extents 0 to 500 give 540; Y extents 0 to 100 give 297.
        double viewHeight = Math.Max(297.0, extMaxY - extMinY + 40.0);
        double viewWidth = Math.Max(420.0, extMaxX - extMinX + 40.0);
        mw.main.WriteBitDouble(viewHeight);
        mw.main.WriteBitDouble(viewWidth);
        // The view centre is the midpoint of the extents.
        mw.main.WriteRawDouble((extMinX + extMaxX) * 0.5); mw.main.WriteRawDouble((extMinY + extMaxY) * 0.5);
        mw.main.Write3BitDouble(0.0, 0.0, 0.0);
        mw.main.Write3BitDouble(0.0, 0.0, 1.0);
        mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(50.0); mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(0.0);
        for (int i = 1; i < 5; i++) mw.main.WriteBit(false);
        mw.main.WriteByte(0);
        mw.main.WriteBit(true);
        mw.main.WriteByte(1);
        mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(0.0);
        mw.main.WriteCmColorIndex(0);
        mw.main.WriteRawDouble(0.0); mw.main.WriteRawDouble(0.0);
        mw.main.WriteRawDouble(1.0); mw.main.WriteRawDouble(1.0);
        mw.main.WriteBit(false);
        mw.main.WriteBitShort(1000);
        mw.main.WriteBit(true); mw.main.WriteBit(true); mw.main.WriteBit(false); mw.main.WriteBit(false);
        mw.main.WriteRawDouble(10.0); mw.main.WriteRawDouble(10.0);
        mw.main.WriteBit(false); mw.main.WriteBit(false);
        mw.main.WriteBitShort(0);
        mw.main.WriteBitDouble(0.0);
        mw.main.WriteRawDouble(0.0); mw.main.WriteRawDouble(0.0);
        mw.main.WriteRawDouble(0.5); mw.main.WriteRawDouble(0.5);
        mw.main.WriteBit(false); mw.main.WriteBit(true);
        mw.main.Write3BitDouble(0.0, 0.0, 0.0);
        mw.main.Write3BitDouble(1.0, 0.0, 0.0);
        mw.main.Write3BitDouble(0.0, 1.0, 0.0);
        mw.main.WriteBitDouble(0.0);
        mw.main.WriteBitShort(0);
        mw.main.WriteBitShort(3);
        mw.main.WriteBitShort(5);
        mw.handles.HandleReference(5, 0UL);
        for (int i = 1; i < 4; i++) mw.handles.HandleReference(4, 0UL);
        mw.handles.HandleReference(5, 0UL);
        mw.handles.HandleReference(5, 0UL);
        akp(handleOffsets, objStream, mw, hVPortActive);

        WriteObjectHeader(mw, 66, hAppIdCtrl, 0UL);
        mw.main.WriteBitLong(1);
        mw.handles.HandleReference(2, hAppIdAcad);
        akp(handleOffsets, objStream, mw, hAppIdCtrl);
        WriteObjectHeader(mw, 67, hAppIdAcad, hAppIdCtrl);
        mw.text.WriteVariableText("ACAD");
        mw.main.WriteBitShort(0);
        mw.main.WriteByte(0);
        mw.handles.HandleReference(5, 0UL);
        akp(handleOffsets, objStream, mw, hAppIdAcad);

        WriteObjectHeader(mw, 68, hDimStyleCtrl, 0UL);
        mw.main.WriteBitLong(1);
        mw.main.WriteByte(0);
        mw.handles.HandleReference(2, hDimStyleStandard);
        akp(handleOffsets, objStream, mw, hDimStyleCtrl);
        // The STANDARD dimension style repeats the header's dimension values in the same order,
        // starting from doc.dimensionScale.
        WriteObjectHeader(mw, 69, hDimStyleStandard, hDimStyleCtrl);
        mw.text.WriteVariableText("STANDARD");
        mw.main.WriteBitShort(0);
        mw.text.WriteVariableText(""); mw.text.WriteVariableText("");
        mw.main.WriteBitDouble(doc.dimensionScale);
        mw.main.WriteBitDouble(2.5);
        mw.main.WriteBitDouble(1.0);
        mw.main.WriteBitDouble(6.0);
        mw.main.WriteBitDouble(1.2);
        mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(0.0);
        mw.main.WriteBitDouble(1.0);
        mw.main.WriteBitDouble(Math.PI / 4.0);
        mw.main.WriteBitShort(0); mw.main.WriteCmColorIndex(0);
        mw.main.WriteBit(false); mw.main.WriteBit(false); mw.main.WriteBit(false); mw.main.WriteBit(false); mw.main.WriteBit(false); mw.main.WriteBit(false);
        mw.main.WriteBitShort(1); mw.main.WriteBitShort(8); mw.main.WriteBitShort(0); mw.main.WriteBitShort(0);
        mw.main.WriteBitDouble(2.5); mw.main.WriteBitDouble(2.5); mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(25.4);
        mw.main.WriteBitDouble(1.0); mw.main.WriteBitDouble(0.0); mw.main.WriteBitDouble(1.0);
        mw.main.WriteBitDouble(0.8); mw.main.WriteBitDouble(0.0);
        mw.main.WriteBit(false);
        mw.main.WriteBitShort(2);
        mw.main.WriteBit(false); mw.main.WriteBit(false); mw.main.WriteBit(false); mw.main.WriteBit(false);
        mw.main.WriteCmColorIndex(0); mw.main.WriteCmColorIndex(0); mw.main.WriteCmColorIndex(0);
        mw.main.WriteBitShort(0); mw.main.WriteBitShort(2); mw.main.WriteBitShort(2); mw.main.WriteBitShort(2); mw.main.WriteBitShort(2); mw.main.WriteBitShort(0); mw.main.WriteBitShort(0); mw.main.WriteBitShort(2); mw.main.WriteBitShort((short)46); mw.main.WriteBitShort(0); mw.main.WriteBitShort(0);
        mw.main.WriteBit(false); mw.main.WriteBit(false); mw.main.WriteBitShort(1); mw.main.WriteBitShort(0); mw.main.WriteBitShort(0); mw.main.WriteBitShort(0);
        mw.main.WriteBit(false);
        mw.main.WriteBitShort(3);
        mw.main.WriteBit(false); mw.main.WriteBit(false);
        mw.main.WriteBitDouble(100.0);
        mw.text.WriteVariableText("");
        mw.main.WriteBitDouble(100.0);
        mw.text.WriteVariableText("");
        mw.main.WriteBitShort(-2); mw.main.WriteBitShort(-2);
        mw.main.WriteBit(false);
        mw.handles.HandleReference(5, 0UL);
        mw.handles.HandleReference(5, hStyleMelronor);
        for (int i = 1; i < 5; i++) mw.handles.HandleReference(5, 0UL);
        for (int i = 1; i < 4; i++) mw.handles.HandleReference(5, 0UL);
        akp(handleOffsets, objStream, mw, hDimStyleStandard);

        // Block contents come after every table: first model space with child mode 2 and no
        // viewports, then the primary paper block with mode 1, then the other blocks with mode 0.
        WriteBlockBody(layerHandles, hStyleMelronor, hDimStyleStandard, hModelRecord, blockRecordLookup, handleOffsets, objStream, mw, "*Model_Space", false, 2, hModelRecord, hModelBegin, hModelEnd, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>.Empty, modelEntitiesWithHandles);
        WriteBlockBody(layerHandles, hStyleMelronor, hDimStyleStandard, hModelRecord, blockRecordLookup, handleOffsets, objStream, mw, paperName, false, 1, hPaperRec, hPaperBegin, hPaperEnd, primaryVps, primaryEnts);
        foreach (var blk in allBlocks)
        {
            WriteBlockBody(layerHandles, hStyleMelronor, hDimStyleStandard, hModelRecord, blockRecordLookup, handleOffsets, objStream, mw, blk.Item1, blk.Item2, 0, blk.Item4, blk.Item5, blk.Item6, blk.Rest.Item2, blk.Rest.Item1);
        }

        // The root dictionary has owner 0 and five keys. Each named dictionary written below uses
        // hRootDict as its owner.
        WriteDictionary(handleOffsets, objStream, mw, hRootDict, 0UL, ListModule.OfArray(new[]
        {
            new Tuple<string, ulong>("ACAD_COLOR", hDictColor),
            new Tuple<string, ulong>("ACAD_GROUP", hDictGroup),
            new Tuple<string, ulong>("ACAD_LAYOUT", hDictLayout),
            new Tuple<string, ulong>("ACAD_MLINESTYLE", hDictMLineStyle),
            new Tuple<string, ulong>("ACAD_PLOTSETTINGS", hDictPlotSettings)
        }));
        WriteDictionary(handleOffsets, objStream, mw, hDictColor, hRootDict, FSharpList<Tuple<string, ulong>>.Empty);
        WriteDictionary(handleOffsets, objStream, mw, hDictGroup, hRootDict, FSharpList<Tuple<string, ulong>>.Empty);
        WriteDictionary(handleOffsets, objStream, mw, hDictPlotSettings, hRootDict, FSharpList<Tuple<string, ulong>>.Empty);
        WriteDictionary(handleOffsets, objStream, mw, hDictMLineStyle, hRootDict, FSharpList<Tuple<string, ulong>>.Cons(new Tuple<string, ulong>("Standard", hMLineStyleStd), FSharpList<Tuple<string, ulong>>.Empty));
        // The layout dictionary holds "Model" first, then one entry per paper block that pairs its
        // layout name with its layout handle.
        var layoutEntries = FSharpList<Tuple<string, ulong>>.Cons(new Tuple<string, ulong>("Model", hLayoutModel), ListModule.Map(LayoutNameEntry.Default, paperBlocksWithHandles));
        WriteDictionary(handleOffsets, objStream, mw, hDictLayout, hRootDict, layoutEntries);

        WriteObjectHeader(mw, 73, hMLineStyleStd, hDictMLineStyle);
        mw.text.WriteVariableText("Standard");
        mw.text.WriteVariableText("");
        mw.main.WriteBitShort(0);
        mw.main.WriteCmColorIndex(256);
        // Both angles are PI / 2, that is 90 degrees.
        mw.main.WriteBitDouble(Math.PI / 2.0);
        mw.main.WriteBitDouble(Math.PI / 2.0);
        mw.main.WriteByte(2);
        // Two elements at +0.5 and -0.5, matching the count byte 2 above. Each uses colour index
        // 256 and the ByLayer line type.
        foreach (double elementOffset in new[] { 0.5, -0.5 })
        {
            mw.main.WriteBitDouble(elementOffset);
            mw.main.WriteCmColorIndex(256);
            mw.handles.HandleReference(5, ResolveLineTypeHandle(ltypeHandles, "ByLayer"));
        }
        akp(handleOffsets, objStream, mw, hMLineStyleStd);

        // The model layout uses tab order 0, the fixed 420 by 297 sheet and no viewports, and is
        // tied to hModelRecord.
        WriteLayoutObject(hDictLayout, handleOffsets, objStream, mw, hLayoutModel, "Model", 0, 420.0, 297.0, hModelRecord, FSharpList<ulong>.Empty);
        foreach (var paper in paperBlocksWithHandles)
        {
            // Each paper layout takes its layout handle, name, tab order, sheet width, sheet
            // height and record handle from its tuple, together with the handles of all its
            // viewports, the overall one first.
            WriteLayoutObject(hDictLayout, handleOffsets, objStream, mw, paper.Item5, paper.Item6, paper.Item7, paper.Rest.Item1, paper.Rest.Item2, paper.Item2, ListModule.Map(ViewportHandleExtractor.Default, paper.Rest.Item3));
        }
        return objStream;
    }

    /// <summary>
    /// Writes v0 as little-endian 7-bit groups, with the high bit set on every byte that has more
    /// bytes after it, and returns the byte count. 300 gives 0xAC, 0x02, a count of 2. A ulong
    /// needs at most ten bytes, the size of the caller's buffer.
    /// </summary>
    internal static int WriteUnsignedVarint(byte[] hBuf, ulong v0)
    {
        ulong rest = v0;
        int pos = 0;
        while (rest >= 128UL)
        {
            hBuf[pos] = (byte)((rest & 127UL) | 128UL);
            pos++;
            rest >>= 7;
        }
        hBuf[pos] = (byte)rest;
        return pos + 1;
    }

    /// <summary>
    /// Writes the magnitude in 7-bit groups like WriteUnsignedVarint, but the last byte keeps only
    /// six value bits and uses 0x40 as the sign. 50 gives 0x32; -200 gives 0xC8, 0x41. An int needs
    /// at most five bytes, which fits the caller's six-byte buffer.
    /// </summary>
    internal static int WriteSignedVarint(byte[] oBuf, int v0)
    {
        int pos = 0;
        bool negative = v0 < 0;
        int rest = negative ? -v0 : v0;
        while (rest >= 64)
        {
            oBuf[pos] = (byte)((rest & 127) | 128);
            pos++;
            rest >>= 7;
        }
        oBuf[pos] = negative ? (byte)(rest | 64) : (byte)rest;
        return pos + 1;
    }

    /// <summary>
    /// Builds the handle map from handleOffsets. Entries are sorted by handle, and each stores its
    /// handle and offset as differences from the previous entry. Entries are grouped in blocks of
    /// at most 2032 bytes, counting the two size bytes; the first entry of each block is taken from
    /// zero. For example, handle 5 at offset 4 followed by handle 6 at offset 40 gives the pairs
    /// (5, 4) and (1, 36).
    /// </summary>
    internal static MemoryStream BuildHandleMapSection(Dictionary<ulong, long> handleOffsets, Unit unitVar0)
    {
        MemoryStream mapStream = new MemoryStream();
        Tuple<ulong, long>[] sorted = SeqModule.ToArray(SeqModule.SortBy(BlockHandleKey.Default, SeqModule.Map(KeyValueToTupleMapper.Default, handleOffsets)));
        byte[] handleBuf = new byte[10];
        byte[] offsetBuf = new byte[6];
        long sectionStart = mapStream.Position;
        // Two placeholder bytes for the block size, which ali fills in once the block ends.
        mapStream.WriteByte(0);
        mapStream.WriteByte(0);
        ulong lastHandle = 0UL;
        long lastOffset = 0L;
        for (int i = 0; i < sorted.Length; i++)
        {
            long offset = sorted[i].Item2;
            ulong handle = sorted[i].Item1;
            int handleLen = WriteUnsignedVarint(handleBuf, handle - lastHandle);
            // Offset differences are signed because sorting by handle does not sort the offsets.
            // The cast keeps the low 32 bits of the difference.
            int offsetLen = WriteSignedVarint(offsetBuf, (int)(offset - lastOffset));
            // The test counts the size bytes already written: a block at 2030 bytes, size bytes
            // included, cannot take a 3-byte entry, since 2033 exceeds 2032.
            if (mapStream.Position - sectionStart + (handleLen + offsetLen) > 2032L)
            {
                ali(mapStream, sectionStart);
                sectionStart = mapStream.Position;
                mapStream.WriteByte(0);
                mapStream.WriteByte(0);
                // The entry is recomputed against zero because each block's differences start from
                // zero.
                handleLen = WriteUnsignedVarint(handleBuf, handle);
                offsetLen = WriteSignedVarint(offsetBuf, (int)offset);
            }
            mapStream.Write(handleBuf, 0, handleLen);
            mapStream.Write(offsetBuf, 0, offsetLen);
            lastHandle = handle;
            lastOffset = offset;
        }
        // Closes the last entry block, then writes an empty block of size 2 with its CRC as the
        // final block.
        ali(mapStream, sectionStart);
        long finalStart = mapStream.Position;
        mapStream.WriteByte(0);
        mapStream.WriteByte(0);
        ali(mapStream, finalStart);
        return mapStream;
    }

    /// <summary>
    /// Closes one object: the merged streams are finished, the object's offset in the objects
    /// section is recorded under its handle, and the object is written as its byte size (MS), the
    /// bit size of its handle stream (MC), the data and a CRC (seed 0xC0C1) over all three.
    /// </summary>
    internal static void akp(Dictionary<ulong, long> handleOffsets, MemoryStream objStream, DwgAc1032Internal.DwgMergedWriter mw, ulong handle)
    {
        mw.WriteSpearShift();
        byte[] data = mw.ToByteArray();
        // This is the bit count of the handle stream part: total bits minus HandleStartBits. A
        // 40-byte object whose handles start at bit 250 gives 320 - 250 = 70. A negative result is
        // clamped to 0 below.
        long handleBits = (long)data.Length * 8L - mw.HandleStartBits;
        // The offset is taken before anything is written, so it points at the size prefix. If a
        // handle is closed twice, only its later offset is kept.
        handleOffsets[handle] = objStream.Position;
        MemoryStream record = new MemoryStream();
        CreateSizeWriter(record).Invoke((uint)data.Length);
        CreateHandleWriter(record).Invoke((ulong)Math.Max(0L, handleBits));
        record.Write(data, 0, data.Length);
        byte[] body = record.ToArray();
        // The CRC covers the size prefix, the bit count and the data, and is appended after them
        // in machine byte order.
        ushort crc = DwgAc1032Internal.computeCrc8(0xC0C1, body, 0, body.Length);
        objStream.Write(body, 0, body.Length);
        objStream.Write(BitConverter.GetBytes(crc), 0, 2);
        // The writer is reset so it is empty for the next object.
        mw.ResetStream();
    }

    /// <summary>
    /// Closes one handle-map block that started at sectionStart: its size (the two size bytes
    /// included) goes big-endian into those two bytes, and a big-endian CRC (seed 0xC0C1) over the
    /// block follows it.
    /// </summary>
    internal static void ali(MemoryStream mapStream, long sectionStart)
    {
        long end = mapStream.Position;
        int size = (int)(end - sectionStart);
        // GetBuffer exposes the backing array, so the size is patched in place without moving the
        // stream position. The size counts the two size bytes and the entries but not the CRC; a
        // block running from 0 to 32 stores 0x00, 0x20.
        byte[] buffer = mapStream.GetBuffer();
        buffer[sectionStart] = (byte)((size >> 8) & 0xFF);
        buffer[sectionStart + 1] = (byte)(size & 0xFF);
        // The CRC is computed after the size is patched, so it covers the size bytes as well as
        // the entries.
        ushort crc = DwgAc1032Internal.computeCrc8(0xC0C1, buffer, (int)sectionStart, size);
        mapStream.Position = end;
        mapStream.WriteByte((byte)(crc >> 8));
        mapStream.WriteByte((byte)(crc & 0xFF));
    }

    /// <summary>
    /// LZ77 (AC18) compression of source[offset .. offset+totalSize): literal runs and matches
    /// found through DwgAc1032Internal.FindLzMatch, closed by the end code 0x11 0x00 0x00.
    /// </summary>
    internal static void CompressLz77(byte[] source, int offset, int totalSize, MemoryStream dest)
    {
        // Every slot starts at -1 before the table is handed to FindLzMatch.
        int[] block = new int[32768];
        for (int i = 0; i < block.Length; i++) block[i] = -1;
        int totalOffset = offset + totalSize;
        FSharpRef<int> currOffset = new FSharpRef<int>(offset);
        // Scanning starts four bytes in, so the first literal run holds at least four bytes.
        FSharpRef<int> currPosition = new FSharpRef<int>(offset + 4);
        int pendingLength = 0;
        int pendingDistance = 0;
        // The scan stops 19 bytes before the end, and the tail goes out in the final literal run.
        // With totalSize 100, match searches run only up to offset + 80.
        while (currPosition.contents < totalOffset - 19)
        {
            FSharpOption<Tuple<int, int>> match = DwgAc1032Internal.FindLzMatch(source, offset, block, totalOffset, currPosition, null);
            // With no match, the scan moves on one byte, and that byte stays in the current
            // literal run.
            if (match == null)
            {
                currPosition.contents++;
                continue;
            }
            // A match record needs the count of literals that follow it. Each match is therefore
            // held as pending and written only once the next match, or the end of input, fixes
            // that count.
            int literals = currPosition.contents - currOffset.contents;
            if (pendingLength != 0)
            {
                DwgAc1032Internal.WriteMatchRecord(dest, pendingDistance, pendingLength, literals);
            }
            // WriteLiteralRun receives currOffset by reference; the next lines set it again
            // explicitly after the match.
            DwgAc1032Internal.WriteLiteralRun(source, dest, currOffset, literals);
            currPosition.contents += match.Value.Item1;
            currOffset.contents = currPosition.contents;
            pendingLength = match.Value.Item1;
            pendingDistance = match.Value.Item2;
        }
        // The bytes left after the last match, including the unsearched tail, form the final
        // literal run, written after the pending match.
        int rest = totalOffset - currOffset.contents;
        if (pendingLength != 0)
        {
            DwgAc1032Internal.WriteMatchRecord(dest, pendingDistance, pendingLength, rest);
        }
        DwgAc1032Internal.WriteLiteralRun(source, dest, currOffset, rest);
        dest.WriteByte(0x11);
        dest.WriteByte(0);
        dest.WriteByte(0);
    }

    /// <summary>
    /// Writes one data page of a section: padding to the page start, the 32-byte page header
    /// (type 0x4163043B, section id, stored size, page size, offset in the section, header and data
    /// checksums) masked with the page's own address, then the stored data and padding to a
    /// multiple of 32, counted in the page's size. A compressed page always holds decompPageSize bytes,
    /// zero-filled past the end of the section.
    /// </summary>
    internal static void alo(MemoryStream fileStream, List<DwgAc1032Internal.LocalSectionPage> localPages, bool isCompressed, int decompPageSize, int sectionIndex, DwgAc1032Internal.SectionDescriptor descriptor, byte[] data, int offset, int length)
    {
        MemoryStream stored = new MemoryStream();
        if (isCompressed)
        {
            byte[] page = new byte[decompPageSize];
            Buffer.BlockCopy(data, offset, page, 0, length);
            CompressLz77(page, 0, decompPageSize, stored);
        }
        else
        {
            stored.Write(data, offset, length);
        }
        byte[] storedBytes = stored.ToArray();
        int padding = DwgAc1032Internal.padAlignment32(storedBytes.Length);
        // The page starts where the padding ends. seeker is both the recorded page position and
        // the seed of the header mask.
        PadToPageBoundary(fileStream, null);
        long seeker = fileStream.Position;
        uint dataChecksum = DwgAc1032Internal.computeAdler32(0U, storedBytes, 0, storedBytes.Length);
        // The first constructor value is one more than the number of pages already in localPages,
        // a list that spans all sections.
        var localPage = new DwgAc1032Internal.LocalSectionPage(localPages.Count + 1, 0, (ulong)offset, seeker, 0L, (ulong)storedBytes.Length, (ulong)length, (long)(storedBytes.Length + 32 + padding), 0UL, dataChecksum);
        byte[] header = PageHeaderBytes(sectionIndex, localPage);
        // The header checksum is an Adler-32 over the header, seeded with the data checksum, and
        // computed on a header built before Checksum is assigned. The header is then rebuilt with
        // the result, so the checksum never covers its own value.
        localPage.Checksum = DwgAc1032Internal.computeAdler32(dataChecksum, header, 0, header.Length);
        header = PageHeaderBytes(sectionIndex, localPage);
        // Masking happens after the checksum, so the checksum is over the unmasked header.
        XorBufferWithSeed(header, seeker);
        fileStream.Write(header, 0, header.Length);
        fileStream.Write(storedBytes, 0, storedBytes.Length);
        if (padding > 0)
        {
            fileStream.Write(DwgAc1032Internal.magicSequence, 0, padding);
        }
        // Size is the number of bytes actually written from seeker onward: header, stored data and
        // padding.
        localPage.Size = fileStream.Position - seeker;
        descriptor.PageCount = descriptor.PageCount + 1;
        descriptor.Pages.Add(localPage);
        localPages.Add(localPage);
    }

    /// <summary>
    /// Builds the 32-byte header in machine byte order: the type word, the section index,
    /// CompressedSize, PageSize, an 8-byte Offset, Checksum, and the Oda word.
    /// </summary>
    internal static byte[] PageHeaderBytes(int sectionIndex, DwgAc1032Internal.LocalSectionPage page)
    {
        MemoryStream header = new MemoryStream();
        header.Write(BitConverter.GetBytes(0x4163043B), 0, 4);
        header.Write(BitConverter.GetBytes(sectionIndex), 0, 4);
        header.Write(BitConverter.GetBytes((int)page.CompressedSize), 0, 4);
        header.Write(BitConverter.GetBytes((int)page.PageSize), 0, 4);
        header.Write(BitConverter.GetBytes((long)page.Offset), 0, 8);
        header.Write(BitConverter.GetBytes((uint)page.Checksum), 0, 4);
        header.Write(BitConverter.GetBytes(page.Oda), 0, 4);
        return header.ToArray();
    }

    /// <summary>
    /// Writes Position mod 32 bytes, taken from the start of magicSequence. At a multiple of 32,
    /// nothing is written.
    /// </summary>
    internal static void PadToPageBoundary(MemoryStream fileStream, Unit unitVar0)
    {
        int padCount = (int)(fileStream.Position % 32L);
        for (int i = 0; i < padCount; i++)
        {
            fileStream.WriteByte(DwgAc1032Internal.magicSequence[i]);
        }
    }

    /// <summary>
    /// XORs each full 4-byte word with 0x4164536B combined with the low 32 bits of seekerPos; a
    /// trailing partial word is left unmasked. XOR is its own inverse, so masking twice with the
    /// same position restores the buffer.
    /// </summary>
    internal static void XorBufferWithSeed(byte[] buf, long seekerPos)
    {
        byte[] mask = BitConverter.GetBytes(0x4164536B ^ (int)seekerPos);
        int wordCount = buf.Length / 4;
        for (int w = 0; w < wordCount; w++)
        {
            for (int j = 0; j < 4; j++)
            {
                buf[w * 4 + j] = (byte)(buf[w * 4 + j] ^ mask[j]);
            }
        }
    }

    /// <summary>
    /// Returns true for a count of 0, and stops at the first non-zero byte.
    /// </summary>
    internal static bool IsAllZero(byte[] buf, int offset, int count)
    {
        bool allZero = true;
        int i = offset;
        while (allZero && i < offset + count)
        {
            if (buf[i] != 0) allZero = false;
            i++;
        }
        return allZero;
    }

    /// <summary>
    /// Registers a descriptor for the section, whose index is the number of descriptors already
    /// registered, then writes full pages of decompPageSize bytes and a last partial page. With a
    /// page size of 1000 and 2500 bytes of data, pages start at 0, 1000 and 2000, and the last
    /// holds 500 bytes. That last page is skipped when all 500 bytes are zero, while an all-zero
    /// full page is still written.
    /// </summary>
    internal static void WriteSectionPages(MemoryStream fileStream, List<DwgAc1032Internal.SectionDescriptor> descriptors, Dictionary<string, DwgAc1032Internal.SectionDescriptor> descriptorByName, List<DwgAc1032Internal.LocalSectionPage> localPages, string name, MemoryStream secMs, bool isCompressed, int decompPageSize)
    {
        int sectionIndex = descriptors.Count;
        // Compression type 2 marks compressed sections and 1 marks stored ones.
        var descriptor = new DwgAc1032Internal.SectionDescriptor(name, sectionIndex, (ulong)secMs.Length, (ulong)decompPageSize, isCompressed ? 2 : 1, 0, new List<DwgAc1032Internal.LocalSectionPage>());
        descriptors.Add(descriptor);
        descriptorByName[name] = descriptor;
        // GetBuffer may be longer than the data, so only secMs.Length bytes are paged.
        byte[] data = secMs.GetBuffer();
        int dataLength = (int)secMs.Length;
        int fullPages = dataLength / decompPageSize;
        int offset = 0;
        for (int page = 0; page < fullPages; page++)
        {
            alo(fileStream, localPages, isCompressed, decompPageSize, sectionIndex, descriptor, data, offset, decompPageSize);
            offset += decompPageSize;
        }
        int remainder = dataLength % decompPageSize;
        if (remainder > 0 && !IsAllZero(data, offset, remainder))
        {
            alo(fileStream, localPages, isCompressed, decompPageSize, sectionIndex, descriptor, data, offset, remainder);
        }
    }

    internal static FSharpFunc<Stream, Unit> CreatePageWriter(DwgAc1032Internal.LocalSectionPage page)
    {
        return new SectionPageWriter(page);
    }

    /// <summary>
    /// Allocates a paper block's name and handles. Index 0 is named "*Paper_Space", index 1
    /// "*Paper_Space0" and index 2 "*Paper_Space1". The tab order is at least 1, so 0 becomes 1 and
    /// 3 stays 3.
    /// </summary>
    internal sealed class PaperBlockFactory : OptimizedClosures.FSharpFunc<int, Tuple<DxfPaperLayoutSpec, FSharpList<DxfInternal.Entity>>, Tuple<string, ulong, ulong, ulong, ulong, string, int, Tuple<double, double, FSharpList<DxfViewportSpec>, FSharpList<DxfInternal.Entity>>>>
    {
        /// <summary>
        /// The shared counter; every factory holding it advances the same handle sequence.
        /// </summary>
        public FSharpRef<ulong> nextSeed;

        internal PaperBlockFactory(FSharpRef<ulong> nextSeed)
        {
            this.nextSeed = nextSeed;
        }

        public override Tuple<string, ulong, ulong, ulong, ulong, string, int, Tuple<double, double, FSharpList<DxfViewportSpec>, FSharpList<DxfInternal.Entity>>> Invoke(int idx, Tuple<DxfPaperLayoutSpec, FSharpList<DxfInternal.Entity>> tupledArg)
        {
            DxfPaperLayoutSpec spec = tupledArg.Item1;
            FSharpList<DxfInternal.Entity> ents = tupledArg.Item2;
            string blockName = idx == 0 ? "*Paper_Space" : "*Paper_Space" + (idx - 1).ToString(CultureInfo.InvariantCulture);
            // Handles are taken in the order record, begin, end, layout. With nextSeed at 100 they
            // are 100, 101, 102 and 103, and the seed ends at 104.
            ulong hRec = nextSeed.contents++;
            ulong hBeg = nextSeed.contents++;
            ulong hEnd = nextSeed.contents++;
            ulong hLayout = nextSeed.contents++;
            int tabOrder = 1 < spec.TabOrderValue ? spec.TabOrderValue : 1;
            return new Tuple<string, ulong, ulong, ulong, ulong, string, int, Tuple<double, double, FSharpList<DxfViewportSpec>, FSharpList<DxfInternal.Entity>>>(blockName, hRec, hBeg, hEnd, hLayout, spec.NameValue, tabOrder, new Tuple<double, double, FSharpList<DxfViewportSpec>, FSharpList<DxfInternal.Entity>>(spec.SheetValue.WidthMmValue, spec.SheetValue.HeightMmValue, spec.ViewportsValue, ents));
        }
    }

    /// <summary>
    /// Turns an anchor into an attribute definition entity, field for field.
    /// </summary>
    internal sealed class AnchorToAttDefFactory : FSharpFunc<DxfInternal.Anchor, DxfInternal.Entity>
    {
        internal static readonly AnchorToAttDefFactory Default = new AnchorToAttDefFactory();

        public override DxfInternal.Entity Invoke(DxfInternal.Anchor a)
        {
            return DxfInternal.Entity.NewEAttDef(a.Name, a.Layer, a.DefaultValue, a.PosX, a.PosY, a.Angle, a.Flags, a.Index);
        }
    }

    /// <summary>
    /// Allocates record, begin and end handles for a symbol. The block is not anonymous, has
    /// attributes when the symbol has anchor points, and holds the shapes followed by one attribute
    /// definition per point.
    /// </summary>
    internal sealed class SymbolBlockFactory : FSharpFunc<DxfInternal.Symbol, Tuple<string, bool, bool, ulong, ulong, ulong, FSharpList<DxfInternal.Entity>>>
    {
        public FSharpRef<ulong> nextSeed;

        internal SymbolBlockFactory(FSharpRef<ulong> nextSeed)
        {
            this.nextSeed = nextSeed;
        }

        public override Tuple<string, bool, bool, ulong, ulong, ulong, FSharpList<DxfInternal.Entity>> Invoke(DxfInternal.Symbol sym)
        {
            ulong hRec = nextSeed.contents++;
            ulong hBeg = nextSeed.contents++;
            ulong hEnd = nextSeed.contents++;
            FSharpList<DxfInternal.Entity> attDefs = ListModule.Map(AnchorToAttDefFactory.Default, sym.Points);
            return new Tuple<string, bool, bool, ulong, ulong, ulong, FSharpList<DxfInternal.Entity>>(sym.Key, false, sym.Points.Length > 0, hRec, hBeg, hEnd, ListModule.Append(sym.Shapes, attDefs));
        }
    }

    /// <summary>
    /// Marks named blocks as anonymous and without attributes, taking three handles in the same
    /// order as the other factories.
    /// </summary>
    internal sealed class NamedBlockFactory : FSharpFunc<Tuple<string, FSharpList<DxfInternal.Entity>>, Tuple<string, bool, bool, ulong, ulong, ulong, FSharpList<DxfInternal.Entity>>>
    {
        public FSharpRef<ulong> nextSeed;

        internal NamedBlockFactory(FSharpRef<ulong> nextSeed)
        {
            this.nextSeed = nextSeed;
        }

        public override Tuple<string, bool, bool, ulong, ulong, ulong, FSharpList<DxfInternal.Entity>> Invoke(Tuple<string, FSharpList<DxfInternal.Entity>> tupledArg)
        {
            string blockName = tupledArg.Item1;
            FSharpList<DxfInternal.Entity> ents = tupledArg.Item2;
            ulong hRec = nextSeed.contents++;
            ulong hBeg = nextSeed.contents++;
            ulong hEnd = nextSeed.contents++;
            return new Tuple<string, bool, bool, ulong, ulong, ulong, FSharpList<DxfInternal.Entity>>(blockName, true, false, hRec, hBeg, hEnd, ents);
        }
    }

    /// <summary>
    /// Takes one handle per attribute; the attribute's data is not read.
    /// </summary>
    internal sealed class AttribHandleAllocator : FSharpFunc<DxfInternal.AttribData, ulong>
    {
        public FSharpRef<ulong> nextSeed;

        internal AttribHandleAllocator(FSharpRef<ulong> nextSeed)
        {
            this.nextSeed = nextSeed;
        }

        public override ulong Invoke(DxfInternal.AttribData _arg1)
        {
            return nextSeed.contents++;
        }
    }

    /// <summary>
    /// Assigns an entity its handles: first its own, then, for an insert, one per attribute and one
    /// for the closing object if there are any attributes. With the seed at 10, an insert with two
    /// attributes gets 10, its attributes 11 and 12, and its seqend 13, leaving the seed at 14.
    /// Each insert's handle is recorded under its block name, in allocation order.
    /// </summary>
    internal sealed class EntityHandleAssigner : FSharpFunc<DxfInternal.Entity, Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>
    {
        public Dictionary<string, List<ulong>> insertRefsByBlock;
        public FSharpRef<ulong> nextSeed;

        internal EntityHandleAssigner(Dictionary<string, List<ulong>> insertRefsByBlock, FSharpRef<ulong> nextSeed)
        {
            this.insertRefsByBlock = insertRefsByBlock;
            this.nextSeed = nextSeed;
        }

        public override Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong> Invoke(DxfInternal.Entity ent)
        {
            ulong entH = nextSeed.contents++;
            if (ent is DxfInternal.Entity.EInsert z)
            {
                var d = z.item;
                if (insertRefsByBlock.TryGetValue(d.BlockName, out var lst))
                    lst.Add(entH);
                else
                    insertRefsByBlock[d.BlockName] = new List<ulong> { entH };

                FSharpList<ulong> attEnts = ListModule.Map(new AttribHandleAllocator(nextSeed), d.AttribList);
                // 0 means there is no closing object; WriteInsertEntity reads seqHandle only when
                // AttribList is non-empty.
                ulong seqH = d.AttribList.TailOrNull == null ? 0UL : nextSeed.contents++;
                return new Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>(entH, ent, attEnts, seqH);
            }
            return new Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>(entH, ent, FSharpList<ulong>.Empty, 0UL);
        }
    }

    /// <summary>
    /// Adds entity handles to a symbol block tuple. The seventh item, the layout slot, is 0, and
    /// the viewport list is empty.
    /// </summary>
    internal sealed class SymbolBlockEntitiesMapper : FSharpFunc<Tuple<string, bool, bool, ulong, ulong, ulong, FSharpList<DxfInternal.Entity>>, Tuple<string, bool, bool, ulong, ulong, ulong, ulong, Tuple<FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>>>>
    {
        public FSharpRef<ulong> nextSeed;
        public Dictionary<string, List<ulong>> insertRefsByBlock;

        internal SymbolBlockEntitiesMapper(FSharpRef<ulong> nextSeed, Dictionary<string, List<ulong>> insertRefsByBlock)
        {
            this.nextSeed = nextSeed;
            this.insertRefsByBlock = insertRefsByBlock;
        }

        public override Tuple<string, bool, bool, ulong, ulong, ulong, ulong, Tuple<FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>>> Invoke(Tuple<string, bool, bool, ulong, ulong, ulong, FSharpList<DxfInternal.Entity>> tupledArg)
        {
            return new Tuple<string, bool, bool, ulong, ulong, ulong, ulong, Tuple<FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>>>(tupledArg.Item1, tupledArg.Item2, tupledArg.Item3, tupledArg.Item4, tupledArg.Item5, tupledArg.Item6, 0UL, new Tuple<FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>>(MapEntitiesWithHandles(insertRefsByBlock, nextSeed, tupledArg.Item7), FSharpList<Tuple<ulong, DxfViewportSpec, bool>>.Empty));
        }
    }

    /// <summary>
    /// Does the same mapping as SymbolBlockEntitiesMapper, for dimension blocks.
    /// </summary>
    internal sealed class DimBlockEntitiesMapper : FSharpFunc<Tuple<string, bool, bool, ulong, ulong, ulong, FSharpList<DxfInternal.Entity>>, Tuple<string, bool, bool, ulong, ulong, ulong, ulong, Tuple<FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>>>>
    {
        public FSharpRef<ulong> nextSeed;
        public Dictionary<string, List<ulong>> insertRefsByBlock;

        internal DimBlockEntitiesMapper(FSharpRef<ulong> nextSeed, Dictionary<string, List<ulong>> insertRefsByBlock)
        {
            this.nextSeed = nextSeed;
            this.insertRefsByBlock = insertRefsByBlock;
        }

        public override Tuple<string, bool, bool, ulong, ulong, ulong, ulong, Tuple<FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>>> Invoke(Tuple<string, bool, bool, ulong, ulong, ulong, FSharpList<DxfInternal.Entity>> tupledArg)
        {
            return new Tuple<string, bool, bool, ulong, ulong, ulong, ulong, Tuple<FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>>>(tupledArg.Item1, tupledArg.Item2, tupledArg.Item3, tupledArg.Item4, tupledArg.Item5, tupledArg.Item6, 0UL, new Tuple<FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>>(MapEntitiesWithHandles(insertRefsByBlock, nextSeed, tupledArg.Item7), FSharpList<Tuple<ulong, DxfViewportSpec, bool>>.Empty));
        }
    }

    /// <summary>
    /// Takes one handle per user viewport and marks the viewport as not being the overall sheet
    /// viewport.
    /// </summary>
    internal sealed class ViewportHandleAssigner : FSharpFunc<DxfViewportSpec, Tuple<ulong, DxfViewportSpec, bool>>
    {
        public FSharpRef<ulong> nextSeed;

        internal ViewportHandleAssigner(FSharpRef<ulong> nextSeed)
        {
            this.nextSeed = nextSeed;
        }

        public override Tuple<ulong, DxfViewportSpec, bool> Invoke(DxfViewportSpec vp)
        {
            ulong hVp = nextSeed.contents++;
            return new Tuple<ulong, DxfViewportSpec, bool>(hVp, vp, false);
        }
    }

    /// <summary>
    /// Gives a paper block its viewports and entity handles. An overall viewport is placed first,
    /// built from half the sheet width and height, the full width and height, the halves again and
    /// the height; a 420 by 297 sheet gives 210, 148.5, 420, 297, 210, 148.5, 297. Its handle is
    /// taken before the user viewports' handles, which in turn come before the entity handles.
    /// </summary>
    internal sealed class PaperBlockViewportMapper : FSharpFunc<Tuple<string, ulong, ulong, ulong, ulong, string, int, Tuple<double, double, FSharpList<DxfViewportSpec>, FSharpList<DxfInternal.Entity>>>, Tuple<string, ulong, ulong, ulong, ulong, string, int, Tuple<double, double, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>, FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>>>>
    {
        public FSharpRef<ulong> nextSeed;
        public Dictionary<string, List<ulong>> insertRefsByBlock;

        internal PaperBlockViewportMapper(FSharpRef<ulong> nextSeed, Dictionary<string, List<ulong>> insertRefsByBlock)
        {
            this.nextSeed = nextSeed;
            this.insertRefsByBlock = insertRefsByBlock;
        }

        public override Tuple<string, ulong, ulong, ulong, ulong, string, int, Tuple<double, double, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>, FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>>> Invoke(Tuple<string, ulong, ulong, ulong, ulong, string, int, Tuple<double, double, FSharpList<DxfViewportSpec>, FSharpList<DxfInternal.Entity>>> tupledArg)
        {
            double paperW = tupledArg.Rest.Item1;
            double paperH = tupledArg.Rest.Item2;
            FSharpList<DxfViewportSpec> viewports = tupledArg.Rest.Item3;
            FSharpList<DxfInternal.Entity> ents = tupledArg.Rest.Item4;
            DxfViewportSpec overallVp = new DxfViewportSpec(paperW * 0.5, paperH * 0.5, paperW, paperH, paperW * 0.5, paperH * 0.5, paperH);
            ulong hOverallVp = nextSeed.contents++;
            var vpList = FSharpList<Tuple<ulong, DxfViewportSpec, bool>>.Cons(new Tuple<ulong, DxfViewportSpec, bool>(hOverallVp, overallVp, true), ListModule.Map(new ViewportHandleAssigner(nextSeed), viewports));
            var entList = MapEntitiesWithHandles(insertRefsByBlock, nextSeed, ents);
            return new Tuple<string, ulong, ulong, ulong, ulong, string, int, Tuple<double, double, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>, FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>>>(tupledArg.Item1, tupledArg.Item2, tupledArg.Item3, tupledArg.Item4, tupledArg.Item5, tupledArg.Item6, tupledArg.Item7, new Tuple<double, double, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>, FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>>(paperW, paperH, vpList, entList));
        }
    }

    /// <summary>
    /// Passes the second string to the function that the first application returned.
    /// </summary>
    internal sealed class ComposedStringFunction : FSharpFunc<string, string>
    {
        public FSharpFunc<string, string> InnerFunction;

        internal ComposedStringFunction(FSharpFunc<string, string> innerFunction)
        {
            InnerFunction = innerFunction;
        }

        public override string Invoke(string arg20)
        {
            return InnerFunction.Invoke(arg20);
        }
    }

    /// <summary>
    /// Applies the first string to the curried printf function and wraps the result, so InvokeFast
    /// can supply both strings.
    /// </summary>
    internal sealed class StringFormatApplier : FSharpFunc<string, FSharpFunc<string, string>>
    {
        public FSharpFunc<string, FSharpFunc<string, string>> FormatFunction;

        internal StringFormatApplier(FSharpFunc<string, FSharpFunc<string, string>> formatFunction)
        {
            FormatFunction = formatFunction;
        }

        public override FSharpFunc<string, string> Invoke(string arg10)
        {
            return new ComposedStringFunction(FormatFunction.Invoke(arg10));
        }
    }

    /// <summary>
    /// Writes an object size. Below 32768 it uses two little-endian bytes; from 32768 on it uses
    /// four bytes with 0x80 set in the second. 40000 gives 0x40, 0x9C, 0x01, 0x00: the low byte,
    /// then bits 8 to 14 plus 0x80, then bits 15 to 22, then bits 23 to 30.
    /// </summary>
    internal sealed class SizePrefixWriter : FSharpFunc<uint, Unit>
    {
        public Stream Target;

        internal SizePrefixWriter(Stream target)
        {
            Target = target;
        }

        public override Unit Invoke(uint size)
        {
            if (size >= 32768u)
            {
                Target.WriteByte((byte)(size & 255u));
                Target.WriteByte((byte)((size >> 8) & 127u | 128u));
                Target.WriteByte((byte)((size >> 15) & 255u));
                Target.WriteByte((byte)((size >> 23) & 255u));
                return null;
            }
            Target.WriteByte((byte)(size & 255u));
            Target.WriteByte((byte)((size >> 8) & 255u));
            return null;
        }
    }

    /// <summary>
    /// Writes an unsigned varint in 7-bit groups, low group first, with 0x80 on every byte but the
    /// last. Zero gives a single 0 byte and 300 gives 0xAC, 0x02, the same bytes
    /// WriteUnsignedVarint produces.
    /// </summary>
    internal sealed class UnsignedVarintWriter : FSharpFunc<ulong, Unit>
    {
        public Stream Target;

        internal UnsignedVarintWriter(Stream target)
        {
            Target = target;
        }

        public override Unit Invoke(ulong bits0)
        {
            if (bits0 == 0UL)
            {
                Target.WriteByte(0);
                return null;
            }
            ulong rest = bits0;
            ulong next = rest >> 7;
            while (rest != 0UL)
            {
                byte chunk = (byte)(rest & 127UL);
                if (next != 0UL) chunk = (byte)(chunk | 128);
                Target.WriteByte(chunk);
                rest = next;
                next = rest >> 7;
            }
            return null;
        }
    }

    /// <summary>
    /// Forwards the value to the wrapped writer unchanged.
    /// </summary>
    internal sealed class UIntWriterWrapper : FSharpFunc<uint, Unit>
    {
        public FSharpFunc<uint, Unit> WriterFunction;

        internal UIntWriterWrapper(FSharpFunc<uint, Unit> writerFunction)
        {
            WriterFunction = writerFunction;
        }

        public override Unit Invoke(uint arg10)
        {
            return WriterFunction.Invoke(arg10);
        }
    }

    /// <summary>
    /// Produces a size writer for a stream: CreateSizeWriter's result, wrapped once more.
    /// </summary>
    internal sealed class UIntWriterFactory : FSharpFunc<MemoryStream, FSharpFunc<uint, Unit>>
    {
        internal static readonly UIntWriterFactory Default = new UIntWriterFactory();

        public override FSharpFunc<uint, Unit> Invoke(MemoryStream arg00)
        {
            return new UIntWriterWrapper(CreateSizeWriter(arg00));
        }
    }

    internal sealed class ULongWriterWrapper : FSharpFunc<ulong, Unit>
    {
        public FSharpFunc<ulong, Unit> ULongWriterFunction;

        internal ULongWriterWrapper(FSharpFunc<ulong, Unit> writerFunction)
        {
            ULongWriterFunction = writerFunction;
        }

        public override Unit Invoke(ulong arg10)
        {
            return ULongWriterFunction.Invoke(arg10);
        }
    }

    /// <summary>
    /// Produces a varint writer for a stream: CreateHandleWriter's result, wrapped once more.
    /// </summary>
    internal sealed class ULongWriterFactory : FSharpFunc<MemoryStream, FSharpFunc<ulong, Unit>>
    {
        internal static readonly ULongWriterFactory Default = new ULongWriterFactory();

        public override FSharpFunc<ulong, Unit> Invoke(MemoryStream arg00)
        {
            return new ULongWriterWrapper(CreateHandleWriter(arg00));
        }
    }

    /// <summary>
    /// Recasts a paper block tuple as an ordinary block tuple. It is not anonymous and has no
    /// attributes, keeps its record, begin, end and layout handles, and has its entity and viewport
    /// lists swapped into block order.
    /// </summary>
    internal sealed class SymbolBlockTupleMapper : FSharpFunc<Tuple<string, ulong, ulong, ulong, ulong, string, int, Tuple<double, double, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>, FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>>>, Tuple<string, bool, bool, ulong, ulong, ulong, ulong, Tuple<FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>>>>
    {
        internal static readonly SymbolBlockTupleMapper Default = new SymbolBlockTupleMapper();

        public override Tuple<string, bool, bool, ulong, ulong, ulong, ulong, Tuple<FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>>> Invoke(Tuple<string, ulong, ulong, ulong, ulong, string, int, Tuple<double, double, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>, FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>>> tupledArg)
        {
            return new Tuple<string, bool, bool, ulong, ulong, ulong, ulong, Tuple<FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>>>(tupledArg.Item1, false, false, tupledArg.Item2, tupledArg.Item3, tupledArg.Item4, tupledArg.Item5, new Tuple<FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>>(tupledArg.Rest.Item4, tupledArg.Rest.Item3));
        }
    }

    /// <summary>
    /// Picks the entity's own handle from its tuple; the attribute and seqend handles are dropped.
    /// </summary>
    internal sealed class EntityFirstHandleSelector : FSharpFunc<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>, ulong>
    {
        internal static readonly EntityFirstHandleSelector Default = new EntityFirstHandleSelector();

        public override ulong Invoke(Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong> tupledArg)
        {
            return tupledArg.Item1;
        }
    }

    /// <summary>
    /// Picks a viewport's handle from its tuple.
    /// </summary>
    internal sealed class ViewportKeyPicker : FSharpFunc<Tuple<ulong, DxfViewportSpec, bool>, ulong>
    {
        internal static readonly ViewportKeyPicker Default = new ViewportKeyPicker();

        public override ulong Invoke(Tuple<ulong, DxfViewportSpec, bool> tupledArg)
        {
            return tupledArg.Item1;
        }
    }

    /// <summary>
    /// Same selection as EntityFirstHandleSelector, used for the primary paper block.
    /// </summary>
    internal sealed class EntityHandleSelector : FSharpFunc<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>, ulong>
    {
        internal static readonly EntityHandleSelector Default = new EntityHandleSelector();

        public override ulong Invoke(Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong> tupledArg)
        {
            return tupledArg.Item1;
        }
    }

    /// <summary>
    /// Same selection as ViewportKeyPicker, used for blocks in allBlocks.
    /// </summary>
    internal sealed class ViewportKeyReader : FSharpFunc<Tuple<ulong, DxfViewportSpec, bool>, ulong>
    {
        internal static readonly ViewportKeyReader Default = new ViewportKeyReader();

        public override ulong Invoke(Tuple<ulong, DxfViewportSpec, bool> tupledArg)
        {
            return tupledArg.Item1;
        }
    }

    /// <summary>
    /// Same selection as EntityFirstHandleSelector, used for blocks in allBlocks.
    /// </summary>
    internal sealed class EntityHandleReader : FSharpFunc<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>, ulong>
    {
        internal static readonly EntityHandleReader Default = new EntityHandleReader();

        public override ulong Invoke(Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong> tupledArg)
        {
            return tupledArg.Item1;
        }
    }

    /// <summary>
    /// Returns true for any line type name other than ByBlock and ByLayer, compared
    /// case-insensitively.
    /// </summary>
    internal sealed class NotBlockOrLayerFilter : FSharpFunc<Tuple<string, string, FSharpList<double>>, bool>
    {
        internal static readonly NotBlockOrLayerFilter Default = new NotBlockOrLayerFilter();

        public override bool Invoke(Tuple<string, string, FSharpList<double>> tupledArg)
        {
            string ltName = tupledArg.Item1;
            return !ltName.Equals("ByBlock", StringComparison.OrdinalIgnoreCase) && !ltName.Equals("ByLayer", StringComparison.OrdinalIgnoreCase);
        }
    }

    /// <summary>
    /// Turns a paper block into a layout dictionary entry: the layout name (item 6) with the layout
    /// handle (item 5).
    /// </summary>
    internal sealed class LayoutNameEntry : FSharpFunc<Tuple<string, ulong, ulong, ulong, ulong, string, int, Tuple<double, double, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>, FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>>>, Tuple<string, ulong>>
    {
        internal static readonly LayoutNameEntry Default = new LayoutNameEntry();

        public override Tuple<string, ulong> Invoke(Tuple<string, ulong, ulong, ulong, ulong, string, int, Tuple<double, double, FSharpList<Tuple<ulong, DxfViewportSpec, bool>>, FSharpList<Tuple<ulong, DxfInternal.Entity, FSharpList<ulong>, ulong>>>> tupledArg)
        {
            return new Tuple<string, ulong>(tupledArg.Item6, tupledArg.Item5);
        }
    }

    /// <summary>
    /// Picks a viewport's handle, used for a layout's viewport list.
    /// </summary>
    internal sealed class ViewportHandleExtractor : FSharpFunc<Tuple<ulong, DxfViewportSpec, bool>, ulong>
    {
        internal static readonly ViewportHandleExtractor Default = new ViewportHandleExtractor();

        public override ulong Invoke(Tuple<ulong, DxfViewportSpec, bool> tupledArg)
        {
            return tupledArg.Item1;
        }
    }

    /// <summary>
    /// The handle map's sort key: the handle.
    /// </summary>
    internal sealed class BlockHandleKey : FSharpFunc<Tuple<ulong, long>, ulong>
    {
        internal static readonly BlockHandleKey Default = new BlockHandleKey();

        public override ulong Invoke(Tuple<ulong, long> tupledArg)
        {
            return tupledArg.Item1;
        }
    }

    /// <summary>
    /// Turns a dictionary pair into a tuple so that the F# sequence functions can sort it.
    /// </summary>
    internal sealed class KeyValueToTupleMapper : FSharpFunc<KeyValuePair<ulong, long>, Tuple<ulong, long>>
    {
        internal static readonly KeyValueToTupleMapper Default = new KeyValueToTupleMapper();

        public override Tuple<ulong, long> Invoke(KeyValuePair<ulong, long> kv)
        {
            return new Tuple<ulong, long>(kv.Key, kv.Value);
        }
    }

    internal sealed partial class SectionPageWriter : FSharpFunc<Stream, Unit>
    {
        /// <summary>
        /// The page whose number, stored size and offset Invoke writes.
        /// </summary>
        public DwgAc1032Internal.LocalSectionPage page;

        internal SectionPageWriter(DwgAc1032Internal.LocalSectionPage page)
        {
            this.page = page;
        }

        /// <summary>
        /// The page's entry in the section map: page number, stored size and offset in the section.
        /// </summary>
        public override Unit Invoke(Stream stream)
        {
            // Each entry is 16 bytes, in fields of 4, 4 and 8, in machine byte order.
            stream.Write(BitConverter.GetBytes(page.PageNumber), 0, 4);
            stream.Write(BitConverter.GetBytes((int)page.CompressedSize), 0, 4);
            stream.Write(BitConverter.GetBytes(page.Offset), 0, 8);
            return null;
        }
    }

    /// <summary>
    /// Forwards a MemoryStream to a page entry writer. The class, header and preview adapters below
    /// do the same.
    /// </summary>
    internal sealed class PageStreamAdapter : FSharpFunc<MemoryStream, Unit>
    {
        public FSharpFunc<Stream, Unit> PageStreamFunction;

        internal PageStreamAdapter(FSharpFunc<Stream, Unit> pageStreamFunction)
        {
            PageStreamFunction = pageStreamFunction;
        }

        public override Unit Invoke(MemoryStream arg10)
        {
            return PageStreamFunction.Invoke(arg10);
        }
    }

    /// <summary>
    /// Builds a page entry writer for a page. ClassStreamWriterFactory, HeaderStreamWriterFactory
    /// and PreviewStreamWriterFactory return the same kind of writer through their own adapters.
    /// </summary>
    internal sealed class PageStreamWriterFactory : FSharpFunc<DwgAc1032Internal.LocalSectionPage, FSharpFunc<MemoryStream, Unit>>
    {
        internal static readonly PageStreamWriterFactory Default = new PageStreamWriterFactory();

        public override FSharpFunc<MemoryStream, Unit> Invoke(DwgAc1032Internal.LocalSectionPage arg00)
        {
            return new PageStreamAdapter(CreatePageWriter(arg00));
        }
    }

    internal sealed class ClassStreamAdapter : FSharpFunc<MemoryStream, Unit>
    {
        public FSharpFunc<Stream, Unit> ClassStreamFunction;

        internal ClassStreamAdapter(FSharpFunc<Stream, Unit> classStreamFunction)
        {
            ClassStreamFunction = classStreamFunction;
        }

        public override Unit Invoke(MemoryStream arg10)
        {
            return ClassStreamFunction.Invoke(arg10);
        }
    }

    internal sealed class ClassStreamWriterFactory : FSharpFunc<DwgAc1032Internal.LocalSectionPage, FSharpFunc<MemoryStream, Unit>>
    {
        internal static readonly ClassStreamWriterFactory Default = new ClassStreamWriterFactory();

        public override FSharpFunc<MemoryStream, Unit> Invoke(DwgAc1032Internal.LocalSectionPage arg00)
        {
            return new ClassStreamAdapter(CreatePageWriter(arg00));
        }
    }

    internal sealed class HeaderStreamAdapter : FSharpFunc<MemoryStream, Unit>
    {
        public FSharpFunc<Stream, Unit> HeaderStreamFunction;

        internal HeaderStreamAdapter(FSharpFunc<Stream, Unit> headerStreamFunction)
        {
            HeaderStreamFunction = headerStreamFunction;
        }

        public override Unit Invoke(MemoryStream arg10)
        {
            return HeaderStreamFunction.Invoke(arg10);
        }
    }

    internal sealed class HeaderStreamWriterFactory : FSharpFunc<DwgAc1032Internal.LocalSectionPage, FSharpFunc<MemoryStream, Unit>>
    {
        internal static readonly HeaderStreamWriterFactory Default = new HeaderStreamWriterFactory();

        public override FSharpFunc<MemoryStream, Unit> Invoke(DwgAc1032Internal.LocalSectionPage arg00)
        {
            return new HeaderStreamAdapter(CreatePageWriter(arg00));
        }
    }

    internal sealed class PreviewStreamAdapter : FSharpFunc<MemoryStream, Unit>
    {
        public FSharpFunc<Stream, Unit> PreviewStreamFunction;

        internal PreviewStreamAdapter(FSharpFunc<Stream, Unit> previewStreamFunction)
        {
            PreviewStreamFunction = previewStreamFunction;
        }

        public override Unit Invoke(MemoryStream arg10)
        {
            return PreviewStreamFunction.Invoke(arg10);
        }
    }

    internal sealed class PreviewStreamWriterFactory : FSharpFunc<DwgAc1032Internal.LocalSectionPage, FSharpFunc<MemoryStream, Unit>>
    {
        internal static readonly PreviewStreamWriterFactory Default = new PreviewStreamWriterFactory();

        public override FSharpFunc<MemoryStream, Unit> Invoke(DwgAc1032Internal.LocalSectionPage arg00)
        {
            return new PreviewStreamAdapter(CreatePageWriter(arg00));
        }
    }
}
