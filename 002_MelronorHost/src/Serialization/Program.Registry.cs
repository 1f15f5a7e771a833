/*
 * Shares a strict UTF-8 encoding, which emits no BOM and throws on invalid input, plus a counter.
 */
namespace Serialization;
static class Utf8Settings
{
    internal static readonly System.Text.UTF8Encoding Utf8Strict;
    internal static int Counter;
    static Utf8Settings()
    {
        Utf8Strict=new System.Text.UTF8Encoding(false, true);
        Counter=0;
    }
}
