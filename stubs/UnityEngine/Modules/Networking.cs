// Stand-in for UnityEngine.Networking and WWWForm: no network call is made; every request completes with the error "network unavailable".
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public byte[] data
        {
            get
            {
                var parts = new List<string>();
                foreach (var f in fields) parts.Add(Uri.EscapeDataString(f.Key) + "=" + Uri.EscapeDataString(f.Value ?? ""));
                return System.Text.Encoding.UTF8.GetBytes(string.Join("&", parts));
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler : IDisposable
    {
        /// <summary>
        /// Always empty here, where Unity holds the downloaded body as text.
        /// </summary>
        public string text => "";
        public bool isDone { get; internal set; }
        public void Dispose() { }
    }

    public class UploadHandler : IDisposable
    {
        public byte[] data { get; internal set; }
        public void Dispose() { }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress = 0, Success = 1, ConnectionError = 2, ProtocolError = 3, DataProcessingError = 4 }

        public const string kHttpVerbGET = "GET", kHttpVerbPOST = "POST";

        public UnityWebRequest() { }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public string url { get; set; }
        public string method { get; set; } = kHttpVerbGET;
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone { get; private set; }
        public bool isNetworkError => result == Result.ConnectionError;

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, kHttpVerbGET);
        public static UnityWebRequest Post(string uri, WWWForm formData) =>
            new UnityWebRequest(uri, kHttpVerbPOST) { uploadHandler = new UploadHandler { data = formData?.data } };

        /// <summary>
        /// Marks the request done and completes the operation before returning, where Unity
        /// finishes a request on a later frame; callers that wait for completion see it at once.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            result = Result.ConnectionError;
            error = "network unavailable";
            isDone = true;
            downloadHandler.isDone = true;
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            op.Complete();
            return op;
        }
        public AsyncOperation Send() => SendWebRequest();

        public void Dispose() { downloadHandler?.Dispose(); uploadHandler?.Dispose(); }
    }
}
