using System;
using Microsoft.FSharp.Core;

namespace Melronor.Runtime
{
  public static partial class XgtFieldbus
  {
    public partial class XgtDualClient
    {
      /// <summary>
      /// A client on the primary endpoint, failing over to the secondary when one is given. No
      /// socket is opened here: the first exchange connects.
      /// </summary>
      public XgtDualClient(XgtEndpointConfig primary, FSharpOption<XgtEndpointConfig> secondaryOpt)
      {
        this.primary = primary;
        this.secondaryOpt = secondaryOpt;
        this.syncRoot = new object();
        this.sockOpt = null;
        this.rxScratch = new byte[65536];
      }
    }
  }
}
