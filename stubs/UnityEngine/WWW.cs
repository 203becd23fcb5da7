// Stand-in for the Unity engine's WWW (no engine here): a real HTTP GET in the background; WWW_HOSTS maps hosts to this machine.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public partial class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<string> task;
        string err;

        public WWW(string url) { task = Task.Run(() => Get(url)); }

        public bool isDone { get { return task.IsCompleted; } }
        public string text { get { return isDone && task.Result != null ? task.Result : ""; } }
        public string error { get { return isDone ? err : null; } }

        async Task<string> Get(string url)
        {
            try
            {
                var u = new Uri(url);
                string to = null;
                foreach (string pair in (Environment.GetEnvironmentVariable("WWW_HOSTS") ?? "").Split(',', StringSplitOptions.RemoveEmptyEntries))
                {
                    string[] kv = pair.Split('=', 2);
                    if (kv.Length == 2 && kv[0].Trim() == u.Host) to = kv[1].Trim();
                }
                // Unlike Unity's WWW, which requests any host, this stub reaches only loopback
                // hosts or hosts mapped in WWW_HOSTS. Mapped requests are always sent over plain
                // http, and the original scheme and port are dropped.
                if (to != null) u = new Uri("http://" + to + u.PathAndQuery);
                else if (!u.IsLoopback) throw new HttpRequestException("host " + u.Host + " is not mapped by WWW_HOSTS");
                using (HttpResponseMessage r = await client.GetAsync(u))
                {
                    if (!r.IsSuccessStatusCode) throw new HttpRequestException((int)r.StatusCode + " " + r.ReasonPhrase);
                    return await r.Content.ReadAsStringAsync();
                }
            }
            catch (Exception e)
            {
                err = e.Message;
                return null;
            }
        }
    }
}
