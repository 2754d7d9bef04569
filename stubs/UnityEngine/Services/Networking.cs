// Stand-in for Unity's UnityWebRequest: Get really requests the URL with HttpClient when sent; the request and
// its AsyncOperation are done once the answer (or the failure) has arrived, and then hold its text or error.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal volatile string texto;
        public string text { get { return texto; } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class UnityWebRequest
    {
        static readonly HttpClient cliente = new HttpClient();

        readonly string url;
        volatile bool hecho, errorHttp, errorRed;
        volatile string mensajeError;

        UnityWebRequest(string url) { this.url = url; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri); }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        public bool isDone { get { return hecho; } }
        public bool isHttpError { get { return errorHttp; } }
        public bool isNetworkError { get { return errorRed; } }
        public string error { get { return mensajeError; } }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            var op = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(async () =>
            {
                try
                {
                    using (var respuesta = await cliente.GetAsync(url))
                    {
                        downloadHandler.texto = await respuesta.Content.ReadAsStringAsync();
                        if (!respuesta.IsSuccessStatusCode)
                        {
                            mensajeError = "HTTP/1.1 " + (int)respuesta.StatusCode + " " + respuesta.ReasonPhrase;
                            errorHttp = true;
                        }
                    }
                }
                catch (Exception e)
                {
                    mensajeError = e.Message;
                    errorRed = true;
                }
                hecho = true;
                op.isDone = true;
            });
            return op;
        }
    }
}
