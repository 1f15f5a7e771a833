/*
 * Translates fixed English drawing texts of the electrical schematic into Korean, German or
 * Japanese, and picks a CAD line weight for each schematic layer. localizePrimitiveText is the
 * entry point: it chooses one of the three per-language methods from a language code and returns
 * the input unchanged for any other code. Each per-language method first tries whole-string
 * matches. It then rewrites titles that carry sheet, page, row or channel numbers by replacing the
 * fixed English fragments around those numbers, and returns anything else as is. No state is
 * shared, and every method depends only on its arguments.
 */
#nullable enable
using System;
using System.Linq;
using System.Security.Cryptography;
using Melronor.Export.Abstractions;

namespace Melronor.Export.Electrical;

public static partial class ElectricalSchematicCadEmitter
{
    /// <summary>
    /// Matches are ordinal and case-sensitive, so a title that differs from a key by one character,
    /// a space or its case falls through and comes back in English. The unitVar argument is never
    /// read, and localizePrimitiveText passes null for it. A null text fails every Equals test and
    /// then throws a NullReferenceException at the first StartsWith call. An empty text matches
    /// nothing and comes back empty.
    /// </summary>
    internal static string LocalizeToKorean(string text, Microsoft.FSharp.Core.Unit unitVar)
    {
        // Whole-title entries come first because they need no number handling. Each returns at
        // once, and no key is a prefix matched below, so their order among themselves does not
        // change any result.
        if (string.Equals(text, "1. POWER DISTRIBUTION & SAFETY INTERLOCK MASTER CIRCUIT (AC INCOMING, 24VDC SMPS, DUAL-CHANNEL E-STOP)"))
        {
            return "1. 전원 분배 및 안전 인터록 주회로도 (AC 수전, 24VDC SMPS, 2채널 비상정지 회로)";
        }
        if (string.Equals(text, "1A. AC INCOMING & 24VDC CONTROL POWER SUPPLY (IEC 60204-1)"))
        {
            return "1A. AC 주전원 수전 및 24VDC 제어전원·분기 차단기 회로 (IEC 60204-1)";
        }
        if (string.Equals(text, "1B. DUAL-CHANNEL E-STOP & MCR RELAY K1 / K2 / K3 (SPEC-02 6.2 SafeDemand / DiscrepancyFault)"))
        {
            return "1B. 2채널 비상정지 및 안전 MCR 릴레이 K1 / K2 / K3 회로 (SPEC-02 6.2 SafeDemand / DiscrepancyFault)";
        }
        if (string.Equals(text, "1C. 24VDC POWER BUDGET & HARDWARE SIZING (BOUND-CHANNEL COUPLED)"))
        {
            return "1C. 24VDC 부하 용량 계산 및 하드웨어 선정 요약 (바인딩 채널 연동)";
        }
        if (string.Equals(text, "IEC SYMBOL LEGEND"))
        {
            return "IEC 전기 심벌 범례";
        }
        // The legend captions from here through the TB / SHEET X-REF entry exist only in the
        // Korean table. The German and Japanese methods return these captions in English.
        if (string.Equals(text, "NO MAKE CONTACT"))
        {
            return "a접점 (NO 상시개방)";
        }
        if (string.Equals(text, "NC SAFETY CONTACT"))
        {
            return "b접점 (NC 안전접점)";
        }
        if (string.Equals(text, "COIL + FLYBACK DIODE"))
        {
            return "코일 + 역기전력 다이오드";
        }
        if (string.Equals(text, "3-WIRE PROX SENSOR"))
        {
            return "3선식 근접센서";
        }
        if (string.Equals(text, "SHIELDED PAIR + FG"))
        {
            return "실드 트위스트페어 + FG";
        }
        if (string.Equals(text, "2n/2n+1 PAIR LOCK"))
        {
            return "2n/2n+1 복동 인터록";
        }
        if (string.Equals(text, "TB / SHEET X-REF"))
        {
            return "단자대 / 도면 상호참조";
        }
        if (string.Equals(text, "SIL / PL: NOT_ASSESSED. Safety category and performance level are validated by the integrator (ISO 13849-1)."))
        {
            return "SIL / PL: NOT_ASSESSED. 안전 카테고리 및 성능수준(PL)은 제어반 설계·통합자가 최종 검증함 (ISO 13849-1).";
        }
        if (string.Equals(text, "Planning schematic bound to the model; component ratings marked ENG. SELECTION are selected during panel design."))
        {
            return "모델 연동 계획 회로도이며 ENG. SELECTION 표기 부품 정격은 제어반 상세 설계 시 확정함.";
        }
        if (string.Equals(text, "vendorIdeImport NOT_RUN - physicalAcceptance NOT_RUN - no physical output was written by this export."))
        {
            return "vendorIdeImport NOT_RUN - physicalAcceptance NOT_RUN - 본 도면 생성 과정에서 물리 출력 쓰기는 수행되지 않음.";
        }
        if (string.Equals(text, "2B. CONTROL NETWORK TOPOLOGY (ETHERNET) - IP ADDRESSES: NOT_ASSIGNED (ENGINEERING SELECTION)"))
        {
            return "2B. 제어 네트워크 구성도 (ETHERNET) - IP 주소: NOT_ASSIGNED (제어반 설계 시 할당)";
        }
        if (string.Equals(text, "Fieldbus/remote I/O couplers are drawn only when the catalog lists a NET preset for the vendor."))
        {
            return "필드버스/리모트 I/O 커플러는 벤더 카탈로그에 NET 프리셋이 등록된 경우에만 도시됨.";
        }
        if (string.Equals(text, "3B. DOUBLE-ACTING SOLENOID PAIRING SCHEDULE (2n / 2n+1 MUTEX RULE)"))
        {
            return "3B. 복동 솔레노이드 밸브 쌍 배정 일람표 (2n / 2n+1 상호배타 규칙)";
        }
        if (string.Equals(text, "3C. RACK INFRASTRUCTURE PRESETS (PSU / CPU / BASE / NET)"))
        {
            return "3C. 랙 기본 인프라 모듈 구성표 (PSU / CPU / BASE / NET)";
        }
        // This exact title has a parenthesis right after SUMMARY, so it never reaches the numbered
        // prefix test further down, which needs ' - PAGE ' after SUMMARY. It also gets a different
        // Korean wording from that numbered form.
        if (string.Equals(text, "3. I/O MODULE & RACK HARDWARE SUMMARY (3B PAIRING & 3C INFRASTRUCTURE CONTINUATION)"))
        {
            return "3. I/O 모듈 및 하드웨어 집계표 (3B 복동 페어링 및 3C 인프라 연속 시트)";
        }
        if (string.Equals(text, "3-wire DC sensors: BN +24V, BU 0V, BK signal (0.5sq BLU)."))
        {
            return "3선식 DC 센서 배선: 갈색(BN) +24V, 청색(BU) 0V, 흑색(BK) 신호선 (0.5sq 청색).";
        }
        if (string.Equals(text, "Spare pins read SPARE and carry no synthesized PLC address."))
        {
            return "예비 핀은 SPARE로 표기하며 임의 합성된 PLC 주소를 부여하지 않음.";
        }
        if (string.Equals(text, "Loads are fed from safety-interlocked 24V_MCR; every coil carries a parallel flyback diode."))
        {
            return "모든 부하는 안전 인터록 24V_MCR 전원에서 급전되며 각 코일에 병렬 환류 다이오드를 접속함.";
        }
        if (string.Equals(text, "Double-acting (<|>) actuator pairs are locked onto (2n, 2n+1) channels of the same slot."))
        {
            return "복동(<|>) 액추에이터 쌍은 동일 슬롯의 인접 (2n, 2n+1) 채널에 고정 배치됨.";
        }
        if (string.Equals(text, "2C twisted shielded cable; cable shield grounded single-end at panel FG bar."))
        {
            return "2심 트위스트 실드 케이블 사용, 실드 편조는 제어반 FG 접지바에 편단 접지함.";
        }
        if (string.Equals(text, "Spare channels read SPARE and carry no synthesized PLC address."))
        {
            return "예비 채널은 SPARE로 표기하며 임의 합성된 PLC 주소를 부여하지 않음.";
        }
        // The DI common-wiring labels and the unwired-spare label below are likewise translated
        // only for Korean.
        if (string.Equals(text, "N24 (0V) -> DI COM (PNP SOURCE IN)"))
        {
            return "N24 (0V) -> DI COM (PNP 소스 입력 공통)";
        }
        if (string.Equals(text, "P24 (+24V) -> DI COM (NPN SINK IN)"))
        {
            return "P24 (+24V) -> DI COM (NPN 싱크 입력 공통)";
        }
        if (string.Equals(text, "SPARE (UNWIRED - NO COIL)"))
        {
            return "SPARE (미배선 예비 - 릴레이/코일 없음)";
        }
        // Numbered titles are recognised by their fixed leading text and translated with Replace,
        // which leaves the numbers in place. For example, '1D. DRAWING SHEET INDEX (12 SHEETS)'
        // becomes '1D. 도면 시트 목차 (12 매)'. Replace changes every occurrence, so a fragment that
        // appears again later in the same title is translated as well.
        if (text.StartsWith("1D. DRAWING SHEET INDEX (", StringComparison.Ordinal))
        {
            return text
                .Replace("1D. DRAWING SHEET INDEX (", "1D. 도면 시트 목차 (")
                .Replace(" SHEETS)", " 매)");
        }
        // Only the Korean table handles the 1E directory title. Here ' OF ' turns into ' / ', so
        // '1E. COMPLETE DRAWING SHEET DIRECTORY - PAGE 2 (SHEETS 21-40 OF 55)' reads '1E. 전체 도면 시트
        // 목차 - 페이지 2 (시트 21-40 / 55)'.
        if (text.StartsWith("1E. COMPLETE DRAWING SHEET DIRECTORY - PAGE ", StringComparison.Ordinal))
        {
            return text
                .Replace("1E. COMPLETE DRAWING SHEET DIRECTORY - PAGE ", "1E. 전체 도면 시트 목차 - 페이지 ")
                .Replace("(SHEETS ", "(시트 ")
                .Replace(" OF ", " / ");
        }
        // Only the title prefix and the ' - PAGE ' fragment are rewritten. Any other English in
        // the parenthesised part after the prefix stays as it was.
        if (text.StartsWith("2. PLC RACK ELEVATION & NETWORK TOPOLOGY (", StringComparison.Ordinal))
        {
            return text
                .Replace("2. PLC RACK ELEVATION & NETWORK TOPOLOGY (", "2. PLC 랙 실장도 및 네트워크 구성도 (")
                .Replace(" - PAGE ", " - 시트 ");
        }
        // The prefix already ends with ' - PAGE ', so the page word is replaced together with it.
        // For example, '... SUMMARY - PAGE 3 (ROWS 41-60 OF 90)' becomes '3. I/O 모듈 및 랙 하드웨어 집계표 -
        // 시트 3 (행 41-60 / 90)'.
        if (text.StartsWith("3. I/O MODULE & RACK HARDWARE SUMMARY - PAGE ", StringComparison.Ordinal))
        {
            return text
                .Replace("3. I/O MODULE & RACK HARDWARE SUMMARY - PAGE ", "3. I/O 모듈 및 랙 하드웨어 집계표 - 시트 ")
                .Replace("(ROWS ", "(행 ")
                .Replace(" OF ", " / ");
        }
        // The prefix is tested without a trailing space, so any title that starts with these words
        // takes this branch. The NOT PROCURED, ROWS and OF fragments are rewritten only where they
        // occur, and a title without them keeps the rest of its English text.
        if (text.StartsWith("LOGICAL PORTS WITHOUT HARDWARE", StringComparison.Ordinal))
        {
            return text
                .Replace("LOGICAL PORTS WITHOUT HARDWARE", "하드웨어 미할당 논리 포트 일람")
                .Replace("NOT PROCURED - PAGE ", "미구매 - 시트 ")
                .Replace("(ROWS ", "(행 ")
                .Replace(" OF ", " / ");
        }
        // Slot wiring titles are tested last. None of the keys above begins with 'SLOT ', so the
        // earlier tests cannot take these titles first. One chain serves DI, DO and shielded-pair
        // titles, because a fragment that is absent is simply skipped. The signal kind before '
        // WIRING (SHIELDED PAIRS): ' is kept, so 'SLOT 5 AI WIRING (SHIELDED PAIRS): ' becomes '슬롯
        // 5 AI 아날로그 실드 배선도: '.
        if (text.StartsWith("SLOT ", StringComparison.Ordinal))
        {
            return text
                .Replace("SLOT ", "슬롯 ")
                .Replace(" DI WIRING: ", " DI 입력 배선도: ")
                .Replace(" DO WIRING: ", " DO 출력 배선도: ")
                .Replace(" WIRING (SHIELDED PAIRS): ", " 아날로그 실드 배선도: ")
                .Replace(" - CHANNELS ", " - 채널 ")
                .Replace(" - PAGE ", " - 시트 ");
        }
        // Unmatched text is returned exactly as given, so localizePrimitiveText can be applied to
        // any label without a prior check.
        return text;
    }

