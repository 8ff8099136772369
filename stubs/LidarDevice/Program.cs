// Stand-in for the 2D lidar device, for trying DortaVan on this machine. It sends one turn of a
// computed scan every 100 ms over UDP (to 127.0.0.1:2368, or the host and port given as arguments),
// serves GET /GetInfo?type=NET and POST /Upgrade on http://127.0.0.1/, and answers the reset
// command broadcast to UDP port 5500 by MAC.
using System;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading;

const string Mac = "00-1A-2B-3C-4D-5E";
const int CmdPort = 5500;
string host = args.Length > 0 ? args[0] : "127.0.0.1";
int port = args.Length > 1 ? int.Parse(args[1]) : 2368;

Console.WriteLine($"Lidar stand-in: MAC {Mac}, scans to {host}:{port}");
new Thread(ServeWeb) { IsBackground = true }.Start();
new Thread(AnswerReset) { IsBackground = true }.Start();

using var sender = new UdpClient();
var target = new IPEndPoint(IPAddress.Parse(host), port);
for (int turn = 0; ; turn++)
{
    byte[] scan = Scan(turn);
    sender.Send(scan, scan.Length, target);
    Thread.Sleep(100);
}

// One turn in steps of half a degree, seen from inside an 8 m by 5 m room: each point is 6 bytes,
// little-endian angle (hundredths of a degree), distance (mm) and intensity.
static byte[] Scan(int turn)
{
    const int steps = 720;
    var data = new byte[steps * 6];
    for (int i = 0; i < steps; i++)
    {
        double rad = i * 0.5 * Math.PI / 180, cos = Math.Cos(rad), sin = Math.Sin(rad);
        // The lidar stands 3 m from the left wall and 2 m from the lower one.
        double toX = cos > 0 ? 5000 / cos : cos < 0 ? -3000 / cos : double.MaxValue;
        double toY = sin > 0 ? 3000 / sin : sin < 0 ? -2000 / sin : double.MaxValue;
        double r = Math.Min(toX, toY);
        // A doorway in the far wall gives no echo.
        bool door = toX < toY && cos > 0 && Math.Abs(r * sin) < 500;
        int intensity = door ? 0 : Math.Clamp((int)(400000 / r + 30 * Math.Sin(turn * 0.1 + i * 0.05)), 0, 255);
        BitConverter.GetBytes((ushort)(i * 50)).CopyTo(data, i * 6);
        BitConverter.GetBytes((ushort)(door ? 0 : r)).CopyTo(data, i * 6 + 2);
        BitConverter.GetBytes((ushort)intensity).CopyTo(data, i * 6 + 4);
    }
    return data;
}

// The lidar's built-in web service: its network settings, and the firmware upload.
void ServeWeb()
{
    var listener = new HttpListener();
    listener.Prefixes.Add("http://127.0.0.1:80/");
    try
    {
        listener.Start();
    }
    catch (Exception e)
    {
        Console.WriteLine("Web service not started: " + e.Message);
        return;
    }
    while (true)
    {
        var context = listener.GetContext();
        string path = context.Request.Url.AbsolutePath, answer;
        if (path == "/GetInfo" && context.Request.QueryString["type"] == "NET")
        {
            answer = JsonSerializer.Serialize(new
            {
                Type = "NET",
                HostIP = host,
                HostPort = port,
                DHCP = false,
                LiDARIP = "127.0.0.1",
                NetMask = "255.0.0.0",
                Gateway = "127.0.0.1"
            });
        }
        else if (path == "/Upgrade" && context.Request.HttpMethod == "POST")
        {
            long n = 0;
            var buffer = new byte[65536];
            for (int read; (read = context.Request.InputStream.Read(buffer)) > 0;) n += read;
            answer = $"Success: {n} bytes";
        }
        else
        {
            context.Response.StatusCode = 404;
            answer = "Not found";
        }
        byte[] body = Encoding.UTF8.GetBytes(answer);
        context.Response.OutputStream.Write(body);
        context.Response.Close();
    }
}

// The reset command "ResetNet <12 hex digits>": Success when the MAC is this lidar's.
void AnswerReset()
{
    using var socket = new UdpClient(CmdPort);
    string mine = Mac.Replace("-", "");
    while (true)
    {
        var remote = new IPEndPoint(IPAddress.Any, 0);
        string command = Encoding.ASCII.GetString(socket.Receive(ref remote));
        string answer = command == "ResetNet " + mine
            ? $"Success: network of {Mac} reset to its defaults"
            : "Fail: not this lidar";
        byte[] reply = Encoding.UTF8.GetBytes(answer);
        socket.Send(reply, reply.Length, remote);
    }
}
