using System;
using System.Linq;
using Melronor.Export.Abstractions;
using Xunit;

namespace Melronor.Tests
{
    /// <summary>Part 013 (Export.Abstractions): the AC1032 DWG writer.</summary>
    public class DwgTests
    {
        // A reader finds page n at 0x100 plus the page map sizes of the pages before it: every data
        // page header (masked with its address) and then the section map sit there.
        [Fact]
        public void Dwg_pages_sit_where_the_page_map_sizes_put_them()
        {
            var dxf = new DxfDocument();
            dxf.AddLine("0", 0, 0, 100, 0);
            dxf.AddText("0", 10, 10, 3.5, "PUMP-01");
            byte[] dwg = DwgR2018Artifact.generatedFile("sheet.dwg", dxf).Bytes;
            byte[] fh = new byte[108];
            for (int i = 0; i < fh.Length; i++) fh[i] = (byte)(dwg[0x80 + i] ^ DwgAc1032Internal.magicSequence[i]);
            int mapAddr = (int)BitConverter.ToUInt64(fh, 84) + 0x100;
            byte[] map = DwgAc1032Internal.decompressLz77Ac18(dwg.Skip(mapAddr + 20).Take(BitConverter.ToInt32(dwg, mapAddr + 8)).ToArray(), BitConverter.ToInt32(dwg, mapAddr + 4));
            int sectionMapId = BitConverter.ToInt32(fh, 92);
            int addr = 0x100, id = 0;
            for (int off = 0; off + 8 <= map.Length && (id = BitConverter.ToInt32(map, off)) != sectionMapId; off += 8)
            {
                Assert.Equal(0x4163043B, BitConverter.ToInt32(dwg, addr) ^ 0x4164536B ^ addr);
                addr += BitConverter.ToInt32(map, off + 4);
            }
            Assert.Equal(sectionMapId, id);
            Assert.Equal(0x4163003B, BitConverter.ToInt32(dwg, addr));
        }
    }
}
