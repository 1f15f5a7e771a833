/*
 * Maps schematic pages and layers to their output text and styling. Four title functions pick a
 * heading by language code and add a one-based page counter when a section spans several pages.
 * Four style functions map a SchematicLayer tag to a DXF layer name, an ACI color number, a PDF
 * stroke color and a PDF line width. None of them keeps state, so they can be called in any order.
 * Language matching is exact and case-sensitive, and any other code, null included, falls through
 * to English. Every layer lookup ends in a default branch, so tags without their own case still
 * get a value.
 */
using System;
using Melronor.Export.Abstractions;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;

namespace Melronor.Export.Electrical;

public static partial class ElectricalSchematicCadEmitter
{
    /// Titre localisé de la page rack/réseau ; suffixe (page/total) si n > 1.
    internal static string RackLayoutTitle(string lang, int i, int n)
    {
        // a holds the curried formatter built from an F# printf format string; applied to two ints
        // it yields the finished title. It is assigned only on the paged branches.
        FSharpFunc<int, FSharpFunc<int, string>> a;

        // string.Equals compares ordinally and is case-sensitive, so "DE" or "de-DE" does not
        // select German and ends up in the English fallback.
        if (string.Equals(lang, "de"))
        {
            // The counter is added only when the section has more than one page; n of 1, 0 or a
            // negative value gives the bare title.
            if (n > 1)
            {
                // With two %d placeholders, PrintFormatToStringThen returns a function taking two
                // ints instead of a string; the text is produced only when that function is
                // invoked below.
                a = PrintfModule
                    .PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>(
                            "SPS-Rackaufbau und Netzwerktopologie (%d/%d)"));
                // i is treated as a zero-based page index and printed as i + 1. For i = 0 and n =
                // 3 the suffix is (1/3); for i = 2 it is (3/3). InvokeFast hands both arguments to
                // the IntIntCurry wrapper in one call.
                return FSharpFunc<int, int>.InvokeFast<string>(
                    new IntIntCurry(a),
                    i + 1,
                    n);
            }

            // Single-page German title; no formatter is built on this path.
            return "SPS-Rackaufbau und Netzwerktopologie";
        }

        // Same structure and paging rule as the German branch, with Japanese text.
        if (string.Equals(lang, "ja"))
        {
            if (n > 1)
            {
                a = PrintfModule
                    .PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>(
                            "PLC ラック構成およびネットワークトポロジ (%d/%d)"));
                return FSharpFunc<int, int>.InvokeFast<string>(
                    new IntIntCurry(a),
                    i + 1,
                    n);
            }

