// Stand-in for Unity's engine (UnityEngine.SceneManagement, UnityEngine.Analytics, UnityEngine.Networking):
// scene loads at the end of the frame, analytics events to the log, real HTTP for UnityWebRequest.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene { name = Engine.activeScene };
        public static void LoadScene(string sceneName) => Engine.QueueLoad(sceneName, null);
        /// <summary>
        /// The mode is ignored in this stub, so an Additive load replaces the scene as Single does;
        /// in Unity, Additive keeps the loaded scenes.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName);
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.QueueLoad(sceneName, op);
            return op;
        }
    }
}

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok }

    /// <summary>There is no analytics service: events go to the log.</summary>
    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            Engine.Write("[analytics] " + customEventName + " " + string.Join(", ", (eventData ?? new Dictionary<string, object>()).Select(kv => kv.Key + "=" + kv.Value)));
            return AnalyticsResult.Ok;
        }
    }

    public static class AnalyticsEvent
    {
        private static AnalyticsResult Send(string name) { Engine.Write("[analytics] " + name); return AnalyticsResult.Ok; }
        public static AnalyticsResult GameStart() => Send("game_start");
        public static AnalyticsResult GameOver() => Send("game_over");
        public static AnalyticsResult LevelStart(int levelIndex) => Send("level_start " + levelIndex);
        public static AnalyticsResult LevelComplete(int levelIndex) => Send("level_complete " + levelIndex);
        public static AnalyticsResult LevelFail(int levelIndex) => Send("level_fail " + levelIndex);
    }
}

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text { get; internal set; } = "";
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation { }

    /// <summary>Real HTTP; the standard http_proxy setting, when set, carries the request.</summary>
    public class UnityWebRequest : IDisposable
    {
        private readonly string url, method;
        private readonly byte[] body;
        private readonly Dictionary<string, string> headers = new Dictionary<string, string>();
        public int timeout;
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError => responseCode >= 400;
        public string error { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        private UnityWebRequest(string url, string method, byte[] body) { this.url = url; this.method = method; this.body = body; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", null);
        public static UnityWebRequest Post(string uri, WWWForm form) =>
            new UnityWebRequest(uri, "POST", Encoding.UTF8.GetBytes(string.Join("&", form.fields.Select(f => Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value)))));

        public void SetRequestHeader(string name, string value) => headers[name] = value;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            UnityWebRequestAsyncOperation op = new UnityWebRequestAsyncOperation();
            Engine.Write("[http] " + method + " " + url);
            Task.Run(() => Send()).ContinueWith(_ => op.isDone = true);
            return op;
        }

        private void Send()
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = method;
                request.ServicePoint.Expect100Continue = false;
                if (timeout > 0) request.Timeout = request.ReadWriteTimeout = timeout * 1000;
                string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
                request.Proxy = string.IsNullOrEmpty(proxy) ? null : new WebProxy(proxy);
                foreach (var h in headers) request.Headers[h.Key] = h.Value;
                if (body != null)
                {
                    request.ContentType = "application/x-www-form-urlencoded";
                    request.ContentLength = body.Length;
                    using (Stream s = request.GetRequestStream()) s.Write(body, 0, body.Length);
                }
                using (HttpWebResponse response = (HttpWebResponse)request.GetResponse()) Read(response);
            }
            catch (WebException e) when (e.Response is HttpWebResponse response)
            {
                using (response) Read(response);
                error = "HTTP/1.1 " + responseCode + " " + response.StatusDescription;
            }
            catch (Exception e)
            {
                isNetworkError = true;
                error = e.Message;
            }
        }

        private void Read(HttpWebResponse response)
        {
            responseCode = (long)response.StatusCode;
            using (StreamReader r = new StreamReader(response.GetResponseStream(), Encoding.UTF8)) downloadHandler.text = r.ReadToEnd();
        }

        /// <summary>
        /// Dispose does nothing in this stub; Unity's Dispose releases the request's native
        /// resources.
        /// </summary>
        public void Dispose() { }
    }
}
