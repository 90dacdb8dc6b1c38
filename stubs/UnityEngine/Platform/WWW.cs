// Stand-in for the Unity engine's WWW and WWWForm: real HTTP requests (GET, or POST of a form) run in the
// background; file:// URLs read the file.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
    }

    public class WWW : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient();

        readonly Task m_Task;
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        byte[] m_Bytes;
        string m_Error;
        int m_WaitedFrame = -1;

        /// <summary>Starts a GET of the URL.</summary>
        public WWW(string url) : this(url, null) { }

        /// <summary>Starts a POST of the form's fields as application/x-www-form-urlencoded (a GET when form is null).</summary>
        public WWW(string url, WWWForm form)
        {
            CancellationToken token = m_Cancel.Token;
            m_Task = Task.Run(async () =>
            {
                try
                {
                    if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                    {
                        m_Bytes = File.ReadAllBytes(Uri.UnescapeDataString(url.Substring("file://".Length)));
                        return;
                    }
                    using (HttpResponseMessage r = form == null
                        ? await s_Client.GetAsync(url, token)
                        : await s_Client.PostAsync(url, new FormUrlEncodedContent(form.m_Fields), token))
                    {
                        m_Bytes = await r.Content.ReadAsByteArrayAsync(token);
                        if (!r.IsSuccessStatusCode) m_Error = (int)r.StatusCode + " " + r.ReasonPhrase;
                    }
                }
                catch (Exception e)
                {
                    m_Error = e is OperationCanceledException ? "Aborted" : e.Message;
                }
            });
        }

        /// <summary>Whether the request has ended. While it runs, the first check in a frame waits up to one
        /// frame's time (EngineHost.FrameTime) for it, as frames take real time on the device.</summary>
        public bool isDone
        {
            get
            {
                if (m_Task.IsCompleted) return true;
                if (m_WaitedFrame != Time.frameCount)
                {
                    m_WaitedFrame = Time.frameCount;
                    m_Task.Wait(TimeSpan.FromSeconds(EngineHost.FrameTime));
                }
                return m_Task.IsCompleted;
            }
        }

        public float progress { get { return isDone ? 1f : 0f; } }

        /// <summary>Null on success; the failure ("404 Not Found", a network error) once done.</summary>
        public string error { get { return isDone ? m_Error : null; } }

        public byte[] bytes { get { return isDone && m_Bytes != null ? m_Bytes : new byte[0]; } }

        public string text
        {
            get
            {
                byte[] b = bytes;
                int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(b, skip, b.Length - skip);
            }
        }

        /// <summary>A new texture of the downloaded image's size.</summary>
        public Texture2D texture { get { return Texture2D.FromImage(bytes); } }

        /// <summary>The downloaded zip archive as an asset bundle (null when it is not one).</summary>
        public AssetBundle assetBundle { get { return isDone && m_Error == null ? AssetBundle.FromArchive(bytes) : null; } }

        /// <summary>Aborts the request if it still runs.</summary>
        public void Dispose()
        {
            if (!m_Task.IsCompleted) m_Cancel.Cancel();
        }

        /// <summary>Downloads the URL (no local cache is kept).</summary>
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
    }
}
