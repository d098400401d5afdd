// Replacement for the video download server: a small static-file HTTP server on 127.0.0.1, written for this project.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

// Serves the files under a content folder over HTTP on the loopback address. It also answers
// requests sent to it as a proxy (an absolute address in the request line): only the path is
// used, so "http://downloads.example/videos/x" is served from <contentRoot>/videos/x.
public class VideoServer : IDisposable
{
    private readonly TcpListener _listener;
    private readonly string _contentRoot;
    private readonly List<string> _requests = new List<string>();
    private volatile bool _stall;
    private volatile bool _disposed;

    public static string DefaultContentRoot
    {
        get { return Path.Combine(AppContext.BaseDirectory, "VideoServerContent"); }
    }

    public int Port { get; }
    public string ProxyAddress { get { return "http://127.0.0.1:" + Port + "/"; } }

    // While true, each response sends its headers and half of its body, then waits.
    public bool Stall { get { return _stall; } set { _stall = value; } }

    // The request paths in the order they arrived.
    public IReadOnlyCollection<string> Requests
    {
        get { lock (_requests) { return _requests.ToArray(); } }
    }

    public VideoServer(string contentRoot)
    {
        _contentRoot = Path.TrimEndingDirectorySeparator(Path.GetFullPath(contentRoot));
        _listener = new TcpListener(IPAddress.Loopback, 0);
        _listener.Start();
        Port = ((IPEndPoint)_listener.LocalEndpoint).Port;
        Task.Run(AcceptLoop);
    }

    public void Dispose()
    {
        _disposed = true;
        _listener.Stop();
    }

    private async Task AcceptLoop()
    {
        while (!_disposed)
        {
            TcpClient client;
            try { client = await _listener.AcceptTcpClientAsync(); }
            catch (Exception) { return; } // the listener was stopped
            _ = Task.Run(() => Handle(client));
        }
    }

    private async Task Handle(TcpClient client)
    {
        using (client)
        {
            try
            {
                NetworkStream stream = client.GetStream();
                var reader = new StreamReader(stream, Encoding.ASCII);
                string requestLine = await reader.ReadLineAsync();
                if (string.IsNullOrEmpty(requestLine)) return;
                while (!string.IsNullOrEmpty(await reader.ReadLineAsync())) { } // the headers are not needed

                string[] parts = requestLine.Split(' ');
                if (parts.Length < 3)
                {
                    await Respond(client.Client, stream, 400, "Bad Request", null, false);
                    return;
                }
                string method = parts[0];
                string path = PathOf(parts[1]);
                lock (_requests) { _requests.Add(path); }

                if (method != "GET" && method != "HEAD")
                {
                    await Respond(client.Client, stream, 405, "Method Not Allowed", null, false);
                    return;
                }
                string file = Path.GetFullPath(Path.Combine(_contentRoot, path.TrimStart('/')));
                bool inside = file.StartsWith(_contentRoot + Path.DirectorySeparatorChar, StringComparison.Ordinal);
                if (!inside || !File.Exists(file))
                {
                    await Respond(client.Client, stream, 404, "Not Found", null, false);
                    return;
                }
                await Respond(client.Client, stream, 200, "OK", file, method == "HEAD");
            }
            catch (IOException) { } // the client went away
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }
    }

    // The URL-decoded path of an origin-form ("/videos/x") or absolute ("http://host/videos/x") target.
    private static string PathOf(string target)
    {
        int schemeEnd = target.IndexOf("://", StringComparison.Ordinal);
        if (schemeEnd >= 0)
        {
            int slash = target.IndexOf('/', schemeEnd + 3);
            target = slash >= 0 ? target.Substring(slash) : "/";
        }
        int query = target.IndexOfAny(new[] { '?', '#' });
        if (query >= 0) target = target.Substring(0, query);
        return Uri.UnescapeDataString(target);
    }

    private async Task Respond(Socket socket, NetworkStream stream, int status, string reason, string file, bool headOnly)
    {
        byte[] body = file != null ? File.ReadAllBytes(file) : Encoding.ASCII.GetBytes(status + " " + reason + "\n");
        string type = file != null ? ContentType(file) : "text/plain";
        string headers = "HTTP/1.1 " + status + " " + reason + "\r\n"
            + "Content-Type: " + type + "\r\n"
            + "Content-Length: " + body.Length + "\r\n"
            + "Connection: close\r\n\r\n";
        await stream.WriteAsync(Encoding.ASCII.GetBytes(headers));
        if (headOnly) return;

        if (_stall && status == 200)
        {
            int half = body.Length / 2;
            await stream.WriteAsync(body, 0, half);
            await stream.FlushAsync();
            while (_stall && !_disposed)
            {
                await Task.Delay(20);
                if (ClientGone(socket)) return;
            }
            await stream.WriteAsync(body, half, body.Length - half);
        }
        else
        {
            await stream.WriteAsync(body);
        }
        await stream.FlushAsync();
    }

    // True when the client has closed its side (readable with no data) or the socket failed.
    private static bool ClientGone(Socket socket)
    {
        try { return socket.Poll(0, SelectMode.SelectRead) && socket.Available == 0; }
        catch (Exception) { return true; }
    }

    private static string ContentType(string file)
    {
        switch (Path.GetExtension(file).ToLowerInvariant())
        {
            case ".json": return "application/json";
            case ".png": return "image/png";
            case ".mp4": return "video/mp4";
            default: return "application/octet-stream";
        }
    }
}
