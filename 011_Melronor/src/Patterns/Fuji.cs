/*
 * Holds shared format constants for a PLC project importer and unpacks Fuji Electric .zwt projects
 * into temporary folders. FileFormatPatterns builds an 8-byte file signature, four multiline
 * regexes for tab-separated declaration text and a line-separator list, all once in its static
 * constructor. ZwtExtractor.extract checks that the file exists, then unzips it in two stages
 * under a fresh temp root and returns the inner "extracted" folder only if it contains POE. The
 * caller owns that folder and passes the returned path to cleanup, which deletes its parent temp
 * root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.FSharp.Core;

namespace Patterns {
    internal static class FileFormatPatterns {
        internal static readonly byte[] CompoundFileSignature;
        internal static readonly global::System.Lazy<global::Microsoft.FSharp.Core.Unit> LazyInit;
        internal static readonly global::System.Text.RegularExpressions.Regex TagDeclarationRegex;
        internal static readonly global::System.Text.RegularExpressions.Regex VariableDeclarationRegex;
        internal static readonly global::System.Text.RegularExpressions.Regex SymbolAddressRegex;
        internal static readonly global::System.Text.RegularExpressions.Regex NumberedSuffixRegex;
        internal static readonly string[] LineSeparators;
        internal static int SequenceCounter;
        static FileFormatPatterns() {
            CompoundFileSignature = new byte[] { 208, 207, 17, 224, 161, 177, 26, 225 };
            // The Lazy is built around the CodePageRegistrar function object, so that function
            // runs only when Value is first read, and the result is cached after that.
            LazyInit = Microsoft.FSharp.Control.LazyExtensions.Create<Unit>(
                global::Melronor.PlcReverse.Ingestion.AdapterCommon.CodePageRegistrar.Instance);
            // Matches lines like "\tMotor1\tAT %IX0.1 : BOOL;", capturing "Motor1", "%IX0.1" and
            // "BOOL". The optional ":= …" initializer is skipped up to the semicolon.
            TagDeclarationRegex = new Regex("^\\t(.+?)\\tAT\\s+(%\\w[\\w.]+)\\s+:\\s*(\\w+)(?:\\s*:=[^;]*)?;", RegexOptions.Multiline);
            // Same shape as the tag pattern but with no AT address, so it captures only the name
            // and the type.
            VariableDeclarationRegex = new Regex("^\\t(.+?)\\t:\\s*(\\w+)(?:\\s*:=[^;]*)?;", RegexOptions.Multiline);
            // Matches lines starting "@V", then two numbers, and captures the tab-delimited name
            // and the %-address that follows AT.
            SymbolAddressRegex = new Regex("^@V\\s+\\d+\\s+\\d+\\t(.+?)\\tAT\\s+(%[^\\t]+?)\\s*\\t", RegexOptions.Multiline);
            // The lazy name group still backtracks to the last underscore, so "A_1_2" yields "A_1"
            // and "2".
            NumberedSuffixRegex = new Regex("^(.+?)_(\\d+)$", RegexOptions.Multiline);
            // "\r\n" comes first so a Windows line break is treated as one separator rather than
            // two.
            LineSeparators = new string[] { "\r\n", "\r", "\n" };
        }
    }
}

namespace Melronor.PlcReverse.Ingestion {
    /// <summary>
    /// .zwt (Fuji Electric PME) 다단계 ZIP 해제.
    /// </summary>
    [global::Microsoft.FSharp.Core.CompilationMappingAttribute(global::Microsoft.FSharp.Core.SourceConstructFlags.Module)]
    public static partial class ZwtExtractor {
        /// <summary>
        /// 500 × 1024 × 1024 bytes.
        /// </summary>
        [global::Microsoft.FSharp.Core.LiteralAttribute()]
        [global::System.Diagnostics.DebuggerBrowsableAttribute(global::System.Diagnostics.DebuggerBrowsableState.Never)]
        internal const int MaxZipEntryBytes = 524288000;

        /// <summary>
        /// Returns true when dst resolves inside destDir or is destDir itself. The comparison
        /// ignores case and runs after GetFullPath, so any ".." segments are resolved before the
        /// check.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
        public static bool validateEntryPath(string destDir, string dst) {
            string destFull = Path.GetFullPath(destDir);
            string dstFull = Path.GetFullPath(dst);
            string separator = Path.DirectorySeparatorChar.ToString();
            // The trailing separator keeps a sibling such as "C:\outside\x" from passing for
            // destDir "C:\out"; the prefix becomes "C:\out\", which it does not start with.
            string prefix = destFull.EndsWith(separator) ? destFull : destFull + separator;
            if (dstFull.StartsWith(prefix, StringComparison.OrdinalIgnoreCase)) {
                return true;
            }
            return dstFull.Equals(destFull, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// A missing file becomes an Error before any temp folder is created, so nothing needs
        /// cleanup.
        /// </summary>
        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
        public static global::Microsoft.FSharp.Core.FSharpResult<string, string> extract(string zwtPath, global::System.Collections.Generic.List<string> warnings) {
            if (!File.Exists(zwtPath)) {
                return FSharpResult<string, string>.NewError(".zwt 파일 없음: " + zwtPath);
            }
            return ExtractZwtToTemp(zwtPath, warnings, null);
        }

        [global::Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new int[] { 1, 1 })]
        public static void cleanup(string extractedPath, global::System.Collections.Generic.List<string> warnings) {
            try {
                // extract returns "<tempRoot>\extracted", so the parent of that path is the temp
                // root.
                string tempRoot = Path.GetDirectoryName(extractedPath);
                // Only a parent whose name carries the "melronor-plcrev-zwt-" prefix is deleted, so
                // a path not produced by extract never removes an unrelated folder.
                if (!string.IsNullOrEmpty(tempRoot) && Path.GetFileName(tempRoot).StartsWith("melronor-plcrev-zwt-")) {
                    Directory.Delete(tempRoot, true);
                }
            } catch (Exception ex) {
                warnings.Add("[ZwtExtractor] 임시 디렉토리 삭제 실패: " + extractedPath + " — " + ex.Message);
            }
        }

        internal static global::Microsoft.FSharp.Core.FSharpResult<string, string> ExtractZwtToTemp(string zwtPath, global::System.Collections.Generic.List<string> warnings, global::Microsoft.FSharp.Core.Unit unitVar) {
            string guid = Guid.NewGuid().ToString("N");
            // 12 of the 32 hex digits from the "N" format, e.g. "melronor-plcrev-zwt-3f2a9c01b7de";
            // cleanup relies on this prefix.
            string suffix = guid.Substring(0, Math.Min(12, guid.Length));
            string tempRoot = Path.Combine(Path.GetTempPath(), "melronor-plcrev-zwt-" + suffix);
            try {
                // Runs before the first extraction call.
                AdapterCommon.ensureProvider();
                Directory.CreateDirectory(tempRoot);
                string level1Dir = Path.Combine(tempRoot, "level1");
                extractZipCp949(zwtPath, level1Dir, new ZipEntryWarningSink(warnings));
                // The project content sits in this inner archive within the outer one.
                string nestedZip = Path.Combine(level1Dir, "@zip.zwp");
                string extractedDir = Path.Combine(tempRoot, "extracted");
                if (File.Exists(nestedZip)) {
                    extractZipCp949(nestedZip, extractedDir, new NestedZipWarningSink(warnings));
                } else {
                    // With no nested archive, an empty "extracted" folder is still created, and
                    // the POE check below then reports the error.
                    Directory.CreateDirectory(extractedDir);
                }
                string poeDir = Path.Combine(extractedDir, "POE");
                // Ok hands ownership of the temp root to the caller, who must later call cleanup.
                if (Directory.Exists(poeDir)) {
                    return FSharpResult<string, string>.NewOk(extractedDir);
                }
                // A failed delete is only recorded as a warning, so the POE error below is still
                // returned.
                try {
                    Directory.Delete(tempRoot, true);
                } catch (Exception deleteEx) {
                    warnings.Add("[ZwtExtractor] 임시 루트 삭제 실패(POE 없는 경로): " + tempRoot + " — " + deleteEx.Message);
                }
                return FSharpResult<string, string>.NewError("@zip.zwp 내부에 POE 폴더 없음 — 추출 경로: " + extractedDir);
            } catch (Exception ex) {
                // Any exception from the provider setup, the directory creation or either
                // extraction ends up here. The temp root is deleted so that partial output does
                // not remain.
                try {
                    Directory.Delete(tempRoot, true);
                } catch (Exception deleteEx) {
                    warnings.Add("[ZwtExtractor] 임시 루트 삭제 실패(추출 오류 경로): " + tempRoot + " — " + deleteEx.Message);
                }
                return FSharpResult<string, string>.NewError(".zwt 추출 실패 [" + zwtPath + "]: " + ex.Message);
            }
        }

        /// <summary>
        /// Wraps the shared warnings list as an F# function, so messages reported while the outer
        /// archive is extracted are added to the caller's list.
        /// </summary>
        [global::System.Serializable]
        internal sealed class ZipEntryWarningSink : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> {
            public global::System.Collections.Generic.List<string> warnings;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal ZipEntryWarningSink(global::System.Collections.Generic.List<string> warnings) {
                this.warnings = warnings;
            }
            public override global::Microsoft.FSharp.Core.Unit Invoke(string item) {
                warnings.Add(item);
                // F# represents Unit as null, so returning null is the function's unit result.
                return null;
            }
        }

        [global::System.Serializable]
        internal sealed class NestedZipWarningSink : global::Microsoft.FSharp.Core.FSharpFunc<string, global::Microsoft.FSharp.Core.Unit> {
            public global::System.Collections.Generic.List<string> warnings;
            [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
            internal NestedZipWarningSink(global::System.Collections.Generic.List<string> warnings) {
                this.warnings = warnings;
            }
            public override global::Microsoft.FSharp.Core.Unit Invoke(string item) {
                warnings.Add(item);
                return null;
            }
        }
    }
}
