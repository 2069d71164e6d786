// Stand-in for the image search service the game queries: the Bing Search API (Azure DataMarket v1,
// Image) that JsonBingQuery.BeginQuery calls, the image hosts its results point at, and the host
// of the chapters' recorded image clues (http://localhost:5071/images/...).
// A local HTTP server on 127.0.0.1 that answers the search from a folder of images and serves
// those images, so the download that follows the search works.
//
//   dotnet run --project stubs/ImageSearch [FOLDER] [PORT]
//
// FOLDER defaults to stubs/ImageSearch/images (or the images folder beside the program); PORT
// defaults to the port of GAME_IMAGE_SEARCH_URL when that is set, otherwise 5071.
//
// GET .../Image?Query='words'&$top=N&$skip=M&$format=json[&ImageFilters='...']
//   -> {"d":{"results":[...]}} with one result for each .png/.jpg/.jpeg file whose name contains
//      one of the query words (ignoring case), those with more of the words first, then by name;
//      $skip and $top page through them. ImageFilters is accepted and ignored.
// GET /images/NAME -> the file itself.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.Json;

namespace ImageSearch
{
    public static class Program
    {
        static string sFolder;

        public static void Main(string[] args)
        {
            sFolder = args.Length > 0 ? args[0] : DefaultFolder();
            int port = args.Length > 1 ? int.Parse(args[1]) : DefaultPort();

            HttpListener listener = new HttpListener();
            listener.Prefixes.Add(string.Format("http://127.0.0.1:{0}/", port));
            listener.Prefixes.Add(string.Format("http://localhost:{0}/", port));
            listener.Start();
            Console.WriteLine("Image search stand-in on http://127.0.0.1:{0}/ serving {1}", port, Path.GetFullPath(sFolder));

            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                try
                {
                    Answer(context);
                }
                catch (Exception e)
                {
                    Console.Error.WriteLine(e.Message);
                }
                context.Response.Close();
            }
        }

        static string DefaultFolder()
        {
            string folder = Path.Combine("stubs", "ImageSearch", "images");
            return Directory.Exists(folder) ? folder : Path.Combine(AppContext.BaseDirectory, "images");
        }

        static int DefaultPort()
        {
            string url = Environment.GetEnvironmentVariable("GAME_IMAGE_SEARCH_URL");
            return string.IsNullOrEmpty(url) ? 5071 : new Uri(url).Port;
        }

        static void Answer(HttpListenerContext context)
        {
            HttpListenerRequest request = context.Request;
            string path = request.Url.AbsolutePath;
            Console.WriteLine("{0} {1}", request.HttpMethod, request.RawUrl);

            string file = Path.Combine(sFolder, Uri.UnescapeDataString(Path.GetFileName(path)));
            if (path.EndsWith("/Image"))
            {
                string json = Search(request);
                Send(context.Response, 200, "application/json", Encoding.UTF8.GetBytes(json));
            }
            else if (path.StartsWith("/images/") && IsImage(file) && File.Exists(file))
            {
                Send(context.Response, 200, ContentType(file), File.ReadAllBytes(file));
            }
            else
            {
                Send(context.Response, 404, "text/plain", Encoding.UTF8.GetBytes("Not found"));
            }
        }

        static void Send(HttpListenerResponse response, int status, string contentType, byte[] body)
        {
            response.StatusCode = status;
            response.ContentType = contentType;
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>
        /// The results in the Bing d.results shape; every value is a string, as the service sent them.
        /// </summary>
        static string Search(HttpListenerRequest request)
        {
            string query = (request.QueryString["Query"] ?? "").Trim('\'');
            int top = request.QueryString["$top"] != null ? int.Parse(request.QueryString["$top"]) : 50;
            int skip = request.QueryString["$skip"] != null ? int.Parse(request.QueryString["$skip"]) : 0;
            string[] words = query.ToLowerInvariant().Split(new char[] { ' ', '+', ',' }, StringSplitOptions.RemoveEmptyEntries);
            string root = string.Format("http://{0}/images/", request.Url.Authority);

            var matches = Directory.GetFiles(sFolder)
                .Where(IsImage)
                .Select(f => new { File = f, Hits = words.Count(w => Path.GetFileNameWithoutExtension(f).ToLowerInvariant().Contains(w)) })
                .Where(m => m.Hits > 0)
                .OrderByDescending(m => m.Hits)
                .ThenBy(m => Path.GetFileName(m.File), StringComparer.Ordinal)
                .Skip(skip)
                .Take(top);

            List<object> results = new List<object>();
            foreach (var m in matches)
            {
                string name = Path.GetFileName(m.File);
                string url = root + Uri.EscapeDataString(name);
                int width, height;
                ReadSize(m.File, out width, out height);
                string size = new FileInfo(m.File).Length.ToString();
                results.Add(new Dictionary<string, object>
                {
                    { "ID", Guid.NewGuid().ToString() },
                    { "Title", Path.GetFileNameWithoutExtension(name) },
                    { "MediaUrl", url },
                    { "SourceUrl", url },
                    { "DisplayUrl", url.Substring("http://".Length) },
                    { "Width", width.ToString() },
                    { "Height", height.ToString() },
                    { "FileSize", size },
                    { "ContentType", ContentType(m.File) },
                    { "Thumbnail", new Dictionary<string, object>
                        {
                            { "MediaUrl", url },
                            { "ContentType", ContentType(m.File) },
                            { "Width", width.ToString() },
                            { "Height", height.ToString() },
                            { "FileSize", size },
                        }
                    },
                });
            }

            var shell = new Dictionary<string, object> { { "d", new Dictionary<string, object> { { "results", results } } } };
            return JsonSerializer.Serialize(shell);
        }

        static bool IsImage(string file)
        {
            string ext = Path.GetExtension(file).ToLowerInvariant();
            return ext == ".png" || ext == ".jpg" || ext == ".jpeg";
        }

        static string ContentType(string file)
        {
            return Path.GetExtension(file).ToLowerInvariant() == ".png" ? "image/png" : "image/jpeg";
        }

        /// <summary>
        /// PNG: the IHDR chunk's width and height. JPEG: the first start-of-frame marker's.
        /// </summary>
        static void ReadSize(string file, out int width, out int height)
        {
            byte[] b = File.ReadAllBytes(file);
            width = 0;
            height = 0;
            if (b.Length >= 24 && b[0] == 0x89 && b[1] == (byte)'P')
            {
                width = (b[16] << 24) | (b[17] << 16) | (b[18] << 8) | b[19];
                height = (b[20] << 24) | (b[21] << 16) | (b[22] << 8) | b[23];
                return;
            }
            int i = 2;
            while (i + 9 < b.Length && b[i] == 0xFF)
            {
                byte marker = b[i + 1];
                int length = (b[i + 2] << 8) | b[i + 3];
                if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
                {
                    height = (b[i + 5] << 8) | b[i + 6];
                    width = (b[i + 7] << 8) | b[i + 8];
                    return;
                }
                i += 2 + length;
            }
        }
    }
}
