/*
 * Keeps one JSON program per machine without keeping that machine alive.
 */
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using static Melronor.Runtime.SilsRuntime;

namespace Serialization;

internal static class SilsProgramStore
{
    internal static readonly ConditionalWeakTable<Machine, JsonObject> SilsPrograms = new();
}
