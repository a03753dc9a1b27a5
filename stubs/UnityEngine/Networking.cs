// Stand-in for Unity's WWW and UnityEngine.Networking.UnityWebRequest (engine part): there is no network here,
// so every request is finished at once with an error and no data.
namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        public WWW(string url)
        {
            this.url = url;
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return true; }
        }

        public string error
        {
            get { return "Cannot connect to destination host (no network)"; }
        }

        public string text
        {
            get { return ""; }
        }

        public int bytesDownloaded
        {
            get { return 0; }
        }

        public override bool keepWaiting
        {
            get { return false; }
        }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public UnityWebRequest(string url)
        {
            this.url = url;
        }

        public string url { get; private set; }

        public string error { get; private set; }

        public bool isDone { get; private set; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public AsyncOperation SendWebRequest()
        {
            error = "Cannot connect to destination host (no network)";
            isDone = true;
            // Unlike Unity, where this operation finishes later as the request runs, the operation
            // is already complete when it is returned.
            var operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }
}
