/*
 * Decompresses TTComp byte streams and turns decoded .cxt bytes into text lines. explode reads a
 * two-byte header, then walks an LSB-first bit stream. Each token is either a literal byte or a
 * back-reference that copies from a circular dictionary window, and every produced byte is
 * appended to a growing output array. The code tables it matches against are module values read
 * from Patterns.ModuleValues. tryExplode wraps explode so failures come back as an Error result,
 * and decodeCxt converts bytes to text through fallback encodings before splitting on the
 * separator list.
 */
namespace Melronor.PlcReverse.Ingestion;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// OMRON Sysmac TTComp 압축 해제 및 .cxt 텍스트 디코드.
/// 1) public bool isTtcompCxp(string path)              — 파일이 TTComp 압축 CXP인지 판단
/// 2) public byte[] explode(byte[] src)                  — TTComp 압축 해제
/// 3) public FSharpResult<byte[], string> tryExplode(byte[] src)
///    — explode 예외 → Error
/// 4) public int lenCodeLengthTest()
/// 5) public int offsCodeLengthTest()
/// 6) public bool isTtcompHeaderTest(int b0, int b1, int b2, int b3)
///    — 바이트 4개만으로 TTComp 헤더 여부 판단 (테스트용)
/// 7) public string[] decodeCxt(byte[] data)
[Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Module)]
public static partial class OmronTtcompDecoder {

    // 디코드 테이블(모듈 값)
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static global::System.UInt16[] s_ChCode {
        get { return Patterns.ModuleValues.TtcompChCode; }
    }