    /// <summary>
    /// Uses the same matching scheme as the Korean method with a smaller table. The symbol-legend
    /// captions, the DI COM and unwired-spare labels, the exact 3. summary title and the 1E
    /// directory prefix have no German entries here, so they pass through unchanged.
    /// </summary>
    internal static string LocalizeToGerman(string text, Microsoft.FSharp.Core.Unit unitVar)
    {
        if (string.Equals(text, "1. POWER DISTRIBUTION & SAFETY INTERLOCK MASTER CIRCUIT (AC INCOMING, 24VDC SMPS, DUAL-CHANNEL E-STOP)"))
        {
            return "1. ENERGIEVERTEILUNG & SICHERHEITSVERRIEGELUNG (AC-EINSPEISUNG, 24VDC-NETZTEIL, ZWEIKANAL-NOT-HALT)";
        }
        if (string.Equals(text, "1A. AC INCOMING & 24VDC CONTROL POWER SUPPLY (IEC 60204-1)"))
        {
            return "1A. AC-EINSPEISUNG & 24VDC-STEUERSPANNUNGSVERSORGUNG (IEC 60204-1)";
        }
        if (string.Equals(text, "1B. DUAL-CHANNEL E-STOP & MCR RELAY K1 / K2 / K3 (SPEC-02 6.2 SafeDemand / DiscrepancyFault)"))
        {
            return "1B. ZWEIKANAL-NOT-HALT & MCR-SICHERHEITSRELAIS K1 / K2 / K3 (SPEC-02 6.2 SafeDemand / DiscrepancyFault)";
        }
        if (string.Equals(text, "1C. 24VDC POWER BUDGET & HARDWARE SIZING (BOUND-CHANNEL COUPLED)"))
        {
            return "1C. 24VDC-STROMBILANZ & HARDWAREAUSLEGUNG (KANALGEKOPPELT)";
        }
        if (string.Equals(text, "IEC SYMBOL LEGEND"))
        {
            return "IEC-SYMBOLLEGENDE";
        }
        // The German translations keep the status tokens NOT_ASSESSED, NOT_RUN and ENG. SELECTION
        // in English, as the Korean and Japanese ones do.
        if (string.Equals(text, "SIL / PL: NOT_ASSESSED. Safety category and performance level are validated by the integrator (ISO 13849-1)."))
        {
            return "SIL / PL: NOT_ASSESSED. Sicherheitskategorie und Performance Level sind vom Integrator zu validieren (ISO 13849-1).";
        }
        if (string.Equals(text, "Planning schematic bound to the model; component ratings marked ENG. SELECTION are selected during panel design."))
        {
            return "Modellgebundener Übersichtsschaltplan; mit ENG. SELECTION markierte Bemessungswerte bei Schaltschrankplanung festlegen.";
        }
        if (string.Equals(text, "vendorIdeImport NOT_RUN - physicalAcceptance NOT_RUN - no physical output was written by this export."))
        {
            return "vendorIdeImport NOT_RUN - physicalAcceptance NOT_RUN - kein physischer Ausgang wurde durch diesen Export beschrieben.";
        }
        if (string.Equals(text, "2B. CONTROL NETWORK TOPOLOGY (ETHERNET) - IP ADDRESSES: NOT_ASSIGNED (ENGINEERING SELECTION)"))
        {
            return "2B. STEUERUNGSNETZWERK-TOPOLOGIE (ETHERNET) - IP-ADRESSEN: NOT_ASSIGNED (PROJEKTIERUNG)";
        }
        if (string.Equals(text, "Fieldbus/remote I/O couplers are drawn only when the catalog lists a NET preset for the vendor."))
        {
            return "Feldbus-/Remote-E/A-Koppler werden nur dargestellt, wenn der Herstellerkatalog ein NET-Preset enthält.";
        }
        if (string.Equals(text, "3B. DOUBLE-ACTING SOLENOID PAIRING SCHEDULE (2n / 2n+1 MUTEX RULE)"))
        {
            return "3B. DOPPELWIRKENDE VENTILPAARUNG (2n / 2n+1 GEGENSPERRREGEL)";
        }
        if (string.Equals(text, "3C. RACK INFRASTRUCTURE PRESETS (PSU / CPU / BASE / NET)"))
        {
            return "3C. RACK-INFRASTRUKTURBAUGRUPPEN (PSU / CPU / BASE / NET)";
        }
        if (string.Equals(text, "3-wire DC sensors: BN +24V, BU 0V, BK signal (0.5sq BLU)."))
        {
            return "3-Draht-DC-Sensoren: BN +24V, BU 0V, BK Signal (0,5 mm² BLAU).";
        }
        if (string.Equals(text, "Spare pins read SPARE and carry no synthesized PLC address."))
        {
            return "Reserveklemmen sind als SPARE markiert (keine synthetisierte SPS-Adresse).";
        }
        if (string.Equals(text, "Loads are fed from safety-interlocked 24V_MCR; every coil carries a parallel flyback diode."))
        {
            return "Lastversorgung über sicherheitsverriegelte 24V_MCR; jede Spule mit paralleler Freilaufdiode.";
        }
        if (string.Equals(text, "Double-acting (<|>) actuator pairs are locked onto (2n, 2n+1) channels of the same slot."))
        {
            return "Doppelwirkende (<|>) Aktorpaare sind auf Kanäle (2n, 2n+1) desselben Steckplatzes verriegelt.";
        }
        if (string.Equals(text, "2C twisted shielded cable; cable shield grounded single-end at panel FG bar."))
        {
            return "2-adrige geschirmte Leitung; Schirm einseitig an der Schaltschrank-FG-Schiene aufgelegt.";
        }
        if (string.Equals(text, "Spare channels read SPARE and carry no synthesized PLC address."))
        {
            return "Reservekanäle sind als SPARE markiert (keine synthetisierte SPS-Adresse).";
        }
        // The German numbered-title branches mirror the Korean ones in order and prefixes, but
        // change different fragments, as the branches below show.
        if (text.StartsWith("1D. DRAWING SHEET INDEX (", StringComparison.Ordinal))
        {
            return text
                .Replace("1D. DRAWING SHEET INDEX (", "1D. BLATTVERZEICHNIS (")
                .Replace(" SHEETS)", " BLÄTTER)");
        }
        if (text.StartsWith("2. PLC RACK ELEVATION & NETWORK TOPOLOGY (", StringComparison.Ordinal))
        {
            return text
                .Replace("2. PLC RACK ELEVATION & NETWORK TOPOLOGY (", "2. SPS-RACKAUFBAU & NETZWERKTOPOLOGIE (")
                .Replace(" - PAGE ", " - BLATT ");
        }
        // German renders ' OF ' as ' VON ', so 'PAGE 3 (ROWS 41-60 OF 90)' reads 'BLATT 3 (ZEILEN
        // 41-60 VON 90)'.
        if (text.StartsWith("3. I/O MODULE & RACK HARDWARE SUMMARY - PAGE ", StringComparison.Ordinal))
        {
            return text
                .Replace("3. I/O MODULE & RACK HARDWARE SUMMARY - PAGE ", "3. E/A-BAUGRUPPEN- & RACK-ÜBERSICHT - BLATT ")
                .Replace("(ROWS ", "(ZEILEN ")
                .Replace(" OF ", " VON ");
        }
        if (text.StartsWith("LOGICAL PORTS WITHOUT HARDWARE", StringComparison.Ordinal))
        {
            return text
                .Replace("LOGICAL PORTS WITHOUT HARDWARE", "LOGISCHE PORTS OHNE HARDWARE")
                .Replace("NOT PROCURED - PAGE ", "NICHT BESCHAFFT - BLATT ")
                .Replace("(ROWS ", "(ZEILEN ")
                .Replace(" OF ", " VON ");
        }
        // The shielded-pair fragment is replaced by '-VERDRAHTUNG (GESCHIRMT): ' with no leading
        // space, so the signal kind joins the word. For example, 'SLOT 5 AI WIRING (SHIELDED
        // PAIRS): ' becomes 'STECKPLATZ 5 AI-VERDRAHTUNG (GESCHIRMT): '.
        if (text.StartsWith("SLOT ", StringComparison.Ordinal))
        {
            return text
                .Replace("SLOT ", "STECKPLATZ ")
                .Replace(" DI WIRING: ", " DI-VERDRAHTUNG: ")
                .Replace(" DO WIRING: ", " DO-VERDRAHTUNG: ")
                .Replace(" WIRING (SHIELDED PAIRS): ", "-VERDRAHTUNG (GESCHIRMT): ")
                .Replace(" - CHANNELS ", " - KANÄLE ")
                .Replace(" - PAGE ", " - BLATT ");
        }
        // Any title not matched above, including the Korean-only keys, leaves the German method in
        // its original English.
        return text;
    }

