// Stand-in for UnityEngine.WWW, AssetBundle, AssetBundleRequest and Caching: real HTTP (GET, POST
// with headers) on one shared HttpClient in the background, file:// and jar:file://X!/Y reads,
// LoadFromCacheOrDownload with a cache folder under Application.persistentDataPath, and asset
// bundles as ZIP archives whose entry names are the asset names.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private static readonly List<Task> inFlight = new List<Task>();

        private readonly string url;
        private readonly CancellationTokenSource cancel = new CancellationTokenSource();
        private byte[] data;
        private string failure;
        private volatile bool done;
        private Texture2D loadedTexture;
        private AssetBundle loadedBundle;

        public WWW(string url) : this(url, token => Fetch(url, null, null, token))
        {
        }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, token => Fetch(url, postData, headers, token))
        {
        }

        // Starts load in the background; isDone turns true when it has finished either way.
        private WWW(string url, Func<CancellationToken, Task<Result>> load)
        {
            this.url = url;
            CancellationToken token = cancel.Token;
            Task task = Task.Run(async () =>
            {
                try
                {
                    Result result = await load(token);
                    data = result.Body;
                    failure = result.Error;
                }
                catch (Exception e)
                {
                    failure = e is OperationCanceledException && !token.IsCancellationRequested ? "Request timeout" : e.Message;
                }
                finally
                {
                    done = true;
                }
            });
            lock (inFlight) inFlight.Add(task);
        }

        // Called by the frame loop before each frame: the requests in flight are given the frame's time to
        // finish (up to the client's timeout), so that a run with fixed frames sees them answer repeatably.
        internal static void AwaitInFlight()
        {
            Task[] pending;
            lock (inFlight)
            {
                pending = inFlight.ToArray();
                inFlight.Clear();
            }
            if (pending.Length > 0) Task.WaitAll(pending, client.Timeout + TimeSpan.FromSeconds(1));
        }

        public override bool keepWaiting { get { return !done; } }

        public bool isDone { get { return done; } }

        public float progress { get { return done ? 1f : 0f; } }

        // Null on success; the reason on a failed connection, a missing file or an HTTP status >= 400.
        public string error { get { return done ? failure : null; } }

        public string text
        {
            get
            {
                if (!done || data == null) return "";
                string s = Encoding.UTF8.GetString(data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }

        public Texture2D texture
        {
            get
            {
                if (!done || failure != null || data == null) return null;
                if (loadedTexture == null)
                {
                    loadedTexture = new Texture2D(2, 2);
                    loadedTexture.LoadImage(data);
                }
                return loadedTexture;
            }
        }

        public AssetBundle assetBundle
        {
            get
            {
                if (!done || failure != null || data == null) return null;
                if (loadedBundle == null) loadedBundle = AssetBundle.FromZip(BundleName(url), data);
                return loadedBundle;
            }
        }

        public void Dispose()
        {
            cancel.Cancel();
        }

        public static string EscapeURL(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }

        // Reads the bundle from the cache when (url, version) was fetched before; otherwise fetches
        // it and keeps a valid bundle in the cache.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            string folder = Caching.Folder;
            string cached = Path.Combine(folder, Hash(url) + "_" + version);
            return new WWW(url, async token =>
            {
                if (File.Exists(cached)) return new Result(File.ReadAllBytes(cached), null);
                Result result = await Fetch(url, null, null, token);
                if (result.Error != null) return result;
                if (AssetBundle.FromZip(BundleName(url), result.Body) == null)
                {
                    return new Result(null, "The AssetBundle '" + url + "' can't be loaded because it is not a valid AssetBundle.");
                }
                Directory.CreateDirectory(folder);
                File.WriteAllBytes(cached, result.Body);
                return result;
            });
        }

        private struct Result
        {
            public readonly byte[] Body;
            public readonly string Error;

            public Result(byte[] body, string error)
            {
                Body = body;
                Error = error;
            }
        }

        // The bytes at url: jar:file://X!/Y reads X/Y, file:// reads the file, anything else is HTTP
        // (a POST when postData is given). An HTTP status >= 400 is an error that keeps the body.
        private static async Task<Result> Fetch(string url, byte[] postData, Dictionary<string, string> headers, CancellationToken token)
        {
            const string jar = "jar:file://";
            if (url.StartsWith(jar, StringComparison.OrdinalIgnoreCase))
            {
                string[] parts = url.Substring(jar.Length).Split(new[] { '!' }, 2);
                return ReadFile(parts.Length == 2 ? parts[0] + parts[1] : parts[0]);
            }
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                return ReadFile(Uri.UnescapeDataString(url.Substring("file://".Length)));
            }
            using (HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url))
            {
                if (postData != null) request.Content = new ByteArrayContent(postData);
                if (headers != null)
                {
                    foreach (KeyValuePair<string, string> header in headers)
                    {
                        if (request.Content != null && header.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                        {
                            request.Content.Headers.Remove(header.Key);
                            request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                        else
                        {
                            request.Headers.TryAddWithoutValidation(header.Key, header.Value);
                        }
                    }
                }
                using (HttpResponseMessage response = await client.SendAsync(request, token))
                {
                    byte[] body = await response.Content.ReadAsByteArrayAsync(token);
                    int status = (int)response.StatusCode;
                    return new Result(body, status >= 400 ? status + " " + response.ReasonPhrase : null);
                }
            }
        }

        private static Result ReadFile(string path)
        {
            return File.Exists(path)
                ? new Result(File.ReadAllBytes(path), null)
                : new Result(null, "Couldn't open file " + path);
        }

        private static string Hash(string s)
        {
            return Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(s))).ToLowerInvariant();
        }

        private static string BundleName(string url)
        {
            string path = url.Split('?')[0].TrimEnd('/');
            return path.Substring(path.LastIndexOf('/') + 1);
        }
    }

    public class AssetBundle : Object
    {
        private readonly string bundleName;
        private readonly Dictionary<string, byte[]> assets;

        private AssetBundle(string bundleName, Dictionary<string, byte[]> assets)
        {
            this.bundleName = bundleName;
            this.assets = assets;
            name = bundleName;
        }

        // The bundle in a ZIP archive (entry name = asset name), or null when the bytes are no ZIP.
        internal static AssetBundle FromZip(string bundleName, byte[] zip)
        {
            Dictionary<string, byte[]> assets = new Dictionary<string, byte[]>();
            try
            {
                using (ZipArchive archive = new ZipArchive(new MemoryStream(zip), ZipArchiveMode.Read))
                {
                    foreach (ZipArchiveEntry entry in archive.Entries)
                    {
                        if (entry.FullName.EndsWith("/")) continue;
                        using (Stream stream = entry.Open())
                        using (MemoryStream copy = new MemoryStream())
                        {
                            stream.CopyTo(copy);
                            assets[entry.FullName] = copy.ToArray();
                        }
                    }
                }
            }
            catch (InvalidDataException)
            {
                return null;
            }
            return new AssetBundle(bundleName, assets);
        }

        // TextAsset: the entry's bytes; Sprite: a blank placeholder; GameObject: the entry is a view
        // (JSON) made into a prefab. A missing entry or another type gives null.
        public T LoadAsset<T>(string name) where T : Object
        {
            byte[] bytes;
            if (!assets.TryGetValue(name, out bytes)) return null;
            Object asset = null;
            if (typeof(T) == typeof(TextAsset)) asset = new TextAsset(bytes, name);
            else if (typeof(T) == typeof(Sprite)) asset = new Sprite { name = name };
            else if (typeof(T) == typeof(GameObject)) asset = ViewLoader.LoadPrefab(Encoding.UTF8.GetString(bytes), bundleName + "/" + name);
            return asset as T;
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name) where T : Object
        {
            return new AssetBundleRequest(LoadAsset<T>(name));
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            assets.Clear();
        }
    }

    // Loads at once, so it is done as soon as it is made.
    public class AssetBundleRequest : AsyncOperation
    {
        private readonly Object loaded;

        internal AssetBundleRequest(Object asset)
        {
            loaded = asset;
        }

        public Object asset { get { return loaded; } }

        public override bool isDone { get { return true; } }
    }

    public static class Caching
    {
        // Where LoadFromCacheOrDownload keeps its bundles.
        internal static string Folder
        {
            get { return Path.Combine(Application.persistentDataPath, "AssetBundleCache"); }
        }

        public static bool CleanCache()
        {
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
            return true;
        }
    }
}