    /// <summary>
    /// s_ChBits is indexed by a decoded literal byte and gives how many bits that literal's code
    /// occupied, so explode drops exactly those bits after a chLookup hit.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static global::System.Byte[] s_ChBits {
        get { return Patterns.ModuleValues.TtcompChBits; }
    }

    /// <summary>
    /// s_LenCode, s_LenBits, s_LenBase and s_ExLenBits are read in parallel by one index. Entry i
    /// matches when the low s_LenBits[i] buffered bits equal s_LenCode[i], and the length is then
    /// s_LenBase[i] plus s_ExLenBits[i] further bits. explode scans indices 0 to 15, so these
    /// arrays need at least 16 entries.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static global::System.Byte[] s_LenCode {
        get { return Patterns.ModuleValues.TtcompLenCode; }
    }

    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static global::System.Byte[] s_LenBits {
        get { return Patterns.ModuleValues.TtcompLenBits; }
    }

    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static global::System.UInt16[] s_LenBase {
        get { return Patterns.ModuleValues.TtcompLenBase; }
    }

    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static global::System.Byte[] s_ExLenBits {
        get { return Patterns.ModuleValues.TtcompExLenBits; }
    }

    /// <summary>
    /// s_OffsCode and s_OffsBits work the same way for the upper part of a copy offset. explode
    /// scans indices 0 to 63, so both need at least 64 entries.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static global::System.Byte[] s_OffsCode {
        get { return Patterns.ModuleValues.TtcompOffsCode; }
    }

    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static global::System.Byte[] s_OffsBits {
        get { return Patterns.ModuleValues.TtcompOffsBits; }
    }

    /// <summary>
    /// chLookup maps the next 13 buffered bits directly to a literal byte value for type 1 streams.
    /// A negative entry means those bits start no valid literal code.
    /// </summary>
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static global::System.Int32[] chLookup {
        get { return Patterns.ModuleValues.TtcompChLookup; }
    }

    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static global::System.Int32[] dcs {
        get { return Patterns.ModuleValues.TtcompDcs; }
    }

    // ── public 공개 엔트리 ──

    /// 경로의 파일이 TTComp 압축 CXP인지 판단
    public static bool isTtcompCxp(string path) {
        // The list is created per call and dropped afterwards, so nothing isTtcompCxpW puts into
        // it reaches the caller.
        return isTtcompCxpW(path, new List<string>());
    }

    /// TTComp 압축 해제. 실패 시 예외(Exception). 예외 없이 받으려면 tryExplode 사용.
    ///
    /// TTComp 바이트 레이아웃:
    ///   offset 0  : type  (0 또는 1)
    ///   offset 1  : dict bit count (4/5/6 → 1024/2048/4096)
    ///   offset 2+ : 비트 스트림(LSB-first):
    ///     첫 비트
    ///       0    : literal (type0: 8비트 평문값 / type1: chLookup 부호)
    ///       1    : 길이/오프셋 쌍 → 바이트 단위 순방향 복사(겹침 허용)
    public static byte[] explode(byte[] src) {
        // At least four bytes are required because the header takes two and the bit accumulator is
        // primed from the next two without a bounds check.
        var inputLen = src.Length;
        if (inputLen < 4) {
            throw new Exception("TTComp input is too short");
        }

        var pos = 0;
        var wordType = src[pos];
        pos += 1;
        var dictBitField = src[pos];
        pos += 1;

        if (wordType != 0 && wordType != 1) {
            throw new Exception($"invalid TTComp type: {wordType}");
        }

        // 사전 크기
        int dictSize;
        // dictBitField sets both the window size and, for copies longer than 2, how many low
        // offset bits follow the offset code. For example, 5 gives a 2048-byte window and 5 extra
        // bits.
        switch (dictBitField) {
            case 4:
                dictSize = 0x0400; // 1024
                break;
            case 5:
                dictSize = 0x0800; // 2048
                break;
            case 6:
                dictSize = 0x1000; // 4096
                break;
            default:
                throw new Exception($"invalid TTComp dictionary bits: {dictBitField}");
        }

        // The window array is always 4096 bytes, the largest dictSize, and outWr wraps at
        // dictSize, so smaller windows use only its front part.
        var outBuf = new byte[0x1000]; // 4096
        var outWr = 0; // 사전 write 포인터(원형 버퍼 위치)
        var outUsed = 0; // 사전에 쓰인 바이트 수

        // 입력 비트 누산기(LSB-first)
        ulong bitBuf = (ulong)src[pos] | ((ulong)src[pos + 1] << 8);
        pos += 2;
        var bitCount = 16;

        // Initial capacity is four times the input. For example, a 1000-byte input starts at 4000
        // bytes and ensureCapacity doubles it to 8000, then 16000, and so on.
        var result = new byte[inputLen * 4];
        var resultLen = 0;

        var running = true;
        while (running) {
            // ── 비트 버퍼를 16비트 이상으로 채움 ──
            var needsMore = false;
            // Every token starts with at least 16 bits buffered. If the input runs out before 16
            // are available, decoding stops and returns what was produced, and bits still in the
            // buffer at that point are not decoded.
            while (!needsMore && bitCount < 16) {
                if (pos >= inputLen) {
                    needsMore = true;
                } else {
                    bitBuf |= (ulong)src[pos] << bitCount;
                    pos += 1;
                    bitCount += 8;
                }
            }
            if (needsMore) {
                running = false; // 입력 소진 — 지금까지의 결과로 종료
            } else if ((bitBuf & 1ul) == 0ul) {
                // literal
                byte ch;
                // For a type 0 literal, the low bit is the 0 flag and the next 8 bits are the byte
                // itself, 9 bits in total. For example, a buffer of 0x0104 yields 0x82.
                if (wordType == 0) {
                    ch = (byte)((bitBuf >> 1) & 0xFFul);
                    bitBuf >>= 9;
                    bitCount -= 9;
                } else {
                    // For a type 1 literal, after the flag is dropped, 13 bits index chLookup,
                    // which fits within the 16 guaranteed bits. Only the code's real width from
                    // s_ChBits is consumed.
                    bitBuf >>= 1;
                    bitCount -= 1;
                    var chcd = chLookup[(int)(bitBuf & 0x1FFFul)];
                    if (chcd < 0) {
                        throw new Exception("TTComp literal code not found");
                    }
                    var chb = s_ChBits[chcd];
                    bitBuf >>= chb;
                    bitCount -= chb;
                    ch = (byte)chcd;
                }
                // Every output byte goes both to the window, for later back-references, and to the
                // result. outUsed stops at dictSize once the window is full.
                outBuf[outWr] = ch;
                outWr += 1;
                if (outWr >= dictSize) {
                    outWr = 0;
                }
                if (outUsed < dictSize) {
                    outUsed += 1;
                }
                if (resultLen >= result.Length) {
                    ensureCapacity(ref result);
                }
                result[resultLen] = ch;
                resultLen += 1;
            } else {
                // length/offset 쌍
                bitBuf >>= 1;
                bitCount -= 1;

                // The first entry whose masked bits match wins, so table order decides which
                // length code is taken.
                var lencd = -1;
                for (var i = 0; i <= 15; i++) {
                    var lb = s_LenBits[i];
                    if ((int)(bitBuf & ((1UL << lb) - 1UL)) == s_LenCode[i]) {
                        lencd = i;
                        break;
                    }
                }
                if (lencd < 0) {
                    throw new Exception("TTComp length code not found");
                }
                var lenb = s_LenBits[lencd];
                bitBuf >>= lenb;
                bitCount -= lenb;
                var exlb = s_ExLenBits[lencd];
                var len = s_LenBase[lencd] + (int)(bitBuf & ((1UL << exlb) - 1UL));
                bitBuf >>= exlb;
                bitCount -= exlb;

                // A decoded length of 519 is the end marker. It stops decoding without reading an
                // offset.
                if (len == 519) {
                    running = false; // TTComp 종료 코드
                } else {
                    var needDrain = false;
                    // The offset part is decoded only with at least 14 bits buffered. Running out
                    // here also ends decoding with the output produced so far.
                    while (!needDrain && bitCount < 14) {
                        if (pos >= inputLen) {
                            needDrain = true;
                        } else {
                            bitBuf |= (ulong)src[pos] << bitCount;
                            pos += 1;
                            bitCount += 8;
                        }
                    }
                    if (needDrain) {
                        running = false; // 입력 소진 — 지금까지의 결과로 종료
                    } else {
                        var offcd = -1;
                        for (var i = 0; i <= 63; i++) {
                            var ob = s_OffsBits[i];
                            if ((int)(bitBuf & ((1UL << ob) - 1UL)) == s_OffsCode[i]) {
                                offcd = i;
                                break;
                            }
                        }
                        if (offcd < 0) {
                            throw new Exception("TTComp offset code not found");
                        }
                        var offb = s_OffsBits[offcd];
                        bitBuf >>= offb;
                        bitCount -= offb;

                        int offs;
                        // Copies of length 2 take only 2 low offset bits after the code, while
                        // others take dictBitField bits. For example, with dictBitField 4, code 3
                        // and extra bits 5, offs = (3 << 4) + 5 = 53.
                        if (len == 2) {
                            offs = (offcd << 2) + (int)(bitBuf & 0x3ul);
                            bitBuf >>= 2;
                            bitCount -= 2;
                        } else {
                            offs = (offcd << dictBitField) + (int)(bitBuf & ((1UL << dictBitField) - 1UL));
                            bitBuf >>= dictBitField;
                            bitCount -= dictBitField;
                        }

                        // A back-reference before any byte was produced has nothing to copy from,
                        // so it is rejected.
                        if (outUsed == 0) {
                            throw new Exception("TTComp dictionary copy before init");
                        }
                        // The copy starts offs + 1 bytes behind the write position, so outWr 100
                        // and offs 53 give dcp 46. Because dcp advances with outWr, a len larger
                        // than offs + 1 rereads bytes this loop just wrote, which repeats a
                        // pattern. For example, offs 0 with len 5 repeats the last byte five
                        // times.
                        var dcp = outWr - 1 - offs;
                        while (len > 0) {
                            // dcp is folded into 0..outUsed-1, so before the window fills, offsets
                            // reaching past the start wrap within the bytes written so far.
                            while (dcp < 0) {
                                dcp += outUsed;
                            }
                            while (dcp >= outUsed) {
                                dcp -= outUsed;
                            }
                            var ch = outBuf[dcp];
                            outBuf[outWr] = ch;
                            outWr += 1;
                            if (outWr >= dictSize) {
                                outWr = 0;
                            }
                            if (outUsed < dictSize) {
                                outUsed += 1;
                            }
                            if (resultLen >= result.Length) {
                                ensureCapacity(ref result);
                            }
                            result[resultLen] = ch;
                            resultLen += 1;
                            dcp += 1;
                            len -= 1;
                        }
                    }
                }
            }
        }

        // 실제로 쓰인 부분만 잘라 반환
        var sliceLen = Math.Max(Math.Min(resultLen, result.Length), 0);
        // resultLen never exceeds result.Length, so sliceLen equals resultLen and the copy trims
        // the spare capacity.
        var retVal = new byte[sliceLen];
        Buffer.BlockCopy(result, 0, retVal, 0, sliceLen);
        return retVal;

        // 출력 버퍼를 두 배로 늘림 (상한 800 MB)
        static void ensureCapacity(ref byte[] buf) {
            var cur = buf.Length;
            // 838860800 bytes is 800 MiB, and doubling is capped there. A buffer above half the
            // cap grows to exactly the cap, and the next call throws. cur is below the cap at this
            // point, so cur * 2 cannot overflow an int.
            if (cur >= 838860800) {
                throw new Exception("TTComp 출력 크기 상한 초과: 800 MB");
            }
            var grown = new byte[Math.Min(cur * 2, 838860800)];
            Buffer.BlockCopy(buf, 0, grown, 0, cur);
            buf = grown;
        }
    }

    /// explode를 try/catch로 감싸 FSharpResult로 반환
    public static Microsoft.FSharp.Core.FSharpResult<byte[], string> tryExplode(byte[] src) {
        Microsoft.FSharp.Core.FSharpResult<byte[], string> result;
        try {
            // Any exception thrown by explode, including index errors from short input or table
            // lookups, is caught and returned as an Error whose text is the prefix followed by the
            // exception message.
            result = Microsoft.FSharp.Core.FSharpResult<byte[], string>.NewOk(explode(src));
        } catch (Exception ex) {
            Exception e;
            if (ex is System.Runtime.CompilerServices.RuntimeWrappedException) {
                var caught = ((System.Runtime.CompilerServices.RuntimeWrappedException)ex).WrappedException;
                e = (Exception)caught;
            } else {
                e = ex;
            }
            result = Microsoft.FSharp.Core.FSharpResult<byte[], string>.NewError($"TTComp 압축 해제 실패: {e.Message}");
        }
        return result;
    }

    /// lenCode 테이블 길이 (테스트용)
    public static int lenCodeLengthTest() {
        // explode indexes s_LenCode up to 15 and s_OffsCode up to 63, so these lengths let tests
        // check those bounds.
        return s_LenCode.Length;
    }

    /// offsCode 테이블 길이 (테스트용)
    public static int offsCodeLengthTest() {
        return s_OffsCode.Length;
    }

    /// ZIP 없이 바로 바이트 4개로 TTComp 헤더인지 판단
    [Microsoft.FSharp.Core.CompilationArgumentCountsAttribute(new[] { 1, 1, 1, 1 })]
    public static bool isTtcompHeaderTest(int b0, int b1, int b2, int b3) {
        // This accepts the same type and dictionary-bit values explode accepts, and it also
        // rejects a header whose third and fourth bytes are both zero. For example, (1, 6, 0, 0)
        // gives false and (0, 4, 0, 7) gives true.
        var validType = (b0 == 0 || b0 == 1) ? (b1 == 4 || b1 == 5 || b1 == 6) : false;

        if (validType) {
            if (b2 == 0) {
                return b3 != 0;
            } else {
                return true;
            }
        } else {
            return false;
        }
    }

    /// 줄바꿈 구분자 (모듈 값)
    [Microsoft.FSharp.Core.CompilationMappingAttribute(Microsoft.FSharp.Core.SourceConstructFlags.Value)]
    internal static string[] s_nlSeps {
        get { return Patterns.ModuleValues.TtcompNlSeps; }
    }

    /// decodeCxt: CP949 디코드 시도 → 실패 시 UTF-8 → 실패 시 ISO-8859-1(Latin-1), 이후 줄바꿈 구분자로 분할
    public static string[] decodeCxt(byte[] data) {
        AdapterCommon.ensureProvider();

        Microsoft.FSharp.Core.FSharpOption<string> text;
        // Encoding.GetEncoding(949) runs outside the try blocks, so if the code page cannot be
        // resolved the exception leaves decodeCxt instead of falling back to UTF-8.
        var encoding = Encoding.GetEncoding(949);
        // Falling back to UTF-8 and then Latin-1 happens only when GetString throws. If the
        // encoding substitutes replacement characters for bad bytes, the first attempt's text is
        // kept.
        try {
            text = Microsoft.FSharp.Core.FSharpOption<string>.Some(encoding.GetString(data));
        } catch (Exception) {
            text = null;
        }

        string decodedText;

        if (text != null) {
            decodedText = text.Value;
        } else {
            encoding = Encoding.UTF8;
            try {
                text = Microsoft.FSharp.Core.FSharpOption<string>.Some(encoding.GetString(data));
            } catch (Exception) {
                text = null;
            }

            if (text != null) {
                decodedText = text.Value;
            } else {
                // Latin-1 maps each byte to one character, so this last step produces text for any
                // input.
                decodedText = System.Text.Encoding.Latin1.GetString(data);
            }
        }

        // StringSplitOptions.None keeps empty entries, so blank lines and a trailing separator
        // appear as empty strings in the result.
        return decodedText.Split(s_nlSeps, StringSplitOptions.None);
    }
}
