using System;
using Microsoft.FSharp.Collections;

namespace AddressParsing
{
    /// <summary>
    /// Values of the AC1032 (R2018) DWG writer and verifier: the fixed timestamp, the CRC tables,
    /// the header mask sequence, the section sentinels and the sections every file must list.
    /// </summary>
    internal static class fl
    {
        /// <summary>Fixed timestamp for every date the writer stores: 2020-01-01T00:00:00Z.</summary>
        internal static readonly DateTime aoc = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>Table of the reflected 16-bit CRC with polynomial 0xA001 (computeCrc8).</summary>
        internal static readonly ushort[] aod = BuildCrc16Table();

        /// <summary>Reflected CRC-32 table, polynomial 0xEDB88320.</summary>
        internal static readonly uint[] aoe = BuildCrc32Table();

        internal static readonly uint[] aof = BuildCrc32Table();

        /// <summary>
        /// 256 bytes from the linear congruential sequence seed 1, x = x * 0x343FD + 0x269EC3,
        /// byte = x >> 16. It masks the file header at 0x80 and fills page padding.
        /// </summary>
        internal static readonly byte[] aog = BuildMagicSequence();

        internal static readonly byte[] aoh = new byte[0];

        internal static int aoi;

        /// <summary>Header section start sentinel; each end sentinel is its bitwise complement.</summary>
        internal static readonly byte[] aoj = { 0xCF, 0x7B, 0x1F, 0x23, 0xFD, 0xDE, 0x38, 0xA9, 0x5F, 0x7C, 0x68, 0xB8, 0x4E, 0x6D, 0x33, 0x5F };

        internal static readonly byte[] aok = Complement(aoj);

        /// <summary>Classes section start sentinel.</summary>
        internal static readonly byte[] aol = { 0x8D, 0xA1, 0xC4, 0xB8, 0xC4, 0xA9, 0xF8, 0xC5, 0xC0, 0xDC, 0xF4, 0x5F, 0xE7, 0xCF, 0xB6, 0x8A };

        internal static readonly byte[] aom = Complement(aol);

        /// <summary>Preview section start sentinel.</summary>
        internal static readonly byte[] aon = { 0x1F, 0x25, 0x6D, 0x07, 0xD4, 0x36, 0x28, 0x28, 0x9D, 0x57, 0xCA, 0x3F, 0x9D, 0x44, 0x10, 0x2B };

        internal static readonly byte[] aoo = Complement(aon);

        /// <summary>The sections DwgR2018Writer.fromDxfDocument writes, in its order.</summary>
        internal static readonly FSharpList<string> aop = ListModule.OfArray(new[]
        {
            "AcDb:Header",
            "AcDb:AuxHeader",
            "AcDb:Classes",
            "AcDb:Handles",
            "AcDb:AcDbObjects",
            "AcDb:RevHistory",
            "AcDb:SummaryInfo",
            "AcDb:Preview",
            "AcDb:AppInfo"
        });

        private static ushort[] BuildCrc16Table()
        {
            var table = new ushort[256];
            for (int i = 0; i < 256; i++)
            {
                uint crc = (uint)i;
                for (int k = 0; k < 8; k++)
                {
                    crc = (crc & 1U) != 0U ? (crc >> 1) ^ 0xA001U : crc >> 1;
                }
                table[i] = (ushort)crc;
            }
            return table;
        }

        private static uint[] BuildCrc32Table()
        {
            var table = new uint[256];
            for (int i = 0; i < 256; i++)
            {
                table[i] = Melronor.Export.Abstractions.DwgAc1032Internal.ComputeCrc32Entry(i);
            }
            return table;
        }

        private static byte[] BuildMagicSequence()
        {
            var bytes = new byte[256];
            int seed = 1;
            for (int i = 0; i < bytes.Length; i++)
            {
                seed = unchecked(seed * 0x343FD + 0x269EC3);
                bytes[i] = (byte)(seed >> 16);
            }
            return bytes;
        }

        private static byte[] Complement(byte[] sentinel)
        {
            var bytes = new byte[sentinel.Length];
            for (int i = 0; i < sentinel.Length; i++)
            {
                bytes[i] = (byte)~sentinel[i];
            }
            return bytes;
        }
    }
}
