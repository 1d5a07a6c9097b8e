// Stand-in for Unity's WWW: a real request (http/https through HttpClient in the background, file:// from disk)
// that a coroutine waits on as a CustomYieldInstruction. Also the (empty) UnityEngine.Networking namespace.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

// A namespace reaches other assemblies only through a type in it; the scripts only name it in `using` lines.
namespace UnityEngine.Networking { static class NamespaceMarker { } }

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient Client = new HttpClient();
        readonly CancellationTokenSource _cancel = new CancellationTokenSource();
        volatile bool _done;
        byte[] _bytes = new byte[0];
        string _error;

        public WWW(string url)
        {
            Task.Run(() => Fetch(url));
        }

        // Like Unity's, the download never completes inside the constructor, file:// included.
        async Task Fetch(string url)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    _bytes = await File.ReadAllBytesAsync(new Uri(url).LocalPath, _cancel.Token);
                    _done = true;
                    return;
                }
                using HttpResponseMessage r = await Client.GetAsync(url, _cancel.Token);
                byte[] body = await r.Content.ReadAsByteArrayAsync(_cancel.Token);
                if (r.IsSuccessStatusCode) _bytes = body;
                else _error = (int)r.StatusCode + " " + r.ReasonPhrase;
                _done = true;
            }
            catch (Exception e) { Fail(e.Message); }
        }

        void Fail(string message) { _error = message; _done = true; }

        // null on success.
        public string error { get { return _done ? _error : null; } }
        public byte[] bytes { get { return _done && _error == null ? _bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
        public override bool keepWaiting { get { return !_done; } }

        public void Dispose() { _cancel.Cancel(); }
    }
}
