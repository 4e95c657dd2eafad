// Stand-in for the three servers the code names: the promo-code server (app.promo-server.example),
// the content server (app.content-server.example) and the spreadsheet feeds (spreadsheets.google.com/feeds).
// One HttpListener on 127.0.0.1 that answers from its data folder:
//   data/content/<section>/<file>  the content server's files, data/content/versions.json their versions
//   data/feeds/<id>.json           the sheet <id>
// Usage: Server <port> [dataFolder]  (the data folder defaults to "data" beside the program).
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

public class Program
{
    static string dataFolder;

    static void Main(string[] args)
    {
        Start(int.Parse(args[0]), args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "data"));
        Console.WriteLine("Serving " + dataFolder + " on http://127.0.0.1:" + args[0]);
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>
    /// Answers on the port from the data folder, in the background, until the listener is stopped.
    /// </summary>
    public static HttpListener Start(int port, string folder)
    {
        dataFolder = folder;
        HttpListener listener = new HttpListener();
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
        listener.Start();
        new Thread(() =>
        {
            while (listener.IsListening)
            {
                try
                {
                    Reply(listener.GetContext());
                }
                catch (Exception)
                {
                    // The listener was stopped, or the client went away.
                }
            }
        }) { IsBackground = true }.Start();
        return listener;
    }

    static void Reply(HttpListenerContext context)
    {
        HttpListenerRequest request = context.Request;
        string body = Answer(request.HttpMethod, request.Url.AbsolutePath);
        Console.WriteLine(request.HttpMethod + " " + request.Url.PathAndQuery + " -> " + (body == null ? 404 : 200));

        HttpListenerResponse response = context.Response;
        response.StatusCode = body == null ? 404 : 200;
        byte[] bytes = Encoding.UTF8.GetBytes(body ?? "Not found");
        response.ContentLength64 = bytes.Length;
        response.OutputStream.Write(bytes, 0, bytes.Length);
        response.Close();
    }

    /// <summary>
    /// The answer to a request, or null for an unknown path (404).
    /// </summary>
    static string Answer(string method, string path)
    {
        if (method == "POST" && (path == "/api/promoCode/activate" || path == "/api/promoCode/validate"))
        {
            // The promo server grants trials; this one grants none.
            return "{\"status\":\"OK\",\"codeStatus\":\"ERROR\",\"errorCode\":\"ERROR_PROMOCODE_WRONG\"}";
        }
        if (method == "POST" && path == "/api/contentManager/update")
        {
            JsonObject data = new JsonObject();
            foreach (string section in Directory.GetDirectories(ContentFolder()).Select(Path.GetFileName).OrderBy(s => s, StringComparer.Ordinal))
            {
                JsonArray files = new JsonArray();
                foreach (string file in ContentFiles(section))
                {
                    files.Add(new JsonObject
                    {
                        ["id"] = Path.GetFileNameWithoutExtension(file),
                        ["version"] = Version(section, file),
                        ["type"] = Path.GetExtension(file).TrimStart('.').ToUpperInvariant(),
                        ["url"] = "/content/" + section + "/" + file
                    });
                }
                data[section] = files;
            }
            return new JsonObject { ["status"] = "OK", ["data"] = data }.ToJsonString();
        }
        if (method == "GET" && path.StartsWith("/api/content/"))
        {
            // Only a file the update lists: /api/content/<section>/<file>.
            string[] parts = path.Substring("/api/content/".Length).Split('/');
            if (parts.Length == 2 && Directory.Exists(Path.Combine(ContentFolder(), parts[0])) && ContentFiles(parts[0]).Contains(parts[1]))
            {
                return File.ReadAllText(Path.Combine(ContentFolder(), parts[0], parts[1]));
            }
            return null;
        }
        if (method == "GET" && path.StartsWith("/feeds/list/") && path.EndsWith("/od6/public/values"))
        {
            string id = path.Substring("/feeds/list/".Length, path.Length - "/feeds/list/".Length - "/od6/public/values".Length);
            string file = Path.Combine(dataFolder, "feeds", id + ".json");
            if (id.Length > 0 && Path.GetFileName(id) == id && File.Exists(file))
            {
                return File.ReadAllText(file);
            }
        }
        return null;
    }

    static string ContentFolder()
    {
        return Path.Combine(dataFolder, "content");
    }

    /// <summary>
    /// The file names in a section's folder, in order.
    /// </summary>
    static string[] ContentFiles(string section)
    {
        return Directory.GetFiles(Path.Combine(ContentFolder(), section)).Select(Path.GetFileName).OrderBy(s => s, StringComparer.Ordinal).ToArray();
    }

    /// <summary>
    /// A file's version from versions.json ({"UI/content.json": 2, ...}); 1 when it has none.
    /// </summary>
    static int Version(string section, string file)
    {
        string path = Path.Combine(ContentFolder(), "versions.json");
        if (File.Exists(path))
        {
            JsonNode versions = JsonNode.Parse(File.ReadAllText(path));
            JsonNode version = versions[section + "/" + file];
            if (version != null)
            {
                return version.GetValue<int>();
            }
        }
        return 1;
    }
}