    /// <summary>
    /// Covers the same keys as the German table, so the same Korean-only texts pass through in
    /// English. Numbered titles use ' / ' for ' OF ', as the Korean method does.
    /// </summary>
    internal static string LocalizeToJapanese(string text, Microsoft.FSharp.Core.Unit unitVar)
    {
        if (string.Equals(text, "1. POWER DISTRIBUTION & SAFETY INTERLOCK MASTER CIRCUIT (AC INCOMING, 24VDC SMPS, DUAL-CHANNEL E-STOP)"))
        {
            return "1. 電源分配および安全インターロック主回路図 (AC 受電, 24VDC SMPS, 2系統非常停止)";
        }
        if (string.Equals(text, "1A. AC INCOMING & 24VDC CONTROL POWER SUPPLY (IEC 60204-1)"))
        {
            return "1A. AC 主電源受電および 24VDC 制御電源回路 (IEC 60204-1)";
        }
        if (string.Equals(text, "1B. DUAL-CHANNEL E-STOP & MCR RELAY K1 / K2 / K3 (SPEC-02 6.2 SafeDemand / DiscrepancyFault)"))
        {
            return "1B. 2チャンネル非常停止および MCR 安全リレー K1 / K2 / K3 (SPEC-02 6.2 SafeDemand / DiscrepancyFault)";
        }
        if (string.Equals(text, "1C. 24VDC POWER BUDGET & HARDWARE SIZING (BOUND-CHANNEL COUPLED)"))
        {
            return "1C. 24VDC 電源容量計算およびハードウェア選定 (バインド Ch 連動)";
        }
        if (string.Equals(text, "IEC SYMBOL LEGEND"))
        {
            return "IEC 図記号凡例";
        }
        if (string.Equals(text, "SIL / PL: NOT_ASSESSED. Safety category and performance level are validated by the integrator (ISO 13849-1)."))
        {
            return "SIL / PL: NOT_ASSESSED。安全カテゴリおよび PL はシステムインテグレータが検証します (ISO 13849-1)。";
        }
        if (string.Equals(text, "Planning schematic bound to the model; component ratings marked ENG. SELECTION are selected during panel design."))
        {
            return "モデル連動計画回路図。ENG. SELECTION 表記の機器定格は制御盤詳細設計時に選定します。";
        }
        if (string.Equals(text, "vendorIdeImport NOT_RUN - physicalAcceptance NOT_RUN - no physical output was written by this export."))
        {
            return "vendorIdeImport NOT_RUN - physicalAcceptance NOT_RUN - 本出力による物理出力書込はありません。";
        }
        if (string.Equals(text, "2B. CONTROL NETWORK TOPOLOGY (ETHERNET) - IP ADDRESSES: NOT_ASSIGNED (ENGINEERING SELECTION)"))
        {
            return "2B. 制御ネットワーク構成図 (ETHERNET) - IP アドレス: NOT_ASSIGNED (詳細設計時割当)";
        }
        if (string.Equals(text, "Fieldbus/remote I/O couplers are drawn only when the catalog lists a NET preset for the vendor."))
        {
            return "フィールドバス/リモート I/O カプラはカタログに NET プリセットがあるベンダのみ描画されます。";
        }
        if (string.Equals(text, "3B. DOUBLE-ACTING SOLENOID PAIRING SCHEDULE (2n / 2n+1 MUTEX RULE)"))
        {
            return "3B. 複動ソレノイドペア割当一覧 (2n / 2n+1 相互排他規則)";
        }
        if (string.Equals(text, "3C. RACK INFRASTRUCTURE PRESETS (PSU / CPU / BASE / NET)"))
        {
            return "3C. ラック基本構成プリセット (PSU / CPU / BASE / NET)";
        }
        if (string.Equals(text, "3-wire DC sensors: BN +24V, BU 0V, BK signal (0.5sq BLU)."))
        {
            return "3線式 DC センサ配線: BN +24V, BU 0V, BK 信号線 (0.5sq 青)。";
        }
        if (string.Equals(text, "Spare pins read SPARE and carry no synthesized PLC address."))
        {
            return "予備ピンは SPARE 表記とし、合成 PLC アドレスを付与しません。";
        }
        if (string.Equals(text, "Loads are fed from safety-interlocked 24V_MCR; every coil carries a parallel flyback diode."))
        {
            return "負荷電源は安全連動 24V_MCR から供給し、全コイルに並列フライバックダイオードを接続。";
        }
        if (string.Equals(text, "Double-acting (<|>) actuator pairs are locked onto (2n, 2n+1) channels of the same slot."))
        {
            return "複動(<|>)アクチュエータ対は同一スロットの (2n, 2n+1) チャンネルへ固定配置。";
        }
        if (string.Equals(text, "2C twisted shielded cable; cable shield grounded single-end at panel FG bar."))
        {
            return "2芯ツイストペアシールド線使用。シールドは制御盤 FG バーへ片端接地。";
        }
        if (string.Equals(text, "Spare channels read SPARE and carry no synthesized PLC address."))
        {
            return "予備チャンネルは SPARE 表記とし、合成 PLC アドレスを付与しません。";
        }
        // As in the other languages, the sheet count between the parenthesis and ' SHEETS)' is
        // left as written. Only the surrounding words change, e.g. '(12 SHEETS)' becomes '(12 枚)'.
        if (text.StartsWith("1D. DRAWING SHEET INDEX (", StringComparison.Ordinal))
        {
            return text
                .Replace("1D. DRAWING SHEET INDEX (", "1D. 図面シート目次 (")
                .Replace(" SHEETS)", " 枚)");
        }
        if (text.StartsWith("2. PLC RACK ELEVATION & NETWORK TOPOLOGY (", StringComparison.Ordinal))
        {
            return text
                .Replace("2. PLC RACK ELEVATION & NETWORK TOPOLOGY (", "2. PLC ラック実装図およびネットワーク構成 (")
                .Replace(" - PAGE ", " - シート ");
        }
        if (text.StartsWith("3. I/O MODULE & RACK HARDWARE SUMMARY - PAGE ", StringComparison.Ordinal))
        {
            return text
                .Replace("3. I/O MODULE & RACK HARDWARE SUMMARY - PAGE ", "3. I/O モジュール・ラック構成一覧 - シート ")
                .Replace("(ROWS ", "(行 ")
                .Replace(" OF ", " / ");
        }
        if (text.StartsWith("LOGICAL PORTS WITHOUT HARDWARE", StringComparison.Ordinal))
        {
            return text
                .Replace("LOGICAL PORTS WITHOUT HARDWARE", "ハードウェア未割当の論理ポート")
                .Replace("NOT PROCURED - PAGE ", "調達対象外 - シート ")
                .Replace("(ROWS ", "(行 ")
                .Replace(" OF ", " / ");
        }
        // The channel word is shortened to ' - CH ' rather than translated in full. Every other
        // fragment follows the Korean pattern, keeping the signal kind before the shielded-pair
        // wording.
        if (text.StartsWith("SLOT ", StringComparison.Ordinal))
        {
            return text
                .Replace("SLOT ", "スロット ")
                .Replace(" DI WIRING: ", " DI 配線図: ")
                .Replace(" DO WIRING: ", " DO 配線図: ")
                .Replace(" WIRING (SHIELDED PAIRS): ", " アナログシールド配線図: ")
                .Replace(" - CHANNELS ", " - CH ")
                .Replace(" - PAGE ", " - シート ");
        }
        // Unrecognised text leaves the Japanese method unchanged, as in the other two languages.
        return text;
    }

