namespace UnityFramework
{
    /// <summary>
    /// Result codes. The non-negative ones are the server's reply "code"; the negative ones are set
    /// by the client.
    /// </summary>
    public enum EERRORCODE
    {
        /// <summary>The pay status could not be fetched (no reply).</summary>
        BuyStatusEmptyOfflineContinue = -2,
        /// <summary>No reply: the transfer failed or the reply was not the protocol's JSON.</summary>
        NetError = -1,
        RequestSuccess = 0,
        /// <summary>An unknown command or a missing field.</summary>
        ParamError = 1,
        /// <summary>Sign-in refused: wrong account or password.</summary>
        LoginFailed = 100,
        /// <summary>Login errors (LoginManager.DealLoginException): the pauth is not valid, or too old.</summary>
        PAuthInvalid = 101,
        LoginExpired = 102,
    }
}
