// Stand-in for the Unity engine: UnityEngine.WWW (a real HTTP GET with System.Net.Http).
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>
    /// Starts downloading the URL when constructed; the download finishes in the background while frames run.
    /// A file:// URL is read from disk.
    /// </summary>
    public class WWW : IDisposable
    {
        static readonly HttpClient sClient = new HttpClient();

        volatile bool mDone;
        byte[] mBytes;
        string mError;

        public WWW(string url)
        {
            Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                    {
                        mBytes = File.ReadAllBytes(new Uri(url).LocalPath);
                    }
                    else
                    {
                        using (HttpResponseMessage response = await sClient.GetAsync(url))
                        {
                            mBytes = await response.Content.ReadAsByteArrayAsync();
                            if (!response.IsSuccessStatusCode) mError = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
                catch (Exception e)
                {
                    mError = e.Message;
                }
                mDone = true;
            });
        }

        public bool isDone { get { return mDone; } }

        /// <summary>Null on success; the message of a failure or a non-2xx status.</summary>
        public string error { get { return mDone ? mError : null; } }

        /// <summary>Replaces the texture's contents with the downloaded image.</summary>
        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (mDone && mBytes != null) tex.LoadImage(mBytes);
        }

        public void Dispose()
        {
        }

        public static string EscapeURL(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }
    }
}
