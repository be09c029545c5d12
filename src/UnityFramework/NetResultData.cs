using System.Collections;

namespace UnityFramework
{
    /// <summary>A server reply: its code, its message and its "data" object (null when it has none).</summary>
    public class NetResultData
    {
        public EERRORCODE ErrorCode { get; set; }
        public string Msg { get; set; }
        public Hashtable ResultData { get; set; }
    }
}
