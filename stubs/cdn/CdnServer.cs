// Stands in for the game's feed and asset web host (OnlineOptions.feedurl and assetbundleurl): a static file
// server on 127.0.0.1 for the files in stubs/cdn (copied beside the build output as cdn/). A request is matched
// by the end of its path, so "/app/feed/jigsawpuzzleepic/pc_feed.txt" finds cdn/jigsawpuzzleepic/pc_feed.txt
// whatever host and prefix the game uses. "{today}" in a served text stands for the day's date (yyyyMMdd), as the
// maker's feed names the coming days. A picture with no file under puzzles/ or backgrounds/ is answered with a
// blank JPEG: main puzzle pictures 600 square (PackDownloadManager.CheckMainTextureSize), previews and featured
// pictures 150 (the check asks 100 or more), backgrounds 1024x768; "-2x" doubles the size. Anything else is 404.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public class CdnServer
{
    public string Root = Path.Combine(AppContext.BaseDirectory, "cdn");
    /// The paths asked for, in order.
    public readonly List<string> Requests = new List<string>();
    private readonly Dictionary<string, byte[]> blanks = new Dictionary<string, byte[]>();

    /// Starts listening on a free port of 127.0.0.1 and returns it.
    public int Start()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        new Thread(() => Accept(listener)) { IsBackground = true, Name = "cdn" }.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    private void Accept(TcpListener l)
    {
        while (true)
        {
            TcpClient client;
            try { client = l.AcceptTcpClient(); }
            catch (Exception) { return; }
            ThreadPool.QueueUserWorkItem(_ => Answer(client));
        }
    }

    private void Answer(TcpClient client)
    {
        try
        {
            using (client)
            using (NetworkStream stream = client.GetStream())
            {
                var reader = new StreamReader(stream, Encoding.ASCII);
                string[] request = (reader.ReadLine() ?? "").Split(' ');
                while (!string.IsNullOrEmpty(reader.ReadLine())) { }
                string path = request.Length > 1 ? Uri.UnescapeDataString(request[1].Split('?')[0]) : "";
                lock (Requests) Requests.Add(path);
                byte[] body = Find(path);
                string status = body != null ? "200 OK" : "404 Not Found";
                body = body ?? new byte[0];
                byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
            }
        }
        catch (Exception)
        {
        }
    }

    private byte[] Find(string path)
    {
        string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        if (Array.IndexOf(parts, "..") >= 0) return null;
        for (int i = 0; i < parts.Length; i++)
        {
            string file = Path.Combine(Root, string.Join("/", parts, i, parts.Length - i));
            if (File.Exists(file))
            {
                byte[] data = File.ReadAllBytes(file);
                return file.EndsWith(".txt") ? Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(data).Replace("{today}", DateTime.Now.ToString("yyyyMMdd"))) : data;
            }
        }
        string name = parts.Length > 0 ? parts[parts.Length - 1] : "";
        if (!name.EndsWith(".jpg")) return null;
        int scale = name.EndsWith("-2x.jpg") ? 2 : 1;
        if (path.Contains("/backgrounds/")) return Blank(1024 * scale, 768 * scale);
        if (!path.Contains("/puzzles/")) return null;
        int size = (name.Contains("preview") || name.Contains("featured") ? 150 : 600) * scale;
        return Blank(size, size);
    }

    /// A plain grey JPEG, made once per size.
    private byte[] Blank(int width, int height)
    {
        lock (blanks)
        {
            string key = width + "x" + height;
            if (!blanks.TryGetValue(key, out byte[] jpg))
            {
                byte[] pixels = new byte[width * height * 3];
                for (int i = 0; i < pixels.Length; i++) pixels[i] = 128;
                var ms = new MemoryStream();
                new StbImageWriteSharp.ImageWriter().WriteJpg(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlue, ms, 80);
                blanks[key] = jpg = ms.ToArray();
            }
            return jpg;
        }
    }
}