    /// <summary>
    /// Language codes are compared ordinally and in full. Only exactly 'ko', 'de' or 'ja' selects a
    /// table, while 'KO', 'ko-KR', an empty string or null fall to the last branch and return text
    /// untouched. null is passed for the unit argument, which none of the three methods reads.
    /// </summary>
    internal static string localizePrimitiveText(string lang, string text) =>
        string.Equals(lang, "ko") ? LocalizeToKorean(text, null) :
        string.Equals(lang, "de") ? LocalizeToGerman(text, null) :
        string.Equals(lang, "ja") ? LocalizeToJapanese(text, null) :
        text;

    /// <summary>
    /// Gives each schematic layer a CAD line weight. The 24 V power layer is heaviest among the
    /// listed layers at 0.35, AC power, frame and title get 0.25, and equipment and notes get 0.18.
    /// Any layer not tested here falls to 0.5, which is heavier than every listed layer.
    /// </summary>
    internal static double cadLineWeightOf(SchematicLayer layer) =>
        layer == SchematicLayer.LPower24 ? 0.35
        : layer == SchematicLayer.LPowerAc ? 0.25
        : layer == SchematicLayer.LFrame ? 0.25
        : layer == SchematicLayer.LTitle ? 0.25
        : layer == SchematicLayer.LEquipment ? 0.18
        : layer == SchematicLayer.LNote ? 0.18
        : 0.5;
}
