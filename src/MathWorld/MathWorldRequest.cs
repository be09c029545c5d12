using System.Collections;
using System.Collections.Generic;
using UnityFramework;

namespace MathWorld
{
    /// <summary>
    /// A math-world command for the server, sent by ProxyMathWorld.OnSendServerRequest. A
    /// successful reply is taken into ProxyMathWorld before the callback runs; the callback runs on
    /// failure too.
    /// </summary>
    public abstract class MathWorldRequest
    {
        private readonly Callback<NetResultData> _onResult;

        protected MathWorldRequest(string cmd, Callback<NetResultData> onResult)
        {
            Cmd = cmd;
            Form = new Dictionary<string, string>();
            _onResult = onResult;
        }

        public string Cmd { get; private set; }
        public Dictionary<string, string> Form { get; private set; }

        /// <summary>Takes what only this command's reply carries into ProxyMathWorld.</summary>
        public virtual void OnSuccess(Hashtable data)
        {
        }

        public void OnResult(NetResultData result)
        {
            if (_onResult != null)
            {
                _onResult(result);
            }
        }
    }
}
