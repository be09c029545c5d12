namespace UnityFramework
{
    /// <summary>
    /// Math-world broadcast ids, passed without a cast. All broadcast ids share one ushort space.
    /// </summary>
    public static class BroadcastType
    {
        /// <summary>
        /// Payload bool: login succeeded. The one login-result id.
        /// </summary>
        public const ushort LoginResultEvent = 3005;

        /// <summary>
        /// No payload. The user cancelled the LoadingSimple screen.
        /// </summary>
        public const ushort CancelLoadingUI = 3201;
    }
}