            return "PLC ラック構成およびネットワークトポロジ";
        }

        // Same structure again for Korean.
        if (string.Equals(lang, "ko"))
        {
            if (n > 1)
            {
                a = PrintfModule
                    .PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>(
                            "PLC 랙 실장도 및 네트워크 구성도 (%d/%d)"));
                return FSharpFunc<int, int>.InvokeFast<string>(
                    new IntIntCurry(a),
                    i + 1,
                    n);
            }

            return "PLC 랙 실장도 및 네트워크 구성도";
        }

        // Fallback for every other language code, null included: English text with the same paging
        // rule.
        if (n > 1)
        {
            a = PrintfModule
                .PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(
                    new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>(
                        "PLC rack layout and network topology (%d/%d)"));
            return FSharpFunc<int, int>.InvokeFast<string>(
                new IntIntCurry(a),
                i + 1,
                n);
        }

        // Bare English title, returned whenever n is 1 or less and no earlier language matched.
        return "PLC rack layout and network topology";
    }

    /// Titre localisé de la page de synthèse des modules I/O.
    internal static string IoModuleSummaryTitle(string lang, int i, int n)
    {
        // Follows the same branch order and paging rule as RackLayoutTitle: de, ja, ko, then
        // English for anything else.
        FSharpFunc<int, FSharpFunc<int, string>> a;

        if (string.Equals(lang, "de"))
        {
            if (n > 1)
            {
                a = PrintfModule
                    .PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>(
                            "E/A-Baugruppenübersicht (%d/%d)"));
                return FSharpFunc<int, int>.InvokeFast<string>(
                    new IntIntCurry(a),
                    i + 1,
                    n);
            }

            return "E/A-Baugruppenübersicht";
        }

        if (string.Equals(lang, "ja"))
        {
            if (n > 1)
            {
                a = PrintfModule
                    .PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>(
                            "I/O モジュール一覧 (%d/%d)"));
                return FSharpFunc<int, int>.InvokeFast<string>(
                    new IntIntCurry(a),
                    i + 1,
                    n);
            }

            return "I/O モジュール一覧";
        }

        if (string.Equals(lang, "ko"))
        {
            if (n > 1)
            {
                a = PrintfModule
                    .PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>(
                            "I/O 모듈 및 하드웨어 집계표 (%d/%d)"));
                return FSharpFunc<int, int>.InvokeFast<string>(
                    new IntIntCurry(a),
                    i + 1,
                    n);
            }

            return "I/O 모듈 및 하드웨어 집계표";
        }

        // English fallback, also reached by unrecognized or null language codes.
        if (n > 1)
        {
            a = PrintfModule
                .PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(
                    new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>(
                        "I/O module summary (%d/%d)"));
            return FSharpFunc<int, int>.InvokeFast<string>(
                new IntIntCurry(a),
                i + 1,
                n);
        }

        return "I/O module summary";
    }

    /// Titre localisé de la page des ports logiques sans liaison matérielle.
    internal static string UnboundLogicalPortsTitle(string lang, int i, int n)
    {
        // Same branch order and page-suffix logic as the two titles above.
        FSharpFunc<int, FSharpFunc<int, string>> a;

        if (string.Equals(lang, "de"))
        {
            if (n > 1)
            {
                a = PrintfModule
                    .PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>(
                            "Logische Ports ohne Hardwarebindung (%d/%d)"));
                return FSharpFunc<int, int>.InvokeFast<string>(
                    new IntIntCurry(a),
                    i + 1,
                    n);
            }

            return "Logische Ports ohne Hardwarebindung";
        }

        if (string.Equals(lang, "ja"))
        {
            if (n > 1)
            {
                a = PrintfModule
                    .PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>(
                            "ハードウェア未割当の論理ポート (%d/%d)"));
                return FSharpFunc<int, int>.InvokeFast<string>(
                    new IntIntCurry(a),
                    i + 1,
                    n);
            }

            return "ハードウェア未割当の論理ポート";
        }

        if (string.Equals(lang, "ko"))
        {
            if (n > 1)
            {
                a = PrintfModule
                    .PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>(
                            "하드웨어 미할당 논리 포트 (%d/%d)"));
                return FSharpFunc<int, int>.InvokeFast<string>(
                    new IntIntCurry(a),
                    i + 1,
                    n);
            }

            return "하드웨어 미할당 논리 포트";
        }

        // English fallback for every code other than de, ja and ko.
        if (n > 1)
        {
            a = PrintfModule
                .PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(
                    new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>(
                        "Logical ports without hardware (%d/%d)"));
            return FSharpFunc<int, int>.InvokeFast<string>(
                new IntIntCurry(a),
                i + 1,
                n);
        }

        return "Logical ports without hardware";
    }

    /// Titre de la page des conflits d'adressage (coréen, sinon anglais).
    internal static string AddressConflictsTitle(string lang, int i, int n)
    {
        // Only a Korean variant exists here, so de and ja callers receive the English text.
        FSharpFunc<int, FSharpFunc<int, string>> a;

        // Exact, case-sensitive match, as in the other title functions.
        if (string.Equals(lang, "ko"))
        {
            if (n > 1)
            {
                a = PrintfModule
                    .PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(
                        new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>(
                            "주소 배치 진단 및 충돌 (%d/%d)"));
                return FSharpFunc<int, int>.InvokeFast<string>(
                    new IntIntCurry(a),
                    i + 1,
                    n);
            }

            return "주소 배치 진단 및 충돌";
        }

        // English paged title; i + 1 and n fill the two %d placeholders.
        if (n > 1)
        {
            a = PrintfModule
                .PrintFormatToStringThen<FSharpFunc<int, FSharpFunc<int, string>>>(
                    new PrintfFormat<FSharpFunc<int, FSharpFunc<int, string>>, Unit, string, string, Tuple<int, int>>(
                        "Address layout conflicts (%d/%d)"));
            // Here the formatter is wrapped in EnglishAddressConflictsProgress rather than
            // IntIntCurry before InvokeFast applies i + 1 and n.
            return FSharpFunc<int, int>.InvokeFast<string>(
                new EnglishAddressConflictsProgress(a),
                i + 1,
                n);
        }

        // Returned for any non-Korean code when the section fits on one page.
        return "Address layout conflicts";
    }

    /// Nom du calque DXF d'une couche du schéma.
    internal static string dxfLayerOf(SchematicLayer layer)
    {
        // Each case returns a fixed layer name, so a given tag always lands on the same DXF layer;
        // changing a string here renames that layer in every exported drawing.
        switch (layer.Tag)
        {
            case SchematicLayer.Tags.LTitle:
                return "TITLE_TEXT";

            case SchematicLayer.Tags.LPowerAc:
                return "WIRE_AC_POWER";

            case SchematicLayer.Tags.LPower24:
                return "WIRE_24VDC";

            case SchematicLayer.Tags.LSafety:
                return "SAFETY_CIRCUIT";

            case SchematicLayer.Tags.LSensor:
                return "SENSOR_TAG";

            case SchematicLayer.Tags.LActuator:
                return "ACTUATOR_TAG";

            case SchematicLayer.Tags.LTerminal:
                return "TERMINAL_BLOCK";

            case SchematicLayer.Tags.LEquipment:
                return "EQUIP_OUTLINE";

            case SchematicLayer.Tags.LNote:
                return "NOTE_TEXT";

            case SchematicLayer.Tags.LPreview:
                return "PREVIEW_UNVERIFIED";

            // Catches LFrame and any tag not listed above, so a tag without its own case lands on
            // the frame layer.
            default:
                return "FRAME_ISO7200";
        }
    }

    /// Couleur ACI (DXF) d'une couche du schéma.
    internal static int aciOf(SchematicLayer layer)
    {
        // Values are AutoCAD Color Index numbers: 1 red, 2 yellow, 3 green, 4 cyan, 5 blue, 6
        // magenta, 7 white or black depending on background, 8 gray.
        switch (layer.Tag)
        {
            case SchematicLayer.Tags.LTitle:
                return 4;

            // AC power and safety both use 1, so in the DXF they are told apart by layer name
            // rather than by color.
            case SchematicLayer.Tags.LPowerAc:
                return 1;

            case SchematicLayer.Tags.LPower24:
                return 5;

            case SchematicLayer.Tags.LSafety:
                return 1;

            case SchematicLayer.Tags.LSensor:
                return 3;

            case SchematicLayer.Tags.LActuator:
                return 6;

            case SchematicLayer.Tags.LTerminal:
                return 2;

            // Equipment outlines and notes share 7, like power and safety sharing 1 above.
            case SchematicLayer.Tags.LEquipment:
                return 7;

            case SchematicLayer.Tags.LNote:
                return 7;

            case SchematicLayer.Tags.LPreview:
                return 8;

            // Default matches the preview color, so frame and unlisted tags draw in the same 8 as
            // preview.
            default:
                return 8;
        }
    }

    /// Couleur de tracé PDF d'une couche du schéma.
    internal static PdfColor pdfColorOf(SchematicLayer layer)
    {
        // Each color is built from three fractional components between 0 and 1. Unlike aciOf, AC
        // power and safety get separate values (0.82 versus 0.72 in the first component), and
        // equipment and note also differ.
        switch (layer.Tag)
        {
            case SchematicLayer.Tags.LTitle:
                return new PdfColor(
                    0.01,
                    0.44,
                    0.66);

            case SchematicLayer.Tags.LPowerAc:
                return new PdfColor(
                    0.82,
                    0.12,
                    0.15);

            case SchematicLayer.Tags.LPower24:
                return new PdfColor(
                    0.11,
                    0.31,
                    0.78);

            case SchematicLayer.Tags.LSafety:
                return new PdfColor(
                    0.72,
                    0.10,
                    0.12);

            case SchematicLayer.Tags.LSensor:
                return new PdfColor(
                    0.06,
                    0.48,
                    0.24);

            case SchematicLayer.Tags.LActuator:
                return new PdfColor(
                    0.58,
                    0.14,
                    0.72);

            case SchematicLayer.Tags.LTerminal:
                return new PdfColor(
                    0.72,
                    0.42,
                    0.02);

            case SchematicLayer.Tags.LEquipment:
                return new PdfColor(
                    0.06,
                    0.09,
                    0.16);

            case SchematicLayer.Tags.LNote:
                return new PdfColor(
                    0.20,
                    0.24,
                    0.30);

            case SchematicLayer.Tags.LPreview:
                return new PdfColor(
                    0.55,
                    0.60,
                    0.66);

            // Default covers LFrame and any unlisted tag, with a value distinct from the preview
            // color.
            default:
                return new PdfColor(
                    0.38,
                    0.45,
                    0.55);
        }
    }

    /// Épaisseur de trait PDF d'une couche, en points.
    internal static double pdfLineWidth(SchematicLayer layer)
    {
        // Only three widths are used: thinnest for frame, notes and preview, heaviest for AC power
        // and safety, and a middle width for the rest.
        switch (layer.Tag)
        {
            // LFrame has its own case here, while the other three lookups reach it only through
            // their default branch.
            case SchematicLayer.Tags.LFrame:
            case SchematicLayer.Tags.LNote:
            case SchematicLayer.Tags.LPreview:
                return 0.5;

            // 0.9 makes AC power and safety the heaviest strokes in the PDF.
            case SchematicLayer.Tags.LPowerAc:
            case SchematicLayer.Tags.LSafety:
                return 0.9;

            // All other tags draw at 0.7, including the title, 24 V, sensor, actuator, terminal
            // and equipment layers.
            default:
                return 0.7;
        }
    }
}
