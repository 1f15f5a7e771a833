using System.Globalization;
using Microsoft.FSharp.Core;

namespace Melronor.Host
{
  public static partial class HostStateModule
  {
    /// <summary>
    /// The scan number an externalStimulus key names: a plain non-negative decimal integer
    /// ("0", "12"), as the production runner's stimulus parser reads it; any other key gives None.
    /// </summary>
    internal static FSharpOption<int> stimulusScanOf(string key)
    {
      return int.TryParse(key, NumberStyles.None, CultureInfo.InvariantCulture, out int scan) ? FSharpOption<int>.Some(scan) : null;
    }
  }
}
