// Stand-in for the game's server: a command's reply.
namespace GameServer
{
    /// <summary>A reply {"code","msg","data"}. The codes are the client's EERRORCODE values.</summary>
    public class Reply
    {
        public const int Success = 0;
        public const int ParamError = 1;
        public const int LoginFailed = 100;
        public const int PAuthInvalid = 101;
        public const int LoginExpired = 102;

        public int Code;
        public string Msg;
        public object Data;

        public static Reply Ok(object data)
        {
            return new Reply { Code = Success, Msg = "成功", Data = data };
        }

        public static Reply Error(int code, string msg)
        {
            return new Reply { Code = code, Msg = msg };
        }
    }
}
