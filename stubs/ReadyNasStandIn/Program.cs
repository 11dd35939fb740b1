// Stand-in for a NETGEAR ReadyNAS, a device that cannot be had here. It listens for the RAIDar
// queries of ReadyNasMonitor (src/Logic/Udp.cs) and answers a status query with a 28-byte header
// followed by the text of a status file, read again at each query; a locate query is printed.
// Usage: dotnet run --project stubs/ReadyNasStandIn -- [status file] [address] [port]
// (defaults: status.txt beside the program, 127.0.0.1, 22081)
using System.Net;
using System.Net.Sockets;
using System.Text;

byte[] statusQuery =
{
    0, 0, 5, 211,
    0, 0, 0, 1,
    0, 0, 0, 0, 128, 201, 108, 5,
    255, 255, 255, 255, 0, 0, 0, 28,
    0, 0, 0, 0
};
byte[] locateQuery =
{
    0, 0, 6, 179,
    0, 0, 0, 1,
    0, 0, 0, 4, 246, 164, 1, 251,
    255, 255, 255, 255, 0, 0, 0, 28,
    0, 0, 0, 0
};

string statusFile = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "status.txt");
IPAddress address = args.Length > 1 ? IPAddress.Parse(args[1]) : IPAddress.Loopback;
int port = args.Length > 2 ? int.Parse(args[2]) : 22081;

using var udp = new UdpClient(new IPEndPoint(address, port));
Console.WriteLine($"ReadyNAS stand-in on {address}:{port}, answering with {statusFile}");

while (true)
{
    IPEndPoint remote = null;
    byte[] query = udp.Receive(ref remote);

    if (query.SequenceEqual(statusQuery))
    {
        // The header keeps the query's bytes, as ASCII, so that it decodes to 28 characters.
        byte[] header = query.Select(b => (byte)(b & 0x7F)).ToArray();
        byte[] status = Encoding.UTF8.GetBytes(File.ReadAllText(statusFile));
        udp.Send(header.Concat(status).ToArray(), remote);
        Console.WriteLine($"Status sent to {remote}");
    }
    else if (query.SequenceEqual(locateQuery))
    {
        Console.WriteLine($"Asked by {remote} to locate itself: blinking its lights");
    }
    else
    {
        Console.WriteLine($"Unknown query of {query.Length} bytes from {remote}");
    }
}
