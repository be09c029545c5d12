namespace UnityFramework
{
    /// <summary>
    /// Hall broadcast ids, cast to ushort. All broadcast ids share one ushort space.
    /// </summary>
    public enum HallMsgId : ushort
    {
        /// <summary>
        /// Payload bool: login succeeded. The one login-result id, sent on failure or cancel too.
        /// </summary>
        RefreshMenuByLoginInfo = 3005,
    }
}
