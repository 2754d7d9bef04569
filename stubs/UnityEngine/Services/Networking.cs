// Stand-in for Unity's UnityWebRequest: Get really requests the URL with HttpClient when sent; the request and
// its AsyncOperation are done once the answer (or the failure) has arrived, and then hold its text or error.
// The host's frames run faster than the clock, so the frame loop waits, as the next frame starts, for the answers
// to the requests sent before it: a request is answered in the frame after it was sent, however slow the machine.
// Not Unity's: when the environment variable SHADOWBRAWLERS_WEB names a base address (e.g. http://127.0.0.1:8080),
// every request goes there instead: its scheme, host and port are replaced, its path and query kept.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal string texto;
        public string text { get { return texto; } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest
    {
        static readonly HttpClient cliente = new HttpClient();
        static readonly List<UnityWebRequest> enviadas = new List<UnityWebRequest>();

        readonly string url;
        bool hecho, errorHttp, errorRed;
        string mensajeError;
        Task<(string texto, string error, bool http)> respuesta;
        UnityWebRequestAsyncOperation operacion;

        UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isDone { get { return hecho; } }
        public bool isHttpError { get { return errorHttp; } }
        public bool isNetworkError { get { return errorRed; } }
        public string error { get { return mensajeError; } }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            operacion = new UnityWebRequestAsyncOperation { webRequest = this };
            respuesta = Task.Run(() => Pedir(url));
            enviadas.Add(this);
            return operacion;
        }

        // The text and, on a failure, the error and whether the server answered it (an HTTP error).
        static async Task<(string, string, bool)> Pedir(string url)
        {
            try
            {
                using (var r = await cliente.GetAsync(Destino(url)))
                {
                    string texto = await r.Content.ReadAsStringAsync();
                    return (texto, r.IsSuccessStatusCode ? null : "HTTP/1.1 " + (int)r.StatusCode + " " + r.ReasonPhrase, true);
                }
            }
            catch (Exception e)
            {
                return (null, e.Message, false);
            }
        }

        static string Destino(string url)
        {
            string base_ = Environment.GetEnvironmentVariable("SHADOWBRAWLERS_WEB");
            if (string.IsNullOrEmpty(base_)) return url;
            var b = new Uri(base_);
            return new UriBuilder(url) { Scheme = b.Scheme, Host = b.Host, Port = b.Port }.Uri.AbsoluteUri;
        }

        // Frame loop, as a frame starts: the requests sent before it get their answers.
        internal static void Responder()
        {
            foreach (var r in enviadas)
            {
                var (texto, error, http) = r.respuesta.Result;
                r.downloadHandler.texto = texto;
                r.mensajeError = error;
                r.errorHttp = error != null && http;
                r.errorRed = error != null && !http;
                r.hecho = r.operacion.isDone = true;
            }
            enviadas.Clear();
        }
    }
}
