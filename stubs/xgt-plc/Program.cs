// Stand-in for an LS XGT PLC: starts the project's own XgtFieldbus.MockXgtPlcServer on the
// loopback address and keeps it running until Ctrl+C or SIGTERM. The port comes from
// --port N, else MELRONOR_XGT_PLC_PORT, else 0 (the system picks one). It prints the endpoint
// (xgt-tcp://127.0.0.1:PORT) that a HILS session's primaryEndpoint is then set to.
using System;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Threading;
using Melronor.Runtime;

internal static class Program
{
    private static int Main(string[] args)
    {
        string portText = Environment.GetEnvironmentVariable("MELRONOR_XGT_PLC_PORT") ?? "0";
        int at = Array.IndexOf(args, "--port");
        if (at >= 0 && at + 1 < args.Length) portText = args[at + 1];
        if (!int.TryParse(portText, NumberStyles.None, CultureInfo.InvariantCulture, out int port) || port > 65535)
        {
            Console.Error.WriteLine($"xgt-plc: invalid port '{portText}'");
            return 2;
        }
        var server = new XgtFieldbus.MockXgtPlcServer(port);
        Console.WriteLine(server.TcpEndpoint);
        Console.WriteLine(server.UdpEndpoint);
        Console.Out.Flush();
        using var stop = new ManualResetEventSlim(false);
        Console.CancelKeyPress += (_, e) => { e.Cancel = true; stop.Set(); };
        using var term = PosixSignalRegistration.Create(PosixSignal.SIGTERM, ctx => { ctx.Cancel = true; stop.Set(); });
        stop.Wait();
        ((IDisposable)server).Dispose();
        return 0;
    }
}
