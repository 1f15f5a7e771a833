// 비트명 정규화에 쓰이는 정규식 — parser 가 raw bit 명에 인코딩한 PLC 식별자를
// 벤더 중립적으로 분해하기 위한 것.
//
// 입력 예:
//       - LS/XGT: `.SCAN MB800._POU_LIBRARY.H_ASI_POSABS80_100_SI.1544._CON_CH_`
//       - Siemens: `.L,STL,@BIT,%/MM11F.0,MM,PLC_1`
//
// 정규식은 심볼 수가 많을 때 compile 비용이 누적되지 않도록 static compiled instance 로
// 한 번만 생성한다.

using System.Text.RegularExpressions;

namespace Patterns
{
    internal static class DevicePatterns
    {
        // Station 접두 정규식 — 벤더 pragma 기반만 매칭:
        //   Siemens: `S<digits>` 또는 `ST<digits>` (`S13.DSBSI` / `ST01_LS_…`)
        //   LS/Mitsubishi: `#<digits>` + optional suffix (`#15ZP_M851` / `#27MC` / `#11D`)
        //   LS/Mitsubishi: `P<digits, 3~4 자리>` (`P6504I_MV_…`)
        //     3 자리 이상 의무 — P + 2 자리 같은 일반 약어 + 숫자 조합 보호
        //   `CCR<digits>` (CCR 코드)
        //   LS 노드: `OP<digits>` (OP stack / port 계열)
        //   한국어 공정 식별자: `<2~4자리 숫자>공정` — 공정 번호 + `공정` 한글 marker.
        // 토큰 뒤에는 `_ . : ; \ / -` 중 하나 또는 문자열 끝이 와야 한다.
        // `_ASI1_R01`, `CON_BTN_X1_1` 같은 bare 접두는 매칭 안 함 — 정보 손실보다 오탐 회피.
        internal static readonly Regex StationPattern =
            new Regex(@"^(S\d{2,3}|ST\d+|(?:STA|STN|STD|OPA|OPD|EXA|EXD)\d{1,2}(?:-\d{1,3})?|#\d+[A-Za-z]{1,4}|#\d+|P\d{3,4}|CCR\d+|R\d{2,3}|Unit\d{1,3}|U\d{1,3}|J\d{1,3}|B#\d{1,3}|OP\d{1,2}|\d{2,4}공정)(?:[_.:;\\/-]|$)",
                      RegexOptions.IgnoreCase | RegexOptions.Compiled);

        // 한국 plant 의 `#<숫자><한글>` 변형 — station 끝이 `#NN` 이고 다음에 한글이 바로 붙는
        // 케이스. StationPattern 의 `#digits+Letters` 매칭은 영문 Letters 만 받으므로,
        // 이 보조 패턴은 한글 앞의 `#<숫자>` 까지만 station 으로 추출한다.
        // 예: `#04자동라인`, `#26자동라인`, `#01생산설비`, `#06팔레트` → station = `#04` 등.
        internal static readonly Regex StationHashKoreanPattern =
            new Regex(@"^(#\d+)[가-힣]",
                      RegexOptions.Compiled);

        // `CTR_RACK_<모듈명>_<번호>[번][_<sub>]` — 모듈명은 `CON` / `FFU` / 임의 식별자일 수 있고,
        // `번` (한글) 은 일부 변형에 붙기도 함 (`CTR_RACK_FFU_01번_POWER_A` 등).
        // station token = `CTR_RACK_<모듈>_<번호>` 그 자체를 capture (case-insensitive).
        // 예: `CTR_RACK_CON_01_B_RDY_WDT` → station = `CTR_RACK_CON_01`.
        internal static readonly Regex CtrRackPattern =
            new Regex(@"^(CTR_RACK_[^_]+_\d+번?)(?:[_]|$)",
                      RegexOptions.IgnoreCase | RegexOptions.Compiled);

        // 비트명 끝의 메모리 매핑 주석 마커. 다음 변형을 모두 포괄:
        //   (P) `%SM520`, `%MX12.A`, `%DW350` — `%` 접두 주석 표기
        //   (H) `U280\G0000.0` — hex/virtual 메모리 주석 (slot + \G + addr.bit)
        //   (J) `J0000\LB0000` — J + slot + \ + 디바이스 문자 + addr
        //   그 외 `_MB800` 같은 `<1~3 문자><hex addr>[.bit]` 디바이스 주소
        // 매칭은 앞의 `_` 를 포함하며 문자열 끝에 고정된다.
        internal static readonly Regex MelsecAddrSuffixPattern =
            new Regex(@"_(?:%[A-Za-z]{1,2}\d+(?:\.[0-9A-Fa-f]+){0,2}|U[0-9A-Fa-f]+\\G[0-9A-Fa-f]+(?:\.[0-9A-Fa-f]{1,2})?|J[0-9A-Fa-f]+\\[A-Za-z]{1,2}[0-9A-Fa-f]+|[A-Za-z]{1,3}(?=[0-9A-Fa-f]*[0-9])[0-9A-Fa-f]+(?:\.[0-9A-Fa-f]{1,2})?)$",
                      RegexOptions.Compiled);

        // 연속된 `_` 다중 문자.
        internal static readonly Regex LsMultiUnderscorePattern =
            new Regex(@"_+", RegexOptions.Compiled);

        // Siemens DB 어드레스 — `DB <ns>.<DQ|DI|AQ|AI>.<rest>`.
        //   group 1 = DB 번호, group 2 = 방향, group 3 = 나머지 (instance / bit).
        internal static readonly Regex SiemensDbPattern =
            new Regex(@"\bDB\b\s*([^.]+)\.([DA][QI])\.(.+)$", RegexOptions.Compiled);
    }

    internal static class XmlPatterns
    {
        // 모듈 구성 XML 의 `<Module ... />` 태그 — group 1 = 속성 영역.
        internal static readonly Regex ModuleTagRx =
            new Regex(@"<Module\s+([^>]+?)/?>", RegexOptions.IgnoreCase | RegexOptions.Compiled);

        // `Base="<숫자>"` 속성.
        internal static readonly Regex BaseAttrRx =
            new Regex(@"Base\s*=\s*""(\d+)""", RegexOptions.Compiled);

        // `Slot="<숫자>"` 속성.
        internal static readonly Regex SlotAttrRx =
            new Regex(@"Slot\s*=\s*""(\d+)""", RegexOptions.Compiled);

        // `Name="<이름>"` 속성.
        internal static readonly Regex NameAttrRx =
            new Regex(@"Name\s*=\s*""([^""]+)""", RegexOptions.Compiled);
    }
}
