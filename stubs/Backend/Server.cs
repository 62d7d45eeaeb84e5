// Stand-in for the vendor's backend, the app's API (registerDevice.php, logoutDevice.php,
// getCatalog.php), on 127.0.0.1. Registration is the product's licence: this stand-in refuses every
// registration and logout. The catalog is the one in catalog.json.

using System.Net;
using System.Text;

namespace Beldetro.Backend;

public sealed class Server : IDisposable
{
    readonly HttpListener listener = new();
    readonly TextWriter log;

    public Server(int port, TextWriter log)
    {
        this.log = log;
        listener.Prefixes.Add($"http://127.0.0.1:{port}/");
        listener.Start();
    }

    /// <summary>Answers requests until the server is disposed.</summary>
    public void Run()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (HttpListenerException) { return; }
            catch (ObjectDisposedException) { return; }
            Answer(context);
        }
    }

    void Answer(HttpListenerContext context)
    {
        var request = context.Request;
        using var reader = new StreamReader(request.InputStream, Encoding.UTF8);
        var body = reader.ReadToEnd();
        lock (log)
            log.WriteLine($"{request.HttpMethod} {request.Url!.AbsolutePath} {body}".TrimEnd());

        var (status, json) = (request.HttpMethod, request.Url.Segments[^1]) switch
        {
            ("POST", "registerDevice.php" or "logoutDevice.php") => (200, """{"success": false}"""),
            ("GET", "getCatalog.php") => (200, File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "catalog.json"))),
            _ => (404, """{"error": "not found"}"""),
        };

        var bytes = Encoding.UTF8.GetBytes(json);
        context.Response.StatusCode = status;
        context.Response.ContentType = "application/json; charset=utf-8";
        context.Response.OutputStream.Write(bytes);
        context.Response.Close();
    }

    public void Dispose() => listener.Close();
}
