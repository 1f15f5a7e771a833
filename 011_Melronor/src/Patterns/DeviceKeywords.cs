namespace Patterns;

// Device type keywords, Korean and English.
internal static class DeviceKeywords
{
    /// <summary>
    /// Matching code must compare these case-insensitively for the English entries, since they are
    /// stored in upper case only.
    /// </summary>
    internal static readonly string[] Keywords = new[] { "모터", "밸브", "펌프", "실린더", "솔레노이드", "척", "히터", "팬", "MOTOR", "VALVE", "PUMP", "CYL", "SOL", "SOLENOID", "CHUCK", "HEATER", "FAN" };
}
