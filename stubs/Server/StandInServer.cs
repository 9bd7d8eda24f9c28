// Stand-in for the game's API server and the analytics receiver: plain answers on 127.0.0.1.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace Host
{
    /// <summary>
    /// /bury takes analytics points and writes each to stderr; /api/... answers every path with
    /// {code, msg, path, query, body}, sets a session cookie on open/login, and serves a small PNG
    /// for paths ending in .png.
    /// </summary>
    public sealed class StandInServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public string BaseUrl { get; }
        public string AnalyticsUrl => BaseUrl + "bury";
        public string ApiUrl => BaseUrl + "api/";

        public StandInServer()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            BaseUrl = $"http://127.0.0.1:{port}/";
            listener.Prefixes.Add(BaseUrl);
            listener.Start();
            Task.Run(Serve);
        }

        async Task Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = await listener.GetContextAsync(); } catch { return; }
                try { Answer(ctx); } catch (Exception e) { Console.Error.WriteLine("server: " + e.Message); }
            }
        }

        void Answer(HttpListenerContext ctx)
        {
            var req = ctx.Request;
            string body = new StreamReader(req.InputStream, Encoding.UTF8).ReadToEnd();
            string path = req.Url.AbsolutePath;
            byte[] answer;
            if (path == "/bury")
            {
                // [device data, [{"type": point, "data": {...}}]]
                using var doc = JsonDocument.Parse(body);
                var device = doc.RootElement[0];
                foreach (var point in doc.RootElement[1].EnumerateArray())
                    Console.Error.WriteLine($"analytics: {point.GetProperty("type").GetString()} is_new={device.GetProperty("is_new")} data={point.GetProperty("data").GetRawText()}");
                answer = Encoding.UTF8.GetBytes("{\"code\":0}");
            }
            else if (path.EndsWith(".png"))
            {
                ctx.Response.ContentType = "image/png";
                answer = Png(8, 8);
            }
            else
            {
                string asked = path.StartsWith("/api/") ? path.Substring(5) : path.TrimStart('/');
                if (asked == "open/login") ctx.Response.AppendHeader("Set-Cookie", "session=" + Guid.NewGuid().ToString("N") + "; Path=/");
                var query = req.QueryString.AllKeys.Where(k => k != null).ToDictionary(k => k, k => req.QueryString[k]);
                answer = JsonSerializer.SerializeToUtf8Bytes(new
                {
                    code = 0, msg = "ok", path = asked, query, body,
                    cookie = req.Headers["cookie"] ?? "", version = req.Headers["version"] ?? "",
                });
                ctx.Response.ContentType = "application/json";
            }
            ctx.Response.OutputStream.Write(answer);
            ctx.Response.Close();
        }

        /// <summary>A blank RGBA picture of the given size.</summary>
        static byte[] Png(int width, int height)
        {
            var raw = new MemoryStream();
            for (int y = 0; y < height; y++) { raw.WriteByte(0); raw.Write(new byte[width * 4]); }
            var z = new MemoryStream();
            using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw.ToArray());
            var png = new MemoryStream();
            png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
            var ihdr = new MemoryStream();
            ihdr.Write(BigEndian(width)); ihdr.Write(BigEndian(height)); ihdr.Write(new byte[] { 8, 6, 0, 0, 0 });
            Chunk(png, "IHDR", ihdr.ToArray());
            Chunk(png, "IDAT", z.ToArray());
            Chunk(png, "IEND", new byte[0]);
            return png.ToArray();
        }

        static byte[] BigEndian(int v) => new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };

        static void Chunk(Stream s, string type, byte[] data)
        {
            byte[] t = Encoding.ASCII.GetBytes(type);
            s.Write(BigEndian(data.Length)); s.Write(t); s.Write(data);
            uint crc = 0xFFFFFFFF;
            foreach (byte b in t.Concat(data))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            s.Write(BigEndian((int)~crc));
        }

        public void Dispose()
        {
            if (listener.IsListening) listener.Stop();
        }
    }
}
