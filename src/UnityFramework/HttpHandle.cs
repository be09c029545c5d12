using System.Collections.Generic;

namespace UnityFramework
{
    /// <summary>
    /// One HTTP request, run by NetworkManager.HttpAction. The callback runs once, when the
    /// request has ended (State DONE or FAIL), unless it was aborted.
    /// </summary>
    public class HttpHandle
    {
        private Callback<HttpHandle> _onFinish;

        public string Url { get; private set; }
        public EHTTPACTIONHANDLETYPE ActionType { get; private set; }
        public EHTTPHANDLESTATE State { get; private set; }
        /// <summary>POST: the form fields.</summary>
        public Dictionary<string, string> Form { get; set; }
        /// <summary>LOADFILE: the file is written to System.IO.Path.Combine(Path, FileName).</summary>
        public string Path { get; set; }
        public string FileName { get; set; }
        /// <summary>POST: the reply text once DONE.</summary>
        public string Result { get; private set; }

        public HttpHandle(string url, Callback<HttpHandle> onFinish, EHTTPACTIONHANDLETYPE actionType)
        {
            Url = url;
            _onFinish = onFinish;
            ActionType = actionType;
            State = EHTTPHANDLESTATE.LOADING;
            Result = "";
        }

        public void Abort()
        {
            if (State == EHTTPHANDLESTATE.LOADING)
            {
                State = EHTTPHANDLESTATE.ABORT;
            }
        }

        /// <summary>Ends the request and calls back; nothing happens after an Abort.</summary>
        public void Finish(EHTTPHANDLESTATE state, string result)
        {
            if (State != EHTTPHANDLESTATE.LOADING)
            {
                return;
            }
            State = state;
            Result = result;
            if (_onFinish != null)
            {
                _onFinish(this);
            }
        }
    }
}
